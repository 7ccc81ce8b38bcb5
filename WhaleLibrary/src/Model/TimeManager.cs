/*
 * Keeps each side's clock and measures the current turn's thinking time. While a turn is active, a
 * 100 ms timer publishes totals, remaining time and byoyomi flags as observable properties. It
 * also plays countdown sounds and handles expiry. StartThinkingTime and StopThinkingTime must
 * alternate: starting while a turn is active throws, and stopping with no active turn does
 * nothing. Stopping folds the elapsed time, cut to whole seconds, into the side's TimeData and
 * clears the shared start instant and timeout callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Ragnarok;
using Ragnarok.MathEx;
using Ragnarok.Utility;
using Ragnarok.ObjectModel;
using WhaleLibrary.Usi;

namespace WhaleLibrary.Model
{
	public sealed class TimeManager : NotifyObject
	{
		private readonly System.Threading.Timer timeTimer;
		private readonly Ragnarok.Utility.ReentrancyLock timerLock = new ReentrancyLock();
		/// <summary>
		/// Taken and cleared atomically on timeout, so it fires at most once per StartThinkingTime.
		/// </summary>
		private Action? timeoutCallback;
		/// <summary>
		/// DateTime.MinValue means no turn is being timed, and GetThinkingTime then reports zero.
		/// </summary>
		private DateTime startingThinkTime = DateTime.MinValue;

		public TimeManager()
		{
			// Both sides start with 0 seconds of main time and 10 seconds of byoyomi. The Timer
			// made with only a callback stays idle until StartThinkingTime calls Change.
			TimeSpan allotedTime = TimeSpan.FromSeconds(0.0);
			TimeSpan byoyomiTime = TimeSpan.FromSeconds(10.0);
			BlackTimeData = new TimeData(allotedTime, byoyomiTime, null, 0.0, UsiEngineType.Null);
			WhiteTimeData = new TimeData(allotedTime, byoyomiTime, null, 0.0, UsiEngineType.Null);
			ThinkingTime = TimeSpan.Zero;
			BreakTimePeriods = new List<TimePeriod>();
			timeTimer = new System.Threading.Timer(OnIntervalTimeCallback);
		}

		/// <summary>
		/// 最小指し手時間を取得または設定します。
		/// </summary>
		public TimeSpan MinimumMoveTime { get; set; }

		/// <summary>
		/// 黒番の持ち時間情報
		/// </summary>
		public TimeData BlackTimeData
		{
			get { return GetValue<TimeData>(nameof(BlackTimeData))!; }
			private set { SetValue(nameof(BlackTimeData), value); }
		}

		/// <summary>
		/// 白番の持ち時間情報
		/// </summary>
		public TimeData WhiteTimeData
		{
			get { return GetValue<TimeData>(nameof(WhiteTimeData))!; }
			private set { SetValue(nameof(WhiteTimeData), value); }
		}

		public Core.Colour ActiveTurn
		{
			get { return GetValue<Core.Colour>(nameof(ActiveTurn)); }
			private set { SetValue(nameof(ActiveTurn), value); }
		}

		/// <summary>
		/// 指定した手番の持ち時間情報を取得します。
		/// </summary>
		/// <param name="turn">持ち時間情報の設定値を取得する対象の手番</param>
		/// <returns></returns>
		public TimeData GetTimeData(Core.Colour turn)
		{
			return turn == Core.Colour.Black ? BlackTimeData : WhiteTimeData;
		}

		/// <summary>
		/// 思考中手番の持ち時間情報を取得します。
		/// </summary>
		public TimeData ActiveTimeData
		{
			get { return GetTimeData(ActiveTurn); }
		}

		/// <summary>
		/// 現在の思考時間を取得する。
		/// </summary>
		public TimeSpan ThinkingTime
		{
			get { return GetValue<TimeSpan>(nameof(ThinkingTime))!; }
			private set { SetValue(nameof(ThinkingTime), value); }
		}

		/// <summary>
		/// 黒の制限時間を取得します。
		/// </summary>
		public TimeSpan BlackLimitTime
		{
			get { return GetValue<TimeSpan>(nameof(BlackLimitTime))!; }
			private set { SetValue(nameof(BlackLimitTime), value); }
		}

		/// <summary>
		/// 白の制限時間を取得します。
		/// </summary>
		public TimeSpan WhiteLimitTime
		{
			get { return GetValue<TimeSpan>(nameof(WhiteLimitTime))!; }
			private set { SetValue(nameof(WhiteLimitTime), value); }
		}

		/// <summary>
		/// 黒の総使用時間を取得する。
		/// </summary>
		public TimeSpan BlackTotalThinkTime
		{
			get { return GetValue<TimeSpan>(nameof(BlackTotalThinkTime))!; }
			private set { SetValue(nameof(BlackTotalThinkTime), value); }
		}

		/// <summary>
		/// 白の総使用時間を取得する。
		/// </summary>
		public TimeSpan WhiteTotalThinkTime
		{
			get { return GetValue<TimeSpan>(nameof(WhiteTotalThinkTime))!; }
			private set { SetValue(nameof(WhiteTotalThinkTime), value); }
		}

		/// <summary>
		/// 黒の残り時間を取得する。
		/// </summary>
		public TimeSpan BlackRemainingTime
		{
			get { return GetValue<TimeSpan>(nameof(BlackRemainingTime))!; }
			private set { SetValue(nameof(BlackRemainingTime), value); }
		}

		/// <summary>
		/// 白の残り時間を取得する。
		/// </summary>
		public TimeSpan WhiteRemainingTime
		{
			get { return GetValue<TimeSpan>(nameof(WhiteRemainingTime))!; }
			private set { SetValue(nameof(WhiteRemainingTime), value); }
		}

		/// <summary>
		/// 黒が秒読み中かどうかを取得する。
		/// </summary>
		public bool IsBlackByoyomi
		{
			get { return GetValue<bool>(nameof(IsBlackByoyomi))!; }
			private set { SetValue(nameof(IsBlackByoyomi), value); }
		}

		/// <summary>
		/// 白が秒読み中かどうかを取得する。
		/// </summary>
		public bool IsWhiteByoyomi
		{
			get { return GetValue<bool>(nameof(IsWhiteByoyomi))!; }
			private set { SetValue(nameof(IsWhiteByoyomi), value); }
		}

		/// <summary>
		/// 前回の思考時間を取得する。
		/// </summary>
		public TimeSpan LastThinkTime
		{
			get { return GetValue<TimeSpan>(nameof(LastThinkTime))!; }
			private set { SetValue(nameof(LastThinkTime), value); }
		}

		public List<TimePeriod> BreakTimePeriods
		{
			get { return GetValue<List<TimePeriod>>(nameof(BreakTimePeriods))!; }
			set { SetValue(nameof(BreakTimePeriods), value); }
		}

		/// <summary>
		/// Replaces one side's TimeData and refreshes its published properties. Each tick fetches
		/// TimeData by turn, so a new value for the active side is picked up on the next tick.
		/// </summary>
		public void InitThinkTime(Core.Colour turn, TimeSpan allotedTime, TimeSpan byoyomiTime, TimeSpan? totalThinkTime = null, double delaySeconds = 0.0, UsiEngineType engineType = UsiEngineType.Null)
		{
			using (LazyLock())
			{
				TimeData timeData = new TimeData(allotedTime, byoyomiTime, totalThinkTime, delaySeconds, engineType);
				if (turn == Core.Colour.Black)
				{
					BlackTimeData = timeData;
				}
				else
				{
					WhiteTimeData = timeData;
				}

				SetTimeProperty(turn, timeData);
			}
		}

		/// <summary>
		/// Elapsed wall time since the start, minus every break period's overlap with that span.
		/// Example: start 10:00:00, now 10:00:30 and a break 10:00:10–10:00:20 give 30 − 10 = 20 s.
		/// With moreThanMinimum, a 0.5 s result and a 1 s MinimumMoveTime yield 1 s.
		/// </summary>
		public TimeSpan GetThinkingTime(bool moreThanMinimum, DateTime? now = null)
		{
			if (startingThinkTime == DateTime.MinValue)
				return TimeSpan.Zero;

			TimePeriod period = new TimePeriod(startingThinkTime, now ?? DateTime.Now);

			TimeSpan breakTime = BreakTimePeriods?.Select(e => e.GetOverlap(period)).Aggregate(TimeSpan.Zero, (total, span) => total + span) ?? TimeSpan.Zero;
			TimeSpan thinkTime = period.Elapsed - breakTime;

			if (moreThanMinimum)
				return MathUtil.Max(thinkTime, MinimumMoveTime);
			else
				return thinkTime;
		}

		/// <summary>
		/// Drops the fractional second, so 12.9 s becomes 12 s.
		/// </summary>
		public static TimeSpan NormalizeThinkTime(TimeSpan thinkTime)
		{
			return TimeSpan.FromSeconds((int)Math.Floor(thinkTime.TotalSeconds));
		}

		private void OnIntervalTimeCallback(object? state)
		{
			using (var lockResult = timerLock.Lock())
			{
				// If the reentrancy lock returns null, the tick does nothing.
				if (lockResult == null)
					return;

				using (LazyLock())
				{
					Core.Colour turn = ActiveTurn;
					// None means StopThinkingTime has already run.
					if (turn == Core.Colour.None)
						return;

					TimeData data = GetTimeData(turn);
					TimeSpan thinkTime = GetThinkingTime(false);
					TimeSpan remainingTime = data.GetRemainingTime(thinkTime);
					if (remainingTime <= TimeSpan.Zero)
					{
						// OnTimeout either moves this same TimeData object into byoyomi, which the
						// properties set below then show, or fires the timeout callback.
						OnTimeout(turn, data);
					}

					// 思考時間を更新する
					ThinkingTime = GetThinkingTime(false);

					SetTimeProperty(ActiveTurn, data.GetTotalThinkTime(thinkTime), data.GetDisplayRemainingTime(thinkTime), data.IsByoyomi || data.IsPseudoByoyomi(thinkTime), data.GetLimitTime(false));

					PlayCountdownSE(remainingTime);
				}
			}
		}

		private void SetTimeProperty(Core.Colour turn, TimeData timeData)
		{
			if (timeData == null)
				throw new ArgumentNullException(nameof(timeData));

			// Publishes the side's state with no current thinking time counted.
			SetTimeProperty(turn, timeData.GetTotalThinkTime(), timeData.GetDisplayRemainingTime(), timeData.IsByoyomi || timeData.IsPseudoByoyomi(), timeData.GetLimitTime(false));
		}

		/// <summary>
		/// The total is always written. Remaining time, the byoyomi flag and the limit are written
		/// only when given, so null arguments keep the previous values.
		/// </summary>
		private void SetTimeProperty(Core.Colour turn, TimeSpan totalThinkTime, TimeSpan? remainingTime = null, bool? isByoyomi = null, TimeSpan? limitTime = null)
		{
			using (LazyLock())
			{
				if (turn == Core.Colour.Black)
				{
					BlackTotalThinkTime = totalThinkTime;
					if (remainingTime != null)
						BlackRemainingTime = remainingTime.Value;

					if (isByoyomi != null)
						IsBlackByoyomi = isByoyomi.Value;

					if (limitTime != null)
						BlackLimitTime = limitTime.Value;
				}
				else
				{
					WhiteTotalThinkTime = totalThinkTime;
					if (remainingTime != null)
						WhiteRemainingTime = remainingTime.Value;

					if (isByoyomi != null)
						IsWhiteByoyomi = isByoyomi.Value;

					if (limitTime != null)
						WhiteLimitTime = limitTime.Value;
				}
			}
		}

		/// <summary>
		/// 時間切れ発生時に呼ばれるメソッド。
		/// 秒読みになる場合はfalseを、タイムアップはtrueを返す。
		/// </summary>
		private bool OnTimeout(Core.Colour turn, TimeData timeData)
		{
			// The main time ran out but byoyomi is available, so the clock switches to byoyomi
			// instead of ending the game.
			if (timeData.CanToByoyomi)
			{
				timeData.ToByoyomi();
				SetTimeProperty(turn, timeData);
				return false;
			}
			else
			{
				Util.SafeCall(Interlocked.Exchange(ref timeoutCallback, null), true);
				return true;
			}
		}

		/// <summary>
		/// An explicit startingThinkTime lets timing count from an earlier instant than now. The
		/// first tick comes after 100 ms and then repeats every 100 ms.
		/// </summary>
		public void StartThinkingTime(Core.Colour turn, DateTime? startingThinkTime = null, Action? timeoutCallback = null)
		{
			if (turn == Core.Colour.None)
				throw new ArgumentException("手番の値が不正です。", nameof(turn));

			using (LazyLock())
			{
				if (ActiveTurn != Core.Colour.None)
					throw new InvalidOperationException("StopThinkingTimeが呼ばれていません。");
				// Refreshes the side's display from its stored TimeData before timing begins.
				SetTimeProperty(turn, GetTimeData(turn));

				TheWhale.SoundManager?.ClearCountdownSE();

				ActiveTurn = turn;
				this.timeoutCallback = timeoutCallback;
				this.startingThinkTime = startingThinkTime ?? DateTime.Now;
				ThinkingTime = GetThinkingTime(false);
				timeTimer.Change(100, 100);
			}
		}

		/// <summary>
		/// 思考時間を停止し、時間切れならば秒読みに入る。
		/// 思考時間が0秒の場合、最小指し手時間が過ぎた場合にこのメソッドを呼ぶ。
		/// </summary>
		public void StopThinkingTime(TimeSpan? thinkTime = null)
		{
			using (LazyLock())
			{
				if (ActiveTurn == Core.Colour.None || ActiveTimeData == null)
					return;

				// The timer is stopped before the time is settled, so no tick can run on a
				// half-updated TimeData.
				timeTimer.Change(Timeout.Infinite, Timeout.Infinite);

				TimeData timeData = ActiveTimeData;

				// A supplied thinkTime overrides the measured one. A measured value is raised to
				// MinimumMoveTime first, and either is then cut to whole seconds.
				TimeSpan lastThinkTime = NormalizeThinkTime(thinkTime ?? GetThinkingTime(true));

				// 秒読み時間が残り時間に残っている分だけその時間を引く必要がある。
				if (timeData.IsByoyomi && timeData.GetAllotedRemainingTime(lastThinkTime) > TimeSpan.Zero)
					timeData.ToAlloted();

				// 思考時間を加算し、時間切れなら秒読みへ。
				timeData.AddThinkTime(lastThinkTime);

				SetTimeProperty(ActiveTurn, timeData);

				// Resetting these fields is what allows the next StartThinkingTime.
				ActiveTurn = Core.Colour.None;
				LastThinkTime = lastThinkTime;
				timeoutCallback = null;
				startingThinkTime = DateTime.MinValue;
			}
		}

		private void PlayCountdownSE(TimeSpan remainingTime)
		{
			TimeData timeData = ActiveTimeData;
			TimeSpan byoyomi = timeData.GetByoyomiTime(false);
			// Example: with 10 s byoyomi, nothing plays while 9 s or more remain.
			if (timeData.IsByoyomi && remainingTime.TotalSeconds >= (byoyomi.TotalSeconds - 1)) // 1秒を消費したときに音がなるとうるさいのでガード
				return;

			if (remainingTime <= TimeSpan.Zero)
				return;

			// This is the final countdown when the side is already in byoyomi or has no byoyomi
			// left to fall into. The seconds are truncated, so 4.7 s is passed as 4.
			bool isLastTime = timeData.IsByoyomi || !timeData.CanToByoyomi;
			TheWhale.SoundManager?.PlayCountdownSE(ActiveTurn, timeData.EngineType, (int)remainingTime.TotalSeconds, isLastTime);
		}
	}
}
