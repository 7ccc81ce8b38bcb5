/*
 * Wraps one engine info report with a priority for ordering playback. Smaller values come first,
 * taken from the engine index or else the zero-based MultiPV rank, so MultiPV 3 gives 2.
 */
namespace WhaleLibrary.Usi;

/// <summary>
/// 自動再生の順番を決めるための、優先度付きの読み筋です。
/// </summary>
public sealed class UsiPriorityReport : IUsiPriority
{
	/// <summary>
	/// 優先度はエンジンの番号、番号がなければ何番目の読み筋か(0から)です。小さいほど優先されます。
	/// </summary>
	public UsiPriorityReport(UsiThinkReport report, int? engineIndex)
	{
		Report = report;
		// With no engine index, the 1-based MultiPV is shifted down by one, so the best line gets
		// priority 0.
		Priority = engineIndex ?? report.MultiPV - 1;
	}

	public UsiThinkReport Report { get; }
	public long Nodes => Report.Nodes;
	public int Priority { get; set; }
}
