/*
 * Describes one evaluation image set read from info.json. The listed files are loaded from the
 * set's folder the first time Bitmaps is read, and are kept after that.
 */
namespace WhaleLibrary.View.OpenGL;

/// <summary>
/// 評価値の画像セット(Data/Evaluationの下のフォルダ1つ)の情報です。
/// </summary>
public sealed class ImageSetInfo : InfoBase
{
	private List<Bitmap>? bitmaps;

	/// <summary>
	/// 画像ファイル名のリストです。先手が不利な画像から有利な画像の順に並べます。
	/// </summary>
	public List<string> ImageList { get; set; } = new();

	/// <summary>
	/// 画像を取得します。最初に使うときに読み込みます。
	/// </summary>
	public IReadOnlyList<Bitmap> Bitmaps =>
		this.bitmaps ??= ImageList.Select(x => new Bitmap(Path.Combine(DirectoryPath, x))).ToList();
}
