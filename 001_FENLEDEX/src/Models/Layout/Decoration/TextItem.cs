/*
 * Text decoration that renders its text to an image stream through the platform ITextRenderer
 * obtained from DependencyService. Each style setter raises a change for TextImageStream. Each
 * read of that property renders again, so bound views pick up the new image, and the read also
 * resizes the preview to the rendered size. Switching IsScaling from true to false triggers one
 * re-render. Rendering waits until the preview height, the text and PreviewRetio are all set.
 */
using System;
using System.IO;
using SkiaSharp;
using FENLEDEX.Constants;
using FENLEDEX.Library.Common;
using FENLEDEX.Library.Log;
using FENLEDEX.Models.Layout;
using FENLEDEX.Models.Layout.DecorationItem.Base;
using FENLEDEX.Models.Renderer;
using Xamarin.Forms;

using FontStyle = FENLEDEX.Models.Renderer.FontStyle;

namespace FENLEDEX.Models.Layout.Decoration
{
    /// <summary>
    /// テキストアイテム
    /// </summary>
    public class TextItem : BaseDecorationItem
    {
        private string _text;
        private Color _textColor;
        private Color _bgColor;
        private FontKind _fontfamily;
        private FontStyle _fontStyle;
        private bool _isScaling;
        private FontAlign _fontAlign;

        public string Text
        {
            get { return _text; }
            set
            {
                SetProperty(ref _text, value);
                NeedUpdateText();
            }
        }

        public Color TextColor
        {
            get { return _textColor; }
            set
            {
                SetProperty(ref _textColor, value);
                NeedUpdateText();
            }
        }

        public Color BGColor
        {
            get { return _bgColor; }
            set
            {
                SetProperty(ref _bgColor, value);
                NeedUpdateText();
            }
        }

        public FontKind FontFamily
        {
            get { return _fontfamily; }
            set
            {
                SetProperty(ref _fontfamily, value);
                NeedUpdateText();
            }
        }

        public FontStyle FontStyle
        {
            get { return _fontStyle; }
            set
            {
                SetProperty(ref _fontStyle, value);
                NeedUpdateText();
            }
        }

        /// <summary>
        /// Raises no notification of its own. Only the switch from true to false requests a redraw,
        /// so the image is rendered once scaling ends.
        /// </summary>
        public bool IsScaling
        {
            get { return _isScaling; }
            set
            {
                if (value == false && _isScaling)
                {
                    NeedUpdateText();
                }

                _isScaling = value;
            }
        }

        public FontAlign FontAlign
        {
            get { return _fontAlign; }
            set
            {
                SetProperty(ref _fontAlign, value);
                NeedUpdateText();
            }
        }

        public override int LayerLevel => (int) DecorationLayerLevel.DecorationImage;

        public override bool DeleteOldLayer
        {
            get { return false; }
        }

        public TextItem()
        {
            // The fields are set first, and the setters then run so their notifications fire.
            // DrawText returns null here because Text is still null.
            _textColor = Color.Black;
            _bgColor = Color.Transparent;

            TextColor = Color.FromRgb(0, 0, 0);
            BGColor = Color.Transparent;
            DrawText();
        }

        private Stream DrawText()
        {
            // プレビュー表示サイズ未確定状態は書きこまない
            if (ContentsHeight <= 0f ||
                Text == null ||
                Text.Length <= 0 ||
                PreviewRetio <= 0f)
            {
                return null;
            }

            Stream ms;

            TextAttribute attribute = new TextAttribute();
            attribute.TextColor = TextColor;
            attribute.BackGroundColor = BGColor;
            attribute.FontFamily = FontFamily;
            attribute.Style = FontStyle;
            attribute.Align = FontAlign;

            // Sizes go to the renderer in original units: ContentsHeight 50 at ratio 0.5 gives
            // 100. A MaxWidth of 0 passes 0.
            int height = (int)(ContentsHeight / PreviewRetio);

            int maxWidth = (int)(MaxWidth / PreviewRetio);
            // GetTextInfo supplies the font size used in the rendering call below.
            var textInfo = TextRendererUtils.GetTextInfo(Text,
                                                         height,
                                                         attribute,
                                                         maxWidth);

            // The renderer writes the image into ms and returns its size, which is scaled back to
            // preview units below.
            var resultSize = DependencyService.Get<ITextRenderer>().DrawText(out ms, Text, textInfo.fontSize, attribute);
            if (0f < ContentsHeight)
            {
                // プレビューサイズ変更
                if (!resultSize.Height.Equals(0.0))
                {
                    ContentsHeight = (float)(resultSize.Height * PreviewRetio);
                    ContentsWidth = (float)(resultSize.Width * PreviewRetio);
                }
            }

            return ms;
        }

        /// <summary>
        /// テキスト
        /// </summary>
        public Stream TextImageStream
        {
            get
            {
                return DrawText();
            }
        }

        private void NeedUpdateText()
        {
            // Views bound to TextImageStream read it again, which renders the text again.
            RaisePropertyChanged(nameof(TextImageStream));
        }

        public override void UpdateDataSource()
        {
            NeedUpdateText();
        }

        // サムネイル画像取得用
        public override Stream LoadImage()
        {
            // Thumbnails use the same rendering, so they are null while the text or preview size
            // is unset.
            return TextImageStream;
        }
    }
}
