/*
 * Chooses a record format from a file extension and writes a MoveNodeTree in it. CSA output is
 * handed to CsaWriter. KIF and KI2 share the header and start-position code, then call
 * WriteBranch. WriteBranch writes the main line and recurses into each variation in an order that
 * lets KifReader rebuild the same tree.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using WhaleLibrary.Core;
using WhaleLibrary.File.Csa;
using WhaleLibrary.File.Kif;
using WhaleLibrary.Model;

namespace WhaleLibrary.File
{
	/// <summary>
	/// 棋譜ファイルの形式です。
	/// </summary>
	public enum KifuFormat
	{
		Kif,
		Ki2,
		Csa,
	}

	/// <summary>
	/// 棋譜をKIF、KI2、CSA形式で書き出します。
	/// </summary>
	public static class KifuWriter
	{
		/// <summary>
		/// ファイルの拡張子から棋譜の形式を決めます。
		/// </summary>
		public static KifuFormat GetFormat(string path)
		{
			// The extension is compared in lower case, so .KIF and .kif both pick KIF.
			switch (Path.GetExtension(path).ToLowerInvariant())
			{
				case ".kif": return KifuFormat.Kif;
				case ".ki2": return KifuFormat.Ki2;
				case ".csa": return KifuFormat.Csa;
				default: throw new ArgumentException($"棋譜ファイルの拡張子ではありません。({path})", nameof(path));
			}
		}

		/// <summary>
		/// 棋譜を拡張子の形式で、Shift_JISのファイルに書き出します。
		/// </summary>
		public static void SaveFile(string path, MoveNodeTree tree)
		{
			var format = GetFormat(path);
			// GetFormat runs before the StreamWriter is created, so a wrong extension throws
			// before the file is opened.
			using (var writer = new StreamWriter(path, false, KifuUtil.DefaultEncoding))
				Save(writer, tree, format);
		}

		/// <summary>
		/// 棋譜を書き出します。KIFとKI2では本譜の後に変化を「変化：N手」から書きます。
		/// </summary>
		public static void Save(TextWriter writer, MoveNodeTree tree, KifuFormat format)
		{
			if (format == KifuFormat.Csa)
			{
				CsaWriter.Save(writer, tree);
				return;
			}

			// 対局者名、棋戦とCSA形式のキーワード(START_TIMEなど)はKIFの名前で、
			// 名前の決まった項目(持ち時間の設定など)以外のほかの項目は読み込んだ名前のまま書きます。
			var header = tree.Header;
			foreach (var key in header.Keys.Where(e => header[e] != ""))
			{
				// BlackName and WhiteName become 先手 and 後手, and EventName becomes 棋戦. Other Header
				// properties give null and are skipped. A CSA keyword goes back to its Japanese
				// name, and a key with no match is written as it is.
				var name = key == nameof(Header.BlackName) ? "先手" : key == nameof(Header.WhiteName) ? "後手" :
					key == "EventName" ? "棋戦" : typeof(Header).GetProperty(key) != null ? null :
					CsaUtil.HeaderKeywords.FirstOrDefault(e => e.Value == key).Key ?? key;
				if (name != null) writer.WriteLine($"{name}：{header[key]}");
			}

			var board = tree.RootNode!.Board!;
			// Only the exact standard start is written as 手合割：平手; handicap and other boards are
			// written as a diagram.
			writer.Write(Board.BoardEquals(board, new Board(), true) ? "手合割：平手" + writer.NewLine : board.ToBod());
			if (format == KifuFormat.Kif) writer.WriteLine("手数----指手---------消費時間--");
			WriteBranch(writer, tree.RootNode, format == KifuFormat.Kif);
		}

		/// <summary>
		/// 本譜の子を先にした子ノードの並びです。
		/// </summary>
		private static IEnumerable<MoveNode> Children(MoveNode node) => node.Children.OrderBy(e => !e.IsMain);

		/// <summary>
		/// nodeから最初の子をたどって指し手とコメントを書き、その途中の変化を深いものから書きます。
		/// 読み込むときは、変化を直前に書いた手順の途中から分かれるものとして読みます。
		/// </summary>
		private static void WriteBranch(TextWriter writer, MoveNode node, bool isKif)
		{
			var line = new List<MoveNode>();
			// KI2形式で一行にまとめて書く指し手です。
			var moves = new List<string>();
			void Flush()
			{
				if (moves.Count > 0) writer.WriteLine(string.Join("    ", moves));
				moves.Clear();
			}

			// The loop follows the first child, which is the main line when there is one, down to
			// a node with no children.
			for (MoveNode? n = node; n != null; n = Children(n).FirstOrDefault())
			{
				line.Add(n);
				if (n.Move != null)
				{
					var lmove = n.GetLiteralMove(isKif) ?? throw new InvalidOperationException($"指し手'{n.Move}'を棋譜に書けません。");
					if (isKif)
					{
						// The colour is cleared so the KIF move is written without a ▲ or △ mark.
						lmove.Colour = Colour.None;
						var text = lmove.ToString();
						// Non-ASCII characters count as two columns, so ７六歩(77) is 10 wide and
						// gets three spaces of padding.
						var width = text.Sum(c => c < 0x80 ? 1 : 2);
						// A first move of 16 seconds is written as ( 0:16/00:00:16), which
						// KifReader's TimeRegex reads back as 0:16.
						writer.WriteLine($"{n.MoveCount,4} {text}{new string(' ', Math.Max(1, 13 - width))}" +
							$"({(int)n.Duration.TotalMinutes,2}:{n.Duration.Seconds:00}/" +
							$"{(int)n.TotalDuration.TotalHours:00}:{n.TotalDuration.Minutes:00}:{n.TotalDuration.Seconds:00})");
					}
					else
					{
						moves.Add(lmove.ToString());
						// KI2 puts six moves on a line, joined by four spaces.
						if (moves.Count == 6) Flush();
					}
				}

				// Pending KI2 moves are written first, so comments stay after the move they belong
				// to.
				if (n.CommentList.Count > 0 || n.PVInfoList.Count > 0) Flush();
				foreach (var comment in n.CommentList.SelectMany(e => e.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None)))
				{
					writer.WriteLine("*" + comment);
				}
				for (var i = 0; i < n.PVInfoList.Count; i++)
				{
					writer.WriteLine(KifPVInfo.ToComment(n.PVInfoList[i], i));
				}
			}
			Flush();

			// Variations are written from the deepest node back toward the start. After a deep
			// branch, the reader's path still holds every earlier main-line move, so a later 変化
			// with a smaller number branches from the right node. The opposite order would hang a
			// deeper variation under the earlier branch.
			for (var i = line.Count - 1; i >= 0; i--)
			{
				foreach (var child in Children(line[i]).Skip(1))
				{
					writer.WriteLine();
					writer.WriteLine($"変化：{child.MoveCount}手");
					WriteBranch(writer, child, isKif);
				}
			}
		}
	}
}
