/*
 * Serves as a bindable editing model for one Decoration.TextItem: the view binds to its properties
 * and commands, and each change is written straight through to the current text item. Assigning
 * TextItem copies the item's text, font and style into the bindable state and then enters
 * text-input mode. Each mode change runs ApplySettingMode. For the color modes it rebuilds the
 * palette. When editing ends it deletes an empty item. Outside text input it hides the keyboard,
 * and in every mode it resizes the setting area. Font cells are built once in the constructor and
 * selected by Id, so their Ids must line up with FontCellId values.
 */
using Xamarin.Forms;
using FENLEDEX.Models.CellItem;
using FENLEDEX.Models.Renderer;
using FENLEDEX.Models.AppInfo;
using FENLEDEX.Common;
using FENLEDEX.Common.Binding;
using System.Collections.Generic;
using System.Linq;
using FENLEDEX.Resources.Localize;
using System;

namespace FENLEDEX.Models.Layout
{
    using CellItem = FENLEDEX.Models.CellItem.CellItem;

    public class TextSettingDataSource : BindableBase
    {
        private Decoration.TextItem _textItem;
        /// <summary>
		/// daaにtextItemのセット
		/// </summary>
		/// <value>The text item.</value>
		public Decoration.TextItem TextItem
        {
            get { return _textItem; }
            set
            {
                // The field is stored before initialization so that InitializeDataSource and
                // ApplySettingMode, which read _textItem, see the new item. A null assignment only
                // clears the field and leaves the other bound state as it was.
                SetProperty(ref _textItem, value);
                if (_textItem != null)
                {
                    InitializeDataSource();
                    // Runs after initialization, so each new item opens in text input even if the
                    // previous item was left in a color or font mode.
                    ChangeSettingMode(TextSettingMode.TextInput);
                }
            }
        }

        private bool _isEditText;
        /// <summary>
        /// ApplySettingMode sets this from the mode: it is false only in None and true in every
        /// other mode, so the view can tell whether editing is active.
        /// </summary>
        public bool IsEditText
        {
            get { return _isEditText; }
            set { SetProperty(ref _isEditText, value); }
        }

        private bool _isBold;
        /// <summary>
        /// 太字かどうか
        /// </summary>
        /// <value><c>true</c> if is bold; otherwise, <c>false</c>.</value>
        public bool IsBold
        {
            get { return _isBold; }
            set
            {
                // Each change recomputes the whole FontStyle from both flags. When a BoldItalic
                // item is loaded, setting IsBold and then IsItalic briefly writes Bold to the item
                // before ending on BoldItalic.
                SetProperty(ref _isBold, value);
                ChangeFontStyle();
            }
        }

        private bool _isItalic;
        /// <summary>
        /// イタリックかどうか
        /// </summary>
        /// <value><c>true</c> if is italic; otherwise, <c>false</c>.</value>
        public bool IsItalic
        {
            get { return _isItalic; }
            set
            {
                SetProperty(ref _isItalic, value);
                ChangeFontStyle();
            }
        }

        private List<SelectableItem<Color>> _colorList;
        /// <summary>
        /// 表示する色のリスト
        /// </summary>
        /// <value>The color list.</value>
        public List<SelectableItem<Color>> ColorList
        {
            get { return _colorList; }
            set { SetProperty(ref _colorList, value); }
        }

        /// <summary>
        /// Holds the palette entry currently chosen; it is expected to come from ColorList, since
        /// the setter passes that list on to ExclusionSelectItem.
        /// </summary>
        private SelectableItem<Color> _selectdColor;
        public SelectableItem<Color> SelectdColor
        {
            get { return _selectdColor; }
            set
            {
                SetProperty(ref _selectdColor, value);
                SelectableItem<Color>.ExclusionSelectItem(_selectdColor.Item, ColorList);
                // SetColor routes the color by SettingMode, so the same selection becomes the font
                // color in FontColor mode and the background color in BackGroundColor mode.
                SetColor(_selectdColor.Item);
            }
        }

        public string Text
        {
            get { return _text; }
            set
            {
                SetProperty(ref _text, value);
                // The text is mirrored into the item only when one is set; before that it is kept
                // in the local field alone.
                if (_textItem != null)
                {
                    _textItem.Text = value;
                }
            }
        }
        private string _text = "";

        private float _textViewBottom;
        public float TextViewBottom
        {
            get { return _textViewBottom; }
            set
            {
                SetProperty(ref _textViewBottom, value);
                // This only has an effect in TextInput mode, where the setting area height follows
                // this value; other modes keep the default height.
                UpdateSettingAreaHeight();
            }
        }

        /// <summary>
        /// Height used for every mode except TextInput, such as the color and font panels.
        /// </summary>
        private const float DefaultSettingAreaHeight = 200f;
        private float _settingAreaHeight;
        /// <summary>
        /// 設定エリアの高さ
        /// </summary>
        public float SettingAreaHeight
        {
            get { return _settingAreaHeight; }
            set { SetProperty(ref _settingAreaHeight, value); }
        }

        private TextSettingMode _settingMode;
        /// <summary>
		/// 文字設定モード
		/// </summary>
		/// <value>The setting mode.</value>
		public TextSettingMode SettingMode
        {
            get { return _settingMode; }
            set
            {
                SetProperty(ref _settingMode, value);
                ApplySettingMode(_settingMode);
            }
        }

        private IEnumerable<CellItem> _fontCellItem;
        public IEnumerable<CellItem> FontCellItems
        {
            get { return _fontCellItem; }
            set { SetProperty(ref _fontCellItem, value); }
        }

        private bool _isSelectColorMode;
        public bool IsSelectColorMode
        {
            get { return _isSelectColorMode; }
            set { SetProperty(ref _isSelectColorMode, value); }
        }

        public TextSettingDataSource()
        {
            // The font family names come from the platform's IUIInfo implementation registered
            // with the DependencyService.
            var iInfo = DependencyService.Get<IUIInfo>();
            // Ids 0 to 3 are the values SetFont compares against and casts to FontCellId, so
            // reordering or renumbering these cells changes which FontKind a tap selects.
            List<CellItem> fontList = new List<CellItem>() {
                new CellItem() { Id = 0, Type = CellItem.CellType.FontListCheckCell, Title = LocalizeStrings.gl_Setting_Text_Font_SansSerif,
                    FontFamily = iInfo.SansSarifFontName },
                new CellItem() { Id = 1, Type = CellItem.CellType.FontListCheckCell, Title = LocalizeStrings.gl_Setting_Text_Font_Cursive,
                    FontFamily = iInfo.CursiveFontName },
                new CellItem() { Id = 2, Type = CellItem.CellType.FontListCheckCell, Title = LocalizeStrings.gl_Setting_Text_Font_Monospace,
                    FontFamily = iInfo.MonospaceFontName },
                new CellItem() { Id = 3, Type = CellItem.CellType.FontListCheckCell, Title = LocalizeStrings.gl_Setting_Text_Font_Verdana,
                    FontFamily = iInfo.VerdanaFontName },
            };
            // The list is built once per instance; later selections only flip IsOn on these same
            // cell objects.
            FontCellItems = fontList;
        }

        private DelegateCommand<TextSettingMode> _changeSettingModeCommand;
        public DelegateCommand<TextSettingMode> ChangeSettingModeCommand
        {
            get
            {
                // Created on first access and cached, so repeated reads by bindings share one
                // command instance; the three commands below follow the same pattern.
                return _changeSettingModeCommand ?? (_changeSettingModeCommand =
                    new DelegateCommand<TextSettingMode>(ChangeSettingMode));
            }
        }

        private DelegateCommand<FontAlign> _changeFongtAlignCommand;
        public DelegateCommand<FontAlign> ChangeFongtAlignCommand
        {
            get
            {
                return _changeFongtAlignCommand ?? (_changeFongtAlignCommand =
                    new DelegateCommand<FontAlign>(ChangeFontAlign));
            }
        }

        private DelegateCommand<string> _textChangedCommand;
        public DelegateCommand<string> TextChangedCommand
        {
            get
            {
                return _textChangedCommand ?? (_textChangedCommand =
                    new DelegateCommand<string>(TextChanged));
            }
        }

        private DelegateCommand<CellItem> _fontCellTappedCommand;
        public DelegateCommand<CellItem> FontCellTappedCommand
        {
            get
            {
                return _fontCellTappedCommand ?? (_fontCellTappedCommand =
                    new DelegateCommand<CellItem>(FontCellTapped));
            }
        }

        private void InitializeDataSource()
        {
            // Each step reads from the item and writes the value back through a setter. Text
            // copies the string and the Text setter stores it again. SetFont marks the matching
            // cell and rewrites FontFamily, with an unknown FontKind becoming Sanserif.
            // SetFontStyle drives IsBold and IsItalic, whose setters rewrite FontStyle.
            if (_textItem == null) return;
            // テキストを入れる
            Text = _textItem.Text;
            // 使うフォントを選択済みにする
            SetFont((int)GetFontId(_textItem.FontFamily));
            // スタイルの設定
            SetFontStyle(_textItem.FontStyle);
        }

        /// <summary>
        /// 変更したとき、FontStyleに反映させる
        /// </summary>
        private void ChangeFontStyle()
        {
            if (_textItem == null) return;
            // Example: with IsBold true and IsItalic false, the first branch is skipped and the
            // result is Bold; with both false the value stays Normal.
            FontStyle fontStyle = FontStyle.Normal;
            if (IsBold && IsItalic)
            {
                fontStyle = FontStyle.BoldItalic;
            }
            else if (IsBold)
            {
                fontStyle = FontStyle.Bold;
            }
            else if (IsItalic)
            {
                fontStyle = FontStyle.Italic;
            }
            _textItem.FontStyle = fontStyle;
        }

        /// <summary>
        /// _textItemにsetされる時に、スタイルを太字・イタリックに反映
        /// </summary>
        /// <param name="style"></param>
        private void SetFontStyle(FontStyle style)
        {
            // Any style other than the three named ones, including Normal, clears both flags.
            switch (style)
            {
                case FontStyle.Bold:
                    IsBold = true;
                    IsItalic = false;
                    break;
                case FontStyle.Italic:
                    IsBold = false;
                    IsItalic = true;
                    break;
                case FontStyle.BoldItalic:
                    IsBold = true;
                    IsItalic = true;
                    break;
                default:
                    IsBold = false;
                    IsItalic = false;
                    break;
            }
        }

        private void ChangeFontAlign(FontAlign align)
        {
            if (_textItem == null) return;
            // Alignment has no bindable mirror here; it is written only to the item.
            _textItem.FontAlign = align;
        }


        /// <summary>
		/// 個別の設定モードへ
		/// </summary>
		/// <param name="mode">Mode.</param>
		private void ChangeSettingMode(TextSettingMode mode)
        {
            // Goes through the property so the view is notified and ApplySettingMode runs with
            // SettingMode already holding the new value.
            SettingMode = mode;
        }



        /// <summary>
		/// 設定モードに応じて、他部分も変更
		/// </summary>
		/// <param name="mode"></param>
		private void ApplySettingMode(TextSettingMode mode)
        {
            // SettingMode already holds the new mode here because the setter stores it first, and
            // both SetColor and UpdateSettingAreaHeight read that property.
            if (_textItem != null)
            {
                // 色選択ビュー
                bool isSelectColorMode = false;
                List<SelectableItem<Color>> colorList = new List<SelectableItem<Color>>();
                SelectableItem<Color> selectedColor = null;

                switch (mode)
                {
                    // フォントカラー
                    case TextSettingMode.FontColor:
                        // A fresh list is built on each entry into a color mode, and the item's
                        // current color is marked as the selected entry.
                        colorList = SupportColor.TextColorList()
                            .Select(color => new SelectableItem<Color>(color)).ToList();
                        selectedColor = SelectableItem<Color>.ExclusionSelectItem(_textItem.TextColor, colorList);
                        isSelectColorMode = true;
                        break;

                    // 背景のカラー
                    case TextSettingMode.BackGroundColor:
                        colorList = SupportColor.TextBackgroundColorList()
                            .Select(color => new SelectableItem<Color>(color)).ToList();
                        selectedColor = SelectableItem<Color>.ExclusionSelectItem(_textItem.BGColor, colorList);
                        isSelectColorMode = true;
                        break;

                    // 何もしないときに、textが空なら
                    case TextSettingMode.None:
                        // データが空だったら、削除する
                        if (string.IsNullOrEmpty(_textItem.Text))
                        {
                            // Leaving editing with empty text removes the item through its own
                            // DeleteCommand, but only when that command allows execution.
                            if (_textItem?.DeleteCommand.CanExecute() ?? false)
                            {
                                _textItem.DeleteCommand.Execute();
                            }
                        }
                        break;
                }

                // 高さを更新
                UpdateSettingAreaHeight();

                // ColorList is assigned before SelectdColor because the SelectdColor setter reads
                // ColorList. The selection also triggers SetColor, which writes the item's current
                // color back to the same property.
                if (isSelectColorMode)
                {
                    ColorList = colorList;
                    SelectdColor = selectedColor;
                    IsSelectColorMode = true;
                }
                else
                {
                    // Every mode other than the two color modes hides the palette.
                    IsSelectColorMode = false;
                }
            }

            // TextInput is not listed, so the keyboard stays open only for text entry; this part
            // runs even when no item is set.
            switch (mode)
            {
                case TextSettingMode.None:
                case TextSettingMode.FontFamily:
                case TextSettingMode.FontColor:
                case TextSettingMode.FontStyle:
                case TextSettingMode.BackGroundColor:
                    AppInfo.AppInfo.HideKeyboard();
                    // 高さ調整開始
                    UpdateSettingAreaHeight();
                    break;
            }

            // Example: switching to FontColor leaves IsEditText true, so only None ends editing.
            if (SettingMode == TextSettingMode.None)
            {
                IsEditText = false;
            }
            else
            {
                IsEditText = true;
            }
        }

        /// <summary>
		/// セットされた文字列の変更
		/// </summary>
		/// <param name="newString">New string.</param>
		private void TextChanged(string newString)
        {
            if (_textItem == null) return;
            _textItem.Text = newString;
        }


        /// <summary>
		/// セットされた色を、現在設定してる項目に入れる
		/// </summary>
		private void SetColor(Color color)
        {
            // Modes other than FontColor and BackGroundColor ignore the color.
            if (_textItem == null) return;

            switch (SettingMode)
            {
                case TextSettingMode.FontColor:
                    _textItem.TextColor = color;
                    break;
                case TextSettingMode.BackGroundColor:
                    _textItem.BGColor = color;
                    break;
            }
        }

        /// <summary>
		/// 選択されたフォントのセル
		/// </summary>
		/// <param name="item">Item.</param>
		private void FontCellTapped(CellItem item)
        {
            if (_textItem == null) return;
            // The cell's Id is passed on unchanged; SetFont treats it as a FontCellId.
            SetFont(item.Id);
        }

        /// <summary>
        /// フォント
        /// </summary>
        /// <param name="kind">Kind.</param>
        private FontCellId GetFontId(FontKind kind)
        {
            // Any FontKind not listed falls back to the Sanserif cell, which matches the fallback
            // in SetFont.
            switch (kind)
            {
                case FontKind.Sanserif:
                    return FontCellId.Sanserif;
                case FontKind.Monospace:
                    return FontCellId.Monospace;
                case FontKind.Cursive:
                    return FontCellId.Cursive;
                case FontKind.Verdana:
                    return FontCellId.Verdana;
                default:
                    return FontCellId.Sanserif;
            }
        }

        /// <summary>
		/// フォントを設定
		/// </summary>
		/// <param name="id">Identifier.</param>
		private void SetFont(int id)
        {
            // Cells whose Id equals id are turned on and all others off. An id that matches no
            // cell turns every cell off, while the item still falls back to Sanserif below.
            // Requires _textItem to be set; both callers check it first.
            foreach (CellItem font in FontCellItems)
            {
                if (font.Id == id)
                {
                    font.IsOn = true;
                }
                else
                {
                    font.IsOn = false;
                }
            }

            switch ((FontCellId)id)
            {
                case FontCellId.Sanserif:
                    _textItem.FontFamily = FontKind.Sanserif;                    
                    break;
                case FontCellId.Cursive:
                    _textItem.FontFamily = FontKind.Cursive;                    
                    break;
                case FontCellId.Monospace:
                    _textItem.FontFamily = FontKind.Monospace;                    
                    break;
                case FontCellId.Verdana:
                    _textItem.FontFamily = FontKind.Verdana;                    
                    break;
                default:
                    _textItem.FontFamily = FontKind.Sanserif;                    
                    break;
            }
        }

        /// <summary>
        /// 文字入力の高さを更新
        /// </summary>
        private void UpdateSettingAreaHeight()
        {
            // Example: with TextViewBottom at 350, TextInput mode gives a height of 350, while
            // FontColor mode gives 200.
            switch (SettingMode)
            {
                case TextSettingMode.TextInput:
                    SettingAreaHeight = TextViewBottom;
                    break;
                default:
                    SettingAreaHeight = DefaultSettingAreaHeight;
                    break;
            }
        }
    }
}
