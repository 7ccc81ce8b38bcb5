/*
 * Converts between CSA move text and Move values, using one lookup table for piece names and one
 * for special results. ToCsa writes a move in the notation. CsaToMove reads one against a Board,
 * because CSA names the piece as it stands after the move, and the piece on the source square is
 * needed to tell a promotion from a plain move. ParsePiece is also used by CsaBoardParser for
 * position lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WhaleLibrary.Core;

namespace WhaleLibrary.File.Csa
{
    /// <summary>
    /// CSA形式の指し手と局面上の指し手を相互に変換します。
    /// </summary>
    public static class CsaExtension
    {
        /// <summary>
        /// 駒の種類(手番なし)に対応するCSA形式の駒名です。
        /// </summary>
        internal static readonly Dictionary<Piece, string> PieceNames = new Dictionary<Piece, string>
        {
            [Piece.Pawn] = "FU", [Piece.Lance] = "KY", [Piece.Knight] = "KE", [Piece.Silver] = "GI",
            [Piece.Gold] = "KI", [Piece.Bishop] = "KA", [Piece.Rook] = "HI", [Piece.King] = "OU",
            [Piece.ProPawn] = "TO", [Piece.ProLance] = "NY", [Piece.ProKnight] = "NK", [Piece.ProSilver] = "NG",
            [Piece.Horse] = "UM", [Piece.Dragon] = "RY",
        };

        /// <summary>
        /// 特殊な指し手に対応するCSA形式の文字列です。
        /// </summary>
        internal static readonly Dictionary<SpecialMoveType, string> SpecialNames = new Dictionary<SpecialMoveType, string>
        {
            [SpecialMoveType.Interrupt] = "%CHUDAN", [SpecialMoveType.Resign] = "%TORYO",
            [SpecialMoveType.Jishogi] = "%JISHOGI", [SpecialMoveType.Sennichite] = "%SENNICHITE",
            [SpecialMoveType.OuteSennichite] = "%OUTE_SENNICHITE", [SpecialMoveType.TimeUp] = "%TIME_UP",
            [SpecialMoveType.IllegalMove] = "%ILLEGAL_MOVE", [SpecialMoveType.CheckMate] = "%TSUMI",
            [SpecialMoveType.MaxMoves] = "%MAX_MOVES",
        };

        /// <summary>
        /// CSA形式の駒名(FU、RYなど)を駒の種類にします。知らない名前ならNoneです。
        /// </summary>
        internal static Piece ParsePiece(string name)
        {
            // This is a linear search over the values; when no name matches, the result is the Key
            // of a default pair, default(Piece).
            return PieceNames.FirstOrDefault(_ => _.Value == name).Key;
        }

        /// <summary>
        /// 指し手をCSA形式(+7776FU、-0055KA、%TORYOなど)にします。
        /// </summary>
        public static string ToCsa(this Move move)
        {
            if (move.IsSpecialMove)
            {
                return SpecialNames[move.SpecialMoveType];
            }

            // Every colour other than White is written with +.
            var sign = move.Colour == Colour.White ? "-" : "+";
            var src = move.IsDrop ? "00" : $"{move.SrcSquare.GetFile()}{move.SrcSquare.GetRank()}";
            // The name written is the piece after moving, so Black promoting a pawn from 2-4 to
            // 2-3 gives +2423TO.
            var piece = move.IsPromote ? move.Piece.Promote() : move.Piece;
            return $"{sign}{src}{move.DstSquare.GetFile()}{move.DstSquare.GetRank()}{PieceNames[piece.GetKind()]}";
        }

        /// <summary>
        /// CSA形式の指し手を局面上の指し手にします。CSA形式の駒名は指した後の駒なので、
        /// 成ったかどうかは局面の駒と比べて決めます。変換できなければnullを返します。
        /// </summary>
        public static Move? CsaToMove(this Board board, string csa)
        {
            if (string.IsNullOrEmpty(csa)) return null;
            csa = csa.Trim();

            // Special results are looked up before the length check, since %TORYO has no squares.
            var special = SpecialNames.FirstOrDefault(_ => _.Value == csa);
            if (special.Value != null)
            {
                return Move.CreateSpecial(special.Key, board.Turn);
            }

            // An ordinary move needs at least seven characters: sign, four digits and a two-letter
            // name, as in +7776FU. Anything after the seventh character is ignored.
            if (csa.Length < 7 || (csa[0] != '+' && csa[0] != '-')) return null;
            if (!csa.Substring(1, 4).All(char.IsDigit)) return null;

            var colour = csa[0] == '+' ? Colour.Black : Colour.White;
            var src = SquareUtil.Create(csa[1] - '0', csa[2] - '0');
            var dst = SquareUtil.Create(csa[3] - '0', csa[4] - '0');
            var kind = ParsePiece(csa.Substring(5, 2));
            if (dst.IsEmpty() || kind == Piece.None) return null;

            // Source digits 00 mean a drop. This is decided from the raw text before src is
            // checked, and neither the hand nor the target square is examined here.
            if (csa[1] == '0' && csa[2] == '0')
            {
                return Move.CreateDrop(PieceUtil.With(kind, colour), dst);
            }
            if (src.IsEmpty()) return null;

            var piece = board[src.GetFile(), src.GetRank()];
            // The piece on src must belong to the side given by the sign.
            if (piece.GetColour() != colour) return null;
            if (piece.GetKind() == kind)
            {
                return Move.CreateMove(piece, src, dst);
            }
            // A differing name is a promotion only if promoting the board piece gives that kind
            // and the piece is not yet promoted. A Black silver on 3-4 with +3423NG becomes a
            // promoting move, while +3423KI returns null.
            return piece.Promote().GetKind() == kind && !piece.IsPromoted()
                ? Move.CreateMove(piece, src, dst, true)
                : null;
        }
    }
}
