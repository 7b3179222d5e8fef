/*
 * Turns a bound string or stream into an ImageSource. Strings that start with the
 * embedded-resource prefix load as resources on every platform. Other strings load as files,
 * except on Android, where a path that contains a directory separator but is missing from disk is
 * read through FileEx.ReadFile. Streams are copied into memory. Errors are logged, and when no
 * source is built the original value is returned.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace FENLEDEX.Views.Converter
{
    public class ImageSourceConverter : IValueConverter
    {
        private const string FENLEDEXEmbeddedResourcePrefix = "FENLEDEX.Resources";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ImageSource imageSource = null;
            try
            {
                string resourceString = value as string;
                if (!string.IsNullOrEmpty(resourceString))
                {
                    if (Device.RuntimePlatform == Device.Android)
                    {
                        if (resourceString.StartsWith(FENLEDEXEmbeddedResourcePrefix, StringComparison.Ordinal))
                        {
                            imageSource = ImageSource.FromResource(resourceString);
                        }
                        else
                        {
                            // A bare name such as "icon.png", or a path that exists, goes to
                            // FromFile. A path such as "/a/b.png" that is missing from disk is
                            // read through FileEx.ReadFile, which runs each time the image loads.
                            if (!resourceString.Contains(System.IO.Path.DirectorySeparatorChar.ToString()) ||
                                System.IO.File.Exists(resourceString))
                            {
                                imageSource = ImageSource.FromFile(resourceString);
                            }
                            else
                            {
                                imageSource = ImageSource.FromStream(() => Models.FileAccess.FileEx.ReadFile(resourceString));
                            }
                        }
                    }
                    else
                    {
                        if (resourceString.StartsWith(FENLEDEXEmbeddedResourcePrefix, StringComparison.Ordinal))
                        {
                            imageSource = ImageSource.FromResource(resourceString);
                        }
                        else
                        {
                            imageSource = ImageSource.FromFile(resourceString);
                        }
                    }
                }
                else
                {
                    // Reached for null, for an empty string and for values that are not strings.
                    // Only a Stream produces a source here.
                    System.IO.Stream resourceStream = value as System.IO.Stream;
                    if (resourceStream != null)
                    {
                        // The stream is read once here, and every load gets a fresh stream over
                        // those bytes.
                        byte[] resourceBytes;
                        using (System.IO.MemoryStream buffer = new System.IO.MemoryStream())
                        {
                            // Copies from the stream's current position, and this method does not
                            // dispose the caller's stream.
                            resourceStream.CopyTo(buffer);
                            resourceBytes = buffer.ToArray();
                        }
                        imageSource = ImageSource.FromStream(() => new System.IO.MemoryStream(resourceBytes));
                    }
                }
            }
            catch( Exception err )
            {
                // Any exception is logged and swallowed, and control falls through to the return
                // below.
                FENLEDEX.Library.Log.DebugLog.Error(null, err, "");
            }

            // When nothing was built, the binding receives the unconverted value, for example the
            // original string.
            return imageSource ?? value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
