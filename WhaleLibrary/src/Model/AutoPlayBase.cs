using System;
using System.Collections.Generic;

using Ragnarok.Extra.Effect;

using WhaleLibrary.View.OpenGL;

namespace WhaleLibrary.Model
{
	/// <summary>
	/// 自動再生の種類です。
	/// </summary>
	public enum AutoPlayType
	{
		/// <summary>
		/// 指し手のリストを再生します。
		/// </summary>
		Normal,
		/// <summary>
		/// 局面を戻し続けます。
		/// </summary>
		Undo,
		/// <summary>
		/// 局面を進め続けます。
		/// </summary>
		Redo,
	}

	/// <summary>
	/// フレームごとに一段ずつ進む自動再生の基底クラスです。
	/// </summary>
	public abstract class AutoPlayBase
	{
		/// <summary>
		/// 再生の始めと終わりに盤をフェードさせる時間です。
		/// </summary>
		private static readonly TimeSpan FadeInterval = TimeSpan.FromMilliseconds(300);

		private IEnumerator<bool>? enumerator;
		private TimeSpan frameTime;

		protected AutoPlayBase(bool isImportant)
		{
			IsImportant = isImportant;
		}

		/// <summary>
		/// 実際の棋譜を動かす再生かどうかを取得します。trueなら他の再生を止めてすぐに始まります。
		/// </summary>
		public bool IsImportant { get; }

		/// <summary>
		/// 再生の開始前の待ち時間を取得または設定します。
		/// </summary>
		public TimeSpan BeginningInterval { get; set; }

		/// <summary>
		/// 再生の終了後の待ち時間を取得または設定します。
		/// </summary>
		public TimeSpan EndingInterval { get; set; }

		/// <summary>
		/// 指し手の間隔を取得または設定します。
		/// </summary>
		public TimeSpan MoveInterval { get; set; }

		/// <summary>
		/// 再生の始めと終わりにフェードのエフェクトを出すかどうかを取得または設定します。
		/// </summary>
		public bool UseEffect { get; set; }

		/// <summary>
		/// 手順が尽きた後も、最後の局面を指し手の間隔だけ見せるかどうかを取得または設定します。
		/// </summary>
		public bool IsWaitForLastMove { get; set; }

		/// <summary>
		/// 再生が始まったときに呼ばれます。
		/// </summary>
		public event EventHandler? Started;

		/// <summary>
		/// 再生が終わったときに呼ばれます。
		/// </summary>
		public event EventHandler? Stopped;

		/// <summary>
		/// 再生の手順を作る関数を設定します。手順はフレームごとに一つ進みます。
		/// </summary>
		protected Func<IEnumerable<bool>> UpdateEnumeratorFactory { private get; set; } = null!;

		/// <summary>
		/// 再生を表示する盤です。
		/// </summary>
		protected GLShogiElement ShogiElement => TheWhale.ShogiElement;

		/// <summary>
		/// 一手進めます。進めなければfalseを返します。
		/// </summary>
		protected abstract bool DoMove();

		protected virtual void OnStarted() => Started?.Invoke(this, EventArgs.Empty);

		protected virtual void OnStopped() => Stopped?.Invoke(this, EventArgs.Empty);

		/// <summary>
		/// 再生を最初から始めます。
		/// </summary>
		internal void Start()
		{
			this.enumerator = UpdateEnumeratorFactory().GetEnumerator();
			OnStarted();
		}

		/// <summary>
		/// 1フレーム分進めます。再生が終わったらfalseを返します。
		/// </summary>
		internal bool Update(TimeSpan elapsed)
		{
			this.frameTime = elapsed;
			return this.enumerator!.MoveNext() && this.enumerator.Current;
		}

		/// <summary>
		/// 再生を終えます。
		/// </summary>
		internal void Stop()
		{
			this.enumerator?.Dispose();
			this.enumerator = null;
			OnStopped();
		}

		/// <summary>
		/// UseEffectなら、盤にフェードのエフェクトを出してその時間だけ待ちます。
		/// </summary>
		protected IEnumerable<bool> EffectFadeExecutor(bool fadeOut)
		{
			if (!UseEffect)
				yield break;

			ShogiElement.AddEffect(new EffectObject
			{
				Name = fadeOut ? "AutoPlayFadeOut" : "AutoPlayFadeIn",
				Duration = FadeInterval,
			});
			foreach (var x in WaitExecutor(FadeInterval))
				yield return x;
		}

		/// <summary>
		/// 指定の時間が経つまでフレームごとに待ちます。
		/// </summary>
		protected IEnumerable<bool> WaitExecutor(TimeSpan interval)
		{
			for (var waited = TimeSpan.Zero; waited < interval; waited += this.frameTime)
				yield return true;
		}

		/// <summary>
		/// 進めなくなるまで、指し手の間隔ごとに一手ずつ進めます。
		/// </summary>
		protected IEnumerable<bool> DoMoveExecutor()
		{
			while (DoMove())
			{
				foreach (var x in WaitExecutor(MoveInterval))
					yield return x;
			}

			if (IsWaitForLastMove)
			{
				foreach (var x in WaitExecutor(MoveInterval))
					yield return x;
			}
		}
	}
}
