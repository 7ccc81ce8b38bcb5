/*
 * Chooses which AutoPlay runs next by cycling through Priority values in rising order and wrapping
 * around. It skips priorities with no play or too few moves. The chosen play's move limit is set
 * to the manager's maximum.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using WhaleLibrary.Usi;

namespace WhaleLibrary.Model
{
	/// <summary>
	/// 自動手順の優先度に基づいて、次に実行する自動手順を選択するためのクラス。
	/// </summary>
	public sealed class AutoPlayPicker
	{
		#region 定数・変数
		private readonly AutoPlayManager manager;
		/// <summary>
		/// Priority of the last pick; -1 makes the first Pick start at the lowest priority.
		/// </summary>
		private int prevPriority = -1;
		#endregion

		#region プロパティ・データソース
		#endregion

		#region コンストラクタ・デストラクタ

		/// <summary>
		/// <see cref="AutoPlayPicker"/> クラスの新しいインスタンスを初期化します。
		/// </summary>
		public AutoPlayPicker(AutoPlayManager manager)
		{
			this.manager = manager;
		}
		#endregion

		#region メソッド

		/// <summary>
		/// 添字が範囲内ならそのまま、範囲外なら先頭の添字を返します。
		/// </summary>
		private static int CircularIndex(int index, int minIndex, int maxIndex)
		{
			// With range 0 to 2, index 3 wraps to 0 and index 1 stays 1.
			return (minIndex <= index && index <= maxIndex) ? index : minIndex;
		}

		/// <summary>
		/// 与えられた自動手順の中から、前回選択したものの次の優先度を持つ自動手順を一つ選択します。
		/// </summary>
		/// <param name="autoPlayList">自動手順のリスト。</param>
		public AutoPlay Pick(IEnumerable<AutoPlay> autoPlayList)
		{
			if (autoPlayList == null) { throw new ArgumentNullException("autoPlayList"); }

			if (!autoPlayList.Any()) { return null; }

			// 自動手順の優先順 - 番号が若いほど優先度が高い。
			var minPriority = autoPlayList.Min(e => e.Priority);
			var maxPriority = autoPlayList.Max(e => e.Priority);
			var range = (maxPriority - minPriority + 1);

			var priority = this.prevPriority;
			for (int i = 0; i < range; ++i)
			{
				// With priorities {0, 2} after picking 0, range is 3. Priority 1 has no play, then
				// 2 is chosen. The next call wraps 3 to 0.
				priority = CircularIndex(priority + 1, minPriority, maxPriority);

				var autoPlay = autoPlayList.FirstOrDefault(e => priority == e.Priority);
				if (autoPlay != null && autoPlay.MaxMoveCount >= this.manager.AutoPlayMinimumMoveCount)
				{
					// The play's full length is only checked against the minimum; its run is then
					// capped at the manager's maximum.
					autoPlay.MaxMoveCount = this.manager.AutoPlayMaximumMoveCount;
					this.prevPriority = autoPlay.Priority;
					return autoPlay;
				}
			}

			return null;
		}
		#endregion
	}
}
