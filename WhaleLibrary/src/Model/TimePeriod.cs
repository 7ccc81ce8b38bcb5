/*
 * Represents a span between two DateTimes and measures its length and how much it overlaps another
 * span.
 */
using System;
using Ragnarok.MathEx;

namespace WhaleLibrary.Model
{
	/// <summary>
	/// 開始と終了の時刻で表す期間です(昼食休憩など)。
	/// </summary>
	public sealed class TimePeriod
	{
		private readonly DateTime start;
		private readonly DateTime end;

		public TimePeriod(DateTime start, DateTime end)
		{
			this.start = start;
			this.end = end;
		}

		/// <summary>
		/// 期間の長さ
		/// </summary>
		public TimeSpan Elapsed => this.end - this.start;

		/// <summary>
		/// 2つの期間が重なる長さを取得します。重ならなければ0です。
		/// </summary>
		public TimeSpan GetOverlap(TimePeriod other)
		{
			// Example: 12:00–12:40 and 12:30–13:00 → 12:40 − 12:30 = 10 minutes. Disjoint spans
			// give a negative value here, which is then clamped to zero.
			var overlap = MathUtil.Min(this.end, other.end) - MathUtil.Max(this.start, other.start);
			return MathUtil.Max(TimeSpan.Zero, overlap);
		}
	}
}
