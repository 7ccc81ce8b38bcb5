/*
 * Pairs a move's text with a numeric value, parsing the text once at construction.
 */
using Ragnarok;

namespace WhaleLibrary.Core;

public sealed class SampleMoveData
{
    public string MoveText { get; private set; }
    public LiteralMove Move { get; private set; }
    public double Value { get; private set; }

    public SampleMoveData( string moveText , double value )
    {
        this.MoveText = moveText;
        this.Value = value;

        // A failed parse throws, so a constructed instance never holds a null Move.
        this.Move = ShogiParser.ParseMove( moveText , true ) ??
            throw new RagnarokException( "指し手の変換に失敗しました。" );
    }
}
