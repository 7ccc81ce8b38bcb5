/*
 * Extension methods that convert between a node's Move and a LiteralMove against the right board
 * position, returning null whenever conversion or validation fails.
 */
using WhaleLibrary.Model;
using WhaleLibrary.Core;
using System.Text;
using Ragnarok;

namespace WhaleLibrary.File
{
	public static class KifuUtil
	{
		public static readonly Encoding DefaultEncoding = Util.SJisEncoding;

		public static Move? GetMove(this MoveNode node, LiteralMove lmove, bool multipleIsNull = false)
		{
			Move? move = BoardExtension.ConvertMoveFromLiteral(node.Board, lmove, multipleIsNull);
			if (move == null || !move.Validate())
				return null;

			return move;
		}

		public static LiteralMove? GetLiteralMove(this MoveNode node, bool useSrcSquare)
		{
			MoveNode? parent = node.Parent;
			if (parent == null)
				return null;

			// The parent's board is used because node.Move was played from the parent's position.
			// A root node has no parent and gets null.
			LiteralMove? lmove = BoardExtension.ConvertLiteralFromMove(parent.Board, node.Move, useSrcSquare);
			if (lmove == null || !lmove.Validate())
				return null;

			return lmove;
		}
	}
}
