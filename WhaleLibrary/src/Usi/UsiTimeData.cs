/*
 * Holds the clock settings saved through DataContract. IsTimeoutable has no DataMember, so it is
 * left out of that serialization.
 */
using System.Runtime.Serialization;

namespace WhaleLibrary.Usi;

/// <summary>
/// 対局の持ち時間の設定です。
/// </summary>
[Serializable]
[DataContract]
public sealed class UsiTimeData
{
	[DataMember(Order = 1)]
	public TimeSpan AllotedTime { get; set; }
	[DataMember(Order = 2)]
	public TimeSpan ByoyomiTime { get; set; }
	/// <summary>
	/// 時間切れでも負けにならないかどうかです。対局ごとに決めるので保存しません。
	/// </summary>
	public bool IsTimeoutable { get; set; }

	public UsiTimeData Clone()
	{
		// All members are value types, so the shallow copy shares nothing with the original.
		return (UsiTimeData)MemberwiseClone();
	}
}
