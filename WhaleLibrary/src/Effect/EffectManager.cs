/*
 * Keeps the visual effects of a shogi board in step with the game and with user settings. Every
 * effect switch, flag set and background image path lives in a SettingsBase object; the properties
 * forward to it, and the flag helpers combine a master switch with individual bits. Callers drive
 * updates through InitEffect, Clear, ChangeMoveCount and the IEffectManager methods BeginMove,
 * EndMove and Moved. These return early while Container is null; otherwise their work runs through
 * FormsUtil.UIProcess. Effects are loaded from paths resolved against TheWhale.DataDir, given the
 * SoundManager and added to Container. The previous-square, movable-square and turn effects are
 * kept in fields so each can be removed before it is replaced.
 */
using System.Collections.Generic;
using System.Linq;
using Ragnarok;
using Ragnarok.Extra.Effect;
using WhaleLibrary.Core;
using WhaleLibrary.View.OpenGL;

namespace WhaleLibrary.Effect;

public sealed class EffectManager :
	Ragnarok.ObjectModel.NotifyObject,
	IEffectManager
{
	/// <summary>
	/// Backing store for every setting-backed property below; a default instance is created when
	/// the constructor gets null.
	/// </summary>
	private readonly SettingsBase settings;

	public EffectManager(SettingsBase? settings = null)
	{
		if (settings is null)
		{
			this.settings = new SettingsBase();
		}
		else
		{
			this.settings = settings;
			// Only a supplied settings object is passed to AddDependModel; a default instance
			// created above is not registered.
			this.AddDependModel(settings);
		}
	}

	/// <summary>
	/// Most effect work needs this element: public entry points return early while it is null, and
	/// private helpers use it with the null-forgiving operator.
	/// </summary>
	public GLShogiElement? Container { get; set; }
	public GLBackgroundElement? Background { get; set; }
	public IEffectSoundManager? SoundManager { get; set; }

	#region エフェクト

	/// <summary>
	/// Master switch: when it is false, HasEffectFlag reports every individual effect as off,
	/// whatever bits EffectFlag holds.
	/// </summary>
	[Ragnarok.ObjectModel.DependOn(typeof(SettingsBase), nameof(SettingsBase.EF_UseEffect))]
	public bool UseEffect
	{
		get => this.settings.EF_UseEffect;
		set => this.settings.EF_UseEffect = value;
	}

	[Ragnarok.ObjectModel.DependOn(typeof(SettingsBase), nameof(SettingsBase.EF_EffectFlag))]
	public EffectFlags EffectFlag
	{
		get => this.settings.EF_EffectFlag;
		set => this.settings.EF_EffectFlag = value;
	}

	/// <summary>
	/// For example, with UseEffect false and the Teban bit set, UseTebanEffect still returns false.
	/// </summary>
	private bool HasEffectFlag(EffectFlags flag)
		=> this.UseEffect && this.EffectFlag.HasFlag(flag);

	/// <summary>
	/// Setting ORs the bit in and clearing ANDs with its complement, so the other bits are kept;
	/// this changes the stored flags even while UseEffect is false.
	/// </summary>
	private void SetEffectFlag(EffectFlags flag, bool isSet)
		=> this.EffectFlag = isSet
			? (this.EffectFlag | flag)
			: (this.EffectFlag & ~flag);

	/// <summary>
	/// The getter reads EffectFlag, so change notification for this property is tied to EffectFlag.
	/// </summary>
	[Ragnarok.ObjectModel.DependOn("EffectFlag")]
	public bool UsePrevSquareEffect
	{
		get => this.HasEffectFlag(EffectFlags.PrevSquare);
		set => this.SetEffectFlag(EffectFlags.PrevSquare, value);
	}

	[Ragnarok.ObjectModel.DependOn("EffectFlag")]
	public bool UseMovableSquareEffect
	{
		get => this.HasEffectFlag(EffectFlags.MovableSquare);
		set => this.SetEffectFlag(EffectFlags.MovableSquare, value);
	}

	[Ragnarok.ObjectModel.DependOn("EffectFlag")]
	public bool UseTebanEffect
	{
		get => this.HasEffectFlag(EffectFlags.Teban);
		set => this.SetEffectFlag(EffectFlags.Teban, value);
	}

	[Ragnarok.ObjectModel.DependOn("EffectFlag")]
	public bool UseMoveEffect
	{
		get => this.HasEffectFlag(EffectFlags.Move);
		set => this.SetEffectFlag(EffectFlags.Move, value);
	}

	[Ragnarok.ObjectModel.DependOn("EffectFlag")]
	public bool UseCastleEffect
	{
		get => this.HasEffectFlag(EffectFlags.Castle);
		set => this.SetEffectFlag(EffectFlags.Castle, value);
	}

	#endregion

	#region バックグラウンドエフェクト

	[Ragnarok.ObjectModel.DependOn(typeof(SettingsBase), nameof(SettingsBase.BG_UseBackgroundEffect))]
	public bool UseBackgroundEffect
	{
		get => this.settings.BG_UseBackgroundEffect;
		set => this.settings.BG_UseBackgroundEffect = value;
	}

	[Ragnarok.ObjectModel.DependOn(typeof(SettingsBase), nameof(SettingsBase.BG_BackColor))]
	public System.Drawing.Color BackColor
	{
		get => this.settings.BG_BackColor;
		set => this.settings.BG_BackColor = value;
	}

	/// <summary>
	/// Applies the colour at once, then registers a handler so later BackColor changes are copied
	/// to the control.
	/// </summary>
	public void SetupBackColor(System.Windows.Forms.Control control)
	{
		if (control is null)
			throw new System.ArgumentNullException(nameof(control));

		var updater = new System.Action(() => control.BackColor = this.BackColor);
		this.AddPropertyChangedHandler(nameof(this.BackColor), (_, _) => updater());
		updater();
	}

	[Ragnarok.ObjectModel.DependOn(typeof(SettingsBase), nameof(SettingsBase.BG_BackgroundImagePath))]
	public string BackgroundImagePath
	{
		get => this.settings.BG_BackgroundImagePath;
		set => this.settings.BG_BackgroundImagePath = value;
	}

	[Ragnarok.ObjectModel.DependOn(typeof(SettingsBase), nameof(SettingsBase.BG_WhaleBackgroundImagePath))]
	public string WhaleBackgroundImagePath
	{
		get => this.settings.BG_WhaleBackgroundImagePath;
		set => this.settings.BG_WhaleBackgroundImagePath = value;
	}

	[Ragnarok.ObjectModel.DependOn(typeof(SettingsBase), nameof(SettingsBase.BG_SpringImagePath))]
	public string SpringImagePath
	{
		get => this.settings.BG_SpringImagePath;
		set => this.settings.BG_SpringImagePath = value;
	}

	[Ragnarok.ObjectModel.DependOn(typeof(SettingsBase), nameof(SettingsBase.BG_SummerImagePath))]
	public string SummerImagePath
	{
		get => this.settings.BG_SummerImagePath;
		set => this.settings.BG_SummerImagePath = value;
	}

	[Ragnarok.ObjectModel.DependOn(typeof(SettingsBase), nameof(SettingsBase.BG_AutumnImagePath))]
	public string AutumnImagePath
	{
		get => this.settings.BG_AutumnImagePath;
		set => this.settings.BG_AutumnImagePath = value;
	}

	[Ragnarok.ObjectModel.DependOn(typeof(SettingsBase), nameof(SettingsBase.BG_WinterImagePath))]
	public string WinterImagePath
	{
		get => this.settings.BG_WinterImagePath;
		set => this.settings.BG_WinterImagePath = value;
	}

	[Ragnarok.ObjectModel.DependOn(typeof(SettingsBase), nameof(SettingsBase.BG_BackgroundEffectFlag))]
	public BackgroundEffectFlags BackgroundEffectFlag
	{
		get => this.settings.BG_BackgroundEffectFlag;
		set => this.settings.BG_BackgroundEffectFlag = value;
	}

	/// <summary>
	/// Tests with a bitwise AND, so this is true when any bit of flag is set, and only while
	/// UseBackgroundEffect is true.
	/// </summary>
	private bool HasBackgroundEffectFlag(BackgroundEffectFlags flag)
		=> this.UseBackgroundEffect && (this.BackgroundEffectFlag & flag) != 0;

	private void SetBackgroundEffectFlag(BackgroundEffectFlags flag, bool isSet)
		=> this.BackgroundEffectFlag = isSet
			? (this.BackgroundEffectFlag | flag)
			: (this.BackgroundEffectFlag & ~flag);

	[Ragnarok.ObjectModel.DependOn("BackgroundEffectFlag")]
	public bool UseWhaleBackgroundEffect
	{
		get => this.HasBackgroundEffectFlag(BackgroundEffectFlags.WhaleBackground);
		set => this.SetBackgroundEffectFlag(BackgroundEffectFlags.WhaleBackground, value);
	}

	#endregion

	#region 内部フラグ

	/// <summary>
	/// Stored through NotifyObject's GetValue/SetValue; in this class it is read and written only
	/// by SetLastEffect.
	/// </summary>
	public int EffectMoveCount
	{
		get => this.GetValue<int>();
		set => this.SetValue(value);
	}

	public bool IsAutoPlaying
	{
		get => this.GetValue<bool>();
		set => this.SetValue(value);
	}

	public bool InTheBackgroundEffectEnabledMode
	{
		get => this.GetValue<bool>();
		set => this.SetValue(value);
	}

	public bool InTheCastleEffectEnabledMode
	{
		get => this.GetValue<bool>();
		set => this.SetValue(value);
	}

	#endregion

	/// <summary>
	/// Under LazyLock, a count above 4 is raised to 1000: 5 becomes 1000, while 4 stays 4.
	/// </summary>
	public void SetLastEffect()
	{
		using var locker = this.LazyLock();
		if (this.EffectMoveCount > 4)
			this.EffectMoveCount = 1000;
	}

	/// <summary>
	/// A relative basePath is resolved against DataDir when that is set; otherwise basePath must
	/// already be an absolute URI. Returns null when the loader does not yield a ShogiObject.
	/// </summary>
	public ShogiObject? LoadEffect(string basePath, object? param)
	{
		if (string.IsNullOrEmpty(basePath))
			throw new System.ArgumentNullException(nameof(basePath));

		var uri = TheWhale.DataDir is not null
			? new(TheWhale.DataDir, basePath)
			: new System.Uri(basePath, System.UriKind.Absolute);

		if (EffectLoader.Load(uri.LocalPath, param) is not ShogiObject effect)
			return null;

		effect.SoundManager = this.SoundManager;
		return effect;
	}

	/// <summary>
	/// Uses the same path resolution as LoadEffect but passes a parameter type instead of a value,
	/// and attaches no sound manager.
	/// </summary>
	public static ShogiObject? PreLoadEffect(string basePath, System.Type paramType)
	{
		if (string.IsNullOrEmpty(basePath))
			throw new System.ArgumentNullException(nameof(basePath));

		var uri = TheWhale.DataDir is not null
			? new(TheWhale.DataDir, basePath)
			: new System.Uri(basePath, System.UriKind.Absolute);

		return EffectLoader.PreLoad(uri.LocalPath, paramType) as ShogiObject;
	}

	/// <summary>
	/// A null effect is ignored; the add runs through UIProcess, and Container must be set by then.
	/// </summary>
	public void AddEffect(ShogiObject? effect)
	{
		if (effect is null)
			return;

		Ragnarok.Forms.FormsUtil.UIProcess(() => this.Container!.AddEffect(effect));
	}

	/// <summary>
	/// The single highlight on the last move's square, together with the square it marks, so an
	/// unchanged square is not reloaded.
	/// </summary>
	private EffectObject? prevMovedEffect;
	private Square prevMovedSquare;

	/// <summary>
	/// Called inside UIProcess blocks, so it adds to Container directly. If loading fails, the new
	/// square is not recorded, and the next call tries again.
	/// </summary>
	private void UpdatePrevMovedSquare()
	{
		// With no container or board, the square defaults, which counts as empty and removes the
		// highlight below.
		var square = this.Container?.Board?.PrevMovedSquare ?? default;
		if (!this.HasEffectFlag(EffectFlags.PrevSquare) ||
			square.IsEmpty())
		{
			this.RemovePrevMovedSquare();
			return;
		}

		if (this.prevMovedSquare != square)
		{
			this.RemovePrevMovedSquare();
			var param = new SquareEffectParam(this.Container!, square);
			if (this.LoadEffect(EffectTable.PrevMovedSquare.Path, param) is { } effect)
			{
				this.Container!.AddEffect(effect);
				this.prevMovedEffect = effect;
				this.prevMovedSquare = square;
			}
		}
	}

	private void RemovePrevMovedSquare()
	{
		if (this.prevMovedEffect is not null)
		{
			this.Container!.RemoveEffect(this.prevMovedEffect);
			this.prevMovedEffect = null;
			this.prevMovedSquare = Square.Empty;
		}
	}

	private EffectObject? movableEffect;

	/// <summary>
	/// Always removes the current highlight first, so a call with Piece.None (EndMove, Clear) only
	/// clears it.
	/// </summary>
	private void UpdateMovableSquare(Piece piece, Square square = Square.Empty)
	{
		if (this.movableEffect is not null)
		{
			this.Container!.RemoveEffect(this.movableEffect);
			this.movableEffect = null;
		}

		if (!this.HasEffectFlag(EffectFlags.MovableSquare))
			return;

		var board = this.Container!.Board;
		if (board is null || piece == Piece.None)
			return;

		// Builds a candidate move to every board square: a board move when a source square is
		// given, otherwise a drop. Moves that must promote get IsPromote set before board.CanMove
		// checks them. Legal destinations are kept, and the source square is appended.
		var squares =
			Board.Squares()
				.Select(dstSquare => new
				{
					dstSquare,
					move = !square.IsEmpty()
						? Move.CreateMove(piece, square, dstSquare)
						: Move.CreateDrop(piece, dstSquare),
				})
				.Select(e => new
				{
					e,
					finalMove = Board.IsPromoteForce(e.move)
						? e.move.Apply(f => f.IsPromote = true)
						: e.move,
				})
				.Where(e => board.CanMove(e.finalMove))
				.Select(e => e.finalMove.DstSquare)
				.Concat(new Square[] { square });

		var param = new SquareEffectParam(this.Container, squares);
		if (this.LoadEffect(EffectTable.MovableSquare.Path, param) is { } effect)
		{
			this.Container.AddEffect(effect);
			this.movableEffect = effect;
		}
	}

	/// <summary>
	/// The turn effect and the screen-side colour it shows; Colour.None means no effect is
	/// displayed.
	/// </summary>
	private EffectObject? tebanEffect;
	private Colour teban;

	private void UpdateTeban(Colour teban)
	{
		if (!this.HasEffectFlag(EffectFlags.Teban) || teban == Colour.None)
		{
			this.RemoveTeban();
			return;
		}

		// Converts to screen side: with White at the bottom and White to move, the stored and
		// shown colour is Black.
		if (this.Container!.ViewSide != Colour.Black)
			teban = teban.Flip();

		// Reloads only when the screen-side colour changes; RemoveTeban resets the cache to None
		// so the next real turn always loads.
		if (this.teban != teban)
		{
			this.RemoveTeban();
			var param = new TebanEffectParam(this.Container, teban);
			if (this.LoadEffect(EffectTable.Teban.Path, param) is { } effect)
			{
				this.Container.AddEffect(effect);
				this.tebanEffect = effect;
				this.teban = teban;
			}
		}
	}

	private void RemoveTeban()
	{
		if (this.tebanEffect is not null)
		{
			this.Container!.RemoveEffect(this.tebanEffect);
			this.tebanEffect = null;
			this.teban = Colour.None;
		}
	}

	private void AddPieceEffect(string basePath, Colour turn, Square square)
	{
		var param = new PieceEffectParam(this.Container!, turn, square);
		var effect = this.LoadEffect(basePath, param);
		this.AddEffect(effect);
	}

	private void AddPieceTookEffect(string basePath, Colour turn, Square square, Piece tookPiece)
	{
		var param = new PieceTookEffectParam(this.Container!, turn, square, tookPiece);
		var effect = this.LoadEffect(basePath, param);
		this.AddEffect(effect);
	}

	/// <summary>
	/// On undo the effect sits on the source square, where the piece returns. A capture adds a took
	/// effect, and a drop or promotion adds its own effect. The move effect is always added, so a
	/// promoting capture yields three effects.
	/// </summary>
	private void AddPieceEffect(Move move, bool isUndo)
	{
		if (!this.HasEffectFlag(EffectFlags.Move))
			return;
		if (move.IsSpecialMove)
			return;

		var square = isUndo ? move.SrcSquare : move.DstSquare;
		if (square.IsEmpty())
			return;

		var turn = move.Colour;

		if (move.TookPiece != Piece.None)
			this.AddPieceTookEffect(EffectTable.PieceTook.Path, turn, square, move.TookPiece);

		if (move.ActionType == ActionType.Drop)
		{
			this.AddPieceEffect(EffectTable.PieceDrop.Path, turn, square);
		}
		else if (move.ActionType == ActionType.Promote)
		{
			this.AddPieceEffect(EffectTable.Promote.Path, turn, square);
		}

		this.AddPieceEffect(EffectTable.PieceMove.Path, turn, square);
	}

	/// <summary>
	/// Groups the reasons into three kinds: resign and checkmate mark the loser's king, some
	/// reasons show a win image, others show a draw image. Any other reason throws
	/// NotSupportedException.
	/// </summary>
	public ShogiObject? CreateGameOverEffect(GameReason reason, Colour winTurn)
	{
		switch (reason)
		{
			case GameReason.Resign:
			case GameReason.CheckMate:
				return this.CreateResign(winTurn);

			case GameReason.Jishogi:
			case GameReason.OuteSennichite:
			case GameReason.TimeUp:
			case GameReason.IllegalMove:
				return this.CreateWin(reason, winTurn);

			case GameReason.Interrupt:
			case GameReason.Sennichite:
			case GameReason.MaxMoves:
				return this.CreateDraw(reason);

			default:
				throw new System.NotSupportedException();
		}
	}

	/// <summary>
	/// Throws InvalidOperationException when the container, its board or the loser's king is
	/// missing; the effect uses the loser's colour and square.
	/// </summary>
	private ShogiObject? CreateResign(Colour winTurn)
	{
		if (this.Container is null)
			throw new System.InvalidOperationException();

		var board = this.Container.Board;
		if (board is null)
			throw new System.InvalidOperationException();

		var square = board.GetKing(winTurn.Flip());
		if (square.IsEmpty())
			throw new System.InvalidOperationException();

		var param = new PieceEffectParam(this.Container, winTurn.Flip(), square);
		return this.LoadEffect(EffectTable.Resign.Path, param);
	}

	private ShogiObject? CreateWin(GameReason reason, Colour winTurn)
	{
		if (this.Container is null)
			throw new System.InvalidOperationException();

		var imageName = EffectManager.GetGameOverImage(reason);
		var param = new GameOverEffectParam(this.Container, imageName);
		return this.LoadEffect(EffectTable.Win.Path, param);
	}

	private ShogiObject? CreateDraw(GameReason reason)
	{
		if (this.Container is null)
			throw new System.InvalidOperationException();

		var imageName = EffectManager.GetGameOverImage(reason);
		var param = new GameOverEffectParam(this.Container, imageName);
		return this.LoadEffect(EffectTable.Draw.Path, param);
	}

	/// <summary>
	/// Both groups build the file name from the enum name, so TimeUp gives "TimeUp.png"; unlisted
	/// reasons throw.
	/// </summary>
	private static string GetGameOverImage(GameReason reason)
	{
		switch (reason)
		{
			case GameReason.Jishogi:
			case GameReason.OuteSennichite:
			case GameReason.TimeUp:
			case GameReason.IllegalMove:
				return $"{reason}.png";

			case GameReason.Interrupt:
			case GameReason.Sennichite:
			case GameReason.MaxMoves:
				return $"{reason}.png";

			default:
				throw new System.NotSupportedException();
		}
	}

	/// <summary>
	/// Adds directly to Container without UIProcess; Moved calls it from inside a UIProcess block.
	/// </summary>
	private void AddCastleEffect(CastleInfo castle, Colour turn)
	{
		var param = new CastleEffectParam(this.Container!, castle, turn);
		var effect = this.LoadEffect(EffectTable.Castle.Path, param);
		if (effect is not null)
			this.Container!.AddEffect(effect);
	}

	/// <summary>
	/// The current move number set by ChangeMoveCount; it drives both the castle cutoff and the
	/// seasonal background.
	/// </summary>
	private int moveCount;
	/// <summary>
	/// Keys are the mover's colour joined to a castle name, so each castle is announced at most
	/// once per side until Clear empties the set.
	/// </summary>
	private readonly HashSet<string> castleEffectedBag = new();

	/// <summary>
	/// Returns true only when a castle effect was shown, so Moved can skip the piece effect.
	/// Nothing is shown past move 40 (41 returns false) or for special moves.
	/// </summary>
	private bool AddCastleEffect(Move move)
	{
		if (!this.HasEffectFlag(EffectFlags.Castle) ||
			!this.InTheCastleEffectEnabledMode)
		{
			return false;
		}
		if (this.moveCount > 40)
			return false;

		if (move.IsSpecialMove)
			return false;

		// Castles are detected for the mover around the destination square; only the first one not
		// yet announced for that side is shown.
		var unshownCastles =
			CastleInfo.Detect(this.Container!.Board!, move.Colour, move.DstSquare)
				.Where(e => !this.castleEffectedBag.Contains(move.Colour + e.Name));
		var castle = unshownCastles.FirstOrDefault();

		if (castle is not null)
		{
			this.AddCastleEffect(castle, move.Colour);

			this.castleEffectedBag.Add(move.Colour + castle.Name);
			// Base castles are marked as well, so a formation listed as a base of one already
			// shown is not announced later.
			foreach (var baseCastle in castle.BaseCastleList)
				this.castleEffectedBag.Add(move.Colour + baseCastle);
		}

		return castle is not null;
	}

	/// <summary>
	/// Shows a castle chosen at random among those whose name has textLength characters; nothing
	/// happens when none match.
	/// </summary>
	public void AddCastleTestEffect(int textLength)
	{
		var castleList = CastleInfo.CastleTable.Where(e => e.Name.Length == textLength).ToArray();
		if (!castleList.Any())
			return;

		var castle = castleList[Ragnarok.MathEx.MathUtil.RandInt(0, castleList.Length)];
		this.AddCastleEffect(castle, Colour.Black);
	}

	/// <summary>
	/// Key names the effect under Background/ and the effect's Name; an empty or null image path
	/// falls back to Back.jpg.
	/// </summary>
	private sealed class BackgroundData
	{
		private readonly string? imagePath;

		public BackgroundData(string key, string? imagePath)
		{
			this.Key = key;
			this.imagePath = imagePath;
		}

		public string Key { get; }
		public string ImagePath => string.IsNullOrEmpty(this.imagePath) ? "Back.jpg" : this.imagePath!;
	}

	/// <summary>
	/// Seasons switch every 30 moves: 0–29 Spring, 30–59 Summer, 60–89 Autumn, 90 and above Winter,
	/// so move 75 gives Autumn. This applies only when the whale flag and the enabled mode are both
	/// on.
	/// </summary>
	private BackgroundData GetBackgroundData(int moveCount)
	{
		if (!this.UseWhaleBackgroundEffect)
			return new("Default", this.BackgroundImagePath);

		if (!this.InTheBackgroundEffectEnabledMode)
			return new("WhaleDefault", this.WhaleBackgroundImagePath);

		var switchingPeriod = 30;

		if (moveCount >= switchingPeriod * 3)
			return new("Winter", this.WinterImagePath);
		if (moveCount >= switchingPeriod * 2)
			return new("Autumn", this.AutumnImagePath);
		if (moveCount >= switchingPeriod)
			return new("Summer", this.SummerImagePath);
		return new("Spring", this.SpringImagePath);
	}

	private EffectObject? CreateBackgroundEffect(BackgroundData data)
	{
		var param = new BackgroundEffectParam(this.Container!, data.ImagePath);
		// The effect's Name joins the key with the image URI the parameter computed.
		var effect = this.LoadEffect(@$"Background/{data.Key}", param);
		if (effect is not null)
			effect.Name = $"{data.Key}_{param.ImageUri}";

		return effect;
	}

	/// <summary>
	/// Needs both Container and Background. When background effects are off, null is passed to
	/// AddBackgroundEffect along with the duration.
	/// </summary>
	public void UpdateBackground(System.TimeSpan? duration = null)
	{
		if (this.Container is null || this.Background is null)
			return;

		Ragnarok.Forms.FormsUtil.UIProcess(() =>
		{
			EffectObject? effect = null;
			if (this.UseBackgroundEffect)
			{
				var data = this.GetBackgroundData(this.moveCount);
				effect = this.CreateBackgroundEffect(data);
			}

			this.Background.AddBackgroundEffect(effect, duration);
		});
	}

	/// <summary>
	/// Stores the count first, because UpdateBackground reads the field to pick the season.
	/// </summary>
	public void ChangeMoveCount(int moveCount)
	{
		this.moveCount = moveCount;
		this.UpdateBackground();
	}

	/// <summary>
	/// None and Empty remove the turn and movable highlights, the previous square is refreshed from
	/// the board, and the castle history is reset so castles can be announced again.
	/// </summary>
	public void Clear()
	{
		if (this.Container is null)
			return;

		Ragnarok.Forms.FormsUtil.UIProcess(() =>
		{
			this.UpdateTeban(Colour.None);
			this.UpdateMovableSquare(Piece.None, Square.Empty);
			this.UpdatePrevMovedSquare();
			this.UpdateBackground();
			this.castleEffectedBag.Clear();
		});
	}

	/// <summary>
	/// Sets the turn, refreshes the last-move highlight, then clears any movable highlight through
	/// EndMove, which queues its own UIProcess call.
	/// </summary>
	public void InitEffect(Colour colour)
	{
		if (this.Container is null)
			return;

		Ragnarok.Forms.FormsUtil.UIProcess(() =>
		{
			this.UpdateTeban(colour);
			this.UpdatePrevMovedSquare();
			((IEffectManager)this).EndMove();
		});
	}

	void IEffectManager.BeginMove(Piece piece, Square square)
	{
		if (this.Container is null)
			return;

		Ragnarok.Forms.FormsUtil.UIProcess(() => this.UpdateMovableSquare(piece, square));
	}

	void IEffectManager.EndMove()
	{
		if (this.Container is null)
			return;

		Ragnarok.Forms.FormsUtil.UIProcess(() => this.UpdateMovableSquare(Piece.None, Square.Empty));
	}

	/// <summary>
	/// Refreshes the previous square first. On undo, the turn returns to the mover and the piece
	/// effect is drawn without castle detection. Otherwise the turn passes to the opponent, except
	/// after a special move. Auto-play skips castle detection, and a shown castle replaces the
	/// piece effect.
	/// </summary>
	void IEffectManager.Moved(Move move, bool isUndo)
	{
		if (this.Container is null)
			return;

		Ragnarok.Forms.FormsUtil.UIProcess(() =>
		{
			this.UpdatePrevMovedSquare();

			if (isUndo)
			{
				this.UpdateTeban(move.Colour);
				this.AddPieceEffect(move, isUndo);
				return;
			}

			var teban = move.IsSpecialMove ? move.Colour : move.Colour.Flip();
			this.UpdateTeban(teban);

			if (this.IsAutoPlaying)
			{
				this.AddPieceEffect(move, isUndo);
				return;
			}

			if (!this.AddCastleEffect(move))
				this.AddPieceEffect(move, isUndo);
		});
	}
}
