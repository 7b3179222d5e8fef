/*
 * Reads an embedded JSON resource listing overcoat image sizes and serves them by paper type and
 * borderless setting. The singleton's first Get call deserializes the file into OvercoatImage
 * records and indexes them in a two-level dictionary, first by PaperType and then by Borderless.
 * Later calls answer from that dictionary without reading the resource again. Each OvercoatImage
 * gets its paper type from a string keyword in the JSON and turns a stored boolean into the
 * Borderless enum.
 */
using FENLEDEX.Library.Common;
using FENLEDEX.Library.PrintCapabilities;
using System;
using System.Drawing;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Text;

namespace FENLEDEX.Models.Overcoat
{

    [DataContract]
    public class OvercoatImage
    {
        /// <summary>
        /// Filled by the data contract serializer from the "borderless" JSON field, and false when
        /// the field is absent.
        /// </summary>
        [DataMember(Name = "borderless")]
        private bool _borderless;

        public PaperType PaperType { get; private set; }

        public Borderless Borderless
        {
            get
            {
                return _borderless ? Borderless.ON : Borderless.OFF;
            }
        }

        [DataMember(Name = "overcoat_image_size")]
        public Size ImageSize { get; private set; }

        public OvercoatImage()
        {
            _borderless = false;
        }

        /// <summary>
        /// The text starts with a ", " separator, and ImageSize is written as "(width, height)".
        /// </summary>
        public override string ToString()
        {
            Func<Size, string> size2str = (s) => string.Format("({0}, {1})", s.Width, s.Height);
            var builder = new StringBuilder();
            builder.Append(string.Format(", {0}={1}", nameof(this.PaperType), this.PaperType));
            builder.Append(string.Format(", {0}={1}", nameof(this.Borderless), this.Borderless));
            builder.Append(", ImageSize=" + size2str(this.ImageSize));
            return builder.ToString();
        }

        #region Internal data member
        /// <summary>
        /// Private bridge between the JSON string and the PaperType enum. Enum.Parse needs the
        /// exact enum member name and throws on any other text, so an unknown paper type in the
        /// resource makes deserialization fail.
        /// </summary>
        [DataMember(Name = "paper_type")]
        private string PaperTypeKeyword
        {
            get { return this.PaperType.ToString(); }
            set { this.PaperType = (PaperType)Enum.Parse(typeof(PaperType), value); }
        }
        #endregion

    }

    public class OvercoatImageSizeGetterService
    {
        private static OvercoatImageSizeGetterService _instance;
        private static object _instanceCreateLocker = new object();

        [DataContract]
        private class OvercoatImageFile
        {
            [DataMember(Name = "overcoat_images")]
            public OvercoatImage[] OvercoatImages { get; set; }
        }

        private OvercoatImageSizeGetterService()
        {
        }

        public static OvercoatImageSizeGetterService Instance
        {
            get
            {
                // The lock makes sure concurrent first callers share a single instance.
                lock (_instanceCreateLocker)
                {
                    if (_instance == null)
                    {
                        _instance = new OvercoatImageSizeGetterService();
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Built on the first call to Get and kept for the lifetime of the singleton.
        /// </summary>
        private System.Collections.Generic.Dictionary<PaperType, System.Collections.Generic.Dictionary<Borderless, OvercoatImage>> _overcoatImages;
        public OvercoatImage Get(PaperType paperType, Borderless borderless)
        {
            if (_overcoatImages == null)
            {
                string resoucePath = "FENLEDEX.Resources.Overcoat.CP.overcoat_image_size.json";
                var containerFile = JSonUtils.DeserializeFromResourceFile<OvercoatImageFile>(Assembly.GetExecutingAssembly(), resoucePath);

                _overcoatImages = new System.Collections.Generic.Dictionary<PaperType, System.Collections.Generic.Dictionary<Borderless, OvercoatImage>>();
                foreach (var image in containerFile.OvercoatImages)
                {
                    if (_overcoatImages.ContainsKey(image.PaperType))
                    {
                        // Dictionary.Add throws if two records share the same paper type and
                        // borderless value, so each pair must appear only once in the resource.
                        _overcoatImages[image.PaperType].Add(image.Borderless, image);
                    }
                    else
                    {
                        var borderless2overcoatImage = new System.Collections.Generic.Dictionary<Borderless, OvercoatImage>() { { image.Borderless, image } };
                        _overcoatImages.Add(image.PaperType, borderless2overcoatImage);
                    }
                }
            }
            OvercoatImage overcoatImage = null;
            // An unknown paper type returns null. A known paper type with no entry for the
            // requested borderless value makes the indexer throw KeyNotFoundException.
            if (_overcoatImages.ContainsKey(paperType)) {
                overcoatImage = _overcoatImages[paperType][borderless];
            }
            return overcoatImage;
        }
    }
}
