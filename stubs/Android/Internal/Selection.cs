// Stand-in for the SQL that content queries take: a WHERE clause of column comparisons (=, ==, !=, <>,
// <, <=, >, >=, LIKE) against ? arguments, string or number literals, joined by AND, OR, NOT and
// parentheses, and an ORDER BY list of columns with ASC or DESC. LIKE is SQLite's: case-insensitive for
// ASCII, % and _ wildcards.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Android
{
    internal sealed class Selection
    {
        private readonly List<string> _tokens;
        private readonly string[] _args;
        private int _pos;
        private int _argIndex;

        private Selection(string text, string[] args)
        {
            _tokens = Tokenize(text);
            _args = args ?? new string[0];
        }

        /// <summary>A test of a row (column name to value) for the clause; null or empty matches all.</summary>
        public static Func<Func<string, object>, bool> Compile(string where, string[] args)
        {
            if (string.IsNullOrWhiteSpace(where))
            {
                return row => true;
            }
            var parser = new Selection(where, args);
            var test = parser.Or();
            if (parser._pos != parser._tokens.Count)
            {
                throw new ArgumentException("near \"" + parser._tokens[parser._pos] + "\": syntax error in " + where);
            }
            // Bind arguments left over after parsing are ignored here; Android's SQLite binding
            // throws IllegalArgumentException when more arguments are given than there are ?
            // placeholders.
            return test;
        }

        public static IEnumerable<T> Order<T>(IEnumerable<T> rows, string orderBy, Func<T, string, object> value)
        {
            if (string.IsNullOrWhiteSpace(orderBy))
            {
                return rows;
            }
            IOrderedEnumerable<T> ordered = null;
            foreach (var part in orderBy.Split(','))
            {
                var words = part.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                var column = words[0];
                // Only a second word of DESC is read, so COLLATE NOCASE or a trailing LIMIT has no
                // effect: "_id DESC LIMIT 1" sorts every row by _id descending and returns them
                // all, where SQLite would apply the collation and the limit.
                var desc = words.Length > 1 && words[1].Equals("DESC", StringComparison.OrdinalIgnoreCase);
                Func<T, object> key = r => value(r, column);
                if (ordered == null)
                {
                    ordered = desc ? rows.OrderByDescending(key, Comparer.Instance) : rows.OrderBy(key, Comparer.Instance);
                }
                else
                {
                    ordered = desc ? ordered.ThenByDescending(key, Comparer.Instance) : ordered.ThenBy(key, Comparer.Instance);
                }
            }
            return ordered;
        }

        private static List<string> Tokenize(string text)
        {
            var tokens = new List<string>();
            var i = 0;
            while (i < text.Length)
            {
                var c = text[i];
                if (char.IsWhiteSpace(c))
                {
                    i++;
                }
                else if (c == '\'')
                {
                    var b = new StringBuilder("'");
                    i++;
                    while (i < text.Length)
                    {
                        if (text[i] == '\'')
                        {
                            if (i + 1 < text.Length && text[i + 1] == '\'')
                            {
                                b.Append('\'');
                                i += 2;
                                continue;
                            }
                            i++;
                            break;
                        }
                        b.Append(text[i++]);
                    }
                    tokens.Add(b.ToString());
                }
                else if ("()?,".IndexOf(c) >= 0)
                {
                    tokens.Add(c.ToString());
                    i++;
                }
                else if ("=!<>".IndexOf(c) >= 0)
                {
                    var op = c.ToString();
                    if (i + 1 < text.Length && "=>".IndexOf(text[i + 1]) >= 0)
                    {
                        op += text[i + 1];
                    }
                    tokens.Add(op);
                    i += op.Length;
                }
                else
                {
                    var start = i;
                    while (i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '_' || text[i] == '.' || text[i] == '-'))
                    {
                        i++;
                    }
                    // A double-quoted identifier such as "width" stops here as an unrecognized
                    // token, though SQLite accepts quoted column names.
                    if (start == i)
                    {
                        throw new ArgumentException("unrecognized token: \"" + c + "\"");
                    }
                    tokens.Add(text.Substring(start, i - start));
                }
            }
            return tokens;
        }

        private string Peek => _pos < _tokens.Count ? _tokens[_pos] : null;

        private bool Accept(string keyword)
        {
            if (Peek != null && Peek.Equals(keyword, StringComparison.OrdinalIgnoreCase))
            {
                _pos++;
                return true;
            }
            return false;
        }

        private Func<Func<string, object>, bool> Or()
        {
            var left = And();
            while (Accept("OR"))
            {
                var l = left;
                var r = And();
                left = row => l(row) || r(row);
            }
            return left;
        }

        private Func<Func<string, object>, bool> And()
        {
            var left = Not();
            while (Accept("AND"))
            {
                var l = left;
                var r = Not();
                left = row => l(row) && r(row);
            }
            return left;
        }

        private Func<Func<string, object>, bool> Not()
        {
            if (Accept("NOT"))
            {
                var inner = Not();
                return row => !inner(row);
            }
            if (Accept("("))
            {
                var inner = Or();
                if (!Accept(")"))
                {
                    throw new ArgumentException("expected )");
                }
                return inner;
            }
            var column = Peek ?? throw new ArgumentException("incomplete input");
            _pos++;
            var op = (Peek ?? throw new ArgumentException("incomplete input")).ToUpperInvariant();
            _pos++;
            var operand = Operand();
            switch (op)
            {
                case "LIKE": return row => Like(row(column), operand);
                case "=":
                case "==": return row => Comparer.Instance.Compare(row(column), operand) == 0 && row(column) != null;
                case "!=":
                case "<>": return row => row(column) != null && Comparer.Instance.Compare(row(column), operand) != 0;
                case "<": return row => row(column) != null && Comparer.Instance.Compare(row(column), operand) < 0;
                case "<=": return row => row(column) != null && Comparer.Instance.Compare(row(column), operand) <= 0;
                case ">": return row => row(column) != null && Comparer.Instance.Compare(row(column), operand) > 0;
                case ">=": return row => row(column) != null && Comparer.Instance.Compare(row(column), operand) >= 0;
            }
            throw new ArgumentException("near \"" + op + "\": syntax error");
        }

        private object Operand()
        {
            var t = Peek ?? throw new ArgumentException("incomplete input");
            _pos++;
            if (t == "?")
            {
                if (_argIndex >= _args.Length)
                {
                    throw new ArgumentException("Too few bind arguments");
                }
                return _args[_argIndex++];
            }
            if (t.StartsWith("'"))
            {
                return t.Substring(1);
            }
            if (long.TryParse(t, NumberStyles.Integer, CultureInfo.InvariantCulture, out var l))
            {
                return l;
            }
            // Only integer literals become numbers, so 1.5, 1e3 and NULL all end in this error,
            // while SQLite reads the first two as real numbers and NULL as the null value.
            throw new ArgumentException("no such column: " + t);
        }

        private static bool Like(object value, object pattern)
        {
            if (value == null || pattern == null)
            {
                return false;
            }
            var v = Convert.ToString(value, CultureInfo.InvariantCulture);
            var p = Convert.ToString(pattern, CultureInfo.InvariantCulture);
            return LikeAt(v, 0, p, 0);
        }

        private static bool LikeAt(string v, int vi, string p, int pi)
        {
            while (pi < p.Length)
            {
                var c = p[pi];
                if (c == '%')
                {
                    for (var k = vi; k <= v.Length; k++)
                    {
                        if (LikeAt(v, k, p, pi + 1))
                        {
                            return true;
                        }
                    }
                    return false;
                }
                if (vi >= v.Length)
                {
                    return false;
                }
                if (c != '_' && char.ToLowerInvariant(c) != char.ToLowerInvariant(v[vi]))
                {
                    return false;
                }
                vi++;
                pi++;
            }
            return vi == v.Length;
        }

        /// <summary>Numbers compare as numbers (also when one side is numeric text), the rest as text.</summary>
        private sealed class Comparer : IComparer<object>
        {
            public static readonly Comparer Instance = new Comparer();

            public int Compare(object a, object b)
            {
                if (a == null || b == null)
                {
                    return a == null ? (b == null ? 0 : -1) : 1;
                }
                // Two strings that both parse as numbers compare numerically here, so '9' sorts
                // before '10'; SQLite compares two text values as text, which puts '10' before
                // '9'.
                if (IsNumber(a, out var x) && IsNumber(b, out var y))
                {
                    return x.CompareTo(y);
                }
                return string.CompareOrdinal(Convert.ToString(a, CultureInfo.InvariantCulture), Convert.ToString(b, CultureInfo.InvariantCulture));
            }

            private static bool IsNumber(object o, out double d)
            {
                switch (o)
                {
                    case int i: d = i; return true;
                    case long l: d = l; return true;
                    case double f: d = f; return true;
                    case string s: return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d);
                }
                d = 0;
                return false;
            }
        }
    }
}
