/*
 * Runs sync or async work and turns any exception into a call to an optional handler with a coarse
 * ExceptionType. Callers branch on that type instead of writing their own catch blocks. Without a
 * handler, the exception is swallowed. An exception thrown inside the handler itself is not caught
 * and propagates.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace FENLEDEX.Common
{
    /// <summary>
    /// 例外を捕捉して種別付きでハンドラに渡すヘルパー
    /// </summary>
    public static class ExceptionUtils
    {
        /// <summary>
        /// 処理を実行し、例外はハンドラに渡す（戻り値は例外時 default）
        /// </summary>
        public static T Catch<T>(Func<T> exec, Action<ExceptionType, Exception> handler = null)
        {
            try
            {
                return exec();
            }
            catch (Exception e)
            {
                handler?.Invoke(GetExceptionType(e), e);
                // On failure the caller gets default(T), such as null or 0. That result cannot be
                // told apart from a real default result unless a handler records the failure.
                return default(T);
            }
        }

        /// <summary>
        /// 処理を実行し、例外はハンドラに渡す
        /// </summary>
        public static void Catch(Action exec, Action<ExceptionType, Exception> handler = null)
        {
            try
            {
                exec();
            }
            catch (Exception e)
            {
                handler?.Invoke(GetExceptionType(e), e);
            }
        }

        /// <summary>
        /// 非同期処理を待ち、例外はハンドラに渡す
        /// </summary>
        public static async Task Catch(Func<Task> exec, Action<ExceptionType, Exception> handler = null)
        {
            try
            {
                await exec();
            }
            catch (Exception e)
            {
                handler?.Invoke(GetExceptionType(e), e);
            }
        }

        /// <summary>
        /// 非同期処理を待ち、例外は非同期ハンドラに渡し、最後に終了処理を実行する
        /// </summary>
        public static async Task CatchAsync(Func<Task> exec, Func<ExceptionType, Exception, Task> handler = null, Action finalizer = null)
        {
            try
            {
                await exec();
            }
            catch (Exception e)
            {
                if (handler != null)
                {
                    await handler(GetExceptionType(e), e);
                }
            }
            finally
            {
                // The finalizer runs after success, after a handled failure, and also when the
                // handler itself throws.
                finalizer?.Invoke();
            }
        }

        /// <summary>
        /// 例外から種別を求める
        /// </summary>
        private static ExceptionType GetExceptionType(Exception e)
        {
            switch (e)
            {
                case OperationCanceledException _:
                    return ExceptionType.Cancel;
                // FileNotFoundException derives from IOException, so it must be checked before the
                // IOException case or it would be reported as FileIO. OperationCanceledException
                // also matches TaskCanceledException.
                case FileNotFoundException _:
                    return ExceptionType.FileNotFound;
                case IOException _:
                    return ExceptionType.FileIO;
                default:
                    return ExceptionType.General;
            }
        }
    }
}
