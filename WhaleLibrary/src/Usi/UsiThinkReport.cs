/*
 * Parses one USI info line into a report for a given position. Parse walks the whitespace-split
 * tokens with a shared index that the local Next helpers advance, so each keyword consumes its own
 * value. The score parts are collected during the walk and turned into a Score only at the end,
 * relative to the side to move. ToPVInfo then copies the result into a PVInfo for display.
 */
using WhaleLibrary.Core;

namespace WhaleLibrary.Usi;

/// <summary>
/// エンジンの思考内容(infoコマンド一行分)です。
/// </summary>
public sealed class UsiThinkReport
{
	public UsiThinkReport(UsiEngine engine)
	{
		EngineName = engine.Name;
	}

	public string EngineName { get; }
	/// <summary>
	/// 思考局面の手番から見た評価値です。
	/// </summary>
	public Score? Score { get; private set; }
	/// <summary>
	/// 読み筋です。局面で指せない手があれば、その前までです。
	/// </summary>
	public List<Move> PVSeq { get; } = new List<Move>();
	/// <summary>
	/// 何番目の読み筋か(1から)です。
	/// </summary>
	public int MultiPV { get; private set; } = 1;
	public string Depth { get; private set; } = "";
	public string SelDepth { get; private set; } = "";
	public TimeSpan Time { get; private set; }
	public long Nodes { get; private set; }
	public long Nps { get; private set; }
	/// <summary>
	/// 探索中の指し手(currmove)です。
	/// </summary>
	public Move? CurrMove { get; private set; }
	/// <summary>
	/// ハッシュの使用率(%)です。hashfullがなければnullです。
	/// </summary>
	public double? HashPercentage { get; private set; }

	/// <summary>
	/// 「info depth 8 seldepth 10 score cp 131 upperbound nodes 20023 pv 2h6h 5a4b」などを
	/// boardの局面の思考として解析します。
	/// </summary>
	public static UsiThinkReport Parse(UsiEngine engine, Board board, string info)
	{
		var report = new UsiThinkReport(engine);
		// A null separator array splits on any whitespace, and empty entries are dropped, so
		// repeated spaces do not create blank tokens.
		var words = info.Split((char[])null!, StringSplitOptions.RemoveEmptyEntries);
		string scoreType = "", scoreText = "";
		var bound = ScoreBound.Exact;
		var i = 0;
		// Next and NextLong move the loop's own index, so the for loop skips a keyword's value. A
		// missing value gives an empty string, and a missing or non-numeric one gives 0.
		string Next() => ++i < words.Length ? words[i] : "";
		long NextLong() => long.TryParse(Next(), out var v) ? v : 0;

		// Starts at 1 to skip the leading info token; unknown tokens are passed over one at a
		// time.
		for (i = 1; i < words.Length; i++)
		{
			switch (words[i])
			{
				case "depth": report.Depth = Next(); break;
				case "seldepth": report.SelDepth = Next(); break;
				case "time": report.Time = TimeSpan.FromMilliseconds(NextLong()); break;
				case "nodes": report.Nodes = NextLong(); break;
				case "nps": report.Nps = NextLong(); break;
				case "multipv": report.MultiPV = (int)NextLong(); break;
				// hashfull is per mille, so 503 becomes 50.3 percent.
				case "hashfull": report.HashPercentage = NextLong() / 10.0; break;
				case "currmove": report.CurrMove = board.UsiToMove(Next()); break;
				// Takes the kind and the number; a lowerbound or upperbound word after them sets
				// the bound separately.
				case "score": scoreType = Next(); scoreText = Next(); break;
				case "lowerbound": bound = ScoreBound.Lower; break;
				case "upperbound": bound = ScoreBound.Upper; break;
				case "pv":
					// Moves are played on a copy so the caller's board is not advanced. Each move
					// must parse and be playable there, and the line stops at the first one that
					// is not.
					var b = board.Clone(false);
					while (++i < words.Length)
					{
						var move = b.UsiToMove(words[i]);
						if (move == null || !b.DoMove(move)) break;
						report.PVSeq.Add(move);
					}
					// Everything after pv is treated as moves, so the outer loop ends here.
					i = words.Length;
					break;
				// 以降はすべて文字列
				case "string": i = words.Length; break;
			}
		}

		// With no score token, or a kind other than cp or mate, Score stays null.
		report.Score =
			scoreType == "cp" ? Score.ParseValue(scoreText, board.Turn, bound) :
			scoreType == "mate" ? Score.ParseMate(scoreText, board.Turn, bound) : null;
		return report;
	}

	public PVInfo ToPVInfo(int index)
	{
		return new PVInfo
		{
			EngineName = EngineName,
			Index = index,
			MultiPV = MultiPV,
			Score = Score,
			Depth = Depth,
			SelDepth = SelDepth,
			Nps = Nps,
			Nodes = Nodes,
			MoveList = PVSeq.ToList(),
			AnalyzeTime = Time,
		};
	}
}
