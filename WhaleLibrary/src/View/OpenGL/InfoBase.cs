/*
 * Base for settings read from info.json files, one file per folder. ReadInfoDirectory deserializes
 * each subfolder's file into the given type and sets DirectoryPath, which derived types use to
 * find files stored beside it.
 */
using Newtonsoft.Json;
using Ragnarok;
using Ragnarok.Utility;

namespace WhaleLibrary.View.OpenGL;

/// <summary>
/// フォルダごとに置く情報ファイル(info.json)の基本クラスです。
/// </summary>
public class InfoBase
{
	public const string InfoFileName = "info.json";

	/// <summary>
	/// 名前です。
	/// </summary>
	public string Title { get; set; } = string.Empty;

	/// <summary>
	/// 情報ファイルのあるフォルダです。
	/// </summary>
	[JsonIgnore]
	public string DirectoryPath { get; private set; } = string.Empty;

	/// <summary>
	/// フォルダの下の各フォルダから情報ファイルを読みます。情報ファイルのないフォルダ、読めないファイルは飛ばします。
	/// </summary>
	public static List<T> ReadInfoDirectory<T>(string dirPath)
		where T : InfoBase
	{
		var list = new List<T>();
		// Only direct subfolders are searched, in sorted path order, so the list order does not
		// depend on the file system.
		foreach (var dir in Directory.EnumerateDirectories(dirPath).OrderBy(x => x))
		{
			var path = Path.Combine(dir, InfoFileName);
			if (!System.IO.File.Exists(path))
			{
				continue;
			}
			try
			{
				var info = JsonUtil.Deserialize<T>(System.IO.File.ReadAllText(path));
				// DirectoryPath is not part of the JSON, so it is set here after reading.
				info.DirectoryPath = dir;
				list.Add(info);
			}
			catch (Exception ex)
			{
				Log.ErrorException(ex, $"{path}: 情報ファイルの読み込みに失敗しました。");
			}
		}
		return list;
	}
}
