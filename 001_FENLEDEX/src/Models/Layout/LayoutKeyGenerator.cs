/*
 * Builds string cache keys for rendered layout page images and remembers every key it hands out so
 * FFImageLoading's caches can be purged. MakeKey joins an optional prefix, the page index, a token
 * tied to the last Update call, a short form of the print attributes, each image's matrix and
 * color adjustment, and render options. Update replaces the token so later keys differ from
 * earlier ones. It then removes each remembered key from the image service's memory and disk
 * caches.
 */
using FFImageLoading;
using FFImageLoading.Cache;
using FENLEDEX.Library.Layout;
using FENLEDEX.Library.PrintCapabilities;
using System;
using System.Collections.Generic;

namespace FENLEDEX.Models.Layout
{
    public class LayoutKeyGenerator
    {
        public const string PreviewPrefix = "Preview";

        private string _prefix;
        /// <summary>
        /// Replaced by each Update, and its hash code goes into every key. It is null until the
        /// first Update, so keys carry 0 in that slot until then.
        /// </summary>
        private object _data;
        private HashSet<string> _cacheKeys = new HashSet<string>();

        public LayoutKeyGenerator()
        {
        }

        public LayoutKeyGenerator(string prefix)
        {
            _prefix = prefix;
        }

        // キャッシュキー生成のデータを変えてキャッシュを無効にする
        public void Update()
        {
            _data = new object();

            // キャッシュの全クリア
            var cacheKeys = new HashSet<string>(_cacheKeys);
            _cacheKeys.Clear();

            foreach (var key in cacheKeys)
            {
                // The returned tasks are not awaited, so Update can return before the entries are
                // actually removed.
                ImageService.Instance.InvalidateCacheEntryAsync(key, CacheType.Memory);
            }

            foreach (var key in cacheKeys)
            {
                ImageService.Instance.InvalidateCacheEntryAsync(key, CacheType.Disk);
            }
        }

        public string MakeKey(LayoutRenderer renderer, int pageIndex, LayoutPage page, IReadOnlyDictionary<AttributeKey, string> attributes)
        {
            var builder = new System.Text.StringBuilder();

            if (_prefix != null)
            {
                builder.Append(_prefix ?? "");
                builder.Append(":");
            }

            var printAttributes = new Library.Layout.PrintAttributes(attributes, Library.Constants.PrinterTypeConstans.PrinterType.F);
            var attributesString = printAttributes.ToShortString();

            // With prefix "Preview", page index 2 and no Update yet, the key so far reads
            // "Preview:2,0," followed by the attribute string.
            builder.Append(pageIndex);
            builder.Append(",");
            builder.Append(_data?.GetHashCode() ?? 0);
            builder.Append(",");
            builder.Append(attributesString ?? "");

            // 各画像の変換行列と色調整設定をキーに含める
            if (page != null && page.ImageForms != null)
            {
                for (int i = 0; i < page.ImageForms.Count; i++)
                {
                    builder.Append(",");
                    builder.Append(page.ImageForms[i]?.Matrix?.ToString() ?? "");
                    builder.Append(page.ImageForms[i]?.ColorAdjustSettings?.ToString() ?? "");
                }
            }

            // レンダリング設定

            if (renderer != null && renderer.RenderOption != null)
            {
                builder.Append(",");
                // Appends 1 when the render page type is P and 0 otherwise, followed by the page
                // size limit as "[width,height]".
                builder.Append(renderer.RenderOption.RenderPageType == RenderPageType.P ? 1 : 0);

                builder.Append(",[");
                builder.Append(renderer.RenderOption.PageLimitSize.Width);
                builder.Append(",");
                builder.Append(renderer.RenderOption.PageLimitSize.Height);
                builder.Append("]");
            }

            // 生成したキーを全て覚えておく
            var result = builder.ToString();
            // Each generated key is kept until the next Update. Identical keys are stored once
            // because this is a set.
            _cacheKeys.Add(result);

            return result;
        }
    }
}
