/*
 * Holds the pen state for the drawing page: a selectable color list, five pen widths, and a mode,
 * with current choices marked through the ExclusionSelect helpers. When a PaintItem is attached,
 * the current color, width and mode are pushed into it. Its Polylines changes are then relayed as
 * AddPaintItem and RemovePaintItem property notifications. Mode changes go through
 * ChangeSettingMode, which sets the item's paint mode and the pens' blur flag before storing
 * SettingMode, which in turn sets IsPaintEdit.
 */
#region using

using System.Linq;
using Xamarin.Forms;
using System.Collections.Generic;
using System.Collections.Specialized;
using FENLEDEX.Models.Layout.DecorationItem;
using FENLEDEX.Common.Binding;

#endregion

namespace FENLEDEX.Models.Layout
{
    /// <summary>
    /// 印刷設定：お絵描き設定ページのデータソースクラスです
    /// </summary>
    public class PaintSettingDataSource : BindableBase
    {
        #region プロパティ変更通知対象
        /// <summary>
        /// 8 is one of the widths in PenSizeList (2, 4, 8, 14, 22), and the constructor looks up
        /// the pen for this width.
        /// </summary>
        private float _defaultPenSize = 8f;

        /// <summary>
        /// ペインモードかどうかを設定・取得します
        /// </summary>
        private bool _isPaintEdit;
        public bool IsPaintEdit
        {
            get { return _isPaintEdit; }
            set { SetProperty(ref _isPaintEdit, value); }
        }
        /// <summary>
        /// Black is both the initially selected color and the starting value of _tmpColor.
        /// </summary>
        private Color _defaultPenColor = Color.FromRgb(0, 0, 0);
        /// <summary>
        /// デフォルトペン色情報が格納された色リストを取得します
        /// </summary>
        public List<SelectableItem<Color>> PaintColorList { get; }

        /// <summary>
        /// ペン太さのデフォルト値を取得します
        /// </summary>
        public List<PenInfo> PenSizeList { get; } = new List<PenInfo>() { new PenInfo(2f), new PenInfo(4f), new PenInfo(8f), new PenInfo(14f), new PenInfo(22f) };

        /// <summary>
        /// ペンのサイズ情報を設定・取得します
        /// </summary>
        private PenInfo _penSize;
        public PenInfo PenSize
        {
            get { return _penSize; }
            set
            {
                SetProperty(ref _penSize, value);
                // The value must not be null, since LineWidth is read to mark the chosen width in
                // PenSizeList and to push it to an attached PaintItem.
                PenInfo.ExclusionSelectLineWidth(_penSize.LineWidth, PenSizeList);
                if (_paintItem != null)
                {
                    _paintItem.PenSize = value.LineWidth;
                }
            }
        }

        /// <summary>
        /// ペンの色情報を設定・取得します
        /// </summary>
        private SelectableItem<Color> _selectdColor;
        public SelectableItem<Color> SelectdColor
        {
            get { return _selectdColor; }
            set
            {
                SetProperty(ref _selectdColor, value);
                // The value must not be null. The chosen color is marked in PaintColorList and
                // pushed to an attached PaintItem.
                SelectableItem<Color>.ExclusionSelectItem(_selectdColor.Item, PaintColorList);
                if (_paintItem != null)
                {
                    _paintItem.SelectdColor = value.Item;
                }
                // The last chosen color is remembered so normal and blurred pen modes can restore
                // it after the eraser.
                _tmpColor = value.Item;
            }
        }


        /// <summary>
        /// ペンのモード設定情報を設定・取得します
        /// </summary>
        private PaintSettingMode _settingMode;
        public PaintSettingMode SettingMode
        {
            get { return _settingMode; }
            set
            {
                SetProperty(ref _settingMode, value);
                // Only None changes the PaintItem directly, turning its mode off. Other modes just
                // enable editing; setting the item's mode for them is left to ChangeSettingMode.
                if (this.SettingMode == PaintSettingMode.None)
                {
                    IsPaintEdit = false;
                    if (this.PaintItem != null)
                    {
                        this.PaintItem.PaintMode = PaintMode.None;
                    }
                }
                else
                {
                    IsPaintEdit = true;
                }
            }
        }

        /// <summary>
        /// お絵描き情報を設定・取得します
        /// </summary>
        private PaintItem _paintItem;
        public PaintItem PaintItem
        {
            get { return _paintItem; }
            set
            {
                SetProperty(ref _paintItem, value);
                if (this._paintItem != null)
                {
                    // SelectdColor and PenSize must already be set; the constructor assigns both
                    // fields, so the first attach works.
                    PaintItem.SelectdColor = this.SelectdColor.Item;
                    PaintItem.PenSize = this.PenSize.LineWidth;
                    // Subscribes so strokes added to or removed from the item are relayed by
                    // Polylines_CollectionChanged.
                    PaintItem.Polylines.CollectionChanged += Polylines_CollectionChanged;
                    // Reapplies the current mode so a newly attached item starts in the same pen
                    // mode and blur state.
                    ChangeSettingMode(this.SettingMode);
                }
            }
        }

        private DelegateCommand<PaintSettingMode> _changeSettingModeCommand;
        /// <summary>
        /// モード切り替えコマンドを設定・取得します
        /// </summary>
        public DelegateCommand<PaintSettingMode> ChangeSettingModeCommand
        {
            get
            {
                if (_changeSettingModeCommand == null)
                {
                    // The command is created on first access and routes to ChangeSettingMode.
                    _changeSettingModeCommand = new DelegateCommand<PaintSettingMode>(this.ChangeSettingMode);
                }
                return _changeSettingModeCommand;
            }
        }

        #endregion


        /// <summary>
        /// PaintSettingDataSourceクラス・コンストラクタ。
        /// </summary>
        public PaintSettingDataSource()
        {
            // ペン色リストに選択情報を付与しリストデータソースとして保持する(初期値の色を選択状態にしておく)
            List<SelectableItem<Color>> colorList = SupportColor.PaintColorList().Select(color => new SelectableItem<Color>(color)).ToList();
            // The backing field is set directly because the SelectdColor setter reads
            // PaintColorList, which is not assigned until the next line.
            this._selectdColor = SelectableItem<Color>.ExclusionSelectItem(_defaultPenColor, colorList);
            this.PaintColorList = colorList;

            this._tmpColor = _defaultPenColor;
            // ペン太さリストもペン色リストと同様にデフォルトで選択状態にある項目をセットしておく
            this._penSize = PenInfo.ExclusionSelectLineWidth(_defaultPenSize, this.PenSizeList);
        }


        #region privateメソッド

        /// <summary>
        /// Holds the last chosen pen color; switching to the eraser leaves it unchanged.
        /// </summary>
        private Color _tmpColor;

        /// <summary>
        /// ペインモードの変更通知
        /// </summary>
        /// <param name="mode">ペインモード情報</param>
        private void ChangeSettingMode(PaintSettingMode mode)
        {
            // Without a PaintItem, only SettingMode is stored below.
            if (this._paintItem != null)
            {
                switch (mode)
                {
                    case PaintSettingMode.NomalPen:
                        // The remembered color is restored so returning from the eraser draws in
                        // the last chosen color again.
                        this._paintItem.SelectdColor = this._tmpColor;
                        this._paintItem.PaintMode = PaintMode.NomalPen;
                        PenInfo.SetBlur(false, PenSizeList);
                        break;
                    case PaintSettingMode.BurredPen:
                        this._paintItem.SelectdColor = this._tmpColor;
                        this._paintItem.PaintMode = PaintMode.BurredPen;
                        // Only the blurred pen turns blur on for the width entries; the normal pen
                        // and the eraser turn it off.
                        PenInfo.SetBlur(true, PenSizeList);
                        break;
                    case PaintSettingMode.EraserPen:
                        // The eraser changes only the mode and blur, keeping the item's color as
                        // it was.
                        this._paintItem.PaintMode = PaintMode.EraserPen;
                        PenInfo.SetBlur(false, PenSizeList);
                        break;
                    default:
                        this._paintItem.PaintMode = PaintMode.None;
                        break;
                }
            }
            // Set last so the SettingMode setter updates IsPaintEdit. For None, it also sets the
            // item's PaintMode to None a second time.
            this.SettingMode = mode;
        }

        #endregion


        /// <summary>
        /// 最後に追加された線（"AddPaintItem" の通知で参照する）
        /// </summary>
        public object AddPaintItem { get; private set; }

        /// <summary>
        /// 最後に削除された線（"RemovePaintItem" の通知で参照する）
        /// </summary>
        public object RemovePaintItem { get; private set; }

        /// <summary>
        /// お絵描き情報に変更があった際に通知を受け取るハンドラです。
        /// </summary>
        /// <param name="sender">送信オブジェクト</param>
        /// <param name="e">お絵描き情報の状態変更情報</param>
        public void Polylines_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add and Remove are relayed; Replace, Move and Reset raise no notification.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Only the first added item is recorded. For example, a batch of two strokes
                    // reports the first one, and null NewItems gives null.
                    AddPaintItem = e.NewItems?[0];
                    this.RaisePropertyChanged("AddPaintItem");
                    break;

                case NotifyCollectionChangedAction.Remove:
                    // Only the first removed item is recorded, and null OldItems gives null.
                    RemovePaintItem = e.OldItems?[0];
                    this.RaisePropertyChanged("RemovePaintItem");
                    break;
            }
        }
    }
}
