/*
 * Holds the game's starting-position setting, saved through DataContract serialization in member
 * order. A flag chooses between the given BoardType preset and the current position.
 */
using System.Runtime.Serialization;
using WhaleLibrary.Core;

namespace WhaleLibrary.Usi;

/// <summary>
/// 対局の開始局面の設定です。
/// </summary>
[Serializable]
[DataContract]
public sealed class UsiStartBoardData
{
	/// <summary>
	/// trueならBoardTypeの局面から、falseなら現局面から対局します。
	/// </summary>
	[DataMember(Order = 1)]
	public bool UseBoardType { get; set; }
	[DataMember(Order = 2)]
	public BoardType BoardType { get; set; }
}
