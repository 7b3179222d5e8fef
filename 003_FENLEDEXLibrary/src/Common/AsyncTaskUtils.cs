/*
 * Runs delegates on the thread pool through Task.Factory.StartNew and gives each run its own
 * CancellationTokenSource. That source is kept in _tokenSources while the task is alive, so
 * CancelTask can signal every run at once. An optional outside token is linked in by registering
 * the source's Cancel on it. However the task ends, a continuation removes and disposes the source
 * and that registration.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using FENLEDEX.Library.Log;

namespace FENLEDEX.Library.Common
{
    public class AsyncTaskUtils<T>
    {
        public AsyncTaskUtils()
        {
        }

        public async Task<T> RunTaskAsync(System.Func<CancellationToken, T> cancellableDelegate)
        {
            // The one-argument delegate is wrapped to ignore the state object, and no outside
            // token is linked.
            return await RunTask((_, cancelToken) => cancellableDelegate(cancelToken), null, CancellationToken.None).ConfigureAwait(false);
        }

        public async Task<T> RunTaskAsync(System.Func<object, CancellationToken, T> cancellableDelegate, object param)
        {
            return await RunTask(cancellableDelegate, param, CancellationToken.None).ConfigureAwait(false);
        }

        public Task<T> RunTask(System.Func<object, CancellationToken, T> cancellableDelegate, object param, CancellationToken optionToken)
        {
            var tokenSource = new CancellationTokenSource();
            var reg = optionToken.Register(tokenSource.Cancel);

            lock (_tokenSources)
            {
                _tokenSources.Add(tokenSource);
            }
            var token = tokenSource.Token;
            // Because the token goes to StartNew, a run cancelled before it starts never calls the
            // delegate. Once it is running, the delegate must check the token itself.
            var task = Task.Factory.StartNew(input =>
                cancellableDelegate(input, token),param, token);
            
            // Cleanup runs however the task ends. Adding, removing and CancelTask lock the list.
            task.ContinueWith((__, input) =>
            {
                var tuple = input as System.Tuple<CancellationTokenSource, CancellationTokenRegistration>;
                if (tuple != null)
                {
                    lock (_tokenSources)
                    {
                        _tokenSources.Remove(tuple.Item1);
                    }
                    tuple.Item2.Dispose();
                    tuple.Item1.Dispose();
                }
            }, System.Tuple.Create(tokenSource, reg)).ConfigureAwait(false);

            return task;
        }

        public void CancelTask()
        {
            // A source is removed from the list under this same lock before it is disposed, so
            // this loop never cancels a disposed source. Finished runs are no longer counted.
            lock (_tokenSources)
            {
                DebugLog.Info(this,"Cancel Task Count=" + _tokenSources.Count);
                foreach (var source in _tokenSources)
                {
                    source.Cancel();
                }
            }
        }

        private readonly List<CancellationTokenSource> _tokenSources = new List<CancellationTokenSource>();
    }
}
