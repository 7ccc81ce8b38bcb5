/*
 * Draws a broadcast screen laid out on a fixed 1920x1080 design canvas and scaled to the window: a
 * frame image, the board, a win-rate bar and values, candidate moves, clock times, the last move,
 * the move count and a cursor image. Change events can come from the node tree, the main and
 * analysis view models, the time manager, and every notifying object reachable from the design.
 * These events only set a dirty flag. The frame timer handler then calls Invalidate at most once
 * per frame, and OnPaint reads the current state and draws everything. Images are loaded on first
 * use and cached per path until the form closes. Nothing is drawn until SetDesignViewModel has
 * been called.
 */
using System.ComponentModel;
using Ragnarok;
using Ragnarok.Forms;
using Ragnarok.MathEx;
using Ragnarok.OpenGL;
using WhaleLibrary;
using WhaleLibrary.Core;
using WhaleLibrary.File;
using WhaleLibrary.View;
using WhaleLibrary.View.OpenGL;
using WhaleWatcher.Model;
using WhaleWatcher.ViewModel;

namespace WhaleWatcher.View.Dialog;

/// <summary>
/// 配信用の画面です。デザイン設定の配置で、枠、盤面、勝率、候補手、時間、手数、カーソルを描きます。
/// </summary>
/// <remarks>
/// 座標は1920x1080のデザイン画面のもので、ウィンドウの大きさに合わせて拡大縮小します。
/// 局面、検討、時間、設定の変更を受けると、次のフレームで描き直します。
/// </remarks>
public sealed class DesignForm : Form
{
    /// <summary>
    /// Every position, rectangle and font size in the design is in these units; a 960x540 window
    /// gives a scale of 0.5 on both axes.
    /// </summary>
    private static readonly Size DesignSize = new(1920, 1080);

    private readonly Renderer renderer = new();
    /// <summary>
    /// One board element is reused for every paint; DrawBoard only updates its position, size,
    /// opacity and bitmaps.
    /// </summary>
    private readonly GLShogiElement boardElement = new(TheWhale.NodeTree);
    /// <summary>
    /// Objects already subscribed to, so Watch never adds a second handler to the same object and
    /// stops on cycles.
    /// </summary>
    private readonly HashSet<INotifyPropertyChanged> watched = new();
    /// <summary>
    /// Cache keyed by the path string as written; a missing file is stored as null, so it is not
    /// looked for again while the form is open.
    /// </summary>
    private readonly Dictionary<string, Bitmap?> images = new();
    private DesignViewModel? model;
    /// <summary>
    /// Set by any change handler and cleared by OnEnterFrame when it schedules a repaint.
    /// </summary>
    private volatile bool dirty = true;
    /// <summary>
    /// Cursor position at the last scheduled repaint; comparing against it lets cursor movement
    /// trigger a repaint even when no change event arrives.
    /// </summary>
    private Pointd? drawnCursorPos;
    /// <summary>
    /// Ratios of client size to design size, set at the start of each OnPaint and used only by
    /// DrawText, because text goes through Graphics in window pixels.
    /// </summary>
    private float scaleX, scaleY;

    public DesignForm()
    {
        InitializeComponent();
        ViewUtil.InitializeForm(this);

        // These handlers are removed in OnFormClosed, because the objects they are attached to are
        // shared and outlive this form.
        TheWhale.FrameTimer.EnterFrame += OnEnterFrame;
        TheWhale.NodeTree.CurrNodeChanged += OnChanged;
        TheWhale.NodeTree.InfoUpdated += OnChanged;
        Watch(TheWhale.MainViewModel);
        Watch(TheWhale.AnalyzeViewModel);
        Watch(TheWhale.TimeManager);
    }

    /// <summary>
    /// 描く配置のデザインを設定します。
    /// </summary>
    public void SetDesignViewModel(DesignViewModel model)
    {
        // Nothing is drawn while the model is null, so this call is what makes the form show
        // anything.
        this.model = model ?? throw new ArgumentNullException(nameof(model));
        this.dirty = true;
    }

    private void OnChanged(object? sender, EventArgs e) => this.dirty = true;

    /// <summary>
    /// 変更を受ける対象に加えます。デザインの中の位置やフォントなどもたどります。
    /// </summary>
    private void Watch(object? value)
    {
        // A candidate list is walked item by item before the list itself is checked for change
        // notification.
        if (value is IEnumerable<CandidateModel?> list)
        {
            list.ToList().ForEach(Watch);
        }
        // HashSet.Add returns false for an object already watched, which ends the recursion.
        if (value is not INotifyPropertyChanged notify || !this.watched.Add(notify))
        {
            return;
        }
        notify.PropertyChanged += OnChanged;
        // Only the design and candidate models are walked through their non-indexed properties,
        // which reaches nested positions, rectangles and fonts; other watched objects subscribe
        // only themselves.
        if (value is DesignViewModel or CandidateModel)
        {
            foreach (var property in value.GetType().GetProperties().Where(x => x.GetIndexParameters().Length == 0))
            {
                Watch(property.GetValue(value));
            }
        }
    }

    private void OnEnterFrame(object? sender, FrameEventArgs e)
    {
        var cursorPos = this.model?.CursorPos;
        // Skips the frame when nothing changed and the cursor has not moved; with no model there
        // is nothing to draw.
        if (this.model is null || !this.dirty && Equals(cursorPos, this.drawnCursorPos))
        {
            return;
        }
        // 読み込みで差し替わった位置やフォントも、ここで変更を受けるようにします。
        this.dirty = false;
        this.drawnCursorPos = cursorPos;
        Watch(this.model);
        Invalidate();
    }

    protected override void OnFormClosed(FormClosedEventArgs e)
    {
        TheWhale.FrameTimer.EnterFrame -= OnEnterFrame;
        TheWhale.NodeTree.CurrNodeChanged -= OnChanged;
        TheWhale.NodeTree.InfoUpdated -= OnChanged;
        // Every object in the watched set was subscribed once by Watch, so each handler is removed
        // once here.
        this.watched.ForEach(x => x.PropertyChanged -= OnChanged);
        this.renderer.DeleteTextures();
        // Cached entries are null for missing files, hence the null-conditional dispose.
        this.images.Values.ForEach(x => x?.Dispose());
        base.OnFormClosed(e);
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        base.OnPaint(e);
        var m = this.model;
        if (m is null)
        {
            return;
        }

        var g = e.Graphics;
        // Renderer calls below take design coordinates directly, while text needs scaleX and
        // scaleY, so these must be set before the first DrawText.
        this.renderer.Begin(g, ClientSize, DesignSize);
        this.scaleX = (float)ClientSize.Width / DesignSize.Width;
        this.scaleY = (float)ClientSize.Height / DesignSize.Height;
        var whole = new RectangleF(PointF.Empty, DesignSize);
        var tree = TheWhale.NodeTree;
        var node = tree.CurrNode;
        var time = TheWhale.TimeManager;

        // Drawing order sets the layering: frame first, then board, turn image, bar and text, with
        // the cursor on top.
        DrawImage(m.FrameImagePath, whole);
        if (m.IsShowBoard && m.BoardRect is { } rect)
        {
            DrawBoard(m, rect);
        }
        if (tree.Board is { } board)
        {
            // The turn image covers the whole canvas and is chosen by the side to move; it is
            // skipped when the tree has no board.
            DrawImage(board.Turn == Colour.White ? m.WhiteTurnImagePath : m.BlackTurnImagePath, whole);
        }

        // 勝率は先手から見た評価値から求め、バーは後手(白)の分を白いバーの画像で描きます。
        var blackRate = TheWhale.MainViewModel.DisplayScore1?.Absolute.WinRate ?? 50.0;
        // With blackRate 70 the bar gets 0.3 of its length, or 0.7 when BlackWhiteFlipped; with no
        // score both shown values fall back to 50%.
        DrawBar(m, (float)(m.BlackWhiteFlipped ? blackRate : 100 - blackRate) / 100);
        if (m.IsShowWinRateValue)
        {
            // 勝率の位置は文字の中央です(既定の後手の位置X 1844は、左端にすると画面からはみ出します)。
            DrawText(g, $"{blackRate:0}%", m.WinRateFont, m.BlackWinRateTextColor, m.BlackWinRatePos, StringAlignment.Center);
            DrawText(g, $"{100 - blackRate:0}%", m.WinRateFont, m.WhiteWinRateTextColor, m.WhiteWinRatePos, StringAlignment.Center);
        }

        DrawCandidates(g, m);

        if (m.IsShowRemainingTime)
        {
            DrawRemainingTime(g, m, time.BlackRemainingTime, time.IsBlackByoyomi, m.BlackRemainingTimePos);
            DrawRemainingTime(g, m, time.WhiteRemainingTime, time.IsWhiteByoyomi, m.WhiteRemainingTimePos);
        }
        if (m.IsShowThinkingTime)
        {
            // FormatMinutes truncates: 95.5 minutes with the format MIN分 shows 95分, and a null
            // format yields an empty string, which DrawText skips.
            DrawText(g, FormatMinutes(time.ThinkingTime, m.ThinkingTimeFormat), m.ThinkingTimeFont, m.ThinkingTimeColor, m.ThinkingTimePos);
        }
        if (m.IsShowLastThinkTime)
        {
            DrawText(g, FormatMinutes(time.LastThinkTime, m.LastThinkTimeFormat), m.LastThinkTimeFont, m.LastThinkTimeColor, m.LastThinkTimePos);
        }
        if (m.IsShowLastMove && node?.Move is not null)
        {
            DrawText(g, MoveText(node.GetLiteralMove(false), m.IsShowLastMovePrefix), m.LastMoveFont, m.LastMoveColor, m.LastMovePos);
        }
        if (m.IsShowMoveCount)
        {
            // MoveCountOffset may be negative; with MoveCount 40 and an offset of -10 the text
            // reads 30手.
            DrawText(g, $"{tree.MoveCount + m.MoveCountOffset}手", m.MoveCountFont, m.MoveCountColor, m.MoveCountPos);
        }

        // カーソルはメイン画面の論理画面(640x360)での位置を、盤面の矩形に写して描きます。
        if (m.IsShowCursor && m.CursorPos is { } pos && m.BoardRect is { } r && Image(m.CursorImagePath) is { } cursor)
        {
            // With a board rectangle at (100, 50) sized 1280x720 and a cursor at (320, 180), the
            // image's top-left corner lands at (740, 410), and the image is drawn at its own pixel
            // size.
            this.renderer.DrawImage(cursor,
                new RectangleF((float)(r.X + pos.X * r.Width / 640), (float)(r.Y + pos.Y * r.Height / 360), cursor.Width, cursor.Height),
                new RectangleF(0, 0, cursor.Width, cursor.Height));
        }
    }

    /// <summary>
    /// 今の局面を、盤面の矩形に盤の要素で描きます。画像の指定がなければ既定の画像を使います。
    /// </summary>
    private void DrawBoard(DesignViewModel m, NotifyRect rect)
    {
        var element = this.boardElement;
        // The element is positioned by its centre and scaled to the rectangle's size; a rectangle
        // at (100, 50) sized 800x600 gives a centre of (500, 350).
        element.Coord = new Point3d(rect.X + rect.Width / 2.0, rect.Y + rect.Height / 2.0, 0);
        element.BaseScale = new Point3d(rect.Width, rect.Height, 1);
        element.BoardOpacity = m.BoardOpacity;
        element.ViewSide = TheWhale.MainViewModel.ViewSide;
        element.BoardBitmap = Image(m.BoardImagePath) ?? GLShogiElement.DefaultBoardBitmap;
        element.PieceBoxBitmap = Image(m.PieceBoxImagePath) ?? GLShogiElement.DefaultPieceBoxBitmap;
        element.PieceBitmap = Image(m.PieceImagePath) ?? GLShogiElement.DefaultPieceBitmap;
        element.Render(this.renderer);
    }

    /// <summary>
    /// 白いバーの画像を、後手の割合の分だけ描きます。横向きなら右から、縦向きなら上からです。
    /// 切って描くときは画像のその部分を、ずらすときは画像の端からその長さ分を描きます。
    /// </summary>
    private void DrawBar(DesignViewModel m, float white)
    {
        var image = Image(m.WhiteBarImagePath);
        // Nothing is drawn for a missing image or for a zero or negative share.
        if (image is null || white <= 0)
        {
            return;
        }

        // Example: a share of 0.3 on a horizontal bar fills design x 1344 to 1920, using the
        // image's right 30 percent when cut or its left 30 percent when slid.
        var rest = 1 - white;
        var (width, height) = (image.Width, image.Height);
        if (m.IsBarHorizontal)
        {
            this.renderer.DrawImage(image, new RectangleF(DesignSize.Width * rest, 0, DesignSize.Width * white, DesignSize.Height),
                new RectangleF(m.IsSlideBar ? 0 : width * rest, 0, width * white, height));
        }
        else
        {
            // Vertically, a share of 0.3 fills the top 324 design pixels, using the image's top 30
            // percent when cut or its bottom 30 percent when slid.
            this.renderer.DrawImage(image, new RectangleF(0, 0, DesignSize.Width, DesignSize.Height * white),
                new RectangleF(0, m.IsSlideBar ? height * rest : 0, width, height * white));
        }
    }

    /// <summary>
    /// 検討中の局面(なければ今の局面)の読み筋を、候補手の設定の行に描きます。空の設定の行は描きません。
    /// </summary>
    private void DrawCandidates(Graphics g, DesignViewModel m)
    {
        // The analysis node takes priority over the current node.
        var node = TheWhale.AnalyzeViewModel.AnalyzeNode ?? TheWhale.NodeTree.CurrNode;
        var list = m.CandidateModelList;
        if (node?.Board is null || list is null)
        {
            return;
        }

        // Variations without a move are dropped first, so row i shows the i-th remaining
        // variation.
        var pvList = node.PVInfoList.ToList().Where(x => x?.Move is not null).ToList();
        // Example: five variations, three rows and a CandidateCount of 0 give 3 rows; a
        // CandidateCount of 2 gives 2.
        var count = Math.Min(Math.Min(pvList.Count, list.Count), m.CandidateCount > 0 ? m.CandidateCount : list.Count);
        for (var i = 0; i < count; i++)
        {
            var candidate = list[i];
            if (candidate is null)
            {
                continue;
            }
            // Font and color come from the row whose Ordinal equals this row's UseSameAsOrdinal,
            // or from this row if none matches; the header, move and win-rate positions always
            // come from this row at its TextPosY.
            var style = list.FirstOrDefault(x => x?.Ordinal == candidate.UseSameAsOrdinal) ?? candidate;
            var pv = pvList[i];
            var y = candidate.TextPosY;
            DrawText(g, candidate.Header, style.Font, style.Color, candidate.HeaderPosX, y);
            DrawText(g, MoveText(node.Board.ConvertLiteralFromMove(pv.Move!, false), m.IsShowCandidatePrefix), style.Font, style.Color, candidate.MovePoxX, y);
            if (pv.Score is not null)
            {
                DrawText(g, $"{pv.Score.WinRate:0}%", style.Font, style.Color, candidate.WinRatePosX, y);
            }
        }
    }

    private void DrawRemainingTime(Graphics g, DesignViewModel m, TimeSpan remaining, bool isByoyomi, NotifyPoint? pos)
    {
        string text;
        try
        {
            // TimeSpan.ToString throws FormatException for an invalid custom format string.
            text = remaining.ToString(isByoyomi ? m.ByoyomiRemainingTimeFormat : m.RemainingTimeFormat);
        }
        catch (FormatException)
        {
            // 入力途中の表示形式では描きません。
            return;
        }
        DrawText(g, text, m.RemainingTimeFont, isByoyomi ? m.ByoyomiRemainingTimeColor : m.RemainingTimeColor, pos);
    }

    /// <summary>
    /// 表示形式の"MIN"を合計分数に置き換えます。
    /// </summary>
    private static string FormatMinutes(TimeSpan time, string? format) =>
        (format ?? string.Empty).Replace("MIN", ((int)time.TotalMinutes).ToString());

    /// <summary>
    /// 指し手の文字列です。印を付けないときは先後の印(▲△)を除きます。
    /// </summary>
    private static string MoveText(LiteralMove? move, bool prefix)
    {
        if (move is null)
        {
            return string.Empty;
        }
        if (!prefix)
        {
            // This changes the passed move object itself before it is turned into text.
            move.Colour = Colour.None;
        }
        return move.ToString();
    }

    private void DrawText(Graphics g, string? text, FontModel? font, Color color, NotifyPoint? pos,
        StringAlignment alignment = StringAlignment.Near)
    {
        if (pos is not null)
        {
            DrawText(g, text, font, color, pos.X, pos.Y, alignment);
        }
    }

    /// <summary>
    /// 文字を、上端と左端(揃えの指定により中央か右端)をデザイン画面の位置に合わせて描きます。
    /// </summary>
    private void DrawText(Graphics g, string? text, FontModel? font, Color color, float x, float y,
        StringAlignment alignment = StringAlignment.Near)
    {
        if (string.IsNullOrEmpty(text) || font is null)
        {
            return;
        }
        // An empty family name falls back to the generic sans-serif family.
        var family = string.IsNullOrEmpty(font.FontFamilyName) ? FontFamily.GenericSansSerif.Name : font.FontFamilyName;
        // Font size is scaled only by the vertical ratio and is at least 1 before scaling, so a
        // size of 48 in a 540-pixel-high window becomes 24.
        using var f = new Font(family, Math.Max(1, font.FontSize) * this.scaleY, font.FontStyle);
        using var brush = new SolidBrush(color);
        using var format = new StringFormat { Alignment = alignment };
        // The alignment applies horizontally around x, so Center puts the middle of the text at
        // the given point.
        g.DrawString(text, f, brush, x * this.scaleX, y * this.scaleY, format);
    }

    private void DrawImage(string? path, RectangleF rect)
    {
        if (Image(path) is { } image)
        {
            this.renderer.DrawImage(image, rect, new RectangleF(0, 0, image.Width, image.Height));
        }
    }

    /// <summary>
    /// 画像を読み込みます。相対パスは実行ファイルの場所からで、区切りの'\'も使えます。ファイルがなければnullです。
    /// </summary>
    private Bitmap? Image(string? path)
    {
        if (string.IsNullOrEmpty(path))
        {
            return null;
        }
        if (!this.images.TryGetValue(path!, out var image))
        {
            // Relative paths resolve against the application base directory; Path.Combine returns
            // the second path unchanged when it is rooted.
            var fullPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path!.Replace('\\', '/'));
            image = File.Exists(fullPath) ? new Bitmap(fullPath) : null;
            this.images.Add(path, image);
        }
        return image;
    }

    #region デザイナーで生成されたコード
    /// <summary>
    /// ResizeRedraw repaints the whole client area on resize, so OnPaint recomputes the scale for
    /// the new size.
    /// </summary>
    private void InitializeComponent()
    {
        this.SuspendLayout();
        //
        // DesignForm
        //
        this.ClientSize = new Size(960, 540);
        this.DoubleBuffered = true;
        this.Name = "DesignForm";
        this.Text = "Whale Watcher";
        this.ResizeRedraw = true;
        this.ResumeLayout(false);
    }
    #endregion
}
