/*
 * Runs an engine executable as a child process with redirected standard input and output, and
 * speaks USI over it. OnConnect starts the process and a background reader thread. Each line goes
 * to Receive, which dispatches on the first word and reports back through base-class calls such as
 * EndGoState, EndThink and AddThinkReport. State requests from the base class arrive in OnGoState,
 * OnStartThink and the other overrides, which turn them into commands sent through WriteLine. The
 * process field marks the current connection: writes are dropped once it is null, and a reader for
 * an older process exits without disconnecting a newer one.
 */
using System.Diagnostics;
using System.Text;
using Ragnarok;
using WhaleLibrary.Core;

namespace WhaleLibrary.Usi.Engine;

/// <summary>
/// 思考エンジンのプロセスを起動し、その標準入出力とUSIプロトコルで通信するエンジンです。
/// 送受信した行はデバッグ画面(<see cref="TheWhale.DebugViewModel"/>)に出します。
/// </summary>
public sealed class UsiComputerEngine : UsiEngine
{
	/// <summary>
	/// Option values kept in the engine list. They are applied to options the engine reports during
	/// the usi handshake when both name and type match.
	/// </summary>
	private readonly List<UsiOptionMin> savedOptions;
	private Process? process;

	public UsiComputerEngine(UsiEngineData data)
		: base(data.Id, data.EngineType)
	{
		ConnectData = data.ConnectData;
		Name = data.Name;
		Author = data.Author;
		StateChangeTimeout = data.StateChangeTimeout;
		IsLowPriority = data.IsLowPriority;
		savedOptions = data.OptionList;
	}

	public UsiConnectData ConnectData { get; }

	/// <summary>
	/// エンジンのプロセスを低い優先度で動かすかどうかです。
	/// </summary>
	public bool IsLowPriority
	{
		get { return GetValue<bool>(nameof(IsLowPriority)); }
		set { SetValue(nameof(IsLowPriority), value); }
	}

	/// <summary>
	/// 複数の読み筋を出せる(MultiPVオプションがある)かどうかです。
	/// </summary>
	public bool HasMultiPV => OptionList.Any(e => e.Name == "MultiPV");

	/// <summary>
	/// 次の思考で出す読み筋の数を送ります。MultiPVオプションがなければ何もしません。
	/// </summary>
	public void SendMultiPV(int count)
	{
		// Example: a count of 3 sends "setoption name MultiPV value 3".
		if (HasMultiPV) WriteLine($"setoption name MultiPV value {count}");
	}

	/// <summary>
	/// プロセスを起動します。起動できなければ例外になります。
	/// </summary>
	protected override void OnConnect()
	{
		var path = ConnectData.ExeFilePath;
		var p = new Process
		{
			StartInfo = new ProcessStartInfo(path, ConnectData.ExeArguments ?? "")
			{
				WorkingDirectory = string.IsNullOrEmpty(ConnectData.ExeWorkingDir) ? Path.GetDirectoryName(path) : ConnectData.ExeWorkingDir,
				UseShellExecute = false,
				CreateNoWindow = true,
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				StandardOutputEncoding = Encoding.UTF8,
			},
		};
		try
		{
			// If Start fails, the unstarted Process is disposed and the failure is rethrown as
			// UsiEngineException naming the path.
			p.Start();
		}
		catch (Exception ex)
		{
			Util.ThrowIfFatal(ex);
			p.Dispose();
			throw new UsiEngineException($"'{path}': 思考エンジンを起動できませんでした。", ex);
		}
		// Set only after Start, because PriorityClass needs a running process.
		if (IsLowPriority) p.PriorityClass = ProcessPriorityClass.BelowNormal;
		// Assigned before the reader starts, so the reader's process != p check does not stop it
		// at once.
		process = p;
		// A background thread, so an engine that never exits cannot keep the application alive.
		new Thread(() => ReadLines(p)) { IsBackground = true }.Start();
	}

	/// <summary>
	/// quitを送り、終わらなければプロセスを止めます。
	/// </summary>
	protected override void OnDisconnect(bool clearCallback)
	{
		var p = process;
		if (p != null)
		{
			try
			{
				// Sent while process is still set, since WriteLine does nothing once it is null.
				WriteLine("quit");
			}
			catch (IOException)
			{
				// 既に終わっているプロセス
			}
			// Cleared before waiting, so the reader thread sees a different process and does not
			// call Disconnect again.
			process = null;
			// Waits up to one second for the engine to exit after quit, then kills it.
			if (!p.WaitForExit(1000)) p.Kill();
			p.Dispose();
		}
		base.OnDisconnect(clearCallback);
	}

	private void WriteLine(string line)
	{
		var p = process;
		if (p == null) return;
		TheWhale.DebugViewModel.AddLine(line, LogName, true);
		// Locking on the process serializes writes coming from different threads.
		lock (p)
		{
			p.StandardInput.WriteLine(line);
		}
	}

	/// <summary>
	/// 出力がなくなる(プロセスが終わる)まで読み、その後は切断します。
	/// </summary>
	private void ReadLines(Process p)
	{
		try
		{
			for (string? line; (line = p.StandardOutput.ReadLine()) != null;)
			{
				if (process != p) break;
				Receive(line);
			}
		}
		catch (Exception ex) when (ex is IOException || ex is ObjectDisposedException || ex is InvalidOperationException)
		{
			// 切断で閉じられた出力
		}
		// 切断の後(再接続の後も)は、このプロセスの終わりで新しい接続を切りません。
		if (process == p) Disconnect();
	}

	private void Receive(string line)
	{
		TheWhale.DebugViewModel.AddLine(line, LogName, false);
		try
		{
			// A null separator splits on any whitespace, and empty entries are dropped.
			var words = line.Split((char[])null!, StringSplitOptions.RemoveEmptyEntries);
			switch (words.FirstOrDefault())
			{
				// Example: "id name Foo Bar" sets OriginalName to "Foo Bar". At least three words
				// are required.
				case "id" when words.Length > 2 && words[1] == "name":
					OriginalName = string.Join(" ", words.Skip(2));
					break;
				case "id" when words.Length > 2 && words[1] == "author":
					Author = string.Join(" ", words.Skip(2));
					break;
				case "option":
					var option = UsiOption.Parse(line);
					if (option == null) break;
					var saved = savedOptions.FirstOrDefault(e => e.Name == option.Name && e.OptionType == option.OptionType);
					if (saved != null) option.Value = saved.Value;
					OptionList.Add(option);
					break;
				case "usiok":
					EndGoState(UsiEngineState.UsiOk);
					break;
				case "readyok":
					EndGoState(UsiEngineState.ReadyOk);
					break;
				case "info":
					ReceiveInfo(line);
					break;
				case "bestmove":
					ReceiveBestMove(words);
					break;
			}
		}
		catch (Exception ex)
		{
			Util.ThrowIfFatal(ex);
			// Any other failure is logged, so one bad line does not end the reader loop.
			Log.ErrorException(ex, $"{LogName}: '{line}'を処理できませんでした。");
		}
	}

	private void ReceiveInfo(string line)
	{
		var report = UsiThinkReport.Parse(this, CurrBoard, line);
		if (report.CurrMove != null) CurrMove = report.CurrMove;
		if (report.HashPercentage != null) HashPercentage = report.HashPercentage.Value;
		// Lines carrying only currmove or hashfull update those values and stop here. A report is
		// added only when it has a score or a reading line.
		if (report.Score == null && report.PVSeq.Count == 0) return;

		Depth = report.Depth;
		SelDepth = report.SelDepth;
		Nodes = report.Nodes;
		Nps = report.Nps;
		// An info line without a score keeps the previous score.
		Score = report.Score ?? Score;
		AddThinkReport(report);
	}

	/// <summary>
	/// 「bestmove 7g7f ponder 3c3d」「bestmove resign」「bestmove win」を受け取ります。
	/// </summary>
	private void ReceiveBestMove(string[] words)
	{
		var text = words.ElementAtOrDefault(1) ?? "";
		if (text == "resign")
		{
			EndThink(new UsiThinkEventArgs(GameResult.Lose, GameReason.Resign));
			return;
		}
		if (text == "win")
		{
			EndThink(new UsiThinkEventArgs(GameResult.Win, GameReason.Jishogi));
			return;
		}

		// The ponder move is parsed on the position after the best move, which DoMove produces on
		// the clone rather than on CurrBoard.
		var board = CurrBoard.Clone(false);
		var move = board.UsiToMove(text);
		if (move == null)
		{
			EndThink(new UsiThinkEventArgs(new UsiException($"'{text}': エンジンの指し手が正しくありません。")));
			return;
		}
		Move? ponder = null;
		// Ponder stays null when there is no ponder word or the best move cannot be played.
		if (words.ElementAtOrDefault(2) == "ponder" && board.DoMove(move))
			ponder = board.UsiToMove(words.ElementAtOrDefault(3) ?? "");
		EndThink(new UsiThinkEventArgs(move, ponder));
	}

	protected override void OnGoState(UsiEngineState state)
	{
		switch (state)
		{
			case UsiEngineState.UsiOk:
				// Cleared before "usi", so the list is rebuilt from the engine's replies.
				OptionList.Clear();
				WriteLine("usi");
				break;
			case UsiEngineState.ReadyOk:
				// Button options are skipped because a USI button has no value to set.
				foreach (var option in OptionList.Where(e => e.OptionType != UsiOptionType.Button))
					WriteLine($"setoption name {option.Name} value {option.Value}");
				WriteLine("isready");
				break;
			case UsiEngineState.InTheGame:
				// usinewgameには返事がありません。
				WriteLine("usinewgame");
				EndGoState(state);
				break;
		}
	}

	protected override void OnStartThink(UsiStartThinkData data)
	{
		long Ms(TimeSpan time) => (long)time.TotalMilliseconds;

		WriteLine(data.Board.ToUsiPosition());
		// TimeSpan.MaxValue means no time limit. Example: 5 minutes for black, 4:30 for white and
		// 10 s byoyomi gives "go btime 300000 wtime 270000 byoyomi 10000", with " ponder" after
		// "go" when pondering.
		WriteLine(data.MyTotalTime == TimeSpan.MaxValue ? "go infinite" :
			$"go{(data.Ponder != null ? " ponder" : "")} btime {Ms(data.BlackTotalTime)} wtime {Ms(data.WhiteTotalTime)} byoyomi {Ms(data.Byoyomi)}");
	}

	protected override void OnPonderHit()
	{
		WriteLine("ponderhit");
	}

	protected override void OnMoveImmediate()
	{
		WriteLine("stop");
	}

	protected override void OnGameOver(GameResult result)
	{
		// Any result other than Win or Lose is sent as draw.
		WriteLine("gameover " + (result == GameResult.Win ? "win" : result == GameResult.Lose ? "lose" : "draw"));
	}
}
