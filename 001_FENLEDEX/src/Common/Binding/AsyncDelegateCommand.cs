/*
 * Wraps an asynchronous delegate and an optional can-execute predicate as a command, in a
 * parameterless form and a form taking an argument of type T. The object-typed CanExecute and
 * Execute overrides forward to typed overloads. Those overloads run the delegates through
 * ExceptionUtils.Catch with a handler that logs to DebugLog.Error. Execute keeps a per-instance
 * busy flag: it is cleared before the delegate's task is awaited and set again in a finally block,
 * so a call that arrives while a run is pending returns at once instead of starting a second run.
 */
using System;
using System.Threading.Tasks;
using FENLEDEX.Library.Log;
using Xamarin.Forms;

namespace FENLEDEX.Common.Binding
{
    /// <summary>
    /// 非同期なコマンド実行クラス（引数無）
    /// </summary>
    public class AsyncDelegateCommand : DelegateCommandBase
    {
        /// <summary>
        /// 処理中かを居ているフラグ
        /// </summary>
        protected bool _checkExecute;

        /// <summary>
        /// 実行メソッド
        /// </summary>
        private readonly Func<Task> _executeMethod;

        /// <summary>
        /// 実行可否メソッド
        /// </summary>
        private readonly Func<bool> _canExecuteMethod;

        /// <summary>
        /// コンストラクター
        /// </summary>
        /// <param name="executeMethod">実行するメソッド</param>
        public AsyncDelegateCommand(Func<Task> executeMethod) : this(executeMethod, () => true) { }

        /// <summary>
        /// コンストラクター
        /// </summary>
        /// <param name="executeMethod">実行するメソッド</param>
        /// <param name="canExecuteMethod">実行可否メソッド</param>
        public AsyncDelegateCommand(Func<Task> executeMethod, Func<bool> canExecuteMethod)
        {
            // Either delegate being null throws ArgumentNullException; after this check the
            // readonly fields are never null, so later calls invoke them without checking.
            if (executeMethod == null || canExecuteMethod == null)
            {
                throw new ArgumentNullException(nameof(executeMethod));
            }

            _checkExecute = true;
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
        public override async void Execute(object parameter)
        {
            // The override is async void, so its caller gets control back at the first await
            // inside Execute() and cannot observe when the run finishes.
            await Execute();
        }

        /// <summary>
        /// コマンドが実行可能か判定する
        /// </summary>
        /// <returns>実行出来る（true）/出来ない（false）</returns>
        public bool CanExecute()
        {
            // The predicate's result comes back through ExceptionUtils.Catch, whose handler logs e
            // and t.ToString() with this command as the source. The busy flag is not consulted
            // here, so this reports the predicate's answer even while a run is pending.
            return ExceptionUtils.Catch(() => {
                return _canExecuteMethod();
            },(t,e) => {
                DebugLog.Error(this, e, t.ToString());
            });
        }

        /// <summary>
        /// コマンドを実行する
        /// </summary>
        public async Task Execute()
        {
            // Example with two taps in quick succession: the first sees true, clears the flag and
            // awaits; the second sees false and returns, so the delegate runs once. The flag
            // becomes true again only after the awaited result completes.
            if (_checkExecute == false)
            {
                return;
            }
            _checkExecute = false;

            try
            {
                await ExceptionUtils.Catch(() => {
                    return _executeMethod();
                },(t,e) => {
                    DebugLog.Error(this, e, t.ToString());
                });
            }
            finally
            {
                // Restored in finally so that a run that fails does not leave the command refusing
                // every later call.
                _checkExecute = true;
            }

        }
    }

    /// <summary>
    /// 非同期なコマンド実行クラス（引数有）
    /// </summary>
    /// <typeparam name="T">引数の型</typeparam>
    public class AsyncDelegateCommand<T> : DelegateCommandBase<T>
    {
        /// <summary>
        /// 処理中かを居ているフラグ
        /// </summary>
        protected bool _checkExecute;

        /// <summary>
        /// 実行メソッド
        /// </summary>
        private readonly Func<T, Task> _executeMethod;

        /// <summary>
        /// 実行可否メソッド
        /// </summary>
        private readonly Func<T, bool> _canExecuteMethod;

        /// <summary>
        /// コンストラクター
        /// </summary>
        /// <param name="executeMethod">実行するメソッド</param>
        public AsyncDelegateCommand(Func<T, Task> executeMethod) : this(executeMethod, _ => true) { }

        /// <summary>
        /// コンストラクター
        /// </summary>
        /// <param name="executeMethod">実行するメソッド</param>
        /// <param name="canExecuteMethod">実行可否メソッド</param>
        public AsyncDelegateCommand(Func<T, Task> executeMethod, Func<T, bool> canExecuteMethod)
        {
            if (executeMethod == null || canExecuteMethod == null)
            {
                throw new ArgumentNullException(nameof(executeMethod));
            }

            _checkExecute = true;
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
            // Casting the object parameter to T throws before any delegate runs if it has another
            // runtime type, or if it is null and T is a non-nullable value type.
            return CanExecute((T)parameter);
        }

        /// <summary>
        /// コマンドを実行する
        /// </summary>
        /// <param name="parameter"></param>
        public override async void Execute(object parameter)
        {
            // Same cast as in CanExecute(object): a mismatched argument, or a null one for a
            // value-type T, throws here, before the busy flag or ExceptionUtils.Catch is reached.
            await Execute((T)parameter);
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
            },(t,e) => {
                DebugLog.Error(this, e, t.ToString());
            });
        }

        /// <summary>
        /// コマンドを実行する
        /// </summary>
        /// <param name="parameter">引数</param>
        public async Task Execute(T parameter)
        {
            // 2重処理防止
            if (_checkExecute == false)
            {
                return;
            }
            // The flag is per instance, not per argument, so while one run is pending a call with
            // a different parameter is dropped as well, not queued.
            _checkExecute = false;

            try
            {
                await ExceptionUtils.Catch(() => {
                    return _executeMethod(parameter);
                },(t,e) => {
                    DebugLog.Error(this, e, t.ToString()); 
                });
            }
            finally
            {
                _checkExecute = true;
            }
        }
    }
}
