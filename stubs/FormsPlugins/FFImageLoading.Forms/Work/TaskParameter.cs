// Stand-in for FFImageLoading.Work.TaskParameter (FFImageLoading package): the load builder with the
// settings the app calls. It records them; the platform part shows the image (see ImageService.LoadDataAsync).
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace FFImageLoading.Work
{
    public class TaskParameter
    {
        internal TaskParameter(Func<CancellationToken, Task<Stream>> stream, string url, string compiledResourceName)
        {
            Stream = stream;
            Url = url;
            CompiledResourceName = compiledResourceName;
        }

        /// <summary>Set for ImageService.LoadStream.</summary>
        public Func<CancellationToken, Task<Stream>> Stream { get; }

        /// <summary>Set for ImageService.LoadUrl.</summary>
        public string Url { get; }

        /// <summary>Set for ImageService.LoadCompiledResource.</summary>
        public string CompiledResourceName { get; }

        public int RetryCount { get; private set; }

        public int RetryDelayInMs { get; private set; }

        public Action<Exception> OnError { get; private set; }

        public string CustomCacheKey { get; private set; }

        /// <summary>Target width and height; 0 for one of them keeps the aspect ratio.</summary>
        public Tuple<int, int> DownSampleSize { get; private set; }

        public bool? AllowUpscale { get; private set; }

        /// <summary>Set by the platform part's LoadingPlaceholder.</summary>
        public string LoadingPlaceholderPath { get; set; }

        /// <summary>Set by the platform part's ErrorPlaceholder.</summary>
        public string ErrorPlaceholderPath { get; set; }

        public TaskParameter Retry(int retryCount = 0, int millisecondDelay = 0)
        {
            RetryCount = retryCount;
            RetryDelayInMs = millisecondDelay;
            return this;
        }

        public TaskParameter Error(Action<Exception> action)
        {
            OnError = action;
            return this;
        }

        public TaskParameter CacheKey(string key)
        {
            CustomCacheKey = key;
            return this;
        }

        public TaskParameter DownSample(int width = 0, int height = 0, bool? allowUpscale = null)
        {
            DownSampleSize = Tuple.Create(width, height);
            AllowUpscale = allowUpscale;
            return this;
        }
    }
}
