/*
 * Converts boards and moves to USI strings and parses USI moves. Piece kinds map to letters
 * through PieceChars, with kind n matching PieceChars[n − 1]. ToUsiPosition rewinds a clone to its
 * starting position and emits that position followed by the played moves.
 */
using System.Text;
using WhaleLibrary.Core;

namespace WhaleLibrary.Usi;

/// <summary>
/// 局面と指し手をUSIの文字列(SFEN、7g7f、P*5e、8h2b+)と相互に変換します。
/// </summary>
public static class UsiExtension
{
	/// <summary>
	/// 成っていない駒の種類(歩～玉)の文字です。
	/// </summary>
	private const string PieceChars = "PLNSGBRK";

	/// <summary>
	/// 局面を「position startpos moves ...」「position sfen ... moves ...」にします。
	/// 指し手の履歴があれば、その最初の局面と指し手にします。
	/// </summary>
	public static string ToUsiPosition(this Board board)
	{
		var start = board.Clone(true);
		var moves = new List<Move>();
		// Undoing on the clone until nothing is left reaches the starting position. Insert(0)
		// restores the played order, and special moves are left out.
		for (Move? move; (move = start.Undo()) != null;)
		{
			if (!move.IsSpecialMove) moves.Insert(0, move);
		}

		var sfen = ToSfen(start);
		// A start equal to a fresh Board's SFEN is written as "startpos".
		var text = "position " + (sfen == ToSfen(new Board()) ? "startpos" : "sfen " + sfen);
		return moves.Count == 0 ? text : text + " moves " + string.Join(" ", moves.Select(ToUsi));
	}

	/// <summary>
	/// USI形式の指し手をこの局面の指し手にします。形式が正しくなければnullです。合法手かどうかは調べません。
	/// </summary>
	public static Move? UsiToMove(this Board board, string usi)
	{
		// Accepts four or five characters, as in "7g7f", "P*5e" and "8h2b+".
		if (usi.Length < 4 || usi.Length > 5) return null;
		// Example: in "7g7f", Sq(0) gives file 7, rank 'g' − 'a' + 1 = 7, and Sq(2) gives file 7,
		// rank 6.
		Square Sq(int index) => SquareUtil.Create(usi[index] - '0', usi[index + 1] - 'a' + 1);

		var dst = Sq(2);
		Move move;
		if (usi[1] == '*')
		{
			// Example: 'P' is at index 0, so it becomes kind 1. The colour comes from the side to
			// move.
			var kind = PieceChars.IndexOf(usi[0]) + 1;
			move = Move.CreateDrop(PieceUtil.With((Piece)kind, board.Turn), dst);
		}
		else
		{
			var src = Sq(0);
			if (src.IsEmpty()) return null;
			// The moving piece is read from the board at the source square; the move promotes only
			// when the fifth character is '+'.
			move = Move.CreateMove(board[src.GetFile(), src.GetRank()], src, dst, usi.Length == 5 && usi[4] == '+');
		}
		return move.Validate() ? move : null;
	}

	private static string ToUsi(Move move)
	{
		// Rank 1 is written as 'a', and rank 9 as 'i'.
		string Sq(Square sq) => $"{sq.GetFile()}{(char)('a' + sq.GetRank() - 1)}";
		return move.IsDrop
			? $"{PieceChars[(int)move.Piece.GetKind() - 1]}*{Sq(move.DstSquare)}"
			: Sq(move.SrcSquare) + Sq(move.DstSquare) + (move.IsPromote ? "+" : "");
	}

	private static string ToSfen(Board board)
	{
		char Char(Piece piece)
		{
			// Promoted pieces use their unpromoted letter, which the caller prefixes with '+'.
			// White pieces are lowercase.
			var c = PieceChars[(int)PieceUtil.Unpromote(piece.GetKind()) - 1];
			return piece.GetColour() == Colour.White ? char.ToLowerInvariant(c) : c;
		}

		var sb = new StringBuilder();
		// Ranks run from 1 to 9 and files from 9 down to 1, with runs of empty squares written as
		// counts. Example: two empty squares, a black pawn, then six empty squares gives "2P6".
		for (var rank = 1; rank <= 9; rank++)
		{
			var empty = 0;
			for (var file = 9; file >= 1; file--)
			{
				var piece = board[file, rank];
				if (piece == Piece.None)
				{
					empty++;
					continue;
				}
				if (empty > 0) sb.Append(empty);
				empty = 0;
				if (piece.IsPromoted()) sb.Append('+');
				sb.Append(Char(piece));
			}
			if (empty > 0) sb.Append(empty);
			if (rank < 9) sb.Append('/');
		}

		sb.Append(board.Turn == Colour.White ? " w " : " b ");
		var hands =
			from colour in new[] { Colour.Black, Colour.White }
			from kind in PieceUtil.HandKinds
			let piece = PieceUtil.With(kind, colour)
			let count = board.GetHand(piece)
			where count > 0
			select (count > 1 ? count.ToString() : "") + Char(piece);
		var hand = string.Concat(hands);
		// "-" means neither side has pieces in hand. The move number written is MoveCount + 1.
		sb.Append(hand.Length > 0 ? hand : "-").Append(' ').Append(board.MoveCount + 1);
		return sb.ToString();
	}
}
