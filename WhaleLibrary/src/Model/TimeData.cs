/*
 * Tracks one player's clock. It accumulates think time per move and switches from the allotted
 * phase to byoyomi once the allotment is used up. After each move made within byoyomi, it restarts
 * the byoyomi count. Query methods take an optional in-progress think time and answer as if that
 * time had been added, without changing state. GetLimitTime and GetByoyomiTime can subtract the
 * configured delay.
 */
using System;
using Ragnarok.MathEx;
using WhaleLibrary.Usi;

namespace WhaleLibrary.Model
{
	/// <summary>
	/// 片方の対局者の持ち時間です。
	/// 持ち時間を使い切ると秒読みに入り、秒読みも使い切ると時間切れ(残り時間が0以下)です。
	/// </summary>
	public sealed class TimeData
	{
		private readonly TimeSpan allotedTime;
		private readonly TimeSpan byoyomiTime;
		private readonly TimeSpan delay;
		/// <summary>
		/// Covers completed moves only; time still being spent is passed to the query methods
		/// instead.
		/// </summary>
		private TimeSpan totalThinkTime;
		/// <summary>
		/// 今の秒読みを数え始めたときの総思考時間
		/// </summary>
		private TimeSpan byoyomiStart;

		/// <param name="totalThinkTime">すでに使った時間</param>
		/// <param name="delaySeconds">通信の遅れとして、エンジンに伝える時間から引く秒数</param>
		public TimeData(TimeSpan alloted, TimeSpan byoyomi, TimeSpan? totalThinkTime, double delaySeconds, UsiEngineType engineType)
		{
			this.allotedTime = alloted;
			this.byoyomiTime = byoyomi;
			this.totalThinkTime = totalThinkTime ?? TimeSpan.Zero;
			this.delay = TimeSpan.FromSeconds(delaySeconds);
			EngineType = engineType;
		}

		/// <summary>
		/// この手番を指す者の種類
		/// </summary>
		public UsiEngineType EngineType { get; }

		/// <summary>
		/// 秒読み中かどうか
		/// </summary>
		public bool IsByoyomi { get; private set; }

		/// <summary>
		/// 秒読みがあり、まだ秒読みに入っていないかどうか
		/// </summary>
		public bool CanToByoyomi => !IsByoyomi && this.byoyomiTime > TimeSpan.Zero;

		/// <summary>
		/// 秒読みに入ったとき数え始める総思考時間。持ち時間を越えて使っていれば、その時点から数えます。
		/// </summary>
		private TimeSpan ByoyomiBase => MathUtil.Max(this.allotedTime, this.totalThinkTime);

		/// <summary>
		/// 秒読みに入ります。
		/// </summary>
		public void ToByoyomi()
		{
			IsByoyomi = true;
			// Example: with 10 minutes allotted and 10:30 already used, byoyomi counts from 10:30,
			// so the extra 30 seconds are not forgiven.
			this.byoyomiStart = ByoyomiBase;
		}

		/// <summary>
		/// 持ち時間の残る状態に戻します。
		/// </summary>
		public void ToAlloted()
		{
			IsByoyomi = false;
		}

		/// <summary>
		/// 1手の思考時間を加えます。持ち時間を使い切れば秒読みに入り、
		/// 秒読みの内に指せば次の手の秒読みを数え直します。
		/// 秒読みを使い切ったときは、残り時間が0以下のまま残ります。
		/// </summary>
		public void AddThinkTime(TimeSpan thinkTime)
		{
			// Checked before the time is added. Example: 60 s allotted, 50 s used, a 15 s move →
			// the allotted remainder is 0, so byoyomi starts with byoyomiStart = max(60, 50) = 60
			// s.
			if (CanToByoyomi && GetAllotedRemainingTime(thinkTime) <= TimeSpan.Zero)
				ToByoyomi();

			this.totalThinkTime += thinkTime;
			// Continuing the example with 30 s byoyomi: the total is 65 s and 60 + 30 − 65 = 25 s
			// > 0, so the count restarts at 65 s. If the remainder is 0 or less, byoyomiStart
			// stays where it is, so time remains expired.
			if (IsByoyomi && GetRemainingTime() > TimeSpan.Zero)
				this.byoyomiStart = this.totalThinkTime;
		}

		/// <summary>
		/// 今の段階(持ち時間か秒読み)の残り時間を取得します。0以下なら時間切れです。
		/// </summary>
		public TimeSpan GetRemainingTime(TimeSpan? thinkTime = null)
		{
			// Not clamped; a negative result is how far past the limit the player is.
			var limit = IsByoyomi ? this.byoyomiStart + this.byoyomiTime : this.allotedTime;
			return limit - GetTotalThinkTime(thinkTime);
		}

		/// <summary>
		/// 思考中の時間を含めた総思考時間を取得します。
		/// </summary>
		public TimeSpan GetTotalThinkTime(TimeSpan? thinkTime = null)
		{
			return this.totalThinkTime + (thinkTime ?? TimeSpan.Zero);
		}

		/// <summary>
		/// 持ち時間の残り(0以上)を取得します。
		/// </summary>
		public TimeSpan GetAllotedRemainingTime(TimeSpan? thinkTime = null)
		{
			return MathUtil.Max(TimeSpan.Zero, this.allotedTime - GetTotalThinkTime(thinkTime));
		}

		/// <summary>
		/// 持ち時間を使い切ったが、まだ秒読みに移っていないかどうか
		/// </summary>
		public bool IsPseudoByoyomi(TimeSpan? thinkTime = null)
		{
			return CanToByoyomi && GetAllotedRemainingTime(thinkTime) <= TimeSpan.Zero;
		}

		/// <summary>
		/// 表示する残り時間(0以上)を取得します。秒読みに移る前でも秒読みの残りを示します。
		/// </summary>
		public TimeSpan GetDisplayRemainingTime(TimeSpan? thinkTime = null)
		{
			// Example: 60 s allotted, 30 s byoyomi, 50 s used and 20 s thinking → not yet in
			// byoyomi, so the display shows 60 + 30 − 70 = 20 s.
			var remaining = IsPseudoByoyomi(thinkTime)
				? ByoyomiBase + this.byoyomiTime - GetTotalThinkTime(thinkTime)
				: GetRemainingTime(thinkTime);
			return MathUtil.Max(TimeSpan.Zero, remaining);
		}

		/// <summary>
		/// 持ち時間を取得します。
		/// </summary>
		/// <param name="useDelay">通信の遅れを引くかどうか</param>
		public TimeSpan GetLimitTime(bool useDelay)
		{
			return WithDelay(this.allotedTime, useDelay);
		}

		/// <summary>
		/// 秒読みの時間を取得します。
		/// </summary>
		/// <param name="useDelay">通信の遅れを引くかどうか</param>
		public TimeSpan GetByoyomiTime(bool useDelay)
		{
			return WithDelay(this.byoyomiTime, useDelay);
		}

		private TimeSpan WithDelay(TimeSpan time, bool useDelay)
		{
			// Example: a 1 s delay turns a 10 s byoyomi into 9 s; the result never goes below
			// zero.
			return useDelay ? MathUtil.Max(TimeSpan.Zero, time - this.delay) : time;
		}
	}
}
