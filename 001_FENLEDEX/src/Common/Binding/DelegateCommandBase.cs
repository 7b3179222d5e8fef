using System;
using System.Windows.Input;

namespace FENLEDEX.Common.Binding
{
    /// <summary>
    /// コマンド実行クラスの基底（ICommand）
    /// </summary>
    public abstract class DelegateCommandBase : ICommand
    {
        /// <summary>
        /// 実行可否の変更イベント
        /// </summary>
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// コマンドが実行可能か判定する
        /// </summary>
        public abstract bool CanExecute(object parameter);

        /// <summary>
        /// コマンドを実行する
        /// </summary>
        public abstract void Execute(object parameter);

        /// <summary>
        /// 実行可否の変更を通知する
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
