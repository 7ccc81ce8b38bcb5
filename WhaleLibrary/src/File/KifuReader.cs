/*
 * Turns a file path, a stream, raw bytes or text into a MoveNodeTree. Each overload reduces its
 * input to the next form: path to bytes, stream to bytes, bytes to text, and text to a tree. Only
 * the text overload picks a format. It offers the text to the KIF, CSA and JSON readers in that
 * order, and the first reader that accepts it builds the tree.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using Hnx8.ReadJEnc;
using WhaleLibrary.File.Csa;
using WhaleLibrary.File.Json;
using WhaleLibrary.File.Kif;

namespace WhaleLibrary.File
{
	public static class KifuReader
	{
		public static Model.MoveNodeTree Load(string filepath, Encoding? encoding = null)
		{
			// An empty path is rejected with ArgumentNullException, the same as a null one.
			if (string.IsNullOrEmpty(filepath))
				throw new ArgumentNullException(nameof(filepath));

			return LoadFrom(System.IO.File.ReadAllBytes(filepath), encoding);
		}

		public static Model.MoveNodeTree LoadFrom(Stream stream, Encoding? encoding = null)
		{
			if (stream == null)
				throw new ArgumentNullException(nameof(stream));

			// Only the bytes from the stream's current position onward are copied. The caller's
			// stream is left open.
			using (var memStream = new MemoryStream())
			{
				stream.CopyTo(memStream);

				return LoadFrom(memStream.ToArray(), encoding);
			}
		}

		public static Model.MoveNodeTree LoadFrom(byte[] data, Encoding? encoding = null)
		{
			if (data == null)
				throw new ArgumentNullException(nameof(data));

			string text;
			if (encoding != null)
			{
				text = encoding.GetString(data);
			}
			else
			{
				_ = Ragnarok.Util.SJisEncoding;
				// With no encoding given, ReadJEnc detects the Japanese encoding and decodes the
				// bytes. If the result is null or empty, the text overload throws.
				ReadJEnc.JP.GetEncoding(data, data.Length, out text);
			}

			return LoadFrom(text);
		}

		public static Model.MoveNodeTree LoadFrom(string text)
		{
			if (string.IsNullOrEmpty(text))
				throw new ArgumentNullException(nameof(text));

			IKifuReader[] readers = {
				new KifReader(),
				new CsaReader(),
				new JsonReader(),
			};

			// Each probe gets its own StringReader because CanHandle may read lines. Load then
			// gets a fresh reader, so parsing starts again at the first character.
			foreach (IKifuReader reader in readers)
			{
				using (var stringReader = new StringReader(text))
				{
					if (reader.CanHandle(stringReader) == false)
						continue;
				}

				using (var stringReader = new StringReader(text))
				{
					return reader.Load(stringReader);
				}
			}

			// Reached only when all three readers reject the text.
			throw new FileFormatException("不明なフォーマットの棋譜です。");
		}
	}
}
