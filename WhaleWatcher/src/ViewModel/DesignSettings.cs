using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using Ragnarok;
using Ragnarok.Forms.Utility;
using Ragnarok.Utility;
using WhaleWatcher.Model;

namespace WhaleWatcher.ViewModel;

/// <summary>
/// Represents the design settings.
/// </summary>
[Serializable]
public sealed partial class DesignViewModel : FormsSettingsBase
{

    #region Constructor

    /// <summary>
    /// Initializes a new instance of the <see cref="DesignViewModel"/> class.
    /// </summary>
    public DesignViewModel()
    {
        // The settings are stored under this file name, separate from other settings files, so
        // changing it makes existing layouts stop loading and every value falls back to its
        // default.
        FileName = "design.config";
    }

    #endregion

    #region Event handler

    /// <summary>
    /// Fills the properties that are still null after loading with their default values.
    /// </summary>
    protected override void NotifySettingsLoaded(SettingsLoadedEventArgs e)
    {
        // Each property below is checked on its own, so a file that saved some values keeps them
        // and only the null ones are replaced. A value that was saved on purpose is never
        // overwritten here.
        if (WinRateFont is null)
        {
            // The win-rate font default is a 60-point Arial, much larger than the 34-point
            // candidate fonts, because the percentage is the main figure on the overlay.
            FontModel font = new()
            {
                FontFamilyName = "Arial",
                FontSize = 60

            };
            // The font is built first and assigned once, so the setter sees one complete object
            // and not a change per field.
            WinRateFont = font;
        }

        // The default positions mirror across the frame: black at X 171 and white at X 1844, both
        // at Y 945, so the two percentages sit level at the left and right ends of the bar.
        if (BlackWinRatePos is null)
            BlackWinRatePos = new(171, 945);

        // If the frame width changes, this X must move with it, or the white percentage will fall
        // off the right edge or overlap the black one.
        if (WhiteWinRatePos is null)
            WhiteWinRatePos = new(1844, 945);

        // The default board area is 1280 by 720 placed at 160, 100, which leaves a border around
        // the board for the bar and the candidate lines below it.
        if (BoardRect is null)
            BoardRect = new(160, 100, 1280, 720);

        // From here on the defaults are empty objects with default values, not layout numbers, so
        // these elements start at their default position until the user places them. Their display
        // flags are off by default as well.
        if (RemainingTimeFont is null)
            RemainingTimeFont = new();

        if (BlackRemainingTimePos is null)
            BlackRemainingTimePos = new();

        if (WhiteRemainingTimePos is null)
            WhiteRemainingTimePos = new();

        if (ThinkingTimeFont is null)
            ThinkingTimeFont = new();

        if (ThinkingTimePos is null)
            ThinkingTimePos = new();

        if (LastThinkTimeFont is null)
            LastThinkTimeFont = new();

        if (LastThinkTimePos is null)
            LastThinkTimePos = new();

        if (LastMoveFont is null)
            LastMoveFont = new();

        if (LastMovePos is null)
            LastMovePos = new();

        if (MoveCountFont is null)
            MoveCountFont = new();

        if (MoveCountPos is null)
            MoveCountPos = new();

        // The default list is built only when the whole list is missing. A saved list that is
        // present but short is kept as loaded and only padded below, so its missing entries get
        // null rather than these defaults.
        if (CandidateModelList is null)
            CandidateModelList = new()
            {
                new(1)
                {
                    // Rows are spaced down the screen by their Y values (819, 870, 911), so a
                    // reordering or an added row needs its Y changed to keep the lines from
                    // overlapping. Only the first row sets a header and a color; the second uses a
                    // wider header X (129 against 108) and shares the move and win-rate columns at
                    // 189 and 501.
                    TextPosY = 819,
                    HeaderPosX = 108,
                    MovePoxX = 189,
                    WinRatePosX = 501,
                    Header = "BEST",
                    Font = new()
                    {
                        FontFamilyName = "ＭＳ ゴシック",
                        FontSize = 34,
                        FontStyle = FontStyle.Bold
                    },
                    Color = Color.Black
                },
                new(2)
                {
                    TextPosY = 870,
                    HeaderPosX = 129,
                    MovePoxX = 189,
                    WinRatePosX = 501,
                    Font = new()
                    {
                        FontFamilyName = "ＭＳ ゴシック",
                        FontSize = 34,
                        FontStyle = FontStyle.Bold
                    }
                },
                new(3)
                {
                    TextPosY = 911,
                    HeaderPosX = 129,
                    MovePoxX = 189,
                    WinRatePosX = 501,
                    UseSameAsOrdinal = 2
                },
                new(4),
                new(5)
            };

        // Pads the list with null entries until it holds five, so code that indexes candidates 1
        // to 5 still finds a slot when a saved file has fewer. Null entries are kept as they are,
        // so readers of the list must allow for them. This runs on every load, including the case
        // where the default list above was just built, where it already holds five and nothing is
        // added.
        CandidateModelList.Resize(5, null);
    }

    #endregion

    #region Public properties

    #region 背景画像

    /// <summary>
    /// Gets or sets the background image file path.
    /// </summary>
    [DefaultValue(@"Data\Design\Default\background.png")]
    public string FrameImagePath { get => GetValue<string>(); set => SetValue(value); }

    /// <summary>
    /// Gets or sets the white bar image file path.
    /// </summary>
    [DefaultValue(@"Data\Design\Default\white_bar.png")]
    public string WhiteBarImagePath { get => GetValue<string>(); set => SetValue(value); }

    /// <summary>
    /// Gets or sets the black turn image file path.
    /// </summary>
    [DefaultValue(@"Data\Design\Default\black_turn.png")]
    public string BlackTurnImagePath { get => GetValue<string>(); set => SetValue(value); }

    /// <summary>
    /// Gets or sets the white turn image file path.
    /// </summary>
    [DefaultValue(@"Data\Design\Default\white_turn.png")]
    public string WhiteTurnImagePath { get => GetValue<string>(); set => SetValue(value); }
    #endregion

    #region 勝率

    /// <summary>
    /// Gets or sets the value indicating whether win rate value is shown.
    /// </summary>
    [DefaultValue(true)]
    public bool IsShowWinRateValue { get => GetValue<bool>(); set => SetValue(value); }

    /// <summary>
    /// Gets or sets the value indicating whether the inversion of black and white is made in converting win rate percentage to bar length.
    /// </summary>
    [DefaultValue(false)]
    public bool BlackWhiteFlipped { get => GetValue<bool>(); set => SetValue(value); }

    /// <summary>
    /// Gets or sets the value indicating whether to move the bar by splitting the white bar.
    /// </summary>
    [DefaultValue(false)]
    public bool IsSlideBar { get => GetValue<bool>(); set => SetValue(value); }

    /// <summary>
    /// Gets or sets the value of bar direction settings.
    /// </summary>
    [DefaultValue(true)]
    public bool IsBarHorizontal { get => GetValue<bool>(); set => SetValue(value); }

    /// <summary>
    /// Gets or sets the font setting of the win rate percentage.
    /// </summary>
    public FontModel? WinRateFont { get => GetValue<FontModel>(); set => SetValue(value); }

    /// <summary>
    /// Gets or sets the black win rate percentage position.
    /// </summary>
    public NotifyPoint? BlackWinRatePos { get => GetValue<NotifyPoint>(); set => SetValue(value); }

    /// <summary>
    /// Gets or sets the white win rate percentage position.
    /// </summary>
    public NotifyPoint? WhiteWinRatePos { get => GetValue<NotifyPoint>(); set => SetValue(value); }

    /// <summary>
    /// Gets or sets the black win rate text color.
    /// </summary>
    [DefaultValue("#FF000000")]
    public Color BlackWinRateTextColor { get => GetValue<Color>(); set => SetValue(value); }

    /// <summary>
    /// Gets or sets the white win rate text color.
    /// </summary>
    [DefaultValue("#FF000000")]
    public Color WhiteWinRateTextColor { get => GetValue<Color>(); set => SetValue(value); }

    #endregion

    #region 盤面

    /// <summary>
    /// Gets or sets the value indicating whether board image is shown.
    /// </summary>
    [DefaultValue(true)]
    public bool IsShowBoard { get => GetValue<bool>(); set => SetValue(value); }

    /// <summary>
    /// Gets or sets the board region settings.
    /// </summary>
    public NotifyRect? BoardRect { get => GetValue<NotifyRect>(); set => SetValue(value); }

    /// <summary>
    /// Gets or sets the opacity of board image.
    /// </summary>
    [DefaultValue(0.7)]
    public double BoardOpacity { get => GetValue<double>(); set => SetValue(value); }

    /// <summary>
    /// Gets or sets the board image file path.
    /// </summary>
    public string? BoardImagePath { get => GetValue<string>(); set => SetValue(value); }

    /// <summary>
    /// Gets or sets the shogi piece box image file path if shogi, otherwise <see langword="null"/>.
    /// </summary>
    public string? PieceBoxImagePath { get => GetValue<string>(); set => SetValue(value); }

    /// <summary>
    /// Gets or sets the shogi piece image resource key if shogi, otherwise <see langword="null"/>.
    /// </summary>
    public string? PieceImagePath { get => GetValue<string>(); set => SetValue(value); }

    #endregion

    #region 候補手情報

    /// <summary>
    /// Gets or sets the value indicating whether candidate prefix is shown (such as "B", "R", etc).
    /// </summary>
    [DefaultValue(true)]
    public bool IsShowCandidatePrefix { get => GetValue<bool>(); set => SetValue(value); }

    /// <summary>
    /// Gets or sets the number of candidates to show.
    /// </summary>
    [DefaultValue(0)]
    public int CandidateCount { get => GetValue<int>(); set => SetValue(value); }

    /// <summary>
    /// Gets or sets the settings of candidate informations.
    /// </summary>
    public List<CandidateModel>? CandidateModelList { get => GetValue<List<CandidateModel>>(); set => SetValue(value); }

    #endregion

    #region 正味の残り時間

    /// <summary>
    /// Gets or sets the value indicating whether the remaining time is shown.
    /// </summary>
    [DefaultValue(false)]
    public bool IsShowRemainingTime { get => GetValue<bool>(); set => SetValue(value); }

    /// <summary>
    /// Gets or sets the remaining time display format.
    /// </summary>
    [DefaultValue(@"h\:mm")]
    public string? RemainingTimeFormat { get => GetValue<string>(); set => SetValue(value); }

    /// <summary>
    /// Gets or sets the remaining time display format when the remaining time is lower than byoyomi.
    /// </summary>
    [DefaultValue(@"m\:ss")]
    public string? ByoyomiRemainingTimeFormat { get => GetValue<string>(); set => SetValue(value); }

    /// <summary>
    /// Gets or sets the font setting of the remaining time.
    /// </summary>
    public FontModel? RemainingTimeFont { get => GetValue<FontModel>(); set => SetValue(value); }

    /// <summary>
    /// Gets or sets the black remaining time position.
    /// </summary>
    public NotifyPoint? BlackRemainingTimePos { get => GetValue<NotifyPoint>(); set => SetValue(value); }

    /// <summary>
    /// Gets or sets the white remaining time position.
    /// </summary>
    public NotifyPoint? WhiteRemainingTimePos { get => GetValue<NotifyPoint>(); set => SetValue(value); }

    /// <summary>
    /// Gets or sets the remaining time font color.
    /// </summary>
    [DefaultValue("#FF000000")]
    public Color RemainingTimeColor { get => GetValue<Color>(); set => SetValue(value); }

    /// <summary>
    /// Gets or sets the remaining time font color when the remaining time is lower than byoyomi.
    /// </summary>
    [DefaultValue("#FFFF0000")]
    public Color ByoyomiRemainingTimeColor { get => GetValue<Color>(); set => SetValue(value); }
    #endregion

    #region 思考時間

    /// <summary>
    /// Gets or sets the value indicating whether the thinking time is shown.
    /// </summary>
    [DefaultValue(false)]
    public bool IsShowThinkingTime { get => GetValue<bool>(); set => SetValue(value); }

    /// <summary>
    /// Gets or sets the thinking time display format.
    /// </summary>
    [DefaultValue("(MIN)")]
    public string? ThinkingTimeFormat { get => GetValue<string>(); set => SetValue(value); }

    /// <summary>
    /// Gets or sets the font setting of the thinking time.
    /// </summary>
    public FontModel? ThinkingTimeFont { get => GetValue<FontModel>(); set => SetValue(value); }

    /// <summary>
    /// Gets or sets the position of thinking time.
    /// </summary>
    public NotifyPoint? ThinkingTimePos { get => GetValue<NotifyPoint>(); set => SetValue(value); }

    /// <summary>
    /// Gets or sets the thinking time font color.
    /// </summary>
    [DefaultValue("#FF000000")]
    public Color ThinkingTimeColor { get => GetValue<Color>(); set => SetValue(value); }
    #endregion

    #region 前の手の思考時間

    /// <summary>
    /// Gets or sets the value indicating whether the last think time is shown.
    /// </summary>
    [DefaultValue(false)]
    public bool IsShowLastThinkTime { get => GetValue<bool>(); set => SetValue(value); }

    /// <summary>
    /// Gets or sets the think time display format.
    /// </summary>
    [DefaultValue("(MIN)")]
    public string? LastThinkTimeFormat { get => GetValue<string>(); set => SetValue(value); }

    /// <summary>
    /// Gets or sets the font setting of the last think time.
    /// </summary>
    public FontModel? LastThinkTimeFont { get => GetValue<FontModel>(); set => SetValue(value); }

    /// <summary>
    /// Gets or sets the position of last think time.
    /// </summary>
    public NotifyPoint? LastThinkTimePos { get => GetValue<NotifyPoint>(); set => SetValue(value); }

    /// <summary>
    /// Gets or sets the last think time font color.
    /// </summary>
    [DefaultValue("#FF000000")]
    public Color LastThinkTimeColor { get => GetValue<Color>(); set => SetValue(value); }
    #endregion

    #region 前の手の情報

    /// <summary>
    /// Gets or sets the value indicating whether the last move comment is shown.
    /// </summary>
    [DefaultValue(false)]
    public bool IsShowLastMove { get => GetValue<bool>(); set => SetValue(value); }

    /// <summary>
    /// Gets or sets the value indicating whether prefix of the last move comment is shown.
    /// </summary>
    [DefaultValue(true)]
    public bool IsShowLastMovePrefix { get => GetValue<bool>(); set => SetValue(value); }

    /// <summary>
    /// Gets or sets the font setting of the last move comment.
    /// </summary>
    public FontModel? LastMoveFont { get => GetValue<FontModel>(); set => SetValue(value); }

    /// <summary>
    /// Gets or sets the position of last move comment.
    /// </summary>
    public NotifyPoint? LastMovePos { get => GetValue<NotifyPoint>(); set => SetValue(value); }

    /// <summary>
    /// Gets or sets the last move comment color.
    /// </summary>
    [DefaultValue("#FF000000")]
    public Color LastMoveColor { get => GetValue<Color>(); set => SetValue(value); }
    #endregion

    #region 経過手数

    /// <summary>
    /// Gets or sets the value indicating whether the number of moves played so far is shown.
    /// </summary>
    [DefaultValue(false)]
    public bool IsShowMoveCount { get => GetValue<bool>(); set => SetValue(value); }

    /// <summary>
    /// Gets or sets the move count offset.
    /// </summary>
    [DefaultValue(0)]
    public int MoveCountOffset { get => GetValue<int>(); set => SetValue(value); }

    /// <summary>
    /// Gets or sets the font settings of move count.
    /// </summary>
    public FontModel? MoveCountFont { get => GetValue<FontModel>(); set => SetValue(value); }

    /// <summary>
    /// Gets or sets the position of move count.
    /// </summary>
    public NotifyPoint? MoveCountPos { get => GetValue<NotifyPoint>(); set => SetValue(value); }

    /// <summary>
    /// Gets or sets the move count color.
    /// </summary>
    [DefaultValue("#FF000000")]
    public Color MoveCountColor { get => GetValue<Color>(); set => SetValue(value); }
    #endregion

    #region マウスカーソル

    /// <summary>
    /// Gets or sets the value indicating whether mouse cursor is visible.
    /// </summary>
    [DefaultValue(true)]
    public bool IsShowCursor { get => GetValue<bool>(); set => SetValue(value); }

    /// <summary>
    /// Gets or sets the cursor image file path.
    /// </summary>
    [DefaultValue(@"Data\Design\cursor.png")]
    public string? CursorImagePath { get => GetValue<string>(); set => SetValue(value); }
    #endregion

    #endregion
}
