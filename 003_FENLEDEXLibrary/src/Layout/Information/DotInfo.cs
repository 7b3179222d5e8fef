/*
 * Describes a grid of dots: where it starts, how many dots run along each axis, the spacing
 * between them, the drawn size of each dot and the fill colour. The serializer writes the private
 * int fields and the fill_color string. The public properties only read those fields and pack
 * start, interval and size into System.Drawing Point and Size values, which are built fresh on
 * every access.
 */
using System;
using System.Drawing;
using DataContract = System.Runtime.Serialization.DataContractAttribute;
using DataMember = System.Runtime.Serialization.DataMemberAttribute;
using System.Text;

namespace FENLEDEX.Library.Layout.Information
{
    /// <summary>
    /// ドット情報を保持するクラス。
    /// </summary>
    [DataContract]
    public class DotInfo
    {
        /// <summary>
        /// コンストラクタ。
        /// </summary>
        public DotInfo()
        {
            _startX = 0;
            _startY = 0;
            _countX = 0;
            _countY = 0;
            _intervalX = 0;
            _intervalY = 0;
            _dotWidth = 0;
            _dotHeight = 0;
        }

        /// <summary>
        /// 塗りつぶし色。
        /// </summary>
        public FillColorType FillColorType { get; private set; }

        /// <summary>
        /// The fill colour is stored as the enum member name. The setter runs Enum.Parse, which is
        /// case-sensitive here and throws ArgumentException for a name FillColorType does not
        /// define, so one bad entry makes the whole deserialization fail.
        /// </summary>
        [DataMember(Name = "fill_color")]
        private string FillColor {
            get { return FillColorType.ToString();}
            set { FillColorType = (FillColorType)Enum.Parse(typeof(FillColorType), value); } } 

        public Point StartPoint { get { return new Point(_startX, _startY); } }

        [DataMember(Name = "start_x")]
        private int _startX;

        [DataMember(Name = "start_y")]
        private int _startY;

        /// <summary>
        /// ドット数
        /// </summary>
        public int CountX{ get { return _countX; } }

        [DataMember(Name = "count_x")]
        private int _countX;

        public int CountY { get { return _countY; } }

        [DataMember(Name = "count_y")]
        private int _countY;

        /// <summary>
        /// ドットの周期
        /// </summary>
        public Size Interval { get { return new Size(_intervalX, _intervalY); } }

        [DataMember(Name = "interval_x")]
        private int _intervalX;

        [DataMember(Name = "interval_y")]
        private int _intervalY;

        /// <summary>
        ///  ドットの表示サイズ
        /// </summary>
        public Size DotSize { get { return new Size(_dotWidth, _dotHeight); } }

        [DataMember(Name = "dot_width")]
        private int _dotWidth;

        [DataMember(Name = "dot_height")]
        private int _dotHeight;


        /// <summary>
        /// ToString
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Builds one line that starts with the FillColorType name and lists Point and Size in
            // their default ToString form, such as StartPoint={X=10,Y=20}. PaperInfo.ToString
            // embeds this text inside parentheses.
            StringBuilder message = new StringBuilder();
            message.Append(string.Format("{0}={1}", "FillColorType", FillColorType));
            message.Append(string.Format(", {0}={1}", "StartPoint", StartPoint));
            message.Append(string.Format(", {0}={1}", "CountX", CountX));
            message.Append(string.Format(", {0}={1}", "CountY", CountY));
            message.Append(string.Format(", {0}={1}", "Interval", Interval));
            message.Append(string.Format(", {0}={1}", "DotSize", DotSize));
            return message.ToString();
        }
    }
}
