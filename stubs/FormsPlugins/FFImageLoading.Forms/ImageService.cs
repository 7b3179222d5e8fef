// Stand-in for FFImageLoading.ImageService (FFImageLoading package): the image cache, the pause switch and
// the load builders the app calls. One in-memory cache keyed by the cache key stands for both the
// memory and the disk cache.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using FFImageLoading.Cache;
using FFImageLoading.Work;
using SkiaSharp;

namespace FFImageLoading
{
    public class ImageService
    {
        // Least recently used entries go first once the cached images pass this size.
        private const long MaxCacheBytes = 64L * 1024 * 1024;

        private static readonly HttpClient _httpClient = new HttpClient();

        private readonly object _lock = new object();
        /// <summary>
        /// This one cache holds raw image bytes, is bounded by the fixed MaxCacheBytes and is lost
        /// when the process ends. The real service keeps decoded images in a memory cache, sized
        /// from the device's memory by default, and raw files in a disk cache that outlasts the
        /// app.
        /// </summary>
        private readonly Dictionary<string, LinkedListNode<KeyValuePair<string, byte[]>>> _entries =
            new Dictionary<string, LinkedListNode<KeyValuePair<string, byte[]>>>();
        private readonly LinkedList<KeyValuePair<string, byte[]>> _recentFirst = new LinkedList<KeyValuePair<string, byte[]>>();
        private long _cachedBytes;
        private TaskCompletionSource<bool> _resumed;

        public static ImageService Instance { get; } = new ImageService();

        /// <summary>
        /// The cacheType argument is ignored and every entry is dropped. The real service clears
        /// only the memory cache, the disk cache or both, as cacheType asks.
        /// </summary>
        public Task InvalidateCacheAsync(CacheType cacheType)
        {
            lock (_lock)
            {
                _entries.Clear();
                _recentFirst.Clear();
                _cachedBytes = 0;
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// cacheType is ignored here as well: the key's entry leaves the single cache whichever
        /// cache was named.
        /// </summary>
        public Task InvalidateCacheEntryAsync(string key, CacheType cacheType)
        {
            lock (_lock)
            {
                if (key != null && _entries.TryGetValue(key, out var node))
                {
                    _entries.Remove(key);
                    _recentFirst.Remove(node);
                    _cachedBytes -= node.Value.Value.Length;
                }
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// While paused, loads that have not started wait until the work is resumed.
        /// </summary>
        public void SetPauseWork(bool pauseWork)
        {
            lock (_lock)
            {
                if (pauseWork && _resumed == null)
                {
                    _resumed = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
                }
                else if (!pauseWork && _resumed != null)
                {
                    _resumed.SetResult(true);
                    _resumed = null;
                }
            }
        }

        public TaskParameter LoadStream(Func<CancellationToken, Task<Stream>> stream)
        {
            return new TaskParameter(stream, null, null);
        }

        public TaskParameter LoadUrl(string url)
        {
            return new TaskParameter(null, url, null);
        }

        public TaskParameter LoadCompiledResource(string resourceName)
        {
            return new TaskParameter(null, null, resourceName);
        }

        /// <summary>
        /// Loads the image a stream or URL parameter names, through the cache and with its retries,
        /// for the platform part that shows it. On failure the parameter's Error action gets the
        /// exception and the result is null. Compiled resources are the platform's to resolve.
        /// </summary>
        public async Task<byte[]> LoadDataAsync(TaskParameter parameters, CancellationToken token = default)
        {
            if (parameters.CompiledResourceName != null)
            {
                throw new NotSupportedException("Compiled resources are resolved by the platform part.");
            }
            var open = parameters.Stream ?? (t => OpenUrlAsync(parameters.Url, t));
            try
            {
                return await LoadAsync(parameters.CustomCacheKey ?? parameters.Url, open,
                    parameters.RetryCount, parameters.RetryDelayInMs, token).ConfigureAwait(false);
            }
            catch (Exception e) when (!token.IsCancellationRequested)
            {
                parameters.OnError?.Invoke(e);
                return null;
            }
        }

        /// <summary>
        /// Returns the cached image for the key, or reads the image, checks that it decodes and
        /// caches it under the key (a null key caches nothing).
        /// </summary>
        internal async Task<byte[]> LoadAsync(string key, Func<CancellationToken, Task<Stream>> open,
            int retryCount, int retryDelayInMs, CancellationToken token)
        {
            if (key != null && TryGetCached(key, out var cached))
            {
                return cached;
            }
            for (int attempt = 0; ; attempt++)
            {
                await WaitWhilePausedAsync(token).ConfigureAwait(false);
                try
                {
                    var data = await ReadImageAsync(open, token).ConfigureAwait(false);
                    if (key != null)
                    {
                        AddToCache(key, data);
                    }
                    return data;
                }
                catch (Exception) when (attempt < retryCount && !token.IsCancellationRequested)
                {
                    await Task.Delay(retryDelayInMs, token).ConfigureAwait(false);
                }
            }
        }

        internal static async Task<Stream> OpenUrlAsync(string url, CancellationToken token)
        {
            var uri = new Uri(url, UriKind.RelativeOrAbsolute);
            if (!uri.IsAbsoluteUri || uri.IsFile)
            {
                return File.OpenRead(uri.IsAbsoluteUri ? uri.LocalPath : url);
            }
            var response = await _httpClient.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead, token).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsStreamAsync().ConfigureAwait(false);
        }

        private static async Task<byte[]> ReadImageAsync(Func<CancellationToken, Task<Stream>> open, CancellationToken token)
        {
            using (var stream = await open(token).ConfigureAwait(false))
            {
                if (stream == null)
                {
                    throw new InvalidOperationException("The image source gave no stream.");
                }
                var buffer = new MemoryStream();
                await stream.CopyToAsync(buffer, 81920, token).ConfigureAwait(false);
                var data = buffer.ToArray();
                using (var skData = SKData.CreateCopy(data))
                using (var codec = SKCodec.Create(skData))
                {
                    if (codec == null)
                    {
                        throw new InvalidDataException("The image data can't be decoded.");
                    }
                }
                return data;
            }
        }

        private async Task WaitWhilePausedAsync(CancellationToken token)
        {
            Task resumed;
            lock (_lock)
            {
                resumed = _resumed?.Task;
            }
            if (resumed != null)
            {
                var cancelled = Task.Delay(Timeout.Infinite, token);
                await (await Task.WhenAny(resumed, cancelled).ConfigureAwait(false)).ConfigureAwait(false);
            }
        }

        private bool TryGetCached(string key, out byte[] data)
        {
            lock (_lock)
            {
                if (_entries.TryGetValue(key, out var node))
                {
                    _recentFirst.Remove(node);
                    _recentFirst.AddFirst(node);
                    data = node.Value.Value;
                    return true;
                }
            }
            data = null;
            return false;
        }

        private void AddToCache(string key, byte[] data)
        {
            lock (_lock)
            {
                if (_entries.TryGetValue(key, out var old))
                {
                    _recentFirst.Remove(old);
                    _cachedBytes -= old.Value.Value.Length;
                }
                var node = _recentFirst.AddFirst(new KeyValuePair<string, byte[]>(key, data));
                _entries[key] = node;
                _cachedBytes += data.Length;
                while (_cachedBytes > MaxCacheBytes && _recentFirst.Count > 1)
                {
                    var last = _recentFirst.Last;
                    _recentFirst.RemoveLast();
                    _entries.Remove(last.Value.Key);
                    _cachedBytes -= last.Value.Value.Length;
                }
            }
        }
    }
}
