/*
 * Tablet walkthrough page for WalkThroughViewModel. When the page disappears on iOS, it turns the
 * navigation bar back on. When a StackLayout content area changes size, it caps that area's image
 * height so the image and its label fit inside.
 */
using System;
using FENLEDEX.Common.NavigationService;
using FENLEDEX.Resources.Localize;
using FENLEDEX.Views.Pages.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FENLEDEX.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WalkThroughPage_Tablet : BasePage, INavigationView<ViewModels.Pages.WalkThroughViewModel>
    {
        public WalkThroughPage_Tablet()
        {
            InitializeComponent();
        }

        #region override

        protected override void OnDisappearing()
        {
            // Only iOS turns the bar back on here; other platforms keep whatever the page set.
            if (Device.RuntimePlatform == "iOS") {
                NavigationPage.SetHasNavigationBar(this, true);
            }
            base.OnDisappearing();
        }

        #endregion

        #region event

        /// <summary>
        /// 領域サイズが変更になったイベントを発火させます
        /// </summary>
        /// <param name="sender">イベント発火</param>
        /// <param name="e">イベント情報</param>
        void OnContentsAreaSizeChanged(object sender, EventArgs e)
        {
            StackLayout contents = sender as StackLayout;
            // Skip events where the area has no positive size yet, since the later arithmetic
            // would give meaningless heights.
            if (contents == null || contents.Width <= 0 || contents.Height <= 0) {
                return;
            }

            // コンテンツのイメージを取得
            Image contentsImage = contents.FindByName("ContentsImage") as Image;
            // コンテンツのラベルを取得
            Label contentsLabel = contents.FindByName("ContentsLabel") as Label;
            if (contentsImage == null || contentsLabel == null) {
                return;
            }

            // ラベルが収まるようにイメージの高さを調整
            double imageHeight = contentsImage.Width;
            // The image stays square unless that overflows. For example, an area 500 high with a
            // 100-high label and a 450-wide image needs 550, so the height drops to 400.
            if (contents.Height < contentsLabel.Height + contentsImage.Width) {
                imageHeight = contents.Height - contentsLabel.Height;
            }
            contentsImage.HeightRequest = imageHeight;
        }

        #endregion
    }
}
