/*
 * Defines the keys for layout editing operations and their lists, and a generic operation-list
 * interface. The interface offers a string key, an observable item collection, setup with keys to
 * exclude, teardown and item selection.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace FENLEDEX.Models.Layout
{
    // ファンクリストの種別
    public enum OperationItemKey
    {
        /// <summary>
        /// Values are implicit, so inserting a member shifts every later value; anything that
        /// stored a number would then read a different key.
        /// </summary>
        None,
        BackToRoot,
        OperationListCP,
        OperationListCP2ndG,
        OperationListQX,
        PaperSetting,
        LayoutOrientation,
        TabOrientation,
        Borderless,
        BorderColor,
        BorderWidth,
        FittingMethod,
        FillDots,
        Frame,
        Stamp,
        Text,
        Paint,
        Filter,
        Overcoat,
        SelectPhotos,
        DeletePage,
        DateType,
        QrCode,
        Corner,

        LayoutOrientationList,
        TabOrientationList,
        BorderlessList,
        BorderWidthList,
        BorderColorList,
        FillDotsList,
        FrameList,
        StampList,
        FilterList,
        OvercoatList,
        FontList,
        TextColorList,
        TextBackColorList,
        TextAlignList,
        TextStyleList,
        PenWidthList,
        PenColorList,
        BlurredPenWidthList,
        BlurredPenColorList,
        EraserList,
        SelectedStampList,
        SelectedTextList,
        SelectedImageList,
        MoveTopMost,
        MoveBackMost,
        SwapPhoto,
        Edit,
        Triming,
        DateTypeList,
        PhotoAdjust,
        OvercoatColorTypeList,
        SelectedQrCodeList,
        QrCodeSizeList,
        FittingMethodList
    }

    public interface ILayoutOperationList<T>
    {
        string ListKey { get; }

        /// <summary>
        /// Items is an ObservableCollection, which raises CollectionChanged on each add, remove or
        /// replace.
        /// </summary>
        ObservableCollection<T> Items { get; }

        /// <summary>
        /// Keys to leave out arrive as strings, not as OperationItemKey values.
        /// </summary>
        void Initialize(IEnumerable<string> blackListKeys);

        void Terminate();

        void SelectItem(T item);
    }
}
