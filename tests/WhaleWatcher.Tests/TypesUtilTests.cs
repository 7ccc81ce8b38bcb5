/*
 * Checks the extension methods on the game-end and result enums. Every game reason maps to a
 * special move type. The special move built for a side must be valid, belong to that side and
 * equal one made directly. The invalid reason throws instead of producing a move, and Flip swaps
 * win and loss while a draw stays a draw.
 */
using WhaleLibrary;
using WhaleLibrary.Core;
using Xunit;

namespace WhaleWatcher.Tests;

public class TypesUtilTests
{
    [Theory]
    [InlineData(GameReason.Mate, SpecialMoveType.CheckMate)]
    [InlineData(GameReason.Repetition, SpecialMoveType.Sennichite)]
    [InlineData(GameReason.PerpetualCheck, SpecialMoveType.OuteSennichite)]
    [InlineData(GameReason.Chudan, SpecialMoveType.Interrupt)]
    [InlineData(GameReason.Timeup, SpecialMoveType.TimeUp)]
    [InlineData(GameReason.MoveMax, SpecialMoveType.MaxMoves)]
    [InlineData(GameReason.Resign, SpecialMoveType.Resign)]
    public void GameReasonsOfEveryModeBecomeSpecialMoves(GameReason reason, SpecialMoveType expected)
    {
        // The type alone must match before the full move is checked.
        Assert.Equal(expected, reason.ToSpecialMoveType());

        var move = reason.ToSpecialMove(Colour.White);
        Assert.True(move.IsSpecialMove);
        Assert.Equal(Colour.White, move.Colour);
        Assert.True(move.Validate());
        // Must equal the move built directly, so both ways of making the move agree.
        Assert.Equal(Move.CreateSpecial(expected, Colour.White), move);
    }

    [Fact]
    public void InvalidReasonHasNoSpecialMove()
    {
        // Invalid has no move type, so the call throws instead of returning a move.
        Assert.Throws<InvalidOperationException>(() => GameReason.Invalid.ToSpecialMove(Colour.Black));
    }

    [Theory]
    [InlineData(GameResult.Win, GameResult.Lose)]
    [InlineData(GameResult.Lose, GameResult.Win)]
    [InlineData(GameResult.Draw, GameResult.Draw)]
    public void FlipSwapsWinAndLose(GameResult result, GameResult expected)
    {
        // Flip gives the result from the other side's view.
        Assert.Equal(expected, result.Flip());
    }
}
