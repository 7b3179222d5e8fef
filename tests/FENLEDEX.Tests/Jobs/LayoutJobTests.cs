using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FENLEDEX.Common.NavigationService;
using FENLEDEX.Library.Layout;
using FENLEDEX.Library.PrintCapabilities;
using FENLEDEX.Models.Layout;
using FENLEDEX.Models.Layout.DecorationItem;
using FENLEDEX.Models.Layout.LayoutSettingItem;
using FENLEDEX.Models.Photo;
using FENLEDEX.Resources.Localize;
using FENLEDEX.Tests.AppTests;
using FENLEDEX.ViewModels.Pages;
using FENLEDEX.Views.Controls;
using Phone;
using SkiaSharp;
using Xamarin.Forms;
using Xunit;
using StubHost = Android.StubHost;

namespace FENLEDEX.Tests.Jobs
{
    /// <summary>
    /// The phone with the app started after its first launch (EULA, survey and introduction done,
    /// a QX10 chosen), on Home: one app for the layout jobs.
    /// </summary>
    public sealed class QX10Phone : IDisposable
    {
        public PhoneHost Phone { get; } = new PhoneHost();

        public string Root { get; } = Path.Combine(Path.GetTempPath(), "fenledex-layout-" + Guid.NewGuid().ToString("N"));

        public QX10Phone()
        {
            // What the app kept after the first launch with a QX10 (the printer itself is not needed to lay out).
            Directory.CreateDirectory(Path.Combine(Root, "data", "shared_prefs"));
            File.WriteAllText(Path.Combine(Root, "data", "shared_prefs", "Default.json"),
                "{ \"RecentDisplayEulaVersion\": \"1\", \"AnalyticsAgreement\": \"Agree\", \"RecentLaunchVersion\": \"" + Xamarin.Essentials.AppInfo.VersionString + "\", " +
                "\"RecentDisplaySurveyVersion\": \"1\", \"PrinterType\": \"QX10\" }");
            PhoneHost.SetAddresses("127.0.0.1", "http://127.0.0.1:9");
            Phone.Start(Root);
            TipsOff();
        }

        /// <summary>Tips off, as after "don't show again" on each layout's tips.</summary>
        public static void TipsOff() =>
            StubHost.Invoke(() => Array.ForEach(new[] { LayoutCategory.Single, LayoutCategory.Nup, LayoutCategory.Bookmark, LayoutCategory.Shuffle,
                LayoutCategory.Combination, LayoutCategory.IdPhoto, LayoutCategory.Seal, LayoutCategory.SquareSingle, LayoutCategory.SquareNup }, TipsList.SetTipsToDisable));

        /// <summary>A 1600 x 1200 photo of one colour (or bottom's below the middle), as the camera app would save it.</summary>
        public string Photo(SKColor color, SKColor? bottom = null)
        {
            var path = Path.Combine(Root, "photo-" + color.ToString().TrimStart('#') + bottom?.ToString().TrimStart('#') + ".jpg");
            using (var bitmap = new SKBitmap(1600, 1200))
            {
                bitmap.Erase(color);
                if (bottom != null)
                {
                    using (var canvas = new SKCanvas(bitmap))
                    {
                        canvas.ClipRect(SKRect.Create(0, 600, 1600, 600));
                        canvas.Clear(bottom.Value);
                    }
                }
                using (var file = File.Create(path))
                {
                    bitmap.Encode(file, SKEncodedImageFormat.Jpeg, 95);
                }
            }
            return path;
        }

        public void Dispose()
        {
            try
            {
                Directory.Delete(Root, true);
            }
            catch (IOException)
            {
            }
        }
    }

    [Collection("Phone")]
    public class LayoutJobTests : IClassFixture<QX10Phone>
    {
        private static readonly SKColor Orange = new SKColor(255, 128, 0);
        private readonly QX10Phone _phone;

        public LayoutJobTests(QX10Phone phone)
        {
            _phone = phone;
            BackToHome();
        }

        private PhoneHost Phone => _phone.Phone;

        /// <summary>Reads a value on the phone's main thread.</summary>
        internal static T OnMain<T>(Func<T> read)
        {
            T value = default(T);
            StubHost.Invoke(() => value = read());
            return value;
        }

        private static object CurrentViewModel => OnMain(() => NavigationService.Instance.CurrentPage?.BindingContext);

        /// <summary>Lets the app run until the screen shows text (pages load their lists off the main thread).</summary>
        private string WaitFor(string text)
        {
            var end = DateTime.UtcNow.AddSeconds(15);
            string screen;
            while (!(screen = Phone.Screen()).Contains(text) && DateTime.UtcNow < end)
            {
                Phone.Wait(0.2);
            }
            return screen;
        }

        /// <summary>Back (or Yes, else the first button of a dialog) until Home shows with nothing over it.</summary>
        private void BackToHome()
        {
            for (var i = 0; i < 8; i++)
            {
                var screen = Phone.Screen();
                var dialog = screen.IndexOf("\ndialog", StringComparison.Ordinal);
                if (dialog < 0 && screen.Contains("page HomePage"))
                {
                    return;
                }
                if (dialog >= 0)
                {
                    var button = screen.IndexOf("Button \"", dialog, StringComparison.Ordinal) + 8;
                    Phone.Tap(screen.Contains("Button \"Yes\"") ? "Yes" : screen.Substring(button, screen.IndexOf('"', button) - button));
                }
                else
                {
                    Phone.Back();
                }
            }
        }

        private LayoutPreviewViewModel SharePhoto(SKColor color) => SharePhoto(_phone.Photo(color));

        private LayoutPreviewViewModel SharePhoto(string picture)
        {
            Phone.Share(picture);
            var screen = WaitFor("page LayoutPreviewPage");
            Assert.Contains("page LayoutPreviewPage", screen);
            Assert.DoesNotContain("An unknown error occurred.", screen);
            var vm = Assert.IsType<LayoutPreviewViewModel>(CurrentViewModel);
            // The pages are laid out off the main thread after the page shows.
            var end = DateTime.UtcNow.AddSeconds(15);
            while (!OnMain(() => vm.LayoutPreviewPageList.Items.Count == 1 && vm.LayoutPreviewPageList.Items[0].PreviewSource != null && vm.PaintSettingDataSource.PaintItem != null)
                && DateTime.UtcNow < end)
            {
                Phone.Wait(0.2);
            }
            return vm;
        }

        private static SKBitmap Decode(Stream stream)
        {
            using (stream)
            {
                return SKBitmap.Decode(stream);
            }
        }

        private static double Share(SKBitmap bitmap, Func<SKColor, bool> test)
        {
            var hits = 0;
            for (var y = 0; y < bitmap.Height; y += 4)
            {
                for (var x = 0; x < bitmap.Width; x += 4)
                {
                    hits += test(bitmap.GetPixel(x, y)) ? 1 : 0;
                }
            }
            return hits / (double)(((bitmap.Height + 3) / 4) * ((bitmap.Width + 3) / 4));
        }

        private static T Decoration<T>(LayoutPreviewViewModel vm) =>
            OnMain(() => vm.LayoutPreviewPageList.CurrentLayoutPreview.DecorationItems.OfType<T>().SingleOrDefault());

        /// <summary>The first page as it is printed (with its decorations).</summary>
        private static SKBitmap Printed(LayoutPreviewViewModel vm)
        {
            SKBitmap page = null;
            vm.RenderImageAsync((stream, token, attributes) => page = page ?? SKBitmap.Decode(stream)).Wait();
            return page;
        }

        private static bool IsOrange(SKColor c) => c.Red > 230 && Math.Abs(c.Green - 128) < 30 && c.Blue < 40;

        [Fact]
        public void TileOpensPaperSettingsAndTheChoiceIsKeptForTheNextVisit()
        {
            // A tile is not opened while the list is dragged.
            var scroll = OnMain(() => NavigationService.Instance.CurrentPage.FindByName<ScrollViewEx>("HomeScrollView"));
            StubHost.Invoke(scroll.DraggingStartedEvent);
            Phone.Tap("Square single");
            Assert.Contains("page HomePage", Phone.Screen());
            StubHost.Invoke(scroll.WillEndDraggingEvent);

            Phone.Tap("Square single");
            Assert.Contains("Auto correction", WaitFor("Auto correction"));
            Phone.Tap("On");
            Phone.Tap("OK");
            Assert.Contains("page PhotoLocationSelectPage", Phone.Screen());
            BackToHome();

            Phone.Tap("Square single");
            WaitFor("Auto correction");
            var vm = Assert.IsType<PaperSettingViewModel>(CurrentViewModel);
            var correction = OnMain(() => vm.PaperSettingItems.Where(i => i.GroupKey == "AutoCorrectionList" && i.ItemKey != null).ToList());
            Assert.True(correction.Single(i => i.ItemKey == "On").IsSelected);
            Assert.False(correction.Single(i => i.ItemKey == "Off").IsSelected);
            Phone.Tap("Off");
        }

        [Fact]
        public void SharedPhotoIsLaidOutOnThePreviewPage()
        {
            var vm = SharePhoto(Orange);

            var item = OnMain(() => vm.LayoutPreviewPageList.Items.Single());
            var source = Assert.IsType<LayoutStreamImageSource>(item.PreviewSource);
            var page = Decode(source.Stream(CancellationToken.None).Result);
            Assert.True(Share(page, IsOrange) > 0.5, "the preview page does not show the photo");
        }

        /// <summary>App settings' "show tips" brings back the tips the preview shows, until "don't show again" is
        /// checked on them (the second time round, after they were dismissed).</summary>
        [Fact]
        public void TipsShowOnThePreviewUntilDismissedAndComeBackFromTheAppSettings()
        {
            for (var round = 0; round < 2; round++)
            {
                Phone.Tap("imageViewRightIcon");
                Phone.Tap(LocalizeStrings.gl_Menu_AppSetting);
                Phone.Tap(LocalizeStrings.gl_Menu_Show_Tips);
                Phone.Tap(LocalizeStrings.gl_OK);
                BackToHome();
                SharePhoto(Orange);
                Assert.Contains("popup TipsPopup", WaitFor("popup TipsPopup"));
                Phone.Tap("ic_preview_right_nml.png");
                Phone.Tap(LocalizeStrings.gl_Tips_Check_NoTipsAgain);
                Assert.Contains("ic_common_checkbox_on", Phone.Screen());
                Phone.Tap(LocalizeStrings.gl_OK);
                BackToHome();
                SharePhoto(Orange);
                Phone.Wait(1);
                Assert.DoesNotContain("popup TipsPopup", Phone.Screen());
                BackToHome();
            }
            QX10Phone.TipsOff();
        }

        [Fact]
        public void FilterChosenInTheMenuChangesThePreviewPage()
        {
            var vm = SharePhoto(Orange);
            var menu = vm.LayoutSettingDataSource;

            // The operation menu of the preview: Filter, then black and white.
            Phone.Tap("Filter");
            Assert.Equal(OperationItemKey.FilterList, OnMain(() => menu.CurrentListKey));
            Phone.Tap("BW");

            Assert.Equal("BW", OnMain(() => menu.PrintSettings.GetValue(FENLEDEX.Library.PrintCapabilities.AttributeKey.FilterType)));
            var source = Assert.IsType<LayoutStreamImageSource>(OnMain(() => vm.LayoutPreviewPageList.Items.Single().PreviewSource));
            var page = Decode(source.Stream(CancellationToken.None).Result);
            Assert.True(Share(page, IsOrange) < 0.01, "the page still shows the photo in colour");
            Assert.True(Share(page, c => Math.Abs(c.Red - c.Green) < 12 && Math.Abs(c.Green - c.Blue) < 12 && c.Red < 240) > 0.5, "the photo is not grey");

            // The next preview starts with the filter chosen last.
            BackToHome();
            menu = SharePhoto(Orange).LayoutSettingDataSource;
            Assert.Equal("BW", OnMain(() => menu.PrintSettings.GetValue(FENLEDEX.Library.PrintCapabilities.AttributeKey.FilterType)));
            Phone.Tap("Filter");
            Phone.Tap("None");
        }

        [Fact]
        public void QrCodeTakesOnlyHttpAndHttpsAddresses()
        {
            // The QR code tool is on the menu of a CP printer's papers.
            OnCP2ndG(() =>
            {
                var vm = SharePhoto(Orange);
                var plain = Printed(vm).Bytes;
                Phone.Tap("QrCode");
                var qr = Decoration<QrCodeItem>(vm);
                foreach (var address in new[] { "", "www.example.com", "ftp://example.com/a", "mailto:a@example.com" })
                {
                    Phone.Type(LocalizeStrings.gl_Setting_QRCode_Edit_URL_Enter_Here, address);
                    Phone.Tap("OK");
                    Assert.Contains(LocalizeStrings.ms_QRCode_Edit_Error_Invalid_URL, WaitFor("dialog"));
                    Phone.Tap("OK");
                    Assert.Equal(string.Empty, OnMain(() => qr.UrlString));
                }
                foreach (var address in new[] { "http://example.com/a", "https://example.com/b?c=d" })
                {
                    Phone.Type(LocalizeStrings.gl_Setting_QRCode_Edit_URL_Enter_Here, address);
                    Phone.Tap("OK");
                    Assert.DoesNotContain("dialog", Phone.Screen());
                    Assert.Equal(address, OnMain(() => qr.UrlString));
                    // The QR code's settings: its address is edited again.
                    Phone.Tap("UrlInput");
                }
                Phone.Tap("Cancel");
                // The page's QR code item is printed once it has an address.
                Assert.False(Printed(vm).Bytes.SequenceEqual(plain), "the QR code is not printed");
            });
        }

        /// <summary>The QR code's size (S, XL) gives its side on the printed page; both read back to the address.</summary>
        [Fact]
        public void QrCodeSizeChosenInTheToolSetsThePrintedSide()
        {
            OnCP2ndG(() =>
            {
                const string address = "https://example.com/size";
                var vm = SharePhoto(SKColors.White);
                Phone.Tap("QrCode");
                Phone.Type(LocalizeStrings.gl_Setting_QRCode_Edit_URL_Enter_Here, address);
                Phone.Tap("OK");
                // The placed code is tapped: its own menu (Edit URL, Size) opens its panel in that mode.
                Phone.Back();
                Phone.Tap("CachedImage");
                Assert.IsType<QrCodeItem>(OnMain(() => vm.LayoutPreviewPageList.CurrentLayoutPreview.SelectedDecorationItem));
                Func<string, int> printedSide = size =>
                {
                    Phone.Tap("QrCodeSize");
                    Phone.Tap(size);
                    var page = Printed(vm);
                    var rgb = page.Pixels.SelectMany(c => new[] { c.Red, c.Green, c.Blue }).ToArray();
                    var reader = new ZXing.BarcodeReaderGeneric { Options = { TryHarder = true } };
                    Assert.Equal(address, reader.Decode(new ZXing.RGBLuminanceSource(rgb, page.Width, page.Height, ZXing.RGBLuminanceSource.BitmapFormat.RGB24))?.Text);
                    // the dark modules' extent across the page
                    var columns = Enumerable.Range(0, page.Width).Where(x => Enumerable.Range(0, page.Height).Any(y => page.GetPixel(x, y).Red < 128)).ToList();
                    return columns.Last() - columns.First();
                };
                var small = printedSide("Small");
                var large = printedSide("Oversize");
                Assert.True(large > small * 3 / 2, $"the XL code ({large} px) is not larger than the S code ({small} px)");
            });
        }

        /// <summary>Border off lays the page out again with the photo over the whole paper (another layout of the
        /// library's data); the background colour fills the border (a CP printer's postcard).</summary>
        [Fact]
        public void BorderAndBackgroundChosenInTheMenuChangeThePrintedEdge()
        {
            OnCP2ndG(() =>
            {
                var vm = SharePhoto(Orange);
                Func<SKColor> edge = () =>
                {
                    // The page is laid out again off the main thread.
                    Phone.Wait(1);
                    return Printed(vm).GetPixel(616, 20);
                };
                Phone.Tap("Borderless");
                Phone.Tap("False");
                Assert.Equal(SKColors.White, edge());
                Phone.Tap("True");
                Assert.True(IsOrange(edge()), "the photo does not reach the edge");
                Phone.Tap("False");
                // Back to the menu, then the background colour.
                Phone.Back();
                Phone.Tap("BorderColor");
                Phone.Tap("Black");
                Assert.Equal(SKColors.Black, edge());
                Phone.Tap("White");
            });
        }

        /// <summary>Photo size: Crop fills the photo's slot (a CP printer's postcard), Inside shows the whole photo
        /// with the paper beside it.</summary>
        [Fact]
        public void PhotoSizeChosenInTheMenuChangesHowThePhotoFillsItsSlot()
        {
            OnCP2ndG(() =>
            {
                var vm = SharePhoto(Orange);
                Func<double> photo = () =>
                {
                    // The page is laid out again off the main thread.
                    Phone.Wait(1);
                    return Share(Printed(vm), IsOrange);
                };
                var crop = photo();
                Phone.Tap("FittingMethod");
                Phone.Tap("Inside");
                var inside = photo();
                Assert.True(inside < crop - 0.03, $"the whole photo inside its slot covers {inside:P0} of the page, cropped {crop:P0}");
                Phone.Tap("Crop");
                Assert.Equal(crop, photo(), 3);
            });
        }

        [Fact]
        public void PaintUndoRedoTakesBackOnlyTheStrokesOfThisPenSession()
        {
            var vm = SharePhoto(Orange);
            var plain = Printed(vm).Bytes;
            var strokes = OnMain(() => vm.PaintSettingDataSource.PaintItem.Polylines);
            Action stroke = () => Phone.Drag("SkiaPaintView", new Xamarin.Forms.Point(0.2, 0.3), new Xamarin.Forms.Point(0.5, 0.4), new Xamarin.Forms.Point(0.8, 0.3));
            // A stroke drawn before the pen session started can't be undone in it.
            Phone.Tap("Paint");
            Phone.Tap("Pen");
            stroke();
            Phone.Tap("OK");
            var first = Assert.Single(OnMain(() => strokes.ToArray()));
            Assert.False(Printed(vm).Bytes.SequenceEqual(plain), "the stroke is not printed");
            Phone.Tap("Pen");
            stroke();
            stroke();
            Assert.True(vm.IsUndo);
            Assert.False(vm.IsRedo);

            Phone.Tap("OnUndoCommand");
            Phone.Tap("OnUndoCommand");
            Assert.Equal(new[] { first }, OnMain(() => strokes.ToArray()));
            Assert.False(vm.IsUndo);
            Assert.True(vm.IsRedo);

            Phone.Tap("OnRedoCommand");
            Assert.Equal(2, OnMain(() => strokes.Count));
            Assert.True(vm.IsUndo);
            Assert.True(vm.IsRedo);

            // A new stroke drops what is left to redo.
            stroke();
            Assert.False(vm.IsRedo);
            Phone.Tap("OK");
        }

        [Fact]
        public void PagesOfChosenPhotosAreSwitchedDeletedAndAddedTo()
        {
            var folder = Path.Combine(_phone.Root, "sdcard", "Pictures", "Pages");
            Directory.CreateDirectory(folder);
            foreach (var color in new[] { Orange, SKColors.Blue, SKColors.Green, SKColors.Red })
            {
                File.Move(_phone.Photo(color), Path.Combine(folder, color + ".jpg"));
            }
            // Photos chosen before (a shared one) stay chosen.
            var before = OnMain(() => PhotoSelectionService.Instance.SelectedPhotos.Count);
            Phone.Tap("Square single");
            WaitFor("Auto correction");
            Phone.Tap("OK");
            Phone.Tap(LocalizeStrings.gl_PhotoLocation_Local);
            Phone.Tap("Pages");
            for (var i = 0; i < 3; i++)
            {
                Phone.Tap("Item " + i);
            }
            Phone.Tap("ctl_photoSelect_ok");
            WaitFor("page LayoutPreviewPage");
            var vm = Assert.IsType<LayoutPreviewViewModel>(CurrentViewModel);
            Func<int> pages = () => { Phone.Wait(0.5); return OnMain(() => vm.LayoutPreviewPageList.Items.Count); };
            Assert.Equal(before + 3, pages());

            // Zoomed in, the preview takes the whole width and the page does not move.
            Phone.Tap("ToggleZoomCommand");
            Assert.Equal(3, OnMain(() => Xamarin.Forms.Grid.GetColumnSpan((Xamarin.Forms.Grid)NavigationService.Instance.CurrentPage.FindByName("previewArea"))));
            Phone.Tap("NextPageCommand");
            Phone.Tap("ToggleZoomCommand");
            Phone.Tap("NextPageCommand");
            Assert.Equal(1, OnMain(() => vm.CurrentPagePosition));
            Phone.Tap("DeletePage");
            Phone.Tap("Yes");
            Assert.Equal(before + 2, pages());
            Assert.Equal(before + 2, OnMain(() => PhotoSelectionService.Instance.SelectedPhotos.Count));

            // Add photos: the photo list again, one more chosen, back to the preview.
            Phone.Tap("SelectPhotos");
            Phone.Tap("Yes");
            WaitFor("page PhotoLocationSelectPage");
            Phone.Tap(LocalizeStrings.gl_PhotoLocation_Local);
            Phone.Tap("Pages");
            Phone.Tap("Item 3");
            Phone.Tap("ctl_photoSelect_ok");
            WaitFor("page LayoutPreviewPage");
            Assert.Equal(before + 3, pages());
        }

        [Fact]
        public void ReshuffleLaysThePageOutAgainAndUndoRedoStepThroughTheLayouts()
        {
            // The shuffle layout is a CP printer's tile.
            OnCP2ndG(() =>
            {
                var folder = Directory.CreateDirectory(Path.Combine(_phone.Root, "sdcard", "Pictures", "Mixed")).FullName;
                File.Move(_phone.Photo(SKColors.Purple), Path.Combine(folder, "purple.jpg"));
                Phone.Tap(LocalizeStrings.gl_Layout_Shuffle);
                WaitFor("Auto correction");
                Phone.Tap("OK");
                Phone.Tap(LocalizeStrings.gl_PhotoLocation_Local);
                Phone.Tap("Mixed");
                Phone.Tap("Item 0");
                Phone.Tap("ctl_photoSelect_ok");
                WaitFor("page LayoutPreviewPage");
                var vm = Assert.IsType<LayoutPreviewViewModel>(CurrentViewModel);
                Func<LayoutPage> page = () => { Phone.Wait(0.5); return OnMain(() => vm.LayoutPreviewPageList.CurrentLayoutPreview.LayoutPage); };
                var first = page();

                Phone.Tap("ctl_preview_select_reshuffle");
                var second = page();
                Assert.NotSame(first, second);
                Phone.Tap("ReShuffleUndoCommand");
                Assert.Same(first, page());
                Phone.Tap("ReShuffleRedoCommand");
                Assert.Same(second, page());
            });
        }

        /// <summary>Runs a test part with a CP printer (CP2ndG) chosen, then back to Home and the QX10 (Home rebuilds its
        /// tiles for a printer type chosen while it shows).</summary>
        private void OnCP2ndG(Action part)
        {
            var printer = FENLEDEX.App.ApplicationCurrentDataModel.PrinterDataModel;
            StubHost.Invoke(() => printer.CurrentPrinterType = FENLEDEX.Library.Constants.PrinterTypeConstans.PrinterType.CP2ndG);
            try
            {
                part();
            }
            finally
            {
                BackToHome();
                StubHost.Invoke(() => printer.CurrentPrinterType = FENLEDEX.Library.Constants.PrinterTypeConstans.PrinterType.QX10);
            }
        }

        /// <summary>The photo on the page is tapped (its slot on the preview selects its photo item).</summary>
        private void SelectPhoto(LayoutPreviewViewModel vm)
        {
            Phone.Tap("DraggableItemView");
            Assert.Equal(1, OnMain(() => Assert.IsType<LayoutPhotoItem>(vm.LayoutPreviewPageList.CurrentLayoutPreview.SelectedDecorationItem).Index));
        }

        [Fact]
        public void PhotoAdjustOpenedFromThePhotoBrightensThePage()
        {
            var vm = SharePhoto(Orange);
            var form = OnMain(() => vm.LayoutPreviewPageList.CurrentLayoutPreview.LayoutPage.ImageForms[0]);
            var plain = Printed(vm).GetPixel(400, 400);
            SelectPhoto(vm);
            Phone.Tap("PhotoAdjust");
            Assert.IsType<LayoutPhotoAdjustViewModel>(CurrentViewModel);
            // The first slider is the brightness.
            Phone.Type("Slider", "3");
            Phone.Tap("OK");
            Phone.Wait(1);
            Assert.Contains("page LayoutPreviewPage", Phone.Screen());
            Assert.Equal(3, OnMain(() => form.ColorAdjustSettings.Luminanse));
            // The page is laid out again with the brighter photo (ColorAdjuster).
            var source = Assert.IsType<LayoutStreamImageSource>(OnMain(() => vm.LayoutPreviewPageList.Items.Single().PreviewSource));
            Assert.True(Decode(source.Stream(CancellationToken.None).Result).GetPixel(400, 400).Green > plain.Green + 10, "the photo is not brighter");
        }

        [Fact]
        public void ShareMenuSavesThePageIntoThePicturesAndSendsItToOtherApps()
        {
            SharePhoto(Orange);
            var pictures = Path.Combine(_phone.Root, "sdcard", "Pictures");
            var before = Directory.GetFiles(pictures, "*.jpg", SearchOption.AllDirectories);
            Phone.Tap("ctl_preview_export");
            WaitFor(LocalizeStrings.gl_Preview_Share_SaveImage);
            Phone.Tap(LocalizeStrings.gl_Preview_Share_SaveImage);
            Assert.Contains(LocalizeStrings.ms_Export_Complete, WaitFor(LocalizeStrings.ms_Export_Complete));
            Phone.Tap("OK");
            var saved = Assert.Single(Directory.GetFiles(pictures, "*.jpg", SearchOption.AllDirectories).Except(before));
            using (var page = SKBitmap.Decode(saved))
            {
                Assert.True(Share(page, IsOrange) > 0.5, "the saved picture does not show the photo");
            }

            // "Open in": the phone's share sheet gets the picture to send.
            Phone.Tap("ctl_preview_export");
            WaitFor(LocalizeStrings.gl_Preview_Share_OpenIn);
            Phone.Tap(LocalizeStrings.gl_Preview_Share_OpenIn);
            var chooser = StubHost.ExternalActivities.Last();
            var send = (global::Android.Content.Intent)chooser.Intent.GetParcelableExtra(global::Android.Content.Intent.ExtraIntent);
            Assert.Equal(global::Android.Content.Intent.ActionSend, send.Action);
            using (var page = SKBitmap.Decode(global::Android.App.Application.Context.ContentResolver.OpenInputStream((global::Android.Net.Uri)send.GetParcelableExtra(global::Android.Content.Intent.ExtraStream))))
            {
                Assert.True(Share(page, IsOrange) > 0.5, "the shared picture does not show the photo");
            }
            Phone.Back();
        }

        [Fact]
        public void TrimmingOpenedFromThePhotoTurnsItOnThePage()
        {
            // Orange above, blue below: the left side of the page shows both before the turn, one after it.
            var vm = SharePhoto(_phone.Photo(Orange, SKColors.Blue));
            var page = Printed(vm);
            Assert.NotEqual(IsOrange(page.GetPixel(page.Width / 4, page.Height / 4)), IsOrange(page.GetPixel(page.Width / 4, page.Height * 3 / 4)));
            SelectPhoto(vm);
            Assert.Equal(OperationItemKey.SelectedImageList, OnMain(() => vm.LayoutSettingDataSource.CurrentListKey));
            Phone.Tap("Triming");
            Assert.IsType<LayoutTrimmingViewModel>(CurrentViewModel);
            // Reset takes back the first turn, so the page shows one turn.
            Phone.Tap(LocalizeStrings.gl_Trimming_Image_Rotation90);
            Phone.Tap(LocalizeStrings.gl_Trimming_Image_Reset);
            Phone.Tap(LocalizeStrings.gl_Trimming_Image_Rotation90);
            Phone.Tap("OK");
            Assert.Same(vm, CurrentViewModel);
            page = Printed(vm);
            Assert.Equal(IsOrange(page.GetPixel(page.Width / 4, page.Height / 4)), IsOrange(page.GetPixel(page.Width / 4, page.Height * 3 / 4)));
            Assert.NotEqual(IsOrange(page.GetPixel(page.Width / 4, page.Height / 2)), IsOrange(page.GetPixel(page.Width * 3 / 4, page.Height / 2)));
        }

        [Fact]
        public void SwapFromThePhotoPutsTheChosenPhotoInItsPlace()
        {
            var folder = Path.Combine(_phone.Root, "sdcard", "Pictures", "Swap");
            Directory.CreateDirectory(folder);
            File.Move(_phone.Photo(SKColors.Blue), Path.Combine(folder, "blue.jpg"));
            var vm = SharePhoto(Orange);
            SelectPhoto(vm);
            Phone.Tap("SwapPhoto");
            WaitFor("page PhotoLocationSelectPage");
            Phone.Tap(LocalizeStrings.gl_PhotoLocation_Local);
            Phone.Tap("Swap");
            Phone.Tap("Item 0");
            Phone.Tap("ctl_photoSelect_ok");
            WaitFor("page LayoutPreviewPage");
            Phone.Wait(1);
            var source = Assert.IsType<LayoutStreamImageSource>(OnMain(() => vm.LayoutPreviewPageList.CurrentLayoutPreview.PreviewSource));
            Assert.True(Share(Decode(source.Stream(CancellationToken.None).Result), c => c.Blue > 200 && c.Red < 60) > 0.5, "the page does not show the chosen photo");
        }

        [Fact]
        public void TextAndStampChosenInTheMenuAreAddedToThePage()
        {
            var vm = SharePhoto(Orange);
            var plain = Printed(vm).Bytes;
            var menu = vm.LayoutSettingDataSource;
            // The QX10's four tab papers give its menu the tools tied to the paper.
            Assert.Subset(OnMain(() => menu.LayoutOperationItems.Select(i => i.ItemKey).ToHashSet()),
                new[] { "Stamp", "Text", "Paint", "DeletePage", "Corner" }.ToHashSet());

            Phone.Tap("Text");
            Phone.Type(LocalizeStrings.gl_Setting_Text_Input_Placeholder, "Hello");
            Assert.Equal("Hello", Decoration<FENLEDEX.Models.Layout.Decoration.TextItem>(vm).Text);
            var withText = Printed(vm).Bytes;
            Assert.False(withText.SequenceEqual(plain), "the text is not printed");

            // A tap beside the selected text (the tap area over the preview) deselects it.
            Phone.Tap("OK");
            Phone.Tap("DecorationView");
            Phone.Tap("Stamp");
            Assert.Equal(OperationItemKey.StampList, OnMain(() => menu.CurrentListKey));
            var chosen = OnMain(() => menu.StampItems.First());
            Phone.Tap("Image");
            var stamp = Decoration<FENLEDEX.Models.Layout.Decoration.StampItem>(vm);
            Assert.Equal(chosen.PreviewImageName, stamp.ImageName);
            Assert.NotNull(SKBitmap.Decode(stamp.LoadImage()));
            Assert.False(Printed(vm).Bytes.SequenceEqual(withText), "the stamp is not printed");
        }

        [Fact]
        public void DateCornerAndOvercoatChosenInTheMenuChangeThePrintedPage()
        {
            // A photo taken on 6 May 2024 (its EXIF DateTimeOriginal).
            var picture = _phone.Photo(Orange);
            var exif = new byte[] { 0xFF, 0xE1, 0, 72, (byte)'E', (byte)'x', (byte)'i', (byte)'f', 0, 0, (byte)'I', (byte)'I', 42, 0, 8, 0, 0, 0,
                1, 0, 0x69, 0x87, 4, 0, 1, 0, 0, 0, 26, 0, 0, 0, 0, 0, 0, 0, 1, 0, 0x03, 0x90, 2, 0, 20, 0, 0, 0, 44, 0, 0, 0, 0, 0, 0, 0 }
                .Concat(System.Text.Encoding.ASCII.GetBytes("2024:05:06 07:08:09\0")).ToArray();
            var jpeg = File.ReadAllBytes(picture);
            File.WriteAllBytes(picture, jpeg.Take(2).Concat(exif).Concat(jpeg.Skip(2)).ToArray());
            var vm = SharePhoto(picture);
            var plain = Printed(vm);

            Phone.Tap("DateType");
            Phone.Tap(LocalizeStrings.gl_Date_Format_YMD);
            // The date glyph pictures are blank placeholders: the date's text is what can be checked.
            var date = Decoration<DateItem>(vm);
            Assert.Equal("2024/05/06", date.DateText);
            // The preview draws it in the page's corner.
            Assert.Contains(PageViews(), v => v is FENLEDEX.Views.Controls.Decoration.DateDrawView view && view.BindingContext == date && OnMain(() => view.DateText) == "2024/05/06");
            Phone.Tap("None");

            Phone.Back();
            Phone.Tap("Corner");
            Phone.Type("Slider", OnMain(() => vm.CornerSettingDataSource.CornerMax).ToString(System.Globalization.CultureInfo.InvariantCulture));
            Assert.True(IsOrange(plain.GetPixel(2, 2)));
            // The cut corner shows the paper (a QX layout has no border colour).
            Assert.Equal(SKColors.White, Printed(vm).GetPixel(2, 2));
            Phone.Type("Slider", OnMain(() => vm.CornerSettingDataSource.CornerMin).ToString(System.Globalization.CultureInfo.InvariantCulture));

            Phone.Back();
            Phone.Tap("Overcoat");
            Phone.Tap("OVERCOAT_1");
            Assert.Equal(FENLEDEX.Library.PrintCapabilities.OvercoatType.OVERCOAT_1, Decoration<OvercoatItem>(vm).OvercoatType);
            // Back to no overcoat for the next tests (the overcoat's "None", after the colour type's).
            StubHost.Invoke(() => vm.OvercoatSettingDataSource.SelectOvercoatItem = vm.OvercoatSettingDataSource.LayoutOvercoatItems.Single(i => i.ItemKey == "None"));
        }

        /// <summary>The views of the current page, at every level.</summary>
        private static List<Xamarin.Forms.Element> PageViews()
        {
            Func<Xamarin.Forms.Element, IEnumerable<Xamarin.Forms.Element>> views = null;
            views = e => new[] { e }.Concat(((Xamarin.Forms.IElementController)e).LogicalChildren.SelectMany(views));
            return OnMain(() => views(NavigationService.Instance.CurrentPage).ToList());
        }

        /// <summary>A frame of the QX10's menu is put on the page (its view over the preview) and printed with its
        /// picture over the whole printed page; None takes it off.</summary>
        [Fact]
        public void FrameChosenInTheMenuIsPrintedWithItsPicture()
        {
            var vm = SharePhoto(Orange);
            Func<(SKBitmap Page, FrameItem Frame)> print = () =>
            {
                SKBitmap page = null;
                FrameItem frame = null;
                vm.RenderImageAsync((stream, token, attributes) => page = page ?? SKBitmap.Decode(stream),
                    runAction: (items, attributes) => frame = frame ?? items.OfType<FrameItem>().SingleOrDefault()).Wait();
                return (page, frame);
            };
            Phone.Tap("Frame");
            Phone.Tap("Frame_03");
            var chosen = OnMain(() => vm.LayoutSettingDataSource.LayoutOperationItems.Single(i => i.ItemKey == "Frame_03"));
            var item = Decoration<FrameItem>(vm);
            Assert.Equal(chosen.PrintImageName, item.ImageName);
            Assert.Contains(PageViews(), v => v is Xamarin.Forms.Image && v.BindingContext == item);
            var printed = print();
            Assert.Same(item, printed.Frame);
            using (var picture = SKBitmap.Decode(printed.Frame.LoadImage()))
            {
                Assert.Equal((printed.Page.Width, printed.Page.Height), (picture.Width, picture.Height));
            }

            Phone.Tap("None");
            Assert.Null(Decoration<FrameItem>(vm));
            Assert.Null(print().Frame);
        }
    }
}
