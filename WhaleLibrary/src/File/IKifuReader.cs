using System.IO;
using WhaleLibrary.Model;

namespace WhaleLibrary.File
{
	/// <summary>
	/// 棋譜ファイルの読み込みを行います。
	/// </summary>
	public interface IKifuReader
	{
		/// <summary>
		/// この形式の棋譜として読み込めるか調べます。readerは読み進められることがあります。
		/// </summary>
		bool CanHandle(TextReader reader);

		/// <summary>
		/// 棋譜を読み込みます。
		/// </summary>
		MoveNodeTree Load(TextReader reader);
	}
}
