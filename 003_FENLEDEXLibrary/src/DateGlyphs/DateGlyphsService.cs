/*
 * Turns a text into an ordered list of glyph image resource paths, one per slash or digit
 * character, and wraps that list in a Glyphs object. A lazily created shared instance holds the
 * fixed character-to-path table.
 */
using System.Collections.Generic;

namespace FENLEDEX.Library.DateGlyphs {
    public class DateGlyphsService {
        private static DateGlyphsService _instance;

        /// <summary>
        /// The instance is created on the first read of this property and the same one is returned
        /// afterwards.
        /// </summary>
        public static DateGlyphsService Instance => _instance ?? ( _instance = new DateGlyphsService() );

        /// <summary>
        /// Only '/' and the digits 0 to 9 are keys, so only those characters produce a path.
        /// </summary>
        private readonly IReadOnlyDictionary<char, string> _pathDic = new Dictionary<char, string> {
            {
                '/',
                "FENLEDEX.Library.Resources.DateGlyphs.date_glyph_slash.png"
            }, {
                '0',
                "FENLEDEX.Library.Resources.DateGlyphs.date_glyph_0.png"
            }, {
                '1',
                "FENLEDEX.Library.Resources.DateGlyphs.date_glyph_1.png"
            }, {
                '2',
                "FENLEDEX.Library.Resources.DateGlyphs.date_glyph_2.png"
            }, {
                '3',
                "FENLEDEX.Library.Resources.DateGlyphs.date_glyph_3.png"
            }, {
                '4',
                "FENLEDEX.Library.Resources.DateGlyphs.date_glyph_4.png"
            }, {
                '5',
                "FENLEDEX.Library.Resources.DateGlyphs.date_glyph_5.png"
            }, {
                '6',
                "FENLEDEX.Library.Resources.DateGlyphs.date_glyph_6.png"
            }, {
                '7',
                "FENLEDEX.Library.Resources.DateGlyphs.date_glyph_7.png"
            }, {
                '8',
                "FENLEDEX.Library.Resources.DateGlyphs.date_glyph_8.png"
            }, {
                '9',
                "FENLEDEX.Library.Resources.DateGlyphs.date_glyph_9.png"
            }
        };

        /// <summary>
        /// Null text throws when the loop runs; empty text gives a Glyphs built from an empty list.
        /// </summary>
        public Glyphs GetGlyphs( string text ) {
            var paths = new List<string>();
            // Characters without a table entry are skipped, while order and repeats are kept:
            // "12-3/4" yields the paths for 1, 2, 3, slash and 4, so five paths.
            foreach ( var t in text ) {
                if ( _pathDic.ContainsKey( t ) ) {
                    paths.Add( _pathDic[ t ] );
                }
            }

            return new Glyphs( paths );
        }
    }
}
