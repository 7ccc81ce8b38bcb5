/*
 * Abstract base for a USI thinking engine that tracks connection state and thinking, and leaves
 * the actual messaging to subclasses through the abstract On* hooks. Each public request checks
 * the current state under the lock, arms a one-shot timer and stores one pending callback, then
 * calls its hook outside the lock. The subclass reports completion with EndGoState or EndThink,
 * which disarm the timer and pass the result to the callback. If the timer fires first, the
 * callback gets a TimeoutException instead, and Disconnect fails any pending callbacks with
 * ObjectDisposedException before returning to Initial. States run Initial, Connected, UsiOk,
 * ReadyOk, InTheGame, and GameOver drops back to UsiOk.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Timer = System.Threading.Timer;
using Ragnarok;
using Ragnarok.ObjectModel;
using Ragnarok.Utility;
using WhaleLibrary.Core;

namespace WhaleLibrary.Usi
{
	/// <summary>
	/// USIプロトコルの機能・USIのための機能を持った思考エンジンクラス
	/// </summary>
	public abstract class UsiEngine : NotifyObject, IUsiEngine, IDisposable
	{
		//通信エラーでハングしたら止まってしまうので、
		//状態遷移時に利用する、タイムアウトする仕組みを用意しておく。
		Timer stateChangeTimer = null;
		/// <summary>
		/// Single pending callback for the current GoState; it is taken with Interlocked.Exchange
		/// so only the first of EndGoState, the timeout or a disconnect delivers a result.
		/// </summary>
		EventHandler<UsiEngineStateEventArgs> stateChangeCallback = null;
		/// <summary>
		/// True from GoState until EndGoState, the state timeout or OnDisconnect clears it; while
		/// set, a second GoState throws.
		/// </summary>
		volatile bool isStateChanging = false;
		protected abstract void OnGoState(UsiEngineState state);
		/// <summary>
		/// Grace added on top of the engine's own time budget before the think timer forces a
		/// timeout.
		/// </summary>
		public static readonly TimeSpan ThinkTimeoutDelay = TimeSpan.FromSeconds(0.1);

		//思考開始コマンドに時間が送られている場合には
		//残り時間に時間を足した時間が過ぎたら強制停止命令を送信する。
		//この監視のために使うタイマー。
		Timer thinkTimer = null;
		/// <summary>
		/// Pending result handler for the current think; StopThink and PonderHit combine extra
		/// handlers into it with +=.
		/// </summary>
		EventHandler<UsiThinkEventArgs> thinkCallback = null;
		volatile bool isThinking = false;
		/// <summary>
		/// Makes a nested Disconnect, such as one raised from a callback fired inside OnDisconnect,
		/// return at once.
		/// </summary>
		volatile bool disconnecting = false;

		protected abstract void OnStartThink(UsiStartThinkData data);

		protected abstract void OnPonderHit();

		protected abstract void OnMoveImmediate();

		protected abstract void OnGameOver(GameResult result);

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="id">エンジンのID</param>
		/// <param name="type">思考エンジン種別</param>
		public UsiEngine(Guid id, UsiEngineType type)
		{
			OptionList = new List<UsiOption>();
			Id = id;
			EngineType = type;
			// Starting in Initial is what lets Connect succeed exactly once.
			State = UsiEngineState.Initial;
			// Default wait before a GoState is declared timed out; StateChangeTimeoutSeconds edits
			// the same value.
			StateChangeTimeout = TimeSpan.FromSeconds(10);
			Score = new Score();
			CurrBoard = new Board();
		}

		/// <summary>
		/// The finalizer passes false, so timers are not touched and no Disconnect is attempted
		/// from the finalizer thread.
		/// </summary>
		~UsiEngine()
		{
			Dispose(false);
		}

		//Disposeに使用されたかどうか
		bool disposed = false;

		public void Dispose()
		{
			//コード分析で警告が出るが、Dispose(bool)の使い方を
			//ちょっと前のMicrosoftの解説と変えてみた。
			//なんか前のやり方は冗長らしいし、こちらの方がスレッドセーフっぽい。
			Dispose(true);
			// Managed cleanup is already done, so the finalizer need not run.
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			// The disposed flag makes repeated Dispose calls harmless.
			if (disposed)
				return;

			disposed = true;

			if (disposing)
			{
				//ここでマネージオブジェクトの解放を行う。
				if (thinkTimer != null)
				{
					thinkTimer.Dispose();
					thinkTimer = null;
				}
				if (stateChangeTimer != null)
				{
					stateChangeTimer.Dispose();
					stateChangeTimer = null;
				}
				// Disconnect is only needed once Connect has moved the state away from Initial.
				if (State != UsiEngineState.Initial)
					Disconnect();
			}
		}

		/// <summary>
		/// タイマーを強制的に停止させます
		/// </summary>
		private void DisposeTimer(ref Timer timer)
		{
			using (LazyLock())
			{
				if (timer != null)
				{
					// Stopping the timer before disposing keeps it from being rescheduled; the ref
					// parameter lets the caller's field be nulled here.
					timer.Change(Timeout.Infinite, Timeout.Infinite);
					timer.Dispose();
					timer = null;
				}
			}
		}

		public void Connect()
		{
			using (LazyLock())
			{
				// Connect is only valid from Initial, so a second call throws until Disconnect
				// resets the state.
				if (State != UsiEngineState.Initial)
					throw new InvalidOperationException("接続中のエンジンにConnectが呼び出されました。");
				State = UsiEngineState.Connected;
				OnConnect();
			}
			Log.Info("思考エンジン'{0}'の作成を開始します。", Name);
		}

		protected virtual void OnConnect()
		{
		}

		/// <summary>
		/// 思考エンジンが切断された時のイベント
		/// </summary>
		public event EventHandler Disconnected;

		private void NotifyDisconnected()
		{
			Disconnected.SafeRaiseEvent(this, EventArgs.Empty);
		}

		/// <summary>
		/// 切断します。
		/// </summary>
		public void Disconnect(bool clearCallback = false)
		{
			if (disconnecting)
				return;
			using (LazyLock())
			{
				if (State == UsiEngineState.Initial)
					return;
				// ActionOnDispose clears the disconnecting flag even when OnDisconnect throws.
				using (new ActionOnDispose(() => disconnecting = false))
				{
					disconnecting = true;
					OnDisconnect(clearCallback);
				}
			}
			Log.Info("思考エンジン'{0}'を切断しました。", this.Name);
		}

		protected virtual void OnDisconnect(bool clearCallback)
		{
			//まだスレッドからコールバック呼んでるかも
			if (!clearCallback)
			{
				// Waiters still pending on a state change or a think are failed with
				// ObjectDisposedException so they are not left hanging; clearCallback true drops
				// them silently instead.
				FireStateChangeCallback(new UsiEngineStateEventArgs(new ObjectDisposedException("Engine")));
				FireThinkCallback(new UsiThinkEventArgs(new ObjectDisposedException("Engine")));
			}
			using (LazyLock())
			{
				// Both handlers are dropped and both timers disposed, so a timer that fires late
				// finds its flag false and does nothing.
				Interlocked.Exchange(ref this.stateChangeCallback, null);
				Interlocked.Exchange(ref thinkCallback, null);
				DisposeTimer(ref this.stateChangeTimer);
				DisposeTimer(ref thinkTimer);
				isStateChanging = false;
				isThinking = false;
				// Returning to Initial allows Connect to be called again.
				State = UsiEngineState.Initial;
			}
			NotifyDisconnected();
		}

		/// <summary>
		/// 検討中に思考内容(に相当するテキスト)が変わった場合に呼ばれる
		/// </summary>
		public event EventHandler<UsiThinkReportEventArgs> ThinkReportChanged;

		private void NotifyThinkReportChanged(UsiThinkReportEventArgs e)
		{
			ThinkReportChanged.SafeRaiseEvent(this, e);
		}

		public void ClearThinkReport()
		{
			ThinkReportChanged.SafeRaiseEvent(this, new UsiThinkReportEventArgs(null));
		}


		/// <summary>
		/// IDを入手します。
		/// </summary>
		public Guid Id { get; private set; }

		/// <summary>
		/// エンジンの種別
		/// </summary>
		public UsiEngineType EngineType { get; private set; }

		public bool IsNull
		{
			get { return this.EngineType == UsiEngineType.Null; }
		}

		public bool IsPlayer
		{
			get { return this.EngineType == UsiEngineType.Player; }
		}

		public bool IsComputer
		{
			get { return this.EngineType == UsiEngineType.Computer; }
		}

		/// <summary>
		/// 既にエンジンが破棄されている場合はtrue、そうでなければfalseを返します。
		/// </summary>
		public bool IsDisposed
		{
			get { return this.disposed; }
		}

		/// <summary>
		/// 現在の状態
		/// この値は外部からのUSIメッセージによって変わります。
		/// </summary>
		public UsiEngineState State
		{
			get { return GetValue<UsiEngineState>("State"); }
			private set { SetValue("State", value); }
		}

		/// <summary>
		/// 現在の盤面情報
		/// </summary>
		public Board CurrBoard
		{
			get { return GetValue<Board>("Board"); }
			private set { SetValue("Board", value); }
		}

		/// <summary>
		/// 対局者の手番
		/// </summary>
		public Colour MyTurn
		{
			get { return GetValue<Colour>("MyTurn"); }
			set { SetValue("MyTurn", value); }
		}

		/// <summary>
		/// ログに対戦者の名前を出力する場合のエンジン名
		/// </summary>
		public string LogName
		{
			get { return GetValue<string>("LogName"); }
			set { SetValue("LogName", value); }
		}

		/// <summary>
		/// 思考エンジンの表示向け名称。
		/// エンジンの自称の名前よりもこちらの名前が優先されます。
		/// </summary>
		[DependOn("OriginalName")]
		public string Name
		{
			get
			{
				var v = GetValue<string>("Name");
				// An empty or null display name falls back to the engine's own reported name.
				if (!string.IsNullOrEmpty(v)) return v;
				return OriginalName;
			}
			set { SetValue("Name", value); }
		}

		/// <summary>
		/// 思考エンジン付属の文字列による名前
		/// (USIプロトコル向け、Nameが設定されていない場合はこちらを使用する)
		/// </summary>
		public string OriginalName
		{
			get { return GetValue<string>("OriginalName"); }
			set { SetValue("OriginalName", value); }
		}

		public string Author
		{
			get { return GetValue<string>("Author"); }
			set { SetValue("Author", value); }
		}

		public TimeSpan StateChangeTimeout
		{
			get { return GetValue<TimeSpan>("StateChangeTimeout"); }
			set { SetValue("StateChangeTimeout", value); }
		}
		[DependOn("StateChangeTimeout")]
		public int StateChangeTimeoutSeconds
		{
			// Whole seconds, rounded down: a 10.7 s timeout reads as 10.
			get { return (int)Math.Floor(StateChangeTimeout.TotalSeconds); }
			set { StateChangeTimeout = TimeSpan.FromSeconds(value); }
		}

		/// <summary>
		/// 現在の指し手
		/// </summary>
		public Move CurrMove
		{
			get { return GetValue<Move>("CurrMove"); }
			internal set { SetValue("CurrMove", value); }
		}

		/// <summary>
		/// Ponderで先読み中の指し手
		/// </summary>
		public Move PonderingMove
		{
			get { return GetValue<Move>("PonderingMove"); }
			private set { SetValue("PonderingMove", value); }
		}

		/// <summary>
		/// ハッシュテーブルの使用率
		/// </summary>
		public double HashPercentage
		{
			get { return GetValue<double>("HashPercentage"); }
			internal set { SetValue("HashPercentage", value); }
		}

		/// <summary>
		/// 1秒間に探索した指し手の数
		/// </summary>
		public long Nps
		{
			get { return GetValue<long>("Nps"); }
			internal set { SetValue("Nps", value); }
		}

		/// <summary>
		/// 探索したノード数
		/// </summary>
		public long Nodes
		{
			get { return GetValue<long>("Nodes"); }
			internal set { SetValue("Nodes", value); }
		}

		/// <summary>
		/// 評価値。
		/// </summary>
		public Score Score
		{
			get { return GetValue<Score>("Score"); }
			internal set { SetValue("Score", value); }
		}

		/// <summary>
		/// 読みの深さ
		/// </summary>
		public string Depth
		{
			get { return GetValue<string>("Depth"); }
			internal set { SetValue("Depth", value); }
		}

		/// <summary>
		/// 選択的な探索の深さ
		/// </summary>
		public string SelDepth
		{
			get { return GetValue<string>("SelDepth"); }
			internal set { SetValue("SelDepth", value); }
		}

		/// <summary>
		/// 思考エンジンのオプション
		/// </summary>
		public List<UsiOption> OptionList
		{
			get { return GetValue<List<UsiOption>>("OptionList"); }
			private set { SetValue("OptionList", value); }
		}

		/// <summary>
		/// 思考エンジンのPonderのオプションのUsiOption
		/// </summary>
		public UsiOption PonderOption
		{
			get
			{
				// Only computer engines expose a Ponder option; players and the null engine always
				// report none.
				if (!IsComputer)
					return null;
				// Matched by both name and type against UsiOption.USI_Ponder, so an option with
				// the same name but a different type is ignored.
				return OptionList.FirstOrDefault(e => e.Name == UsiOption.USI_Ponder.Name && e.OptionType == UsiOption.USI_Ponder.OptionType);
			}
		}

		/// <summary>
		/// Ponderの機能を搭載しているかどうか
		/// </summary>
		public bool UsePonder
		{
			get
			{
				var option = PonderOption;
				if (option == null)
					return false;
				else
					return option.DefaultBool;
			}
		}

		/// <summary>
		/// プロパティを初期化する。
		/// 思考が開始された直後に呼ぶ。
		/// </summary>
		private void InitProperties(Board board, Move ponder = null)
		{
			// A non-null ponder move here is what PonderHit later checks for.
			PonderingMove = ponder;
			CurrBoard = board;
			CurrMove = null;
			Depth = "0";
			SelDepth = "0";
			Nodes = 0;
			Score = new Score();
			ClearThinkReportList();
		}

		/// <summary>
		/// 思考内容がクリアされたことを通知する。
		/// </summary>
		protected void ClearThinkReportList()
		{
			NotifyThinkReportChanged(new UsiThinkReportEventArgs(null));
		}

		/// <summary>
		/// 思考内容を通知する。
		/// infoコマンドを受け取った時に呼ぶ
		/// </summary>
		protected void AddThinkReport(UsiThinkReport report)
		{
			NotifyThinkReportChanged(new UsiThinkReportEventArgs(report));
		}

		/// <summary>
		/// エンジンに状態遷移を促し、指定された状態に遷移した時に指定されたコマンドを呼ぶ
		/// </summary>
		public void GoState(UsiEngineState state, EventHandler<UsiEngineStateEventArgs> callback)
		{
			lock (SyncRoot)
			{
				// The flag stays set until EndGoState, the timeout or a disconnect clears it.
				if (isStateChanging)
				{
					//状態遷移中にまた状態遷移させようとしている場合、
					//内部ロジックのエラーのはず。
					throw new UsiEngineException("状態変更中にGoStateを呼ぶことはできません。");
				}

				//状態遷移できるかどうかのチェック
				CheckGoState(state);

				//状態遷移によるコールバック関数を指定されたものに変えておく。
				DisposeTimer(ref stateChangeTimer);
				isStateChanging = true;
				stateChangeCallback = callback;
				// One-shot timer: it fires once after StateChangeTimeout and has no period.
				stateChangeTimer = new Timer((_) =>
				{
					StateChangeTimerCallback(state);
				}, null, StateChangeTimeout, Timeout.InfiniteTimeSpan);
			}
			// The hook runs outside the lock, so a subclass that answers at once can call
			// EndGoState without blocking.
			OnGoState(state);
		}

		/// <summary>
		/// 引数の状態に遷移して良いかどうかのチェック
		/// </summary>
		private void CheckGoState(UsiEngineState state)
		{
			switch (state)
			{
				case UsiEngineState.Initial:
				case UsiEngineState.Connected:
					throw new UsiException("InitialやConnected状態には遷移できません。");
				case UsiEngineState.UsiOk:
					if (State != UsiEngineState.Connected)
						throw new UsiException("Connectedからしかusiは送れません。");
					break;

				case UsiEngineState.ReadyOk:
					// isready is accepted again from ReadyOk or from within a game; from
					// Connected, for example, it throws.
					if (State != UsiEngineState.UsiOk && State != UsiEngineState.ReadyOk && State != UsiEngineState.InTheGame)
						throw new UsiException("isreadyを送れません。");
					break;

				case UsiEngineState.InTheGame:
					if (State != UsiEngineState.ReadyOk)
						throw new UsiException("readyok状態でないとusinewgameは送れません。");
					break;

				default:
					throw new UsiException(state + ": この状態には遷移できません。");
			}
		}

		private void FireStateChangeCallback(UsiEngineStateEventArgs e)
		{
			// Taking the handler out before raising it lets that handler call GoState and store a
			// fresh callback without it being wiped afterwards.
			var callback = Interlocked.Exchange(ref stateChangeCallback, null);
			if (callback != null)
				callback.SafeRaiseEvent(this, e);
		}

		/// <summary>
		/// 状態遷移が終わったと連絡する。
		/// </summary>
		protected void EndGoState(UsiEngineState newState)
		{
			// The old state is read before the lock so the event can report the transition, for
			// example from UsiOk to ReadyOk.
			UsiEngineState oldState = this.State;
			using (LazyLock())
			{
				if (!isStateChanging)
					throw new UsiEngineException("EndGoStateが呼ばれましたが、状態変更中ではありません。");
				DisposeTimer(ref stateChangeTimer);
				State = newState;
				isStateChanging = false;
				Log.Info("思考エンジン'{0}'の状態が'{1}'に移行しました。", this.Name, newState);
			}
			// Raised after isStateChanging is cleared and outside the lock, which is what lets
			// PrepareGame chain a second GoState from inside this callback.
			FireStateChangeCallback(new UsiEngineStateEventArgs(oldState, newState));
		}

		/// <summary>
		/// 状態遷移がタイムアウトしたときに呼び出されるコールバック
		/// </summary>
		private void StateChangeTimerCallback(UsiEngineState state)
		{
			//ConnectedからUsiOkやReadyOkにならない場合、or
			//UsiOkからReadyOkにならない場合、
			//プログラムが正しくないか、
			//どこかで通信ミスで失敗しているか。
			using (LazyLock())
			{
				// If EndGoState or a disconnect already settled this transition, the late timer
				// does nothing.
				if (!isStateChanging)
					return;

				//既に遷移している場合も有り得る
				if (State == state)
					return;

				DisposeTimer(ref this.stateChangeTimer);
				isStateChanging = false;
				Log.Error("エンジン'{0}'の状態遷移がタイムアウトしました。", this.Name);
			}
			//通信エラーを通知。
			FireStateChangeCallback(new UsiEngineStateEventArgs(new TimeoutException()));
		}

		/// <summary>
		/// usinewgame状態への移行
		/// 内部でReadyOk状態を経由して移行する
		/// </summary>
		public void PrepareGame(EventHandler<UsiEngineStateEventArgs> callback)
		{
			GoState(UsiEngineState.ReadyOk, (_, e) =>
			{
				if (e.Exception != null)
				{
					callback.SafeRaiseEvent(this, e);
				}
				else
				{
					// The second step starts only after the ReadyOk step has succeeded; an error
					// from either step reaches the caller's callback unchanged.
					GoState(UsiEngineState.InTheGame, (__, ee) =>
					{
						callback.SafeRaiseEvent(this, ee);
					});
				}
			});
		}

		/// <summary>
		/// 盤面と持ち時間を指定して思考を開始させるためのメソッドです。
		/// callbackはエンジンがタイムアウトして強制的に思考を終了するか指し手を発見した場合に呼ばれます。
		/// </summary>
		public void StartThink(UsiStartThinkData data, EventHandler<UsiThinkEventArgs> callback)
		{
			if (data is null)
			{
				throw new ArgumentNullException(nameof(data));
			}
			if (!data.Validate())
			{
				throw new ArgumentException("与えられたデータが正しくありません。", nameof(data));
			}

			using (LazyLock())
			{
				if (isThinking)
					throw new UsiEngineException("思考中にStartThinkが呼ばれました。");

				if (State != UsiEngineState.InTheGame)
					throw new UsiEngineException($"{State}: 思考が開始できる状態ではありません。");

				// Also disposes a one-shot timer left over from an earlier think that timed out.
				DisposeTimer(ref thinkTimer);

				//プロパティの初期化
				InitProperties(data.Board, data.Ponder);
				isThinking = true;
				thinkCallback = callback;
				// Due time is the side's remaining time plus byoyomi plus ThinkTimeoutDelay: 60 s
				// left and 10 s byoyomi give a timeout after 70.1 s.
				if (data.HasTimeout)
				{
					thinkTimer = new Timer((_) =>
					{
						ThinkTimerCallback();
					}, null, data.MyTotalTime + data.Byoyomi + ThinkTimeoutDelay, Timeout.InfiniteTimeSpan);
				}

			}
			//ログ出力
			Log.Info("{0}> think started", this.LogName);

			//通信処理
			OnStartThink(data);
		}

		public void StartPonder(UsiStartThinkData data, Move ponder)
		{
			if (data is null)
			{
				throw new ArgumentNullException(nameof(data));
			}
			if (ponder == null)
			{
				throw new ArgumentNullException(nameof(ponder));
			}
			if (!ponder.Validate())
			{
				throw new ArgumentException("ponderが正しくありません。", nameof(ponder));
			}

			//指定したponderを着手した後の局面を設定する。
			if (!data.Board.DoMove(ponder, MoveFlags.DoMoveDefault))
				throw new UsiEngineException($"'{ponder}': 先読み手を着手することができません。");

			data.Ponder = ponder;
			// No callback is stored; PonderHit or StopThink attaches one later.
			StartThink(data, null);
		}

		/// <summary>
		/// 使い方が微妙な機能(通常使わないほうが良い)
		/// 時間無制限で考えさせる
		/// </summary>
		public void StartThinkInfinite(Board board, EventHandler<UsiThinkEventArgs> callback = null)
		{
			UsiStartThinkData data = new()
			{
				Board = board,
				BlackTotalTime = TimeSpan.MaxValue,
				WhiteTotalTime = TimeSpan.MaxValue,
				Byoyomi = TimeSpan.Zero,
				HasTimeout = false
			};

			StartThink(data, callback);
		}

		private void FireThinkCallback(UsiThinkEventArgs e)
		{
			EventHandler<UsiThinkEventArgs> callback;
			using (LazyLock())
			{
				// The handler is taken under the lock but raised outside it, so it can start a new
				// think.
				callback = Interlocked.Exchange(ref thinkCallback, null);
			}
			callback.SafeRaiseEvent(this, e);
		}

		/// <summary>
		/// 指し手の思考が終わったと連絡する。
		/// </summary>
		protected void EndThink(UsiThinkEventArgs e)
		{
			EventHandler<UsiThinkEventArgs> callback;
			using (LazyLock())
			{
				// Whichever of EndThink and ThinkTimerCallback clears isThinking first delivers
				// the result; a later EndThink throws here.
				if (!isThinking)
					throw new UsiEngineException("EndThinkが呼ばれましたが、指し手の思考中ではありません。");
				DisposeTimer(ref thinkTimer);
				PonderingMove = null;
				isThinking = false;
				callback = Interlocked.Exchange(ref thinkCallback, null);
			}

			//ログ出力
			Log.Info("{0}> think ended", this.LogName);

			callback.SafeRaiseEvent(this, e);
		}

		/// <summary>
		/// 指し手の思考がタイムアウトしたときに呼び出されるコールバック
		/// </summary>
		private void ThinkTimerCallback()
		{
			EventHandler<UsiThinkEventArgs> callback;
			using (LazyLock())
			{
				// Returns when EndThink or a disconnect has already finished this think.
				if (!isThinking)
					return;
				PonderingMove = null;
				isThinking = false;
				// The fired one-shot timer is left for the next StartThink or a disconnect to
				// dispose.
				callback = Interlocked.Exchange(ref thinkCallback, null);
			}
			callback.SafeRaiseEvent(this, new UsiThinkEventArgs(new TimeoutException()));
		}

		/// <summary>
		/// 思考開始の時に設定した秒読みの時間を無視して、最善手を探しに行かせる
		/// </summary>
		public void StopThink(EventHandler<UsiThinkEventArgs> callback)
		{
			if (IsDisposed)
				throw new ObjectDisposedException("UsiEngine");

			bool wasThinking = false;
			using (LazyLock())
			{
				if (this.isThinking)
				{
					// Combined with any handler already stored, so both the original caller and
					// this caller get the final move.
					thinkCallback += callback;
					wasThinking = true;
				}
			}
			if (wasThinking)
				OnMoveImmediate();
			else
				callback.SafeRaiseEvent(this, new UsiThinkEventArgs(true));
		}

		/// <summary>
		/// ponderモードで思考中に予想が当たったことを思考エンジンに教える
		/// これにより、思考を継続する
		/// 最終的な指し手が出たときはcallbackがコールされる。
		/// </summary>
		public void PonderHit(EventHandler<UsiThinkEventArgs> callback)
		{
			if (IsDisposed)
				throw new ObjectDisposedException("UsiEngine");
			using (LazyLock())
			{
				if (!isThinking)
					throw new UsiEngineException("PonderHitが呼ばれましたが、指し手の思考中ではありません。");
				// Requires a think started with a ponder move, which StartPonder provides.
				if (PonderingMove == null)
					throw new UsiEngineException("PonderHitが呼ばれましたが、手の先読み中ではありません。");

				thinkCallback += callback;
			}
			OnPonderHit();
		}

		/// <summary>
		/// 思考中の場合「最善手が見つかったら直ちに停止させる」ものと看做して、
		/// 最善手を探しに行く状態にする
		/// </summary>
		public void MoveImmediate(bool throwIfError = true)
		{
			using (LazyLock())
			{
				if (!isThinking)
				{
					// throwIfError false turns the not-thinking case into a silent return.
					if (throwIfError)
						throw new UsiEngineException("指し手の思考中ではありません。");
					else
						return;
				}
			}
			OnMoveImmediate();
		}

		/// <summary>
		/// 対局終了を思考エンジンに通知します
		/// </summary>
		/// <param name="result"></param>
		public void GameOver(GameResult result)
		{
			// NotOver is not a final result, so it is rejected before any state is checked.
			if (result == GameResult.NotOver)
				throw new ArgumentException("resultの値が不正です。", nameof(result));
			using (LazyLock())
			{
				if (State != UsiEngineState.InTheGame)
					throw new UsiEngineException("対局中ではありません。");
				OnGameOver(result);
				// Dropping back to UsiOk lets PrepareGame send isready and start a new game.
				State = UsiEngineState.UsiOk;
			}
		}
	}
}
