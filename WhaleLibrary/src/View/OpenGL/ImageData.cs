/*
 * Holds one selectable image together with its name. LoadImageData builds one from a file; on
 * failure it logs and returns null, so callers can skip files that fail to load.
 */
using Ragnarok;

namespace WhaleLibrary.View.OpenGL;

/// <summary>
/// 選べる画像(駒・盤・駒台)の1つです。
/// </summary>
public sealed class ImageData
{
	/// <param name="title">画像の名前</param>
	/// <param name="bitmap">画像</param>
	/// <param name="isFile">Data/Imageのファイルから読んだ画像ならtrue、既定の画像ならfalse</param>
	public ImageData(string title, Bitmap bitmap, bool isFile)
	{
		Title = title;
		Bitmap = bitmap;
	}

	public string Title { get; }

	public Bitmap Bitmap { get; }

	/// <summary>
	/// 画像ファイルを読み込みます。名前は拡張子を除いたファイル名です。読めないときはnullを返します。
	/// </summary>
	public static ImageData? LoadImageData(string path)
	{
		try
		{
			// For a file named wood.png the title is wood.
			return new ImageData(Path.GetFileNameWithoutExtension(path), new Bitmap(path), true);
		}
		catch (Exception ex)
		{
			Log.ErrorException(ex, $"{path}: 画像の読み込みに失敗しました。");
			return null;
		}
	}
}
