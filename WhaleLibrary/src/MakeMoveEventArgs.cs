/*
 * Event data for move changes: the board plus, optionally, the move made or undone.
 */
using System;
using WhaleLibrary.Core;

namespace WhaleLibrary
{
	public sealed class MakeMoveEventArgs : EventArgs
	{
		public MakeMoveEventArgs(Board board, Move move, bool isUndo)
		{
			Board = board;
			Move = move;
			IsUndo = isUndo;
		}

		/// <summary>
		/// This form leaves Move null and IsUndo false.
		/// </summary>
		public MakeMoveEventArgs(Board board)
		{
			Board = board;
		}

		public Board Board { get; }
		public Move Move { get; }
		public bool IsUndo { get; }
	}
}
