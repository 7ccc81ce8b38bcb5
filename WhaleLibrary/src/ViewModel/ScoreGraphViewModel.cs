/*
 * Exposes the shared settings object to the score graph view; the reference is set once at
 * construction, and the class holds no other state.
 */
using Ragnarok;
using Ragnarok.ObjectModel;
using WhaleLibrary.Core;
using WhaleLibrary.Model;

namespace WhaleLibrary.ViewModel
{
	/// <summary>
	/// 形勢グラフ情報表示用モデルです。
	/// </summary>
	public sealed class ScoreGraphViewModel : NotifyObject
	{
		public ScoreGraphViewModel(SettingsBase settings)
		{
			this.Settings = settings;
		}

		public SettingsBase Settings { get; private set; }
	}
}
