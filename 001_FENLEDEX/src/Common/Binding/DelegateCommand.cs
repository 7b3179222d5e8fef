/*
 * Synchronous counterparts of the async commands: each wraps an Action and a bool predicate,
 * either parameterless or taking a T, and forwards the object-typed CanExecute and Execute
 * overrides to typed overloads. Both the predicate and the action run through ExceptionUtils.Catch
 * with a handler that logs via DebugLog.Error. Unlike the async versions there is no busy flag,
 * since Execute returns only after the action has finished; a call made from inside the action
 * runs it again.
 */
using System;
using FENLEDEX.Library.Log;
using Xamarin.Forms;

namespace FENLEDEX.Common.Binding
{
    /// <summary>
    /// コマンド実行クラス（引数無）
    /// </summary>
    public class DelegateCommand : DelegateCommandBase
    {
        /// <summary>
        /// 実行メソッド
        /// </summary>
        private readonly Action _executeMethod;

        /// <summary>
        /// 実行可否メソッド
        /// </summary>
        private readonly Func<bool> _canExecuteMethod;

        /// <summary>
        /// コンストラクター
        /// </summary>
        /// <param name="executeMethod">実行するメソッド</param>
        public DelegateCommand(Action executeMethod) : this(executeMethod, () => true) { }


        /// <summary>
        /// コンストラクター
        /// </summary>
        /// <param name="executeMethod">実行するメソッド</param>
        /// <param name="canExecuteMethod">実行可否メソッド</param>
        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod)
        {
            // Either delegate being null throws ArgumentNullException, so the readonly fields are
            // never null afterwards.
            if (executeMethod == null || canExecuteMethod == null)
            {
                throw new ArgumentNullException(nameof(executeMethod));
            }
            _executeMethod = executeMethod;
            _canExecuteMethod = canExecuteMethod;
        }

        /// <summary>
        /// コマンドが実行可能か判定する
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns>実行出来る（true）/出来ない（false）</returns>
        public override bool CanExecute(object parameter)
        {
            return CanExecute();
        }

        /// <summary>
        /// コマンドを実行する
        /// </summary>
        /// <param name="parameter"></param>
        public override void Execute(object parameter)
        {
            Execute();
        }

        /// <summary>
        /// コマンドが実行可能か判定する
        /// </summary>
        /// <returns>実行出来る（true）/出来ない（false）</returns>
        public bool CanExecute()
        {
            // The predicate's bool comes back through ExceptionUtils.Catch; its handler logs the
            // exception and t.ToString() with this command as the source.
            return ExceptionUtils.Catch(() => {
                return _canExecuteMethod();
            },(t,e) => {
                DebugLog.Error(this, e, t.ToString());
            });
        }

        /// <summary>
        /// コマンドを実行する
        /// </summary>
        public void Execute()
        {
            // The action runs inside ExceptionUtils.Catch with the same logging handler; here
            // Catch receives a lambda that returns nothing, since there is no result to pass back.
            ExceptionUtils.Catch(() => { 
                _executeMethod(); 
            },(t,e) => { 
                DebugLog.Error(this, e, t.ToString());
            });
        }
    }

    /// <summary>
    /// コマンド実行クラス（引数あり、戻り値無し）
    /// </summary>
    public abstract class DelegateCommandBase<T> : DelegateCommandBase
    {
        /// <summary>
        /// Adds no members. It only sets the generic commands apart from the parameterless ones in
        /// the type hierarchy, and because it is abstract with a protected constructor it can only
        /// serve as a base class.
        /// </summary>
        protected DelegateCommandBase()
        {
        }
    }

    /// <summary>
    /// コマンド実行クラス（引数あり）
    /// </summary>
    /// <typeparam name="T">引数の型</typeparam>
    public class DelegateCommand<T> : DelegateCommandBase<T>
    {
        /// <summary>
        /// 実行メソッド
        /// </summary>
        private readonly Action<T> _executeMethod;

        /// <summary>
        /// 実行可否メソッド
        /// </summary>
        private readonly Func<T, bool> _canExecuteMethod;

        /// <summary>
        /// コンストラクター
        /// </summary>
        /// <param name="executeMethod">実行するメソッド</param>
        public DelegateCommand(Action<T> executeMethod) : this(executeMethod, _ => true) { }

        /// <summary>
        /// コンストラクター
        /// </summary>
        /// <param name="executeMethod">実行するメソッド</param>
        /// <param name="canExecuteMethod">実行可否メソッド</param>
        public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
        {
            if (executeMethod == null || canExecuteMethod == null)
            {
                throw new ArgumentNullException(nameof(executeMethod));
            }
            _executeMethod = executeMethod;
            _canExecuteMethod = canExecuteMethod;
        }

        /// <summary>
        /// コマンドが実行可能か判定する
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns>実行出来る（true）/出来ない（false）</returns>
        public override bool CanExecute(object parameter)
        {
            // The object parameter is cast to T; a value of another type, or null when T is a
            // non-nullable value type, throws here before the predicate runs.
            return CanExecute((T)parameter);
        }

        /// <summary>
        /// コマンドを実行する
        /// </summary>
        /// <param name="parameter"></param>
        public override void Execute(object parameter)
        {
            // Same cast as in CanExecute(object); when T is a reference type, a null parameter
            // passes the cast and reaches the action as null.
            Execute((T)parameter);
        }

        /// <summary>
        /// コマンドが実行可能か判定する
        /// </summary>
        /// <param name="parameter">引数</param>
        /// <returns>実行出来る（true）/出来ない（false）</returns>
        public bool CanExecute(T parameter)
        {
            return ExceptionUtils.Catch(() => {
                return _canExecuteMethod(parameter);
            },(t,e)=>{
                DebugLog.Error(this, e, t.ToString());
            });
        }

        /// <summary>
        /// コマンドを実行する
        /// </summary>
        /// <param name="parameter">引数</param>
        public void Execute(T parameter)
        {
            ExceptionUtils.Catch(() => {
                _executeMethod(parameter);
            },(t,e) => {
                DebugLog.Error(this, e, t.ToString());
            });
        }
    }
}
