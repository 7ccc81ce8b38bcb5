/*
 * Drives the OpenGL shogi board element with mouse drags sent through a container in pixel
 * coordinates, and checks what reaches the move tree: a legal move in play mode, refused drags,
 * when promotion is asked, edits to the root position in edit mode, and the board seen from White.
 * Create builds the element, tree and container as one set, At turns a file and rank into a
 * logical point, and Drag sends press, move and release in that order.
 */
using System.Drawing;
using System.Windows.Forms;
using Ragnarok.MathEx;
using WhaleLibrary;
using WhaleLibrary.Core;
using WhaleLibrary.Model;
using WhaleLibrary.View.OpenGL;
using Xunit;

namespace WhaleWatcher.Tests;

/// <summary>
/// Sharing the TheWhale collection with the CSA game tests stops xUnit from running them in
/// parallel while both change TheWhale.MainViewModel.
/// </summary>
[Collection("TheWhale")]
public class BoardViewTests
{
    /// <summary>
    /// 論理画面の2倍の大きさのコンテナです。マウス入力をピクセル座標でコントロールと同じ道筋で送ります。
    /// </summary>
    private sealed class TestContainer : GLContainer
    {
        public TestContainer()
        {
            // Twice the 640 by 360 BaseScale given to the element, which matches the doubling in
            // Args.
            Size = new Size(1280, 720);
        }

        public void Drag(PointF from, PointF to)
        {
            // Only one move event comes between press and release; a drag whose ends are equal
            // puts the piece down on its own square.
            OnMouseDown(Args(from));
            OnMouseMove(Args(to));
            OnMouseUp(Args(to));
        }

        private static MouseEventArgs Args(PointF p) =>
            new(MouseButtons.Left, 1, (int)(p.X * 2), (int)(p.Y * 2), 0);
    }

    /// <summary>
    /// MainFormと同じように盤面要素を作り、コンテナに載せます。
    /// </summary>
    private static (GLShogiElement Element, MoveNodeTree Tree, TestContainer Container) Create(
        EditMode mode, Colour viewSide = Colour.Black, Board? board = null)
    {
        var tree = new MoveNodeTree();
        if (board != null)
        {
            // Without a board the tree keeps its own start, which the other tests use as the
            // initial position.
            tree.SetRootBoard(board);
        }
        var element = new GLShogiElement(tree)
        {
            BaseZOrder = 100,
            BaseScale = new Point3d(640, 360, 1),
            IsTimeVisible = true,
            BoardOpacity = 0.6,
            EditMode = mode,
            ViewSide = viewSide,
        };
        var container = new TestContainer();
        container.GLElements.Add(element);
        return (element, tree, container);
    }

    /// <summary>
    /// 先手から見た盤での升の中心です(論理座標)。
    /// </summary>
    private static PointF At(GLShogiElement element, int file, int rank)
    {
        // Files count from the right as Black sees the board: file 7, rank 7 lies 2.5 squares from
        // the left edge and 6.5 squares from the top.
        var bounds = element.BoardSquareBounds;
        var size = element.SquareSize;
        return new PointF(bounds.Left + (9 - file + 0.5f) * size.Width, bounds.Top + (rank - 0.5f) * size.Height);
    }

    [Fact]
    public void DraggingAPieceMakesTheMoveInTheTree()
    {
        var (element, tree, container) = Create(EditMode.Play);

        container.Drag(At(element, 7, 7), At(element, 7, 6));

        Assert.Equal(1, tree.MoveCount);
        Assert.Equal(Move.CreateMove(Piece.Pawn, Square.SQ77, Square.SQ76), tree.CurrNode!.Move);
        // After the drop no piece is left following the mouse.
        Assert.Null(element.MovingPiece);
    }

    [Theory]
    [InlineData(EditMode.Play, true, 7, 7, 7, 5)]   // 歩は2升進めない
    [InlineData(EditMode.Play, true, 8, 8, 7, 7)]   // 味方の駒のある升
    [InlineData(EditMode.Play, true, 3, 3, 3, 4)]   // 手番でない側の駒
    [InlineData(EditMode.Play, false, 7, 7, 7, 6)]  // GUIで指せないとき
    [InlineData(EditMode.Normal, true, 7, 7, 7, 6)] // 指す状態でないとき
    public void RefusedDragsLeaveTheTree(EditMode mode, bool canMakeMoveByGui, int fromFile, int fromRank, int toFile, int toRank)
    {
        var (element, tree, container) = Create(mode);
        // CanMakeMoveByGui lives on the shared view model, so finally sets it back even when the
        // drag throws.
        TheWhale.MainViewModel.CanMakeMoveByGui = canMakeMoveByGui;
        try
        {
            container.Drag(At(element, fromFile, fromRank), At(element, toFile, toRank));
        }
        finally
        {
            TheWhale.MainViewModel.CanMakeMoveByGui = true;
        }

        Assert.Equal(0, tree.MoveCount);
        Assert.Null(element.MovingPiece);
    }

    [Theory]
    [InlineData(Piece.Silver, true, true)]
    [InlineData(Piece.Silver, false, false)]
    [InlineData(Piece.Pawn, false, true)] // 行き所のない不成は指せないので、尋ねずに成る
    public void PromotionIsAskedOnlyWhenBothAreLegal(Piece piece, bool answer, bool promoted)
    {
        // Two kings and the tested piece on 2二, which the drag moves to 2一.
        var board = new Board(false);
        board[5, 9] = Piece.King;
        board[5, 1] = Piece.WhiteKing;
        board[2, 2] = piece;
        var (element, tree, container) = Create(EditMode.Play, board: board);
        var asked = 0;
        // Counts the questions the element asks and answers as the case says.
        element.AskPromote = () =>
        {
            asked++;
            return answer;
        };

        container.Drag(At(element, 2, 2), At(element, 2, 1));

        Assert.Equal(promoted, tree.CurrNode!.Move!.IsPromote);
        Assert.Equal(piece == Piece.Silver ? 1 : 0, asked);
    }

    [Fact]
    public void EditDragsChangeTheRootPosition()
    {
        var (element, tree, container) = Create(EditMode.Edit);

        container.Drag(At(element, 7, 7), At(element, 7, 5));   // 動かす
        container.Drag(At(element, 2, 8), At(element, 3, 3));   // 置いた升の駒は駒箱へ
        container.Drag(At(element, 7, 5), At(element, 7, 5));   // 同じ升に置き直すと成る
        container.Drag(At(element, 5, 9), new PointF(-5, -5));  // 置き場所でなければ元のまま

        var root = tree.RootNode!.Board!;
        // Edits change the root board itself and add no move node.
        Assert.Same(tree.CurrNode, tree.RootNode);
        Assert.Equal(Piece.None, root[7, 7]);
        Assert.Equal(Piece.ProPawn, root[7, 5]);
        Assert.Equal(Piece.None, root[2, 8]);
        Assert.Equal(Piece.Rook, root[3, 3]);
        Assert.Equal(Piece.King, root[5, 9]);
        // The White pawn pushed off 3三 is the one pawn left in the box.
        Assert.Equal(1, root.GetLeavePieceCount(Piece.Pawn));
    }

    [Fact]
    public void ViewSideFlipsWhichSquareAPointHits()
    {
        var (element, tree, container) = Create(EditMode.Play, Colour.White);

        // 後手から見た盤では、先手から見た3三・3四の位置に7七・7六がある
        container.Drag(At(element, 3, 3), At(element, 3, 4));

        // The move is still recorded in board squares, as Black's pawn from 7七 to 7六.
        Assert.Equal(Move.CreateMove(Piece.Pawn, Square.SQ77, Square.SQ76), tree.CurrNode!.Move);
    }
}
