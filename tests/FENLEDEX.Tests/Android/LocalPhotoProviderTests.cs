using System;
using System.IO;
using System.Linq;
using FENLEDEX.Android.Models.Photo;
using SkiaSharp;
using Xunit;

namespace FENLEDEX.Tests.Android
{
    [Collection("Phone")]
    public class LocalPhotoProviderTests
    {
        /// <summary>
        /// The photo picker's local albums: one per folder of the photos folder, in the order of their
        /// newest picture; an album lists only its own pictures (not a subfolder's), newest first, with
        /// their sizes and type. Both the file-path (API 28) and relative-path (API 29) reading.
        /// </summary>
        [Theory]
        [InlineData(28)]
        [InlineData(29)]
        public void ListsAlbumsAndTheirPicturesNewestFirst(int sdkInt)
        {
            using (var phone = new PhoneRoot(sdkInt))
            {
                Jpeg(phone.Sdcard("Pictures", "Trips", "a.jpg"), 64, 48, 1000);
                Jpeg(phone.Sdcard("Pictures", "Trips", "Day2", "d.jpg"), 40, 40, 2000);
                Jpeg(phone.Sdcard("Pictures", "Trips", "b.jpg"), 48, 64, 3000);
                Jpeg(phone.Sdcard("Pictures", "Party", "c.jpg"), 80, 60, 4000);

                var provider = new LocalPhotoProvider();
                var albums = provider.EnumAlbums().ToList();
                Assert.Equal(new[] { "Party", "Trips", "Day2" }, albums.Select(a => a.DisplayTitle));

                var trips = provider.Query(albums[1].Id).ToList();
                Assert.Equal(new[] { (48, 64), (64, 48) }, trips.Select(p => (p.Width, p.Height)));
                Assert.All(trips, p => Assert.Equal("image/jpeg", p.MimeType));
                Assert.Single(provider.Query(albums[2].Id));
            }
        }

        private static void Jpeg(string path, int width, int height, long unixSeconds)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var bitmap = new SKBitmap(width, height))
            {
                bitmap.Erase(SKColors.SkyBlue);
                using (var data = bitmap.Encode(SKEncodedImageFormat.Jpeg, 90))
                {
                    File.WriteAllBytes(path, data.ToArray());
                }
            }
            File.SetLastWriteTimeUtc(path, DateTimeOffset.FromUnixTimeSeconds(unixSeconds).UtcDateTime);
        }
    }
}
