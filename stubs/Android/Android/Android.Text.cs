// Stand-in for Android.Text: text laid out in lines (split at line breaks, words wrapped to the width)
// with the paint's font metrics as Android takes them (line height = descent - ascent, rounded), drawn
// with SkiaSharp; the text paint and the ellipsizing kinds.
using System;
using System.Collections.Generic;
using Android.Graphics;

namespace Android.Text
{
    public class TextPaint : Paint
    {
        public TextPaint()
        {
        }

        public TextPaint(Paint p) : base(p)
        {
        }
    }

    public static class TextUtils
    {
        public sealed class TruncateAt : Java.Lang.Object
        {
            private readonly string _name;

            private TruncateAt(string name) => _name = name;

            public static TruncateAt Start { get; } = new TruncateAt("START");

            public static TruncateAt Middle { get; } = new TruncateAt("MIDDLE");

            public static TruncateAt End { get; } = new TruncateAt("END");

            public static TruncateAt Marquee { get; } = new TruncateAt("MARQUEE");

            public override string ToString() => _name;
        }
    }

    public abstract class Layout : Java.Lang.Object
    {
        public sealed class Alignment : Java.Lang.Object
        {
            private readonly string _name;

            private Alignment(string name) => _name = name;

            public static Alignment AlignNormal { get; } = new Alignment("ALIGN_NORMAL");

            public static Alignment AlignOpposite { get; } = new Alignment("ALIGN_OPPOSITE");

            public static Alignment AlignCenter { get; } = new Alignment("ALIGN_CENTER");

            public override string ToString() => _name;
        }

        public abstract int Width { get; }

        public abstract int Height { get; }

        public abstract int LineCount { get; }

        public abstract void Draw(Canvas canvas);
    }

    public class StaticLayout : Layout
    {
        private readonly TextPaint _paint;
        private readonly int _width;
        private readonly Alignment _align;
        private readonly List<string> _lines = new List<string>();
        private readonly int _ascent;
        private readonly int _descent;
        private readonly int _lineHeight;
        private readonly bool _includePad;
        private readonly int _top;
        private readonly int _bottom;

        public StaticLayout(string source, TextPaint paint, int width, Alignment align, float spacingmult, float spacingadd, bool includepad)
        {
            _paint = paint;
            _width = width;
            _align = align;
            _includePad = includepad;
            var metrics = paint.Native.FontMetrics;
            _ascent = (int)Math.Round(metrics.Ascent, MidpointRounding.AwayFromZero);
            _descent = (int)Math.Round(metrics.Descent, MidpointRounding.AwayFromZero);
            _top = (int)Math.Floor(metrics.Top);
            _bottom = (int)Math.Ceiling(metrics.Bottom);
            _lineHeight = (int)Math.Round((_descent - _ascent) * spacingmult + spacingadd, MidpointRounding.AwayFromZero);
            foreach (var paragraph in (source ?? string.Empty).Split('\n'))
            {
                Wrap(paragraph);
            }
        }

        /// <summary>Greedy wrapping at spaces; a word wider than the width is broken between characters.
        /// Widths are compared to the pixel, so text measured for this width stays on its line.</summary>
        private void Wrap(string paragraph)
        {
            if (_paint.MeasureText(paragraph) <= _width + 1 || paragraph.Length <= 1)
            {
                _lines.Add(paragraph);
                return;
            }
            var line = string.Empty;
            // Lines break only at spaces, or inside a single word that is too wide for the width.
            // Android's line breaker also breaks after hyphens and follows Unicode line-breaking
            // rules, so wrapped lines can differ from the phone's.
            foreach (var word in paragraph.Split(' '))
            {
                var candidate = line.Length == 0 ? word : line + " " + word;
                if (_paint.MeasureText(candidate.TrimEnd()) <= _width + 1)
                {
                    line = candidate;
                    continue;
                }
                if (line.Length > 0)
                {
                    _lines.Add(line);
                }
                line = word;
                while (line.Length > 1 && _paint.MeasureText(line) > _width + 1)
                {
                    var n = line.Length - 1;
                    while (n > 1 && _paint.MeasureText(line.Substring(0, n)) > _width + 1)
                    {
                        n--;
                    }
                    _lines.Add(line.Substring(0, n));
                    line = line.Substring(n);
                }
            }
            _lines.Add(line);
        }

        internal int LineHeight => _lineHeight;

        public override int Width => _width;

        /// <summary>All lines; with includepad the font's extra top and bottom room as well.</summary>
        public override int Height => _lines.Count * _lineHeight + (_includePad ? (_ascent - _top) + (_bottom - _descent) : 0);

        public override int LineCount => _lines.Count;

        public override void Draw(Canvas canvas)
        {
            var y = _includePad ? _ascent - _top : 0;
            foreach (var line in _lines)
            {
                var lineWidth = _paint.MeasureText(line.TrimEnd());
                float x = 0;
                if (_align == Alignment.AlignCenter)
                {
                    x = (_width - lineWidth) / 2f;
                }
                else if (_align == Alignment.AlignOpposite)
                {
                    // AlignOpposite always puts the line against the right edge here, and
                    // AlignNormal against the left. Android decides both by the paragraph's text
                    // direction, so right-to-left text is mirrored there.
                    x = _width - lineWidth;
                }
                canvas.DrawText(line, x, y - _ascent, _paint);
                y += _lineHeight;
            }
        }
    }
}
