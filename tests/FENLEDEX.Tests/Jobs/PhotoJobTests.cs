using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using FENLEDEX.Android.Models.Photo;
using FENLEDEX.Common;
using FENLEDEX.Resources.Localize;
using FENLEDEX.Tests.AppTests;
using FENLEDEX.ViewModels.Pages;
using FENLEDEX.Views.Controls.GridView;
using SkiaSharp;
using Xamarin.Forms;
using Xunit;

namespace FENLEDEX.Tests.Jobs
{
    /// <summary>
    /// The photo jobs, each from the start on the phone host (its own process): photos of the
    /// phone's photos folder, photos of the web service (stubs/Servers) after its terms and sign-in, and a
    /// picture shared in from another app; each ends on the layout preview.
    /// </summary>
    public class PhotoJobTests
    {
        /// <summary>No printer answers there: choosing photos needs none, and no other test's printer is disturbed.</summary>
        private const string NoPrinter = "127.0.9.1";

        [Fact]
        public void LocalPhotosAreSortedCheckedAndReachTheLayoutPreview()
        {
            using (var phone = new PhoneProcess(NoPrinter, prepare: data =>
            {
                AfterFirstLaunch(data);
                for (var i = 0; i < 11; i++)
                {
                    Picture(Path.Combine(data, "sdcard", "Pictures", "Trip", "trip" + i + ".jpg"), 1600, 1200, i);
                }
                Picture(Path.Combine(data, "sdcard", "Pictures", "Tiny", "tiny.jpg"), 60, 40, 20);
            }))
            {
                phone.Do("tap Square single");
                phone.Do("tap OK");
                Assert.Contains("page PhotoLocationSelectPage", phone.Screen);
                phone.Do("tap " + LocalizeStrings.gl_PhotoLocation_Local);
                Assert.Contains("Label \"Trip\"", phone.Screen);

                // A picture too small for the paper is refused with its message.
                phone.Do("tap Tiny");
                phone.Do("tap Item 0");
                Assert.Contains(LocalizeStrings.ms_Invalid_Photos, phone.Screen);
                phone.Do("tap OK");
                Assert.Contains(string.Format(LocalizeStrings.gl_SelectPhoto_Count, 0), phone.Screen);
                phone.Do("back");

                // The sort order chosen in the menu is kept for the next visit.
                phone.Do("tap Trip");
                phone.Do("tap " + LocalizeStrings.gl_SelectPhoto_SortOrder_New);
                phone.Do("tap " + LocalizeStrings.gl_SelectPhoto_SortOrder_Old);
                phone.Do("back");
                phone.Do("tap Trip");
                Assert.Contains("Label \"" + LocalizeStrings.gl_SelectPhoto_SortOrder_Old + "\"", phone.Screen);
                Assert.Contains("\"SelectPhotoSortOrder\": \"Old\"", File.ReadAllText(Path.Combine(phone.Data, "data", "shared_prefs", "Default.json")));

                // Up to the layout's limit (10 for the QX10 single layout), then the limit's message.
                for (var i = 0; i < 10; i++)
                {
                    phone.Do("tap Item " + i);
                }
                Assert.Contains(string.Format(LocalizeStrings.gl_SelectPhoto_Count, 10), phone.Screen);
                phone.Do("tap Item 10");
                Assert.Contains(string.Format(LocalizeStrings.ms_Max_Count_Photos, 10), phone.Screen);
                phone.Do("tap OK");

                phone.Do("tap ctl_photoSelect_ok");
                phone.WaitFor(new[] { "page LayoutPreviewPage" }, 30);
                Assert.DoesNotContain("dialog", phone.Screen);
                Assert.Empty(phone.Errors());
            }
        }

        [Fact]
        public async Task CloudPhotosAfterTermsAndSignInAreDownloadedIntoTheLayoutPreviewAndLogoutSignsOut()
        {
            using (var servers = new FirmwareInfoJobTests.Servers(8191))
            using (var phone = new PhoneProcess(NoPrinter, servers.Address, AfterFirstLaunch))
            {
                var served = new[] { "beach.jpg", "hill.jpg" }.Select((name, i) => Picture(Path.Combine(servers.Folder, "photos", "Holiday", name), 1600, 1200, i)).ToList();

                phone.Do("tap Square single");
                phone.Do("tap OK");
                phone.Do("tap " + LocalizeStrings.gl_PhotoLocation_Use_WebService);
                // The services are fetched behind a progress dialog.
                phone.WaitFor(new[] { "Photo service 0009" }, 15);
                phone.Do("tap Photo service 0009");
                Assert.Contains("page EulaPage \"" + LocalizeStrings.gl_WebService_Terms_Title + "\"", phone.Screen);
                phone.Do("tap ctl_eula_agree");

                // The browser shows the sign-in page, which sends the app its callback link.
                var signIn = Regex.Match(phone.Screen, @"other app on top: browser: .* dat=(\S+/auth/signin\S*)").Groups[1].Value;
                Assert.NotEmpty(signIn);
                using (var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
                {
                    var callback = (await http.GetAsync(signIn)).Headers.Location;
                    Assert.Equal("canonicspl", callback.Scheme);
                    phone.Do("open " + callback);
                }
                phone.WaitFor(new[] { "page PhotoAlbumSelectPage" }, 20);
                phone.Do("tap Holiday");
                phone.WaitFor(new[] { "page PhotoSelectPage" }, 20);
                phone.Do("tap Item 0");
                phone.Do("tap Item 1");
                Assert.Contains(string.Format(LocalizeStrings.gl_SelectPhoto_Count, 2), phone.Screen);
                phone.Do("tap ctl_photoSelect_ok");
                phone.WaitFor(new[] { "page LayoutPreviewPage" }, 30);
                Assert.DoesNotContain("dialog", phone.Screen);
                var downloaded = Directory.GetFiles(Path.Combine(phone.Data, "data", "files", "Documents", ".CloudLink", "Images"));
                Assert.Equal(served.Select(File.ReadAllBytes).Select(Convert.ToBase64String).OrderBy(b => b),
                    downloaded.Select(File.ReadAllBytes).Select(Convert.ToBase64String).OrderBy(b => b));

                // Logout from the Information menu signs the app out of the service.
                phone.Do("tap imageViewHome");
                Assert.Contains("page HomePage", phone.Screen);
                phone.Do("tap imageViewRightIcon");
                phone.Do("tap " + LocalizeStrings.gl_Menu_WebService_Logout);
                phone.Do("tap " + LocalizeStrings.gl_OK);
                Assert.Contains("/auth/signout?sid=0009", phone.Screen);
                Assert.Contains("DELETE " + servers.Address.Substring("http://".Length) + "/api/services/0009/login -> 200", servers.Log);
                Assert.Empty(phone.Errors());
            }
        }

        [Fact]
        public void SharedPictureOpensTheLayoutPreview()
        {
            using (var phone = new PhoneProcess(NoPrinter, prepare: AfterFirstLaunch))
            {
                var received = Path.Combine(phone.Data, "data", "files", "Documents", ".OpenFromOtherApp", "ReceivedImage.jpg");

                // A file that only claims to be a picture is refused, and its copy is not kept.
                var notPicture = Path.Combine(phone.Data, "note.jpg");
                File.WriteAllText(notPicture, "not a picture");
                phone.Do("share " + notPicture);
                Assert.Contains(LocalizeStrings.ms_Unsupported_Image, phone.Screen);
                Assert.False(File.Exists(received));
                phone.Do("tap " + LocalizeStrings.gl_OK);

                var shared = Picture(Path.Combine(phone.Data, "shared.jpg"), 1200, 1600, 0);
                phone.Do("share " + shared);
                phone.WaitFor(new[] { "page LayoutPreviewPage" }, 30);
                Assert.DoesNotContain("dialog", phone.Screen);
                Assert.Equal(File.ReadAllBytes(shared), File.ReadAllBytes(received));
                Assert.Empty(phone.Errors());
            }
        }

        /// <summary>Writes a JPEG photo of that size, dated by order (later = newer).</summary>
        private static string Picture(string file, int width, int height, int order)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            using (var bitmap = new SKBitmap(width, height))
            {
                bitmap.Erase(new SKColor((byte)(order * 20), 120, 200));
                using (var stream = File.Create(file))
                {
                    bitmap.Encode(stream, SKEncodedImageFormat.Jpeg, 90);
                }
            }
            File.SetLastWriteTimeUtc(file, new DateTime(2024, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMinutes(order));
            return file;
        }

        /// <summary>What the app keeps after a first launch with a QX10 (licence, survey, introduction done, the
        /// single layout's tips dismissed), so it starts on Home.</summary>
        private static void AfterFirstLaunch(string data)
        {
            var prefs = Path.Combine(data, "data", "shared_prefs");
            Directory.CreateDirectory(prefs);
            File.WriteAllText(Path.Combine(prefs, "Default.json"),
                "{ \"RecentDisplayEulaVersion\": \"1\", \"AnalyticsAgreement\": \"Agree\", \"RecentLaunchVersion\": \"" + Xamarin.Essentials.AppInfo.VersionString + "\", " +
                "\"RecentDisplaySurveyVersion\": \"1\", \"PrinterType\": \"QX10\", " + PrintJobTests.TipsOff + " }");
        }
    }

    /// <summary>Rules the photo jobs rest on, in the started app.</summary>
    [Collection("App")]
    public class PhotoRuleTests
    {
        /// <summary>The zoom panel of the photo page shows the picture the page puts in PreviewInfo, with its
        /// pixel size, and closes when PreviewInfo is cleared.</summary>
        [Fact]
        public async Task ZoomPanelFollowsThePagesPreviewInfo()
        {
            await AppFixture.OnMain(async () =>
            {
                var model = new PhotoSelectViewModel();
                var view = new PreviewView { IsDisplayPixelLabel = true, IsVisible = false, BindingContext = model };
                var photo = new Photo { Id = "p", Width = 1600, Height = 1200 };

                model.PreviewInfo = new GridPreviewInfo(photo, LocalizeStrings.gl_Close, null, false);
                for (var i = 0; i < 50 && !view.IsVisible; i++)
                {
                    await Task.Delay(100);
                }
                Assert.True(view.IsVisible);
                var labels = ((Grid)view.Content).Children.OfType<Label>();
                Assert.Contains(string.Format(LocalizeStrings.gl_SelectPhoto_Image_Size, 1600, 1200), labels.Select(l => l.Text));

                model.PreviewInfo = null;
                Assert.False(view.IsVisible);
            });
        }
    }
}
