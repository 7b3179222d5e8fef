/*
 * Extension helpers for the print-capability enums, plus PaperSetting, the four-field description
 * of paper, layout, finish and auto-correction from which capability lookup keys are built. The
 * helpers derive a LayoutCategory from a LayoutType's name, test for square layouts, list the
 * frames a paper type allows, turn a BorderColor into a System.Drawing Color, and classify
 * attribute keys for saving or resetting print preferences.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Security.Cryptography;

namespace FENLEDEX.Library.PrintCapabilities
{       
    public static class AttributesExt
    {
        /// <summary>
        /// LayoutCategory取得
        /// </summary>
        /// <param name="type">LayoutType</param>
        /// <returns>LayoutCategory</returns>
        public static LayoutCategory ToLayoutCategory(this LayoutType type)
        {
            // Uses the text before the first underscore of the enum name, or the whole name if it
            // has none. Square_Single maps to SquareSingle and every other Square_ name to
            // SquareNup. Otherwise the prefix must equal a LayoutCategory name, e.g. a Nup_ name
            // gives Nup; if it does not, Enum.Parse throws ArgumentException.
            string[] str = type.ToString().Split('_');
            if (str[0].Equals("Square"))
            {
                if(type == LayoutType.Square_Single)
                {
                    return LayoutCategory.SquareSingle;
                }
                else
                {
                    return LayoutCategory.SquareNup;
                }
            }
            else
            {
                return (LayoutCategory)Enum.Parse(typeof(LayoutCategory), str[0]);
            }
        }

        /// <summary>
        /// 四角レイアウトか？
        /// </summary>
        /// <param name="category">レイアウトカテゴリ</param>
        /// <returns>true / false</returns>
        public static bool IsSquareLayout(this LayoutCategory category)
        {
            return category == LayoutCategory.SquareSingle || category == LayoutCategory.SquareNup;
        }
        
        /// <summary>
        /// 四角レイアウトか？
        /// </summary>
        /// <param name="type">レイアウトタイプ</param>
        /// <returns>true / false</returns>
        public static bool IsSquareLayout(this LayoutType type)
        {
            // Goes through ToLayoutCategory, so it throws for the same layout types that method
            // cannot map.
            return IsSquareLayout(type.ToLayoutCategory());
        }
       
        /// <summary>
        /// The paper types listed get every FrameType: the built-in frames are for the square tab
        /// paper SB (the QX10's). Any other paper, including None, gets only None and B2BFrame_1 to _5.
        /// </summary>
        public static List<FrameType> GetFrameList(this PaperType paperType)
        {
            // A new list is built on each call, so callers may change it freely. For the listed
            // papers the order is Enum.GetValues order, i.e. by underlying value.
            List<FrameType> list = new List<FrameType>();

            switch (paperType)
            {
                case PaperType.P:
                case PaperType.L:
                case PaperType.H:
                case PaperType.LH:
                case PaperType.SL:
                case PaperType.KG:
                case PaperType.SB:
                    foreach (FrameType s in Enum.GetValues(typeof(FrameType)))
                    {
                        list.Add(s);
                    }
                    break;
                default:
                    list.Add(FrameType.None);
                    list.Add(FrameType.B2BFrame_1);
                    list.Add(FrameType.B2BFrame_2);
                    list.Add(FrameType.B2BFrame_3);
                    list.Add(FrameType.B2BFrame_4);
                    list.Add(FrameType.B2BFrame_5);
                    break;
            }
            return list;
        }
        /// <summary>
        /// BorderColorから.net用Colorに変換する
        /// </summary>
        /// <param name="borderColor">ボーダーの色</param>
        /// <returns>Color</returns>
        public static Color ToColor(this BorderColor borderColor)
        {
            // Any BorderColor other than White or Black gives Color.Empty.
            Color color = Color.Empty;

            switch (borderColor)
            {
                case BorderColor.White:
                    color = Color.White;
                    break;
                case BorderColor.Black:
                    color = Color.Black;
                    break;
            }
            return color;
        }

        /// <summary>
        /// 印刷設定保存用アトリビュートかどうか
        /// </summary>
        /// <param name="key">アトリビュートキー</param>
        /// <returns>true / false</returns>
        public static bool IsSavingPreferenceAttribute(this AttributeKey key)
        {
            // Eleven keys are saved. FittingMethod, FrameType, FilterType, the overcoat keys,
            // LayoutCategory, PrinterType and None are not. The list is rebuilt on every call.
            List<AttributeKey> list = new List<AttributeKey>(){
                AttributeKey.PaperType,
                AttributeKey.LayoutType,
                AttributeKey.PrintFinishType,
                AttributeKey.AutoCorrectionOnPrinterSide,
                AttributeKey.Borderless,
                AttributeKey.BorderWidthType,
                AttributeKey.BorderColor,
                AttributeKey.DateType,
                AttributeKey.FillDots,
                AttributeKey.LayoutOrientation,
                AttributeKey.CornerRadius
            };
            return list.Contains(key);
        }

        /// <summary>
        /// 印刷設定リセット対象アトリビュートかどうか
        /// </summary>
        /// <param name="key">アトリビュートキー</param>
        /// <returns>true / false</returns>
        public static bool IsResetPreferenceAttribute(this AttributeKey key)
        {
            // Every key is reset except None, LayoutCategory and PrinterType, including keys that
            // IsSavingPreferenceAttribute does not save.
            if(key == AttributeKey.None || key == AttributeKey.LayoutCategory || key == AttributeKey.PrinterType)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// プリンターが対応している角丸の最小サイズ
        /// </summary>
        /// <returns>CornerRadius</returns>
        public static CornerRadius GetCornerRadiusMinimum()
        {
            // Always CornerRadius.None, whatever the printer.
            return CornerRadius.None;
        }
    }
    
    
    #region PageSetting
    /// <summary>
    /// 紙情報クラス
    /// </summary>
    /// <remarks>
    /// 本クラスは、現在印刷に必要最低限の情報しか表現できない。
    /// もっと多くの属性を表現するには本クラスを拡張する必要がある。
    /// </remarks>
    public class PaperSetting
    {
        /// <summary>
        /// 紙種
        /// </summary>
        public PaperType Paper { get; set; }
        /// <summary>
        /// レイアウト
        /// </summary>
        public LayoutType Layout { get; set; }
        /// <summary>
        /// 仕上
        /// </summary>
        public PrintFinishType PrintFinish { get; set; }
        /// <summary>
        /// 自動色補正
        /// </summary>
        public AutoCorrectionOnPrinterSide AutoCorrectionOnPrinterSide { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PaperSetting()
        {
            // Defaults: no paper and no layout, glossy finish, auto-correction on.
            this.Paper = PaperType.None;
            this.Layout = LayoutType.None;
            this.PrintFinish = PrintFinishType.GlossyPrint;
            this.AutoCorrectionOnPrinterSide = AutoCorrectionOnPrinterSide.On;
        }

        /// <summary>
        /// 比較用メソッド
        /// </summary>
        /// <param name="obj">比較対象</param>
        /// <returns>true / false</returns>
        public override bool Equals(object obj)
        {
            PaperSetting data = obj as PaperSetting;
            if (data == null) return false;
            // Value equality over all four fields; a null argument or one that is not a
            // PaperSetting is unequal.
            return this.Paper == data.Paper && this.Layout == data.Layout && this.PrintFinish == data.PrintFinish && this.AutoCorrectionOnPrinterSide == data.AutoCorrectionOnPrinterSide;
        }
        /// <summary>
        /// ハッシュコード取得メソッド
        /// </summary>
        /// <returns>ハッシュコード</returns>
        public override int GetHashCode()
        {
            // Equal settings concatenate to the same string and so hash alike, which Dictionary
            // and HashSet keys need.
            return (this.Paper.ToString() + this.Layout.ToString() + this.PrintFinish.ToString() + this.AutoCorrectionOnPrinterSide.ToString()).GetHashCode();
        }
    }
    #endregion
}
