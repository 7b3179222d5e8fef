using System.Collections.Generic;

namespace FENLEDEX.Library.DateGlyphs {
    /// <summary>
    /// The glyph pictures of one date text: embedded resource paths, one per character, in the
    /// text's order.
    /// </summary>
    public class Glyphs {
        public IReadOnlyList<string> Paths { get; }

        public Glyphs( List<string> paths ) {
            Paths = paths;
        }
    }
}
