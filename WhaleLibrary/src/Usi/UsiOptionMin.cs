/*
 * Saved copy of one engine option's name, type and value for the engine list, serialized through
 * DataContract. UsiComputerEngine reapplies Value only to a reported option whose name and type
 * both match.
 */
using System.Runtime.Serialization;

namespace WhaleLibrary.Usi;

/// <summary>
/// エンジン一覧に保存するオプションの値です。
/// </summary>
[Serializable]
[DataContract]
public sealed class UsiOptionMin
{
	public UsiOptionMin(UsiOption option)
	{
		Name = option.Name;
		OptionType = option.OptionType;
		Value = option.Value;
	}

	[DataMember(Order = 1, IsRequired = true)]
	public string Name { get; private set; }
	[DataMember(Order = 2, IsRequired = true)]
	public UsiOptionType OptionType { get; private set; }
	[DataMember(Order = 3, IsRequired = true)]
	public string Value { get; set; }
}
