// Stand-in for the EXIF parser behind Android's ExifInterface: reads the TIFF block of a JPEG's APP1
// segment (IFD0 and the Exif sub-IFD) into tag name to value text, the way ExifInterface reports them
// (numbers as decimal text, rationals as "n/d", ASCII without its terminator). Other formats have none.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Android
{
    internal static class ExifReader
    {
        /// <summary>
        /// Only these ten tags are reported, and only IFD0 and the Exif sub-IFD are read. Android's
        /// ExifInterface also reports the other Exif tags, GPS ones included, so any other tag name
        /// gives nothing in this stub.
        /// </summary>
        private static readonly Dictionary<int, string> Names = new Dictionary<int, string>
        {
            [0x0100] = "ImageWidth",
            [0x0101] = "ImageLength",
            [0x010F] = "Make",
            [0x0110] = "Model",
            [0x0112] = "Orientation",
            [0x0132] = "DateTime",
            [0x9003] = "DateTimeOriginal",
            [0x9004] = "DateTimeDigitized",
            [0xA002] = "PixelXDimension",
            [0xA003] = "PixelYDimension",
        };

        public static Dictionary<string, string> Read(Stream stream)
        {
            var tags = new Dictionary<string, string>();
            try
            {
                var tiff = FindTiff(stream);
                if (tiff != null)
                {
                    ReadTiff(tiff, tags);
                }
            }
            catch (EndOfStreamException)
            {
            }
            catch (ArgumentOutOfRangeException)
            {
            }
            catch (IndexOutOfRangeException)
            {
            }
            return tags;
        }

        private static byte[] FindTiff(Stream stream)
        {
            var reader = new BinaryReader(stream);
            if (reader.ReadByte() != 0xFF || reader.ReadByte() != 0xD8)
            {
                return null;
            }
            while (true)
            {
                if (reader.ReadByte() != 0xFF)
                {
                    return null;
                }
                var marker = reader.ReadByte();
                while (marker == 0xFF)
                {
                    marker = reader.ReadByte();
                }
                if (marker == 0xD9 || marker == 0xDA)
                {
                    return null;
                }
                var length = (reader.ReadByte() << 8) | reader.ReadByte();
                var data = reader.ReadBytes(length - 2);
                if (marker == 0xE1 && data.Length > 6 && Encoding.ASCII.GetString(data, 0, 6) == "Exif\0\0")
                {
                    return data.Skip(6).ToArray();
                }
            }
        }

        private static void ReadTiff(byte[] t, Dictionary<string, string> tags)
        {
            var little = t[0] == 'I' && t[1] == 'I';
            int U16(int o) => little ? t[o] | (t[o + 1] << 8) : (t[o] << 8) | t[o + 1];
            int U32(int o) => little ? t[o] | (t[o + 1] << 8) | (t[o + 2] << 16) | (t[o + 3] << 24) : (t[o] << 24) | (t[o + 1] << 16) | (t[o + 2] << 8) | t[o + 3];
            if (U16(2) != 42)
            {
                return;
            }
            var visited = new HashSet<int>();
            void ReadIfd(int offset)
            {
                if (offset <= 0 || offset + 2 > t.Length || !visited.Add(offset))
                {
                    return;
                }
                var count = U16(offset);
                for (var i = 0; i < count; i++)
                {
                    var e = offset + 2 + i * 12;
                    var tag = U16(e);
                    var type = U16(e + 2);
                    var n = U32(e + 4);
                    var size = type switch { 1 => 1, 2 => 1, 3 => 2, 4 => 4, 5 => 8, 7 => 1, 9 => 4, 10 => 8, _ => 0 };
                    var at = size * n <= 4 ? e + 8 : U32(e + 8);
                    if (tag == 0x8769)
                    {
                        ReadIfd(U32(e + 8));
                        continue;
                    }
                    if (!Names.TryGetValue(tag, out var name) || size == 0 || n <= 0 || at + size * n > t.Length)
                    {
                        continue;
                    }
                    string value;
                    switch (type)
                    {
                        case 2:
                            value = Encoding.ASCII.GetString(t, at, n).TrimEnd('\0');
                            break;
                        case 3:
                            value = U16(at).ToString(CultureInfo.InvariantCulture);
                            break;
                        case 4:
                            value = ((uint)U32(at)).ToString(CultureInfo.InvariantCulture);
                            break;
                        case 9:
                            value = U32(at).ToString(CultureInfo.InvariantCulture);
                            break;
                        case 5:
                            value = ((uint)U32(at)).ToString(CultureInfo.InvariantCulture) + "/" + ((uint)U32(at + 4)).ToString(CultureInfo.InvariantCulture);
                            break;
                        case 10:
                            value = U32(at).ToString(CultureInfo.InvariantCulture) + "/" + U32(at + 4).ToString(CultureInfo.InvariantCulture);
                            break;
                        default:
                            value = t[at].ToString(CultureInfo.InvariantCulture);
                            break;
                    }
                    tags[name] = value;
                }
            }
            ReadIfd(U32(4));
        }
    }
}
