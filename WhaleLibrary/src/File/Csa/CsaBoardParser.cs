/*
 * Builds a Board from the position lines of a CSA record, one line per TryParse call, and reports
 * through HasBoard when enough has been read. A PI line replaces the board with the standard start
 * minus the listed squares. P1 to P9 lines overwrite whole ranks, and P+ and P- lines add single
 * pieces or hand pieces. The three flags record which kinds of line were seen. Move lines are
 * applied only once HasBoard is true, so the position lines must be fed before any move line.
 */
using System;
using System.Linq;
using WhaleLibrary.Core;

namespace WhaleLibrary.File.Csa
{
    /// <summary>
    /// CSA形式の局面(PI、P1～P9、P+、P-、手番、指し手の行)を一行ずつ読み込みます。
    /// </summary>
    public sealed class CsaBoardParser
    {
        /// <summary>
        /// Indexed by rank digit 1 to 9; slot 0 is never set, which is why HasBoard skips it.
        /// </summary>
        private readonly bool[] ranks = new bool[10];
        private bool isInitPos;
        private bool hasPieces;

        public CsaBoardParser()
        {
            // This is the base that rank and piece lines fill in when no PI line comes.
            Board = new Board(false);
        }

        /// <summary>
        /// 読み込んだ局面です。
        /// </summary>
        public Board Board { get; private set; }

        /// <summary>
        /// 盤面がすべて読み込まれたかどうかです。P+、P-の行だけの局面は空の盤から始めます。
        /// </summary>
        public bool HasBoard => this.isInitPos || this.ranks.Skip(1).All(_ => _) || this.hasPieces && !this.ranks.Contains(true);

        /// <summary>
        /// 局面の行を一行読み込みます。局面の行でなければfalseを返します。
        /// </summary>
        public bool TryParse(string line)
        {
            if (string.IsNullOrEmpty(line)) return false;
            // A line starting with an apostrophe is accepted and otherwise ignored.
            if (line[0] == '\'') return true;

            try
            {
                // PI is tested first because it also starts with P. A rank line needs a digit 1 to
                // 9 as its second character, so P+ and P- fall through to the third test.
                if (line.StartsWith("PI")) return ParseInitPos(line);
                if (line.Length >= 2 && line[0] == 'P' && '1' <= line[1] && line[1] <= '9') return ParseRank(line);
                if (line.StartsWith("P+") || line.StartsWith("P-")) return ParsePieces(line);
                if (line == "+" || line == "-")
                {
                    Board.Turn = line == "+" ? Colour.Black : Colour.White;
                    return true;
                }
                if (line[0] == '+' || line[0] == '-')
                {
                    // Only the first comma-separated field is parsed, and the move is applied only
                    // when the board is complete and DoMove accepts it.
                    var move = Board.CsaToMove(line.Split(',')[0]);
                    return move != null && HasBoard && Board.DoMove(move);
                }
            }
            catch (ArgumentOutOfRangeException)
            {
                // 行が短すぎる場合は読み込めない行とします。
            }
            return false;
        }

        /// <summary>
        /// 平手の初期局面から、指定の駒を除いた局面を読み込みます。(PI82HI22KA)
        /// </summary>
        private bool ParseInitPos(string line)
        {
            var board = new Board();
            // Each group is four characters: a file digit, a rank digit and a two-letter name.
            // Only the square is used, and an incomplete trailing group is ignored. For PI82HI22KA
            // the squares 8-2 and 2-2 are emptied.
            for (var i = 2; i + 4 <= line.Length; i += 4)
            {
                var file = line[i] - '0';
                var rank = line[i + 1] - '0';
                if (!SquareUtil.Validate(file, rank)) return false;
                board[file, rank] = Piece.None;
            }
            // The whole board is replaced, so anything read from earlier lines is dropped.
            Board = board;
            this.isInitPos = true;
            return true;
        }

        /// <summary>
        /// 一段分の駒を読み込みます。(P1-KY-KE-GI-KI-OU-KI-GI-KE-KY)
        /// </summary>
        private bool ParseRank(string line)
        {
            var rank = line[1] - '0';
            for (var i = 0; i < 9; i++)
            {
                // Cell i takes three characters from 2+3i. A cell starting exactly at the end of
                // the line is empty, but one starting past it gives Substring a negative length,
                // and the resulting ArgumentOutOfRangeException makes TryParse return false.
                var cell = line.Substring(2 + i * 3, Math.Min(3, line.Length - 2 - i * 3)).Trim();
                var piece = Piece.None;
                if (cell != "*" && cell.Length > 0)
                {
                    piece = ParseColourPiece(cell[0], cell.Substring(1));
                    if (piece == Piece.None) return false;
                }
                // Cells run from file 9 to file 1, so i=0 sets file 9.
                Board[9 - i, rank] = piece;
            }
            this.ranks[rank] = true;
            return true;
        }

        /// <summary>
        /// 駒を一つずつ置きます。00は持ち駒、ALは駒箱の残りすべてです。(P+00KI55KA、P-00AL)
        /// </summary>
        private bool ParsePieces(string line)
        {
            var colour = line[1] == '+' ? Colour.Black : Colour.White;
            // This is set before the groups are checked, so a failing line still counts as a piece
            // line for HasBoard.
            this.hasPieces = true;
            for (var i = 2; i + 4 <= line.Length; i += 4)
            {
                var file = line[i] - '0';
                var rank = line[i + 1] - '0';
                var name = line.Substring(i + 2, 2);

                // For every non-king type of this colour, 00AL adds GetLeavePieceCount to the
                // hand, then moves on to the next group.
                if (file == 0 && rank == 0 && name == "AL")
                {
                    foreach (var piece in PieceUtil.RawTypes(colour).Where(_ => _.GetKind() != Piece.King))
                    {
                        Board.SetHand(piece, Board.GetHand(piece) + Board.GetLeavePieceCount(piece));
                    }
                    continue;
                }

                // Every group takes its colour from the sign in line[1].
                var p = ParseColourPiece(line[1], name);
                if (p == Piece.None) return false;
                if (file == 0 && rank == 0)
                {
                    // Square 00 means the hand, raised by one per group, so P+00KI00KI gives Black
                    // two golds.
                    Board.SetHand(p, Board.GetHand(p) + 1);
                }
                else if (SquareUtil.Validate(file, rank))
                {
                    Board[file, rank] = p;
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        private static Piece ParseColourPiece(char sign, string name)
        {
            var kind = CsaExtension.ParsePiece(name);
            // The sign must be + or -, and an unknown two-letter name fails through ParsePiece.
            if (kind == Piece.None || (sign != '+' && sign != '-')) return Piece.None;
            return PieceUtil.With(kind, sign == '+' ? Colour.Black : Colour.White);
        }
    }
}
