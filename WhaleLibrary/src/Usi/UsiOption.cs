using System.Text.RegularExpressions;

namespace WhaleLibrary.Usi;

/// <summary>
/// USIのオプションの種類です。
/// </summary>
public enum UsiOptionType
{
	Check,
	Spin,
	Combo,
	Button,
	String,
	Filename,
}

/// <summary>
/// エンジンがoptionコマンドで宣言したオプションと、その値です。
/// </summary>
public sealed class UsiOption
{
	/// <summary>
	/// 先読み(ponder)を使うかどうかのオプションです。
	/// </summary>
	public static readonly UsiOption USI_Ponder = new UsiOption("USI_Ponder", UsiOptionType.Check, "false");

	/// <summary>
	/// 名前、種類、既定値を取り出します。既定値の後のmin、max、varは読みません。
	/// </summary>
	private static readonly Regex OptionRegex = new Regex(
		@"^option\s+name\s+(.+?)\s+type\s+(\S+)(?:\s+default(?:\s(.*?))?)?(?:\s+(?:min|max|var)\s.*)?\s*$");

	private UsiOption(string name, UsiOptionType type, string value)
	{
		Name = name;
		OptionType = type;
		Value = value;
		DefaultBool = value == "true";
	}

	public string Name { get; }
	public UsiOptionType OptionType { get; }
	/// <summary>
	/// check型の既定値です。
	/// </summary>
	public bool DefaultBool { get; }
	/// <summary>
	/// setoptionで送る値です。最初は既定値です。
	/// </summary>
	public string Value { get; set; }

	/// <summary>
	/// 「option name 名前 type 種類 default 既定値 ...」を解析します。解析できなければnullです。
	/// </summary>
	internal static UsiOption? Parse(string line)
	{
		var m = OptionRegex.Match(line);
		if (!m.Success || !Enum.TryParse<UsiOptionType>(m.Groups[2].Value, true, out var type))
			return null;
		return new UsiOption(m.Groups[1].Value, type, m.Groups[3].Value);
	}
}
