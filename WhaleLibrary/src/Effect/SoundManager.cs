/*
 * Plays move announcements and countdown seconds as sequences of short WAV files from the selected
 * sound set, each file looked up by the word it reads. Every file is loaded into memory, scaled to
 * the volume setting and played through SoundPlayer; missing files and playback errors are logged
 * and skipped. Move announcements run on a background task one at a time, and a newer call cuts
 * off an older one. Countdowns play asynchronously and remember the last second read, so each
 * second is read once.
 */
using System.Media;
using System.Runtime.InteropServices;
using System.Text;
using Ragnarok;
using Ragnarok.Extra.Effect;
using Ragnarok.MathEx;
using WhaleLibrary.Core;
using WhaleLibrary.Usi;

namespace WhaleLibrary.Effect;

/// <summary>
/// 指し手の読み上げと秒読みの音声を再生します。
/// </summary>
/// <remarks>
/// 音声は Data/Sound/[SEセット名]/ にある読みごとのファイル(先手.wav、7.wav、同.wav、歩.wav、成.wav など)です。
/// 筋と段、秒読みの秒数は数字のファイル(1.wav～10.wav)で読みます。
/// </remarks>
public sealed class SoundManager : IEffectSoundManager
{
	/// <summary>
	/// 音声デバイスがあるかどうか。Monoは開けるデバイスがないと再生を終えないので、
	/// ALSAの既定デバイスを開けるか一度だけ確かめます。
	/// </summary>
	private static readonly Lazy<bool> hasDevice = new(() =>
	{
		// Only Unix is probed, and other platforms are assumed to have a device; Lazy runs this
		// check once for all instances.
		var has = Environment.OSVersion.Platform != PlatformID.Unix || CanOpenAlsa();
		if (!has)
			Log.Error("音声デバイスがないため、SEを再生しません。");
		return has;
	});

	private readonly SettingsBase settings;
	private readonly object moveLock = new();
	/// <summary>
	/// Raised for every announcement; a running sequence compares its own id with this value to
	/// learn that it has been superseded.
	/// </summary>
	private int moveId;
	/// <summary>
	/// -1 means no second has been read yet, so the first eligible second always plays.
	/// </summary>
	private int countdownSeconds = -1;
	private SoundPlayer? countdownPlayer;

	public SoundManager(SettingsBase settings)
	{
		this.settings = settings;
	}

	/// <summary>
	/// 指し手を「先手 7 6 歩 成」のように読み上げます。前の読み上げが続いていれば打ち切ります。
	/// </summary>
	public void PlayMoveSE(LiteralMove move)
	{
		if (!CanPlay(SoundFlags.Move))
			return;

		// An unknown colour adds an empty word, which the filter below drops.
		var words = new List<string>
		{
			move.Colour == Colour.Black ? "先手" : move.Colour == Colour.White ? "後手" : "",
		};
		if (move.SameAsOld)
			words.Add("同");
		else
			words.AddRange(new[] { move.DstSquare.GetFile(), move.DstSquare.GetRank() }.Select(n => n.ToString()));
		words.Add(LiteralMove.PieceNames[(int)move.Piece.GetKind()]);
		words.AddRange(new[] { move.RelFileText, move.RankMoveText, move.ActionText });

		// GetPath logs each missing file and the word is dropped, so the rest of the move is still
		// read.
		var paths = words.Where(w => w.Length > 0).Select(GetPath).OfType<string>().ToList();
		var id = Interlocked.Increment(ref this.moveId);
		Task.Run(() =>
		{
			lock (this.moveLock)
			{
				// The lock keeps sequences from overlapping. If call A (id 1) is playing and call
				// B raises moveId to 2, A stops after its current word and releases the lock, and
				// then B reads its move.
				foreach (var path in paths.TakeWhile(_ => id == this.moveId))
					Play(path, player => player.PlaySync());
			}
		});
	}

	/// <summary>
	/// 負けになる時間(秒読み、または秒読みのない持ち時間)の残り10秒から、
	/// 人の指す側だけ残り秒数を1秒に1度読み上げます。
	/// </summary>
	public void PlayCountdownSE(Colour turn, UsiEngineType engineType, int seconds, bool isLastTime)
	{
		// Reading starts at 10 seconds left and only in the last time period. A repeat of the same
		// second is ignored, so frequent calls don't restart the word.
		if (!CanPlay(SoundFlags.Countdown) || !isLastTime || engineType == UsiEngineType.Computer ||
			seconds > 10 || seconds == this.countdownSeconds)
			return;

		this.countdownSeconds = seconds;
		var path = GetPath(seconds.ToString());
		if (path == null)
			return;

		// The previous second is stopped so that readings never overlap.
		this.countdownPlayer?.Stop();
		this.countdownPlayer = Play(path, player => player.Play());
	}

	/// <summary>
	/// 秒読みの音声を止め、次の手番の秒読みを初めから読むようにします。
	/// </summary>
	public void ClearCountdownSE()
	{
		// Resetting to -1 also lets the same number be read again on the next turn.
		this.countdownSeconds = -1;
		this.countdownPlayer?.Stop();
		this.countdownPlayer = null;
	}

	private bool CanPlay(SoundFlags flag)
	{
		return this.settings.SE_UseSound && this.settings.SE_SoundFlags.HasFlag(flag);
	}

	/// <summary>
	/// SEセットにある読みのファイルを取得します。ないときはログに残してnullを返します。
	/// </summary>
	private string? GetPath(string word)
	{
		// Builds the path <data folder>/Sound/<sound set title>/<word>.wav.
		var path = Path.Combine(new Uri(TheWhale.DataDir, "Sound").LocalPath, this.settings.SE_SoundSetTitle, word + ".wav");
		if (System.IO.File.Exists(path))
			return path;

		Log.Error("{0}: 音声ファイルがありません。", path);
		return null;
	}

	/// <summary>
	/// 音量をかけて再生します。再生できないとき(音声デバイスがないなど)はログに残してnullを返します。
	/// </summary>
	private SoundPlayer? Play(string path, Action<SoundPlayer> play)
	{
		if (!hasDevice.Value)
			return null;

		try
		{
			// The whole file is read so that the volume is applied to an in-memory copy and the
			// file on disk stays unchanged.
			var wav = System.IO.File.ReadAllBytes(path);
			ApplyVolume(wav, MathUtil.Between(0, 100, this.settings.SE_SoundVolume));
			var player = new SoundPlayer(new MemoryStream(wav));
			play(player);
			return player;
		}
		catch (Exception ex)
		{
			// Any failure in reading, scaling or playing is logged and reported as null, so
			// callers never see the exception.
			Log.ErrorException(ex, path + "の再生に失敗しました。");
			return null;
		}
	}

	/// <summary>
	/// 16bit PCMの音声に音量[0～100]をかけます。ほかの形式はそのままです。
	/// </summary>
	private static void ApplyVolume(byte[] wav, int volume)
	{
		// Walks the RIFF chunks. The RIFF header takes 12 bytes, and each chunk then has a 4-byte
		// id, a 4-byte little-endian size and the body, so the next chunk starts 8 + size bytes
		// further on.
		for (var pos = 12; pos + 8 <= wav.Length; pos += 8 + BitConverter.ToInt32(wav, pos + 4))
		{
			var id = Encoding.ASCII.GetString(wav, pos, 4);
			// In the fmt chunk, the audio format at body offset 0 must be 1 (PCM) and the bits per
			// sample at body offset 14 must be 16; otherwise the samples are left as they are.
			if (id == "fmt " && (BitConverter.ToInt16(wav, pos + 8) != 1 || BitConverter.ToInt16(wav, pos + 22) != 16))
				return;
			if (id != "data")
				continue;

			// The end is clamped to the array length, so a declared size larger than the file
			// doesn't read past it.
			var end = Math.Min(wav.Length, pos + 8 + BitConverter.ToInt32(wav, pos + 4));
			for (var i = pos + 8; i + 1 < end; i += 2)
			{
				// Computed in int before narrowing, so 32767 × 100 can't overflow; a sample of
				// 1000 at volume 50 becomes 500. The bytes are written back low byte first, which
				// is little-endian.
				var sample = (short)(BitConverter.ToInt16(wav, i) * volume / 100);
				wav[i] = (byte)sample;
				wav[i + 1] = (byte)(sample >> 8);
			}
			// Only the first data chunk is scaled.
			return;
		}
	}

	/// <summary>
	/// Opening and then closing the default device right away is enough to show that one is
	/// available.
	/// </summary>
	private static bool CanOpenAlsa()
	{
		try
		{
			// 再生用(0)に、使用中でも待たずに(SND_PCM_NONBLOCK)開きます。
			if (snd_pcm_open(out var pcm, "default", 0, 1) < 0)
				return false;

			snd_pcm_close(pcm);
			return true;
		}
		catch (DllNotFoundException)
		{
			// A missing libasound counts as no device, the same as a failed open.
			return false;
		}
	}

	[DllImport("libasound.so.2")]
	private static extern int snd_pcm_open(out IntPtr pcm, string name, int stream, int mode);

	[DllImport("libasound.so.2")]
	private static extern int snd_pcm_close(IntPtr pcm);
}
