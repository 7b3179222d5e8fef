using System;
using System.Threading.Tasks;
using FENLEDEX.Models.Renderer;
using Xunit;
using Color = Xamarin.Forms.Color;

namespace FENLEDEX.Tests.AppTests
{
    [Collection("App")]
    public class TextRendererUtilsTests
    {
        /// <summary>The text tool's font size with no width limit (the default 0) is the one whose text fills
        /// the height asked for.</summary>
        [Fact]
        public void Font_size_without_a_width_limit_fills_the_height()
        {
            var attribute = new TextAttribute { FontFamily = FontKind.SansSerif, TextColor = Color.Red, BackGroundColor = Color.White };
            var search = Task.Run(() => TextRendererUtils.GetTextInfo("Photo", 100, attribute));
            Assert.True(search.Wait(TimeSpan.FromSeconds(10)), "the font size search does not end");
            Assert.InRange(search.Result.textSize.Height, 95, 105);
        }
    }
}
