/*
 * Holds the description of one paper type as read from a paper data file: its display name, its up
 * and eject directions as clockwise angles, the pixel-per-millimetre value, the paper rectangle,
 * the borderless print rectangle and the dot grid. Every property has a private setter, so values
 * arrive only through the data-contract members. PaperInfoGetterService keys its dictionary by the
 * PaperType parsed here.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Text;
using DataContract = System.Runtime.Serialization.DataContractAttribute;
using DataMember = System.Runtime.Serialization.DataMemberAttribute;
using FENLEDEX.Library.Common;
using FENLEDEX.Library.PrintCapabilities;

namespace FENLEDEX.Library.Layout.Information
{
    /// <summary>
    /// 用紙情報。
    /// </summary>
    [DataContract]
    public class PaperInfo
    {
        /// <summary>
        /// constructor。
        /// </summary>
        public PaperInfo()
        {
            // Nothing.
        }

        /// <summary>
        /// 用紙タイプ。
        /// </summary>
        public PaperType PaperType { get; private set; }

        /// <summary>
        /// paper_type is stored as the enum member name and converted with Enum.Parse, which throws
        /// ArgumentException for a name not in PaperType. Writing goes back through ToString, so
        /// the same name round-trips.
        /// </summary>
        [DataMember(Name = "paper_type")]
        private string PaperTypeKeyword { get { return PaperType.ToString(); } set { PaperType = (PaperType)Enum.Parse(typeof(PaperType), value); } }

        /// <summary>
        /// 表示名。
        /// </summary>
        [DataMember(Name = "display_name")]
        public string DisplayName { get; private set; }

        /// <summary>
        /// 上方向（0/90/180/270）
        /// ※時計回りの回転角。
        /// </summary>
        [DataMember(Name = "up_direction")]
        public int UpDirection { get; private set; }

        /// <summary>
        /// 排出方向（0/90/180/270）
        /// ※時計回りの回転角。
        /// </summary>
        [DataMember(Name = "eject_direction")]
        public int EjectDirection { get; private set; }

        /// <summary>
        /// ピクセル／mmの値。
        /// </summary>
        [DataMember(Name = "pixel_to_mm")]
        public float PixelToMM {
            get ; private set ; 
        }

        /// <summary>
        /// ボーダレスレイアウトで印刷する領域。
        /// </summary>
        [DataMember(Name = "borderless_rect")]
        public Rectangle BorderlessRect { get; private set ; }
        
        /// <summary>
        /// 用紙の領域。
        /// </summary>
        [DataMember(Name = "paper_rect")]
        public Rectangle PaperRect { get; private set ; }
        
        /// <summary>
        /// ドット情報
        /// </summary>
        [DataMember(Name = "dot_info")]
        public DotInfo DotInfo { get; private set; }

        /// <summary>
        /// ToString
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            var message = new StringBuilder();
            message.Append(string.Format("{0}={1}", "PaperType", PaperType));
            message.Append(string.Format(", {0}={1}", "UpDirection", UpDirection));
            message.Append(string.Format(", {0}={1}", "EjectDirection", EjectDirection));

            // Prints rectangles as (X, Y, Width, Height), for example (0, 0, 1200, 1800), instead
            // of using Rectangle's own ToString with named fields.
            Func<Rectangle, string> rect2str = (r) => { return string.Format("({0}, {1}, {2}, {3})", r.X, r.Y, r.Width, r.Height); };
            message.Append(", BorderlessRect=" + rect2str(BorderlessRect));
            message.Append(", PaperRect=" + rect2str(PaperRect));
            
            // DotInfo's text is nested in parentheses. When DotInfo is null, string.Format
            // substitutes an empty string and the output ends in DotInfo=().
            message.Append(string.Format(", {0}=({1})", "DotInfo", DotInfo));
            return message.ToString();
        }
    
    }
}
