/*
 * Holds the black and white engines of the current game as notifying properties and clears both
 * engines' think reports together. A side set to null is simply skipped.
 */
using Ragnarok.ObjectModel;
using WhaleLibrary.Usi;

namespace WhaleLibrary.Model
{
	/// <summary>
	/// 対局中の両者のエンジンを保持します。
	/// </summary>
	public sealed class GameModel : NotifyObject
	{
		/// <summary>
		/// 先手のエンジン
		/// </summary>
		public UsiEngine? BlackEngine
		{
			get { return GetValue<UsiEngine?>(nameof(BlackEngine)); }
			set { SetValue(nameof(BlackEngine), value); }
		}

		/// <summary>
		/// 後手のエンジン
		/// </summary>
		public UsiEngine? WhiteEngine
		{
			get { return GetValue<UsiEngine?>(nameof(WhiteEngine)); }
			set { SetValue(nameof(WhiteEngine), value); }
		}

		/// <summary>
		/// 両者の思考情報を消します。
		/// </summary>
		public void ClearReport()
		{
			BlackEngine?.ClearThinkReport();
			WhiteEngine?.ClearThinkReport();
		}
	}
}
