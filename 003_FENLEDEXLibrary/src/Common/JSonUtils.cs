/*
 * Reads and writes JSON in two ways. The file and embedded-resource methods use
 * DataContractJsonSerializer on streams, while Serialize and Deserialize use Json.NET on strings,
 * so the two pairs follow different attribute and naming rules. Resource reads first skip any byte
 * order mark that GetBomLength finds.
 */
using System.IO;
using System.Runtime.Serialization.Json;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;

namespace FENLEDEX.Library.Common
{
	public static class JSonUtils
	{
		/// <summary>
		/// リソースファイルから復元
		/// </summary>
		/// <param name="assembly">アセンブリ</param>
		/// <param name="filePath">ファイルパス</param>
		/// <returns>データ</returns>
		public static T DeserializeFromResourceFile<T>(Assembly assembly, string filePath)
		{
			T result = default(T);
			DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));
			// GetManifestResourceStream returns null for a name that is not in the assembly, and
			// GetBomLength then throws.
			using (Stream stream = assembly.GetManifestResourceStream(filePath))
			{
				int bomLength = GetBomLength(stream);
				// The seek is absolute from the start; this works because GetBomLength leaves the
				// stream where it found it.
				stream.Seek(bomLength, SeekOrigin.Begin);
				result = (T)serializer.ReadObject(stream);
			}
			return result;
		}

		/// <summary>
		/// リソースファイルから復元
		/// </summary>
		/// <param name="filePath">ファイルパス</param>
		/// <returns>データ</returns>
		public static T DeserializeFromResourceFile<T>(string filePath)
		{
			// GetExecutingAssembly is the assembly holding this library code, not the caller's, so
			// resources embedded elsewhere need the other overload.
			return DeserializeFromResourceFile<T>(Assembly.GetExecutingAssembly(), filePath);
		}

		/// <summary>
		/// ファイルから復元
		/// </summary>
		/// <param name="filePath">ファイルパス</param>
		/// <returns>データ</returns>
		public static T DeserializeFromFile<T>(string filePath)
		{
			T result = default(T);
			DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));
			// FileMode.Open throws when the file is missing, and this path does no BOM skipping.
			using (FileStream stream = new FileStream(filePath, FileMode.Open))
			{
				result = (T)serializer.ReadObject(stream);
			}
			return result;
		}

		/// <summary>
		/// ファイルに保存
		/// </summary>
		/// <param name="filePath">ファイルパス</param>
		/// <param name="data">データ</param>
		public static void SerializeToFile<T>(string filePath, T data)
		{
			DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));
			// FileMode.Create truncates and overwrites an existing file.
			using (FileStream stream = new FileStream(filePath, FileMode.Create))
			{
				serializer.WriteObject(stream, data);
			}
		}

		/// <summary>
		/// シリアライズ
		/// </summary>
		/// <param name="data">データ</param>
		/// <returns>Json文字列</returns>
		public static string Serialize<T>(T data)
		{
			return JsonConvert.SerializeObject(data);
		}

		/// <summary>
		/// デシリアライズ
		/// </summary>
		/// <param name="json">Json文字列</param>
		/// <returns>データ</returns>
		public static T Deserialize<T>(string json)
		{
			return JsonConvert.DeserializeObject<T>(json);
		}

		/// <summary>
		/// BOM長さの取得
		/// </summary>
		/// <param name="stream">ストリーム</param>
		/// <returns>バイト読み取り</returns>
		private static int GetBomLength(Stream stream)
		{
			byte[] signature = new byte[4];
			int readBytes = stream.Read(signature, 0, 4);
			// Seeking back by the count actually read restores the starting position, even when
			// the stream held fewer than four bytes.
			stream.Seek(-readBytes, SeekOrigin.Current);

			Encoding encoding = null;
			// UTF-16 (BE)
			if (readBytes >= 2 && signature[0] == 0xFE && signature[1] == 0xFF)
			{
				encoding = new UnicodeEncoding(true, true);
			}
			// UTF-16 (LE)
			else if (readBytes >= 2 && signature[0] == 0xFF && signature[1] == 0xFE)
			{
				// ただしUTF-32(LE)かもしれない
				if (readBytes >= 4 && signature[2] == 0x00 && signature[3] == 0x00)
				{
					// FF FE 00 00 is tested inside the UTF-16 LE branch because UTF-32 LE starts
					// with the same two bytes.
					encoding = new UTF32Encoding(false, true);
				}
				else
				{
					encoding = new UnicodeEncoding(false, true);
				}
			}
			// UTF-8
			else if (readBytes >= 3 && signature[0] == 0xEF && signature[1] == 0xBB && signature[2] == 0xBF)
			{
				encoding = new UTF8Encoding(true, true);
			}
			// UTF-32 (BE)
			else if ((readBytes >= 4 && signature[0] == 0x00 && signature[1] == 0x00) && ((signature[2] == 0xFE) && (signature[3] == 0xFF)))
			{
				encoding = new UTF32Encoding(true, true);
			}
			if (encoding == null)
			{
				return 0;
			}
			// Each encoding is built with its BOM flag set, so GetPreamble returns the mark: 3
			// bytes for UTF-8, 2 for UTF-16 and 4 for UTF-32. No match returns 0; for example, EF
			// BB BF 7B gives 3.
			return encoding.GetPreamble().Length;
		}
	}
}
