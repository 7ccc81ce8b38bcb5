/*
 * Runs at most one automatic playback at a time, driven by the frame timer's EnterFrame event,
 * which the constructor subscribes and Dispose removes. Important playbacks given to AddAutoPlay
 * stop the current playback and start at once on the UI thread. Other playbacks wait in a list
 * that keeps only the newest one per priority. While nothing plays, OnEnterFrame adds each frame's
 * elapsed time to an idle counter. Once playback is enabled and allowed and the idle time reaches
 * the configured interval, it has the picker choose one candidate under the list lock. Every frame
 * then advances the current playback, and Stop clears it and restarts the idle count.
 */
using System;
using System.Collections.Generic;

using Ragnarok.Forms;
using Ragnarok.ObjectModel;

namespace WhaleLibrary.Model
{
	/// <summary>
	/// 自動再生をフレームごとに進めます。
	/// </summary>
	/// <remarks>
	/// 棋譜を動かす再生(IsImportant)は追加されるとすぐに始まります。
	/// 読み筋の再生は優先度ごとに一つずつ残しておき、再生していない時間が設定の間隔を超えるたびに
	/// <see cref="AutoPlayPicker"/>で一つ選んで再生します。
	/// </remarks>
	public sealed class AutoPlayManager : NotifyObject, IDisposable
	{
		private readonly SettingsBase settings;
		private readonly AutoPlayPicker picker;
		/// <summary>
		/// Touched by AddAutoPlay callers and by the frame handler, so every access locks on the
		/// list itself.
		/// </summary>
		private readonly List<AutoPlay> autoPlayList = new List<AutoPlay>();
		private AutoPlay? autoPlay;
		/// <summary>
		/// Grows only while no playback runs. Stop and ResetAutoPlayBaseTime set it back to zero.
		/// </summary>
		private TimeSpan idleTime;

		public AutoPlayManager(SettingsBase settings)
		{
			this.settings = settings ?? throw new ArgumentNullException(nameof(settings));
			this.picker = new AutoPlayPicker(this);
			// Registers the settings object so the DependOn attribute on UseAutoPlay can follow
			// AS_UseAutoPlay.
			AddDependModel(settings);
			TheWhale.FrameTimer.EnterFrame += OnEnterFrame;
		}

		/// <summary>
		/// 読み筋の自動再生を使うかどうかを取得または設定します。
		/// </summary>
		[DependOn(typeof(SettingsBase), nameof(SettingsBase.AS_UseAutoPlay))]
		public bool UseAutoPlay
		{
			get => this.settings.AS_UseAutoPlay;
			set => this.settings.AS_UseAutoPlay = value;
		}

		/// <summary>
		/// 今のモードで読み筋の自動再生ができるかどうかを取得または設定します。
		/// </summary>
		public bool CanAutoPlay
		{
			get => GetValue<bool>();
			set => SetValue(value);
		}

		/// <summary>
		/// 再生中かどうかを取得します。
		/// </summary>
		public bool IsPlaying => this.autoPlay != null;

		/// <summary>
		/// 再生する読み筋の最小手数を取得します。
		/// </summary>
		public int AutoPlayMinimumMoveCount => this.settings.AP_AutoPlayMinimumMoveCount;

		/// <summary>
		/// 再生する読み筋の最大手数を取得します。
		/// </summary>
		public int AutoPlayMaximumMoveCount => this.settings.AP_AutoPlayMaximumMoveCount;

		/// <summary>
		/// 自動再生を追加します。
		/// </summary>
		public void AddAutoPlay(AutoPlay autoPlay)
		{
			if (autoPlay == null)
				throw new ArgumentNullException(nameof(autoPlay));
			// A playback whose own Validate fails is dropped silently rather than throwing.
			if (!autoPlay.Validate())
				return;

			if (autoPlay.IsImportant)
			{
				// Stop and Start run together on the UI thread, so the replaced playback is always
				// stopped before the new one begins.
				FormsUtil.UIProcess(() =>
				{
					Stop();
					Start(autoPlay);
				});
				return;
			}

			// 同じ優先度の読み筋は新しいものに置き換えます。
			lock (this.autoPlayList)
			{
				// Example: with waiting priorities 1 and 2, adding a new priority-2 playback
				// leaves the old priority 1 and the new priority 2.
				this.autoPlayList.RemoveAll(e => e.Priority == autoPlay.Priority);
				this.autoPlayList.Add(autoPlay);
			}
		}

		/// <summary>
		/// 再生中の自動再生を止めます。
		/// </summary>
		public void StopAutoPlay() => FormsUtil.UIProcess(Stop);

		/// <summary>
		/// 読み筋の自動再生をすべて消し、再生中なら止めます。
		/// </summary>
		/// <param name="includeImportant">棋譜を動かす再生も止めるかどうか。</param>
		public void StopAndClearAutoPlay(bool includeImportant)
		{
			lock (this.autoPlayList)
				this.autoPlayList.Clear();

			FormsUtil.UIProcess(() =>
			{
				// With includeImportant false, only a running non-important playback stops. When
				// nothing plays, the null-conditional gives null, which is not equal to false, so
				// Stop is skipped.
				if (includeImportant || this.autoPlay?.IsImportant == false)
					Stop();
			});
		}

		/// <summary>
		/// 次の読み筋の再生までの時間を数え直します。
		/// </summary>
		public void ResetAutoPlayBaseTime() => this.idleTime = TimeSpan.Zero;

		private void Start(AutoPlay autoPlay)
		{
			// Playbacks flagged IsResetInterval take all three intervals from the current
			// settings, in milliseconds, replacing whatever they carried.
			if (autoPlay.IsResetInterval)
			{
				autoPlay.BeginningInterval = TimeSpan.FromMilliseconds(this.settings.AP_AutoPlayBeginningIntervalMS);
				autoPlay.MoveInterval = TimeSpan.FromMilliseconds(this.settings.AP_AutoPlayMoveIntervalMS);
				autoPlay.EndingInterval = TimeSpan.FromMilliseconds(this.settings.AP_AutoPlayEndingIntervalMS);
			}

			this.autoPlay = autoPlay;
			autoPlay.Start();
			// IsPlaying has just changed, so command states are refreshed.
			FormsUtil.InvalidateCommand();
		}

		private void Stop()
		{
			var autoPlay = this.autoPlay;
			if (autoPlay == null)
				return;

			// The field is cleared before the playback's own Stop runs, so IsPlaying already reads
			// false during it.
			this.autoPlay = null;
			autoPlay.Stop();
			// After any playback ends, the next candidate waits a full interval of idle time.
			ResetAutoPlayBaseTime();
			FormsUtil.InvalidateCommand();
		}

		private void OnEnterFrame(object? sender, FrameEventArgs e)
		{
			if (this.autoPlay == null)
			{
				// Example: with a 2000 ms interval and frames of about 16.7 ms, roughly 120 idle
				// frames pass before a candidate is picked.
				this.idleTime += e.ElapsedTime;
				if (!UseAutoPlay || !CanAutoPlay ||
					this.idleTime < TimeSpan.FromMilliseconds(this.settings.AP_AutoPlayIntervalMS))
					return;

				AutoPlay? next;
				lock (this.autoPlayList)
					next = this.picker.Pick(this.autoPlayList);
				if (next == null)
					return;
				// Falls through, so a newly started playback gets its first Update in the same
				// frame.
				Start(next);
			}

			// Update returning false ends the playback, which also restarts the idle count.
			if (!this.autoPlay!.Update(e.ElapsedTime))
				Stop();
		}

		public void Dispose()
		{
			// Without this, the frame timer would keep calling into a disposed manager.
			TheWhale.FrameTimer.EnterFrame -= OnEnterFrame;
		}
	}
}
