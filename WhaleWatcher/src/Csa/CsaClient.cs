/*
 * Plays against a CSA shogi server over one TCP connection. Call Connect, then Login, then
 * SendCommand or Disconnect. Login checks the reply on the caller's thread, then a background
 * thread reads the game summary, agrees, waits for START and forwards every later line as an event
 * raised on that thread. Sends from any thread go through syncRoot, and Close clears the streams,
 * so both the reader loop and later sends fail once the connection is gone.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Ragnarok;

namespace WhaleWatcher.Csa
{
/// <summary>
/// CSAサーバーから受け取った一行です。
/// </summary>
public sealed class CsaCommandEventArgs : EventArgs
{
	public CsaCommandEventArgs(string command)
	{
		Command = command;
	}
	
	public string Command { get; }
}

/// <summary>
/// CSAプロトコルでサーバーと対局するクライアントです。
/// ログインの後は受信用のスレッドで対局条件(Game_Summary)を読んで同意し、
/// 対局が始まるとそれ以後に受け取った行を一行ずつ知らせます。
/// </summary>
public sealed class CsaClient
{
	private readonly object syncRoot = new object();
	private TcpClient? tcp;
	private StreamReader? reader;
	private StreamWriter? writer;
	private string loginName = string.Empty;
	private string password = string.Empty;
	
	/// <summary>
	/// 対局条件です。対局開始(GameStarted)の前に設定されます。
	/// </summary>
	public CsaGameData GameData { get; private set; } = new CsaGameData();
	
	/// <summary>
	/// 対局が始まった(STARTを受け取った)ときに呼ばれます。
	/// </summary>
	public event EventHandler? GameStarted;
	
	/// <summary>
	/// 対局開始後に一行を受け取るたびに呼ばれます。
	/// </summary>
	public event EventHandler<CsaCommandEventArgs>? GameCommandReceived;
	
	/// <summary>
	/// サーバーに接続します。失敗すると例外を投げます。
	/// </summary>
	public void Connect(string host, int port, string loginName, string password)
	{
		var client = new TcpClient();
		// The blocking connect happens outside the lock; the fields are set only after the stream
		// exists.
		client.Connect(host, port);
		var stream = client.GetStream();
		lock (syncRoot)
		{
			tcp = client;
			reader = new StreamReader(stream, new UTF8Encoding(false));
			// No BOM and a bare newline; AutoFlush sends each line immediately.
			writer = new StreamWriter(stream, new UTF8Encoding(false)) { NewLine = "\n", AutoFlush = true };
		}
		this.loginName = loginName;
		this.password = password;
	}
	
	/// <summary>
	/// ログインし、対局条件を待つ受信を始めます。ログインできなければ例外を投げます。
	/// </summary>
	public void Login()
	{
		SendCommand($"LOGIN {loginName} {password}");
		var line = ReadLine();
		// The reply must be exactly LOGIN:name OK; any other line throws.
		if (line != $"LOGIN:{loginName} OK")
			throw new WhaleWatcherException($"{line}: ログインできませんでした。");
		// The reply is read before the thread starts, so only one reader ever uses the stream. A
		// background thread does not keep the process alive.
		new Thread(ReadGame) { IsBackground = true, Name = "CsaClient" }.Start();
	}
	
	private string ReadLine()
	{
		var r = reader ?? throw new WhaleWatcherException("CSAサーバーに接続していません。");
		return r.ReadLine() ?? throw new WhaleWatcherException("CSAサーバーとの接続が切れました。");
	}
	
	/// <summary>
	/// 対局条件を読んで同意し、対局が始まったら受け取った行を知らせ続けます。
	/// </summary>
	private void ReadGame()
	{
		try
		{
			// Lines before the summary are skipped.
			while (ReadLine() != "BEGIN Game_Summary")
			{
			}
			var data = new CsaGameData();
			for (var line = ReadLine(); line != "END Game_Summary"; line = ReadLine())
			{
				if (!data.TryParseCommand(line))
					throw new WhaleWatcherException($"{line}: 対局条件が正しくありません。");
			}
			// GameData is replaced only after the whole summary has parsed, so a bad line leaves
			// the previous value.
			GameData = data;
			SendCommand($"AGREE {data.GameId}");
			// Lines between AGREE and START are ignored unless one is a REJECT.
			for (var line = ReadLine(); !line.StartsWith("START:"); line = ReadLine())
			{
				if (line.StartsWith("REJECT:"))
					throw new WhaleWatcherException($"{line}: 対局が成立しませんでした。");
			}
			GameStarted.SafeRaiseEvent(this, EventArgs.Empty);
			// This loop ends only through an exception, such as ReadLine failing at end of stream
			// or after Close has cleared reader.
			while (true)
			{
				GameCommandReceived.SafeRaiseEvent(this, new CsaCommandEventArgs(ReadLine()));
			}
		}
		catch (Exception ex)
		{
			// 自分から切断したのでなければログに残します。以後の送信は失敗します。
			if (Close()) Log.ErrorException(ex, "CSAサーバーとの通信が終わりました。");
		}
	}
	
	/// <summary>
	/// 一行を送ります。接続していなければ例外を投げます。
	/// </summary>
	public void SendCommand(string command)
	{
		lock (syncRoot)
		{
			if (writer == null)
				throw new WhaleWatcherException("CSAサーバーとの接続が切れています。");
			writer.WriteLine(command);
		}
	}
	
	/// <summary>
	/// ログアウトして接続を切ります。
	/// </summary>
	public void Disconnect()
	{
		lock (syncRoot)
		{
			try
			{
				// Sent under the lock, so it cannot interleave with a SendCommand from another
				// thread.
				writer?.WriteLine("LOGOUT");
			}
			catch (IOException)
			{
				// 切れていれば送らずに閉じます。
			}
		}
		Close();
	}
	
	/// <summary>
	/// 接続を閉じます。開いていた場合はtrueを返します。
	/// </summary>
	private bool Close()
	{
		lock (syncRoot)
		{
			// Returns false when already closed, which keeps the reader thread from logging after
			// Disconnect.
			if (tcp == null) return false;
			tcp.Close();
			tcp = null;
			reader = null;
			writer = null;
			return true;
		}
	}
}
}
