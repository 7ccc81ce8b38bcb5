/*
 * Reads a JSON game record into a MoveNodeTree. CanHandle only checks that the text parses into a
 * JsonGame. Load parses the text, copies the game's header fields and then appends each move as a
 * single line from the root. Both methods read the given reader to its end.
 */
using System;
using System.IO;
using WhaleLibrary.Model;

namespace WhaleLibrary.File.Json
{
    internal sealed class JsonReader : IKifuReader
    {
        public bool CanHandle(TextReader reader)
        {
            // Any exception, or a null parse result, counts as a format this reader cannot handle.
            try { return (JsonGame.Load(reader.ReadToEnd()) != null); }
            catch (Exception) { return false; }
        }

        private static void SetHeader(MoveNodeTree tree, JsonGame game)
        {
            // The event name goes in through the header's string indexer rather than a typed
            // property.
            tree.Header["EventName"] = game.EventName;
            tree.Header.BlackName = game.BlackPlayer;
            tree.Header.WhiteName = game.WhitePlayer;
            tree.Header.TimeType = game.TimeType;
            tree.Header.AllotedTime = game.AllotedTime;
            tree.Header.ByoyomiTime = game.ByoyomiTime;
            tree.Header.LunchStartTime = game.LunchStartTime;
            tree.Header.LunchEndTime = game.LunchEndTime;
            tree.Header.LunchStartTime2 = game.LunchStartTime2;
            tree.Header.LunchEndTime2 = game.LunchEndTime2;
            tree.Header.DinnerStartTime = game.DinnerStartTime;
            tree.Header.DinnerEndTime = game.DinnerEndTime;
            tree.Header.DinnerStartTime2 = game.DinnerStartTime2;
            tree.Header.DinnerEndTime2 = game.DinnerEndTime2;
            tree.Header.BreakStartTime = game.BreakStartTime;
            tree.Header.BreakEndTime = game.BreakEndTime;
        }

        private static void AddMoveNodes(MoveNodeTree tree, JsonGame game)
        {
            // node always holds the last added move, so each move is attached after the one before
            // it.
            MoveNode node = tree.RootNode;
            foreach (JsonMove move in game.JsonMoveList)
            {
                // Only the time spent and the timestamp are filled in; the other three fields stay
                // null.
                var data = new MoveNodeData(move.Duration, move.DateTime, null, null, null);
                // A null return means the tree rejected the move, and the whole load then fails
                // instead of returning a partial game.
                if ((node = tree.AddNode(node, move.Move, data, false)) == null)
                {
                    throw new FileFormatException($"棋譜に不正な指し手が含まれています。(move={move.Move})");
                }
            }
        }

        public MoveNodeTree Load(TextReader reader)
        {
            if (reader == null) { throw new ArgumentNullException(nameof(reader)); }
            JsonGame game = JsonGame.Load(reader.ReadToEnd())
                ?? throw new FileFormatException("JSON形式の棋譜が正しくありません。");
            // The header is filled before any moves are added, and a failure in AddMoveNodes means
            // no tree is returned.
            var tree = new MoveNodeTree();
            SetHeader(tree, game);
            AddMoveNodes(tree, game);
            return tree;
        }
    }
}
