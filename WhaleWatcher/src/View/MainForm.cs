/*
 * Runs the app's main window. It builds an OpenGL scene inside glContainer: a background, the
 * board element and two evaluation bars, stacked by z order on a 640x360 logical screen. It binds
 * those elements and the toolbar items to view models and app-wide singletons. The constructor
 * must run in order: designer layout, GL elements, menu commands and bindings, the effect manager,
 * the saved window size, the frame-timer subscription, then the first split. A shared frame timer
 * drives updates and rendering through FrameTick. Closing asks to save and ends the active mode,
 * cancelling while any mode remains; OnClosed then saves window state and detaches from the timer.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

using Ragnarok;
using Ragnarok.Extra;
using Ragnarok.Extra.Effect;
using Ragnarok.Forms;
using Ragnarok.Forms.Bindings;
using Ragnarok.Forms.Controls;
using Ragnarok.Forms.Input;
using Ragnarok.Forms.Utility;
using Ragnarok.MathEx;
using MathEx = Ragnarok.MathEx;
using Ragnarok.Utility;

using WhaleLibrary;
using WhaleLibrary.Model;
using WhaleLibrary.View;
using WhaleLibrary.Effect;
using WhaleLibrary.Command;
using WhaleLibrary.File;
using WhaleLibrary.View.OpenGL;
using WhaleLibrary.ViewModel;

using WhaleWatcher.AppModes;
using WhaleWatcher.Command;
using WhaleWatcher.ViewModel;

namespace WhaleWatcher.View
{
	/// <summary>
	/// メインフォームのクラスです。
	/// </summary>
	public class MainForm : Form
	{
		/// <summary>
		/// 盤面のGLElementを取得します。
		/// </summary>
		public GLShogiElement? ShogiElement { get; private set; }

		/// <summary>
		/// Holds every property binding that Bind and its helpers create, with this form as owner.
		/// Bind clears it first, so a second Bind call replaces the old bindings rather than adding
		/// to them.
		/// </summary>
		private readonly BindingsCollection bindings;

		/// <summary>
		/// Environment.TickCount at the last DoRender call. FrameTick compares against it to force
		/// a render after 1000 ms even when frames are being skipped.
		/// </summary>
		private long prevRenderTick;
		/// <summary>
		/// Counts FrameTick calls in the current one-second stopwatch window and goes back to zero
		/// whenever the window rolls over.
		/// </summary>
		private int frameCount;

		/// <summary>
		/// 背景用のElement
		/// </summary>
		private GLBackgroundElement? backgroundElement;

		/// <summary>
		/// 評価値バーElement
		/// </summary>
		private GLEvaluationElement? evaluationElement1;

		/// <summary>
		/// 評価値バーElement 2
		/// </summary>
		private GLEvaluationElement? evaluationElement2;

		/// <summary>
		/// エフェクト監視オブジェクトのプロパティを取得します。
		/// </summary>
		public EffectManager? EffectManager { get; private set; }

		/// <summary>
		/// スプリッターのリエントランシーロック
		/// </summary>
		private readonly ReentrancyLock splitterLock = new ReentrancyLock();

		/// <summary>
		/// スプリッター位置を調整します。
		/// </summary>
		private void ResizeSplitter()
		{
			// Setting splitContainer2.SplitterDistance can raise resize or splitter events that
			// call back into this method. A nested call gets null here and returns, so the
			// adjustment never recurses.
			using var locker = splitterLock.Lock();
			if (locker is null)
			{
				return;
			}

			// splitContainer1 has horizontal orientation, so its SplitterDistance is the height of
			// the top pane, which holds the board and the side panel.
			var verticalDistance = this.splitContainer1.SplitterDistance;
			// Keeps the board pane at 16:9 to match the 640x360 GL screen. A 564 px board height
			// gives a width of (int)(564 * 16 / 9) = 1002 px.
			this.splitContainer2.SplitterDistance = (int)(verticalDistance * 16d / 9d);
		}

		/// <summary>
		/// 引数のコンポーネントを初期化するMainFormクラスのコンストラクタです。
		/// </summary>
		public MainForm(MainViewModel model, MoveNodeTree tree, TimeManager timeManager, SoundManager soundManager)
		{
			// Only model is checked here. tree, timeManager and soundManager are passed on
			// unchecked to InitializeElement, Bind and the effect manager.
			if (model is null)
			{
				throw new ArgumentNullException(nameof(model));
			}

			// Creates every designer control, including glContainer and the split containers. All
			// later steps in the constructor use them.
			this.InitializeComponent();
			this.InitializeElement(tree);

			ViewUtil.InitializeForm(this);

			bindings = new BindingsCollection(this);
			// This must also come after InitializeElement, because the evaluation settings command
			// takes evaluationElement1 as its parameter.
			BindMenuCommands();

			// Must run after InitializeElement, because the bindings use ShogiElement and both
			// evaluation elements, which are only created there.
			Bind(model, tree, timeManager);

			// The title update reads TheWhale.MainViewModel rather than the model argument, so
			// that global must already be set when the form is built.
			InitWindowTitle(model);

			// Subscribes for later mode changes. BindMenuCommands has already applied the
			// visibility for the current mode once.
			AppMode.ModeChanged += OnModeChanged;

			// The effect manager needs backgroundElement, which exists only after
			// InitializeElement. The board is given it right after this.
			EffectManager = new EffectManager(TheApp.Settings)
			{
				Background = this.backgroundElement,
				SoundManager = soundManager,
				UseEffect = true
			};

			// InitializeElement has just assigned ShogiElement, so the null-forgiving operator
			// holds here.
			ShogiElement!.EffectManager = this.EffectManager;
			// Lets the effect manager set the GL container's background colour from the settings
			// it was given.
			this.EffectManager.SetupBackColor(this.glContainer);

			// 水平スプリットが変更時にスプリッター位置を調整する
			this.splitContainer1.SplitterMoved += (_, __) => this.ResizeSplitter();

			// フォームのサイズ変更時にスプリッター位置を調整する
			this.Resize += (_, __) => this.ResizeSplitter();

			// Restores the saved location and size before the first ResizeSplitter call, so the
			// first split is computed for the restored size.
			ViewUtil.LoadLocationAndSize(this, TheApp.Settings, "AS_MainFormLocation", "AS_MainFormSize");

			if (TheWhale.FrameTimer != null)
			{
				// FrameTick drives both updates and rendering. Without this subscription, nothing
				// in this form animates or redraws.
				TheWhale.FrameTimer.EnterFrame += FrameTick;
			}

			// Sets the split once explicitly. The Resize and SplitterMoved handlers only fire on
			// later changes.
			ResizeSplitter();

			// Registers the form with the app only once its elements, bindings and effect manager
			// all exist.
			TheApp.SetMainForm(this);

			// Shares the bottom tab control through TheApp, so code outside this form can reach
			// its pages.
			TheApp.TabControl = this.tabControl;

			// Starts the forced-render clock, so FrameTick's once-per-second rule counts from
			// construction.
			this.prevRenderTick = Environment.TickCount;
			// Starts the one-second window that FrameTick uses to reset frameCount.
			stopwatch.Start();
		}

		/// <summary>
		/// このウィンドウの初期表示タイトルを設定します。
		/// またこのウィンドウのタイトルのバインドを行います。
		/// </summary>
		/// <param name="model">データバインドを行う対象のモデル</param>
		private void InitWindowTitle(MainViewModel model)
		{
			// Builds "Name Version" from the entry assembly. The null-forgiving operator assumes
			// the app is started as a normal managed executable, so an entry assembly exists.
			Func<string> GetAppName = () =>
			{
				var name = Assembly.GetEntryAssembly()!.GetName();
				return $"{name.Name} {name.Version}";
			};

			Action UpdateWindowTitle = () =>
			{
				// Reads the global view model each time, so the title follows whichever path it
				// currently represents.
				var filePath = TheWhale.MainViewModel!.RepresentFilePath;
				// Turns the current mode enum into its display label for the bracketed part of the
				// title.
				var appMode = EnumUtil.GetLabel(AppMode.CurrentType);
				// The title has the form "path - Name Version [mode]", or just "Name Version
				// [mode]" when no file is represented.
				var appName = GetAppName() + " [" + appMode + "]";
				// An empty path is treated like null, so only the "Name Version [mode]" form is
				// shown.
				Text = string.IsNullOrEmpty(filePath) ? appName : filePath + " - " + appName;
			};

			// Rebuilds the title whenever RepresentFilePath changes, for example after a kifu file
			// is loaded or saved under a new name.
			model.AddPropertyChangedHandler(nameof(model.RepresentFilePath),
				(_, __) => UpdateWindowTitle());

			// The title shows the mode, so it is rebuilt on every mode change as well as on file
			// path changes.
			AppMode.ModeChanged += (_, __) => UpdateWindowTitle();

			// Sets the title immediately, replacing the designer's "WhaleWatcher" text before any
			// property or mode change arrives.
			UpdateWindowTitle();
		}

		/// <summary>
		/// Measures the one-second windows in FrameTick. It is started at the end of the
		/// constructor and restarted each time it reaches 1000 ms.
		/// </summary>
		private readonly Stopwatch stopwatch = new Stopwatch();

		/// <summary>
		/// アプリで表示する用の各GLElementクラスを初期化します。
		/// </summary>
		/// <param name="tree">棋譜の木構造クラス</param>
		private void InitializeElement(MoveNodeTree tree)
		{
			// Z orders stack the layers: background 0, board 100, evaluation bars 102. Higher
			// values are presumably drawn above lower ones. The 640x360 scale matches the GL
			// container's logical screen.
			this.ShogiElement = new GLShogiElement(tree)
			{
				BaseZOrder = 100,
				BaseScale = new MathEx.Point3d(640, 360, 1),
				IsTimeVisible = true,
				BoardOpacity = 0.6,
			};

			// No Coord is set, and its base scale equals the full 640x360 logical screen, so the
			// background fills the whole scene.
			this.backgroundElement = new GLBackgroundElement()
			{
				BaseZOrder = 0,
				BaseScale = new MathEx.Point3d(640, 360, 1),
			};

			// Coord places this bar at (565, 90) on the 640x360 logical screen. The second bar
			// below sits at (75, 280), in the opposite part of the screen.
			this.evaluationElement1 = new GLEvaluationElement()
			{
				BaseZOrder = 102,
				MaxValue = 30000,
				BaseScale = new MathEx.Point3d(140, 140, 1),
				Coord = new MathEx.Point3d(565, 90, 0)
			};

			// The second bar copies z order, range and scale from the first, so the two differ
			// only in position.
			this.evaluationElement2 = new GLEvaluationElement()
			{
				BaseZOrder = evaluationElement1.BaseZOrder,
				MaxValue = evaluationElement1.MaxValue,
				BaseScale = evaluationElement1.BaseScale,
				Coord = new MathEx.Point3d(75, 280, 0)
			};

			// Elements are added in z order, from background up to the evaluation bars.
			glContainer.GLElements.Add(backgroundElement);
			glContainer.GLElements.Add(ShogiElement);
			glContainer.GLElements.Add(evaluationElement1);
			glContainer.GLElements.Add(evaluationElement2);
		}

		/// <summary>
		/// バインドを行うコマンドの登録を行います。
		/// </summary>
		private void BindMenuCommands()
		{
			// These items are hidden in every mode. OnModeChanged never turns them back on.
			this.inputToolStripButton.Visible = false;
			// awsToolStripMenuItem is the right-aligned status item on the main menu. The other
			// two items are entries in the 配信 menu.
			this.awsToolStripMenuItem.Visible = false;
			this.awsInstanceTypeToolStripMenuItem.Visible = false;
			this.autoTerminateMinutesToolStripMenuItem.Visible = false;

			// InitializeComponent gives these two items command-name Tags. Those Tags are cleared
			// here, before the strip items are bound further down.
			this.awsLaunchToolStripMenuItem.Visible = false;
			this.awsLaunchToolStripMenuItem.Tag = null;
			this.awsTerminateToolStripMenuItem.Visible = false;
			this.awsTerminateToolStripMenuItem.Tag = null;

			// Binds the top-level items of the main menu and the icon toolbar. The Tag strings set
			// in InitializeComponent, such as "NewFile" or "MoveUndo", are the command names these
			// items carry.
			this.mainMenuStrip.Items.OfType<ToolStripItem>().BindMenuCommand();
			this.iconMenuToolStrip.Items.OfType<ToolStripItem>().BindMenuCommand();

			// 評価値のクリックでオプションを表示する
			this.settingEvaluationToolStripMenuItem.AddCommandBinding(
				GLEvaluationElement.OpenEvaluationSettingDialog,
				evaluationElement1);

			// Called once here so the game and watch buttons have the right visibility before the
			// first mode change event.
			OnModeChanged(this, EventArgs.Empty);

		}

		/// <summary>
		/// Ignores sender and e, which is why BindMenuCommands can call it directly with this form
		/// and EventArgs.Empty.
		/// </summary>
		private void OnModeChanged(object? sender, EventArgs e)
		{
			// Game controls (resign, mulligan, hurry up and their separator) are shown for both
			// local and CSA games. The studying and return-to-main buttons are shown only while
			// watching.
			bool isGame = AppMode.CurrentType == AppModeType.Game ||
				AppMode.CurrentType == AppModeType.CsaGame;
			// In any other mode, including AppModeType.Null, both the game group and the watch
			// group are hidden.
			bool isWatch = AppMode.CurrentType == AppModeType.Watch;
			this.resignToolStripButton.Visible = isGame;
			this.mulliganToolStripButton.Visible = isGame;
			this.hurryupToolStripButton.Visible = isGame;
			this.gameToolStripSeparator.Visible = isGame;
			this.studyingToolStripButton.Visible = isWatch;
			this.returnToMainToolStripButton.Visible = isWatch;
		}

		/// <summary>
		/// 引数のクラスと自分自身をバインドします。
		/// </summary>
		/// <param name="model">バインドを行うモデル</param>
		/// <param name="tree">バインドを行うモデル</param>
		/// <param name="timeManager">バインドを行う持ち時間モデル</param>
		private void Bind(MainViewModel model, MoveNodeTree tree, TimeManager timeManager)
		{
			// Uri resolves relative to the base. A DataDir ending in "data/" gives
			// "data/Evaluation", but without the trailing slash the last segment would be replaced
			// instead.
			var imageSetDir = new Uri(TheWhale.DataDir!, @"Evaluation");
			// Loads the evaluation image sets once. BindEvaluation then gives each bar its own
			// copy of this list.
			var imageSetList = InfoBase.ReadInfoDirectory<ImageSetInfo>(imageSetDir.LocalPath);

			// Clears earlier bindings first, so calling Bind again does not leave duplicate
			// bindings.
			this.bindings.Clear();
			// ShogiElement and both evaluation bars come from InitializeElement, which the
			// constructor runs before Bind.
			BindShogi(this.ShogiElement!, model, tree, timeManager);
			// TheWhale.MoveArrowViewModel must be set before the form is built, or this
			// dereference fails.
			BindMoveArrowModel(TheWhale.MoveArrowViewModel!);
			BindEvaluation(this.evaluationElement1!, 1, model, imageSetList);
			BindEvaluation(this.evaluationElement2!, 2, model, imageSetList);

			// No mode is passed here, unlike the OneWay bindings below, so the checked state and
			// UseAutoPlay use BindingsCollection's default mode.
			this.bindings.Add(this.autoPlayToolStripButton, nameof(autoPlayToolStripButton.Checked),
				TheWhale.AutoPlayManager, nameof(TheWhale.AutoPlayManager.UseAutoPlay));
			// The format string prefixes the count. A MoveCount of 42 shows as "手数 42".
			this.bindings.Add(this.moveCountToolStripLabel, nameof(moveCountToolStripLabel.Text),
				tree, nameof(tree.MoveCount),
				BindingMode.OneWay, @"手数 {0}");
			// The studying button's text and image both come from AppModeViewModel, so that view
			// model controls how the toggle looks.
			this.bindings.Add(this.studyingToolStripButton, nameof(studyingToolStripButton.Text),
				TheApp.AppModeViewModel, nameof(TheApp.AppModeViewModel.IsStudyingButtonText),
				BindingMode.OneWay);
			this.bindings.Add(this.studyingToolStripButton, nameof(studyingToolStripButton.Image),
				TheApp.AppModeViewModel, nameof(TheApp.AppModeViewModel.IsStudyingButtonImage),
				BindingMode.OneWay);
			// The empty lambda means nothing flows back from the text box. The converter shows an
			// empty string when CurrNode is not a MoveNode or when GetLiteralMove returns null.
			this.bindings.Add(this.lastMoveToolStripTextBox, nameof(lastMoveToolStripTextBox.Text),
				tree, nameof(tree.CurrNode), BindingMode.OneWay,
				(_, __) => { }, (_, v) => (v as MoveNode)?.GetLiteralMove(false)?.ToString() ?? string.Empty);

			// The design model is optional. Without it, mouse positions over the GL area are not
			// reported.
			if (TheApp.DesignViewModel != null)
			{
				this.BindDesignModel(TheApp.DesignViewModel);
			}
		}

		/// <summary>
		/// 盤面要素と引数のクラスをバインドします。
		/// </summary>
		/// <param name="element">バインドを行う盤面要素</param>
		/// <param name="model">バインドを行うモデル</param>
		/// <param name="tree">バインドを行うモデル</param>
		/// <param name="timeManager">バインドを行う持ち時間モデル</param>
		private void BindShogi(GLShogiElement element, MainViewModel model,
			MoveNodeTree tree, TimeManager timeManager)
		{
			// 操作対象のバインディング
			this.bindings.Add(element, nameof(element.EditMode), model, nameof(model.EditMode));
			this.bindings.Add(element, nameof(element.ViewSide), model, nameof(model.ViewSide));
			this.bindings.Add(element, nameof(element.MovingPiece), model, nameof(model.MovingPiece));
			this.bindings.Add(element, nameof(element.BoardOpacity), model, nameof(model.BoardOpacity));
			this.bindings.Add(element, nameof(element.PieceBitmap), model, nameof(model.PieceImage));
			this.bindings.Add(element, nameof(element.BoardBitmap), model, nameof(model.BoardImage));
			this.bindings.Add(element, nameof(element.PieceBoxBitmap), model, nameof(model.PieceBoxImage));
			this.bindings.Add(element, nameof(element.BlackPlayerName), tree.Header, nameof(tree.Header.BlackName));
			this.bindings.Add(element, nameof(element.WhitePlayerName), tree.Header, nameof(tree.Header.WhiteName));
			this.bindings.Add(element, nameof(element.BlackTime), timeManager, nameof(timeManager.BlackTotalThinkTime));
			this.bindings.Add(element, nameof(element.WhiteTime), timeManager, nameof(timeManager.WhiteTotalThinkTime));
			this.bindings.Add(element, nameof(element.BlackTotalTime), timeManager, nameof(timeManager.BlackLimitTime));
			this.bindings.Add(element, nameof(element.WhiteTotalTime), timeManager, nameof(timeManager.WhiteLimitTime));

			this.bindings.Add(visibleEvaluationToolStripMenuItem, nameof(visibleEvaluationToolStripMenuItem.Checked),
				model, nameof(model.UseEvaluation));

			// OneWay, so the model sets the form's cursor and cursor changes made on the form are
			// not written back.
			this.bindings.Add(this, nameof(this.Cursor), model, nameof(model.Cursor), BindingMode.OneWay);
		}

		/// <summary>
		/// 矢印要素と引数のクラスをバインドします。
		/// </summary>
		/// <param name="moveArrowViewModel">バインドを行うモデル</param>
		private void BindMoveArrowModel(MoveArrowViewModel moveArrowViewModel)
		{
			// The board reads IsArrowVisible, while the toolbar button below is bound to a
			// different property, UseArrowVisible.
			this.bindings.Add(this.ShogiElement, nameof(ShogiElement.IsArrowVisible),
				moveArrowViewModel, nameof(moveArrowViewModel.IsArrowVisible),
				BindingMode.OneWay);

			this.bindings.Add(this.ShogiElement, nameof(ShogiElement.MoveArrowList),
				moveArrowViewModel, nameof(moveArrowViewModel.MoveArrowList),
				BindingMode.OneWay);

			// No mode is passed, so the button's checked state and UseArrowVisible use the default
			// binding mode.
			this.bindings.Add(this.moveArrowToolStripButton, nameof(moveArrowToolStripButton.Checked),
				moveArrowViewModel, nameof(moveArrowViewModel.UseArrowVisible));
		}

		/// <summary>
		/// 評価値バーと引数のクラスをバインドします。
		/// </summary>
		/// <param name="elem">バインドを行う評価値バー</param>
		/// <param name="index">バインドを行ううインデックス番号</param>
		/// <param name="model">バインドを行うモデル</param>
		/// <param name="imageSetList">評価値画像リスト</param>
		private void BindEvaluation(GLEvaluationElement elem, int index, MainViewModel model,
			List<ImageSetInfo> imageSetList)
		{
			// Each bar gets its own copy of the list, so changes to one bar's list do not affect
			// the other.
			elem.ImageSetList = new List<ImageSetInfo>(imageSetList);
			// Model property names are built from the index. For index 2 these are
			// "EvaluationImageSetTitle2", "DisplayScore2" and so on. The model must expose a
			// property for every index used.
			this.bindings.Add(elem, nameof(elem.ImageSetTitle), model, "EvaluationImageSetTitle" + index);
			// IsVisible and ProgrammableScore are OneWay because the model drives them. The image
			// set title, value visibility and full-width flag use the default mode.
			this.bindings.Add(elem, nameof(elem.IsVisible),
				model, "IsVisibleEvaluationElement" + index, BindingMode.OneWay);
			this.bindings.Add(elem, nameof(elem.IsVisibleValue), model, "IsShowEvaluationValue" + index);
			this.bindings.Add(elem, nameof(elem.IsValueFullWidth), model, "IsValueFullWidth" + index);
			this.bindings.Add(elem, nameof(elem.ProgrammableScore),
				model, "DisplayScore" + index, BindingMode.OneWay);
		}

		/// <summary>
		/// マウスカーソル位置をバインディングします。
		/// </summary>
		/// <param name="model">バインド先のモデル</param>
		private void BindDesignModel(DesignViewModel model)
		{
			// Bind only calls this after its own null check, so this guard only matters for other
			// callers.
			if (model is null)
			{
				throw new ArgumentNullException(nameof(model));
			}
			this.glContainer.MouseMove += (s, e) =>
			{
				// Converts control pixels to the 640x360 logical screen. With a 1167 px wide
				// control, a mouse X of 583 maps to about 319.
				model.CursorPos = new Ragnarok.MathEx.Pointd(
					e.X * this.glContainer.ScreenWidth / this.glContainer.Width,
					e.Y * this.glContainer.ScreenHeight / this.glContainer.Height);
			};

			this.glContainer.MouseLeave += (s, e) =>
			{
				// Null tells the design model that the cursor is outside the GL area.
				model.CursorPos = null;
			};
		}

		/// <summary>
		/// Runs after the constructor, once the form's handle exists. The window state and board
		/// height restored here override the designer defaults.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// The log path is resolved against the assembly directory. As with the Evaluation
			// folder, the base Uri needs a trailing slash to keep its last segment.
			var logFile = new Uri(TheWhale.AsmDir!, @"logs/opengl.txt");
			TheWhale.OutOpenGLInfo(logFile.LocalPath);

			// OpenTKのGLコントロールで行うことを推奨される行
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			this.SetStyle(ControlStyles.UserPaint, true);

			// A maximized state is restored here, while location and size were already restored in
			// the constructor.
			if (TheApp.Settings.AS_MainFormMaximized)
			{
				this.WindowState = FormWindowState.Maximized;
			}

			// Restores the saved board height here rather than in the constructor, after the form
			// has been created.
			this.splitContainer1.SplitterDistance = TheApp.Settings.AS_MainFormBoardHeight;

			// Effects are preloaded with the GL container's context made current.
			using (new GLScopedContext(glContainer))
			{
				EffectTable.PreLoadEffects();
			}
		}

		/// <summary>
		/// Closing order: save prompt, then mode shutdown, then base processing. A cancel at either
		/// check stops the close before base.OnClosing runs.
		/// </summary>
		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			// If the user cancels the save prompt, the window stays open.
			if (!LibCommands.AskForSave())
			{
				e.Cancel = true;
				return;
			}

			// 解析、観戦、対局を終了する
			AppMode.NextMode(null, false);

			// Ending the current mode may not complete synchronously or may be refused. While any
			// mode is still active, closing is cancelled.
			if (AppMode.CurrentType != AppModeType.Null)
			{
				e.Cancel = true;
				return;
			}

			// Reached only when the save prompt was accepted and no mode is active, so Closing
			// handlers see only closes that will go ahead.
			base.OnClosing(e);
		}

		/// <summary>
		/// Writes the settings that OnLoad and the constructor read back on the next start, then
		/// releases GL resources.
		/// </summary>
		protected override void OnClosed(EventArgs e)
		{
			// Window state and board height are saved before teardown, while the controls still
			// hold their values.
			TheApp.Settings.AS_MainFormMaximized = (this.WindowState == FormWindowState.Maximized);
			// OnLoad reads this value back into splitContainer1.SplitterDistance on the next
			// start.
			TheApp.Settings.AS_MainFormBoardHeight = splitContainer1.SplitterDistance;

			if (TheWhale.FrameTimer != null)
			{
				// Unsubscribes so the shared frame timer stops calling into this form after it
				// closes.
				TheWhale.FrameTimer.EnterFrame -= FrameTick;
			}

			// Clears the global reference only if it still points at this window, so another
			// registered window is not unset.
			if (ReferenceEquals(TheWhale.MainWindow, this))
			{
				TheWhale.MainWindow = null;
			}

			// Textures are deleted before base teardown, while the GL control still exists.
			glContainer.DeleteTextures();
			// base.OnClosed runs last, after the timer is detached and the textures are deleted.
			base.OnClosed(e);
		}

		/// <summary>
		/// アプリのメインループの1ティック分の処理を行うメソッドです。
		/// </summary>
		/// <param name="sender">イベントの発生源</param>
		/// <param name="e">イベントデータを格納しているオブジェクト</param>
		private void FrameTick(object? sender, FrameEventArgs e)
		{
			// frameCount and the stopwatch reset every second. The count only ever covers the
			// current second.
			this.frameCount++;
			// At about 60 frames per second, frameCount reaches roughly 60 before this resets it.
			if (this.stopwatch.ElapsedMilliseconds >= 1000)
			{
				// 1秒ごとに経過時間を初期化する
				this.stopwatch.Restart();
				// Only the one-second window is reset here. The render clock prevRenderTick is
				// handled separately below.
				this.frameCount = 0;
			}

			// Elapsed time is capped at 50 ms, so a long stall advances animations by at most one
			// 50 ms step.
			var elapsedTime = MathUtil.Min(e.ElapsedTime, TimeSpan.FromMilliseconds(50));
			DoEnterFrame(elapsedTime);

			// Milliseconds since system start, compared with prevRenderTick from the last render.
			long tick = Environment.TickCount;

			// Skipped frames are not rendered, except that a render is forced once at least 1000
			// ms have passed since the last one.
			if (!e.FrameSkipped || (tick - this.prevRenderTick) >= 1000)
			{
				// 1秒に1回は強制的に描画を行います
				// (ウィンドウ最小化時などもタスクの監視やリモート操作を行うため)
				DoRender();
				// Updated only when a render happens. For example, if frames keep being skipped
				// and the last render was at tick 5000, the next tick at or after 6000 forces a
				// render.
				this.prevRenderTick = tick;
			}
		}

		/// <summary>
		/// Advances every GL element in glContainer by the given time without rendering. FrameTick
		/// calls it once per tick with the capped elapsed time.
		/// </summary>
		public void DoEnterFrame(TimeSpan elapsedTime)
		{
			glContainer.DoEnterFrame(elapsedTime);
		}

		/// <summary>
		/// Draws the GL scene. FrameTick calls it for frames that are not skipped and for the
		/// forced once-per-second render.
		/// </summary>
		public void DoRender()
		{
			this.glContainer.DoRender();
		}

		/// <summary>
		/// KeyPreview is set in InitializeComponent, and this override sees keys before the focused
		/// child control does.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// Keeps only the Ctrl, Shift and Alt bits. Zero means a bare key.
			var modifier = keyData & Keys.Modifiers;
			// Unmodified Left and Right step backward and forward through the moves. The key still
			// falls through to base processing afterwards.
			if (modifier == 0)
			{
				// With no modifier bits set, keyData equals Keys.Left or Keys.Right exactly when
				// one of those keys is pressed.
				switch (keyData)
				{
					case Keys.Left:
						CommandUtil.ExecuteCommand(LibCommands.MoveUndo);
						break;
					case Keys.Right:
						CommandUtil.ExecuteCommand(LibCommands.MoveRedo);
						break;
					default:
						break;
				}
			}
			else
			{
				// デバッグ用の処理
				if (keyData.HasFlag(Keys.Control) && !TheApp.IsPublished)
				{
					// Matches only when Ctrl is the sole modifier. Ctrl+Shift+Up, for example,
					// matches no case.
					switch (keyData & ~Keys.Control)
					{
						case Keys.Up:
							CommandUtil.ExecuteCommand(LibCommands.IncEvaluationValue);
							break;
						case Keys.Down:
							CommandUtil.ExecuteCommand(LibCommands.DecEvaluationValue);
							break;
						default:
							break;
					}

					// Removes Ctrl but keeps any other modifier. Ctrl+Shift+1 leaves D1 with the
					// Shift bit set, which is above D9, so the range test fails.
					var c = keyData & ~Keys.Control;
					if (Keys.D1 <= c && c <= Keys.D9)
					{
						// Ctrl+1 through Ctrl+9 map to the values 2 through 10. For example,
						// Ctrl+1 gives 2 and Ctrl+9 gives 10.
						var textLength = (int)c - (int)Keys.D1 + 2;
						// TheWhale.EffectManager must be set, or this debug shortcut throws.
						TheWhale.EffectManager!.AddCastleTestEffect(textLength);
					}
				}
			}

			// Returns base processing, so menu shortcut keys such as Ctrl+S are still handled
			// here.
			return base.ProcessCmdKey(ref msg, keyData);
		}

		/// <summary>
		/// The base handler runs first, then the wheel steps through moves with the same commands
		/// as the Left and Right keys.
		/// </summary>
		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);

			// Wheel up (positive delta) steps back one move, and wheel down steps forward. A zero
			// delta does nothing.
			if (e.Delta > 0)
			{
				CommandUtil.ExecuteCommand(LibCommands.MoveUndo);
			}
			else if (e.Delta < 0)
			{
				CommandUtil.ExecuteCommand(LibCommands.MoveRedo);
			}
		}

		/// <summary>
		/// Left empty on purpose, so the form does not paint over the GL container. All drawing
		/// comes from DoRender.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		/// <summary>
		/// Left empty without calling base, so the form draws nothing itself and Paint handlers
		/// attached to the form are not raised.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
		}

		/// <summary>
		/// Drops reach this form because AllowDrop is set in InitializeComponent. Drags without
		/// file-drop data are shown as not accepted.
		/// </summary>
		protected override void OnDragEnter(DragEventArgs e)
		{
			base.OnDragEnter(e);

			// ファイルのドロップを受可能であればドラッグされたファイルを受け入れる
			e.Effect = e.Data.GetDataPresent(DataFormats.FileDrop) ? DragDropEffects.Copy : DragDropEffects.None;
		}

		/// <summary>
		/// Any exception from base handling or from loading the file is caught and shown as an
		/// error dialog. Nothing is rethrown.
		/// </summary>
		protected override void OnDragDrop(DragEventArgs e)
		{
			try
			{
				base.OnDragDrop(e);

				// Data that is not a string array is ignored without an error.
				if (e.Data.GetData(DataFormats.FileDrop) is string[] files)
				{
					// When several files are dropped, only the first one is loaded.
					var filePath = files.FirstOrDefault();
					if (filePath != null)
					{
						LibCommands.LoadKifu(filePath, true);
					}
				}
			}
			catch (Exception ex)
			{
				DialogUtil.ShowError(ex, "棋譜ファイルの読み込みに失敗しました。(￣ω￣;)");
			}
		}

		/// <summary>
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		/// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
		protected override void Dispose(bool disposing)
		{
			// components is left null by InitializeComponent here, so only base.Dispose releases
			// the form and its child controls.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer component container. No code in this form assigns it, so it stays null.
		/// </summary>
		private System.ComponentModel.IContainer? components = null;

		/// <summary>
		/// Builds the designer layout with layout suspended. splitContainer1 puts the board row
		/// over the tab control. splitContainer2 puts glContainer beside splitContainer3, and
		/// splitContainer3 stacks the kifu list over the graph. glContainer requests an OpenGL 3.3
		/// compatibility context with a 640x360 logical screen. analyzePage is added to the tab
		/// control first, so SelectedIndex 0 opens the 検討 page.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			this.mainMenuStrip = new Ragnarok.Forms.Controls.MenuStripEx();
			this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.新規作成NToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.openToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.saveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.saveAsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.closeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.編集EToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.棋譜を初期化IToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
			this.copyKifuAsKifToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.copyKifuToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.cSA形式ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.kIF形式ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.kI2形式ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.copyBoardAsKifToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.copyBoardToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.cSA形式ToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
			this.kIFKI2形式ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.pasteKifuToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.表示VToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.盤面反転TToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.visibleEvaluationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.対局ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.normalGameToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.normalGameCurrentToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator15 = new System.Windows.Forms.ToolStripSeparator();
			this.analyzeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.観戦WToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator14 = new System.Windows.Forms.ToolStripSeparator();
			this.csaGameToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.floodgateGameToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.局面編集BToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.startEditModeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.stopEditModeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
			this.setNoHandicapBoardToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.setProblemBoardToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripMenuItem();
			this.flipBoardPiecesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.flipTurnToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.settingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.engineListToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.settingDialogToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
			this.settingEvaluationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.iscToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.awsInstanceTypeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.autoTerminateMinutesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.awsLaunchToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.awsTerminateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator10 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
			this.デザイン設定を開くSToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator12 = new System.Windows.Forms.ToolStripSeparator();
			this.デザインファイルを読み込むOToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.デザインファイルを保存SToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.ヘルプHToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.ログ表示LToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.エラーログ表示EToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
			this.バージョン確認VToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.awsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.lastMoveToolStripTextBox = new System.Windows.Forms.ToolStripTextBox();
			this.lastMoveToolStripMenuText = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator9 = new System.Windows.Forms.ToolStripSeparator();
			this.継ぎ盤を開くBToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.iconMenuToolStrip = new Ragnarok.Forms.Controls.ToolStripEx();
			this.gameToolStripDropDown = new System.Windows.Forms.ToolStripDropDownButton();
			this.指定局面から対局ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.現局面から対局ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.analyzeToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
			this.toolStripButton3 = new System.Windows.Forms.ToolStripButton();
			this.inputToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator16 = new System.Windows.Forms.ToolStripSeparator();
			this.resignToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.mulliganToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.hurryupToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.gameToolStripSeparator = new System.Windows.Forms.ToolStripSeparator();
			this.moveGotoFirstToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.undoContinueToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.undoToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.pauseToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.redoToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.redoContinueToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.moveGotoLastToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator13 = new System.Windows.Forms.ToolStripSeparator();
			this.moveCountToolStripLabel = new System.Windows.Forms.ToolStripLabel();
			this.toolStripSeparator11 = new System.Windows.Forms.ToolStripSeparator();
			this.stopToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.autoPlayToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.moveArrowToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.returnToMainToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.studyingToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.splitContainer1 = new System.Windows.Forms.SplitContainer();
			this.splitContainer2 = new System.Windows.Forms.SplitContainer();
			this.glContainer = new WhaleLibrary.View.OpenGL.GLContainer();
			this.splitContainer3 = new System.Windows.Forms.SplitContainer();
			this.kifuControl = new WhaleLibrary.View.KifuControl();
			this.graphControl1 = new WhaleLibrary.View.GraphControl();
			this.tabControl = new System.Windows.Forms.TabControl();
			this.gamePage = new System.Windows.Forms.TabPage();
			this.infoControl1 = new WhaleLibrary.View.InfoControl();
			this.analyzePage = new System.Windows.Forms.TabPage();
			this.analyzeControl1 = new WhaleLibrary.View.AnalyzeControl();
			this.commentPage = new System.Windows.Forms.TabPage();
			this.commentControl1 = new WhaleLibrary.View.CommentControl();
			this.debugPage = new System.Windows.Forms.TabPage();
			this.debugControl = new WhaleLibrary.View.DebugControl();
			this.mainMenuStrip.SuspendLayout();
			this.tableLayoutPanel1.SuspendLayout();
			this.iconMenuToolStrip.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).BeginInit();
			this.splitContainer2.Panel1.SuspendLayout();
			this.splitContainer2.Panel2.SuspendLayout();
			this.splitContainer2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer3)).BeginInit();
			this.splitContainer3.Panel1.SuspendLayout();
			this.splitContainer3.Panel2.SuspendLayout();
			this.splitContainer3.SuspendLayout();
			this.tabControl.SuspendLayout();
			this.gamePage.SuspendLayout();
			this.analyzePage.SuspendLayout();
			this.commentPage.SuspendLayout();
			this.debugPage.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainMenuStrip
			// 
			this.mainMenuStrip.ClickAction = Ragnarok.Forms.Controls.ClickAction.Activate;
			this.mainMenuStrip.Font = new System.Drawing.Font("メイリオ", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
			this.mainMenuStrip.ImageScalingSize = new System.Drawing.Size(20, 20);
			this.mainMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.fileToolStripMenuItem,
			this.編集EToolStripMenuItem,
			this.表示VToolStripMenuItem,
			this.対局ToolStripMenuItem,
			this.局面編集BToolStripMenuItem,
			this.settingToolStripMenuItem,
			this.iscToolStripMenuItem,
			this.ヘルプHToolStripMenuItem,
			this.awsToolStripMenuItem,
			this.lastMoveToolStripTextBox,
			this.lastMoveToolStripMenuText});
			this.mainMenuStrip.Location = new System.Drawing.Point(0, 0);
			this.mainMenuStrip.Name = "mainMenuStrip";
			this.mainMenuStrip.Padding = new System.Windows.Forms.Padding(12, 5, 0, 5);
			this.mainMenuStrip.Size = new System.Drawing.Size(1581, 37);
			this.mainMenuStrip.TabIndex = 1;
			this.mainMenuStrip.Text = "menuStrip1";
			// 
			// fileToolStripMenuItem
			// 
			this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.新規作成NToolStripMenuItem,
			this.openToolStripMenuItem,
			this.saveToolStripMenuItem,
			this.saveAsToolStripMenuItem,
			this.toolStripSeparator1,
			this.closeToolStripMenuItem});
			this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
			this.fileToolStripMenuItem.Size = new System.Drawing.Size(107, 27);
			this.fileToolStripMenuItem.Text = "ファイル(&F)";
			// 
			// 新規作成NToolStripMenuItem
			// 
			this.新規作成NToolStripMenuItem.Name = "新規作成NToolStripMenuItem";
			this.新規作成NToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.N)));
			this.新規作成NToolStripMenuItem.Size = new System.Drawing.Size(447, 28);
			this.新規作成NToolStripMenuItem.Tag = "NewFile";
			this.新規作成NToolStripMenuItem.Text = "新規作成(&N)";
			// 
			// openToolStripMenuItem
			// 
			this.openToolStripMenuItem.Name = "openToolStripMenuItem";
			this.openToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.O)));
			this.openToolStripMenuItem.Size = new System.Drawing.Size(447, 28);
			this.openToolStripMenuItem.Tag = "LoadFile";
			this.openToolStripMenuItem.Text = "棋譜ファイルを開く(O)";
			// 
			// saveToolStripMenuItem
			// 
			this.saveToolStripMenuItem.Name = "saveToolStripMenuItem";
			this.saveToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.S)));
			this.saveToolStripMenuItem.Size = new System.Drawing.Size(447, 28);
			this.saveToolStripMenuItem.Tag = "SaveFile";
			this.saveToolStripMenuItem.Text = "棋譜ファイルを上書き保存(&S)";
			// 
			// saveAsToolStripMenuItem
			// 
			this.saveAsToolStripMenuItem.Name = "saveAsToolStripMenuItem";
			this.saveAsToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift)
			| System.Windows.Forms.Keys.S)));
			this.saveAsToolStripMenuItem.Size = new System.Drawing.Size(447, 28);
			this.saveAsToolStripMenuItem.Tag = "SaveAsFile";
			this.saveAsToolStripMenuItem.Text = "棋譜ファイルに名前をつけて保存(&A)";
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(444, 6);
			// 
			// closeToolStripMenuItem
			// 
			this.closeToolStripMenuItem.Name = "closeToolStripMenuItem";
			this.closeToolStripMenuItem.Size = new System.Drawing.Size(447, 28);
			this.closeToolStripMenuItem.Tag = "Close";
			this.closeToolStripMenuItem.Text = "アプリの終了(&X)";
			// 
			// 編集EToolStripMenuItem
			// 
			this.編集EToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.棋譜を初期化IToolStripMenuItem,
			this.toolStripSeparator7,
			this.copyKifuAsKifToolStripMenuItem,
			this.copyKifuToolStripMenuItem,
			this.toolStripSeparator2,
			this.copyBoardAsKifToolStripMenuItem,
			this.copyBoardToolStripMenuItem,
			this.toolStripSeparator3,
			this.pasteKifuToolStripMenuItem});
			this.編集EToolStripMenuItem.Name = "編集EToolStripMenuItem";
			this.編集EToolStripMenuItem.Size = new System.Drawing.Size(77, 27);
			this.編集EToolStripMenuItem.Text = "編集(&E)";
			// 
			// 棋譜を初期化IToolStripMenuItem
			// 
			this.棋譜を初期化IToolStripMenuItem.Name = "棋譜を初期化IToolStripMenuItem";
			this.棋譜を初期化IToolStripMenuItem.Size = new System.Drawing.Size(368, 28);
			this.棋譜を初期化IToolStripMenuItem.Tag = "InitKifu";
			this.棋譜を初期化IToolStripMenuItem.Text = "棋譜を初期化(&I)";
			// 
			// toolStripSeparator7
			// 
			this.toolStripSeparator7.Name = "toolStripSeparator7";
			this.toolStripSeparator7.Size = new System.Drawing.Size(365, 6);
			// 
			// copyKifuAsKifToolStripMenuItem
			// 
			this.copyKifuAsKifToolStripMenuItem.Name = "copyKifuAsKifToolStripMenuItem";
			this.copyKifuAsKifToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.C)));
			this.copyKifuAsKifToolStripMenuItem.Size = new System.Drawing.Size(368, 28);
			this.copyKifuAsKifToolStripMenuItem.Tag = "CopyKifuAsKif";
			this.copyKifuAsKifToolStripMenuItem.Text = "KIF形式で棋譜をコピー(&C)";
			// 
			// copyKifuToolStripMenuItem
			// 
			this.copyKifuToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.cSA形式ToolStripMenuItem,
			this.kIF形式ToolStripMenuItem,
			this.kI2形式ToolStripMenuItem});
			this.copyKifuToolStripMenuItem.Name = "copyKifuToolStripMenuItem";
			this.copyKifuToolStripMenuItem.Size = new System.Drawing.Size(368, 28);
			this.copyKifuToolStripMenuItem.Text = "指定の形式で棋譜をコピー";
			// 
			// cSA形式ToolStripMenuItem
			// 
			this.cSA形式ToolStripMenuItem.Name = "cSA形式ToolStripMenuItem";
			this.cSA形式ToolStripMenuItem.Size = new System.Drawing.Size(154, 28);
			this.cSA形式ToolStripMenuItem.Tag = "CopyKifuAsCsa";
			this.cSA形式ToolStripMenuItem.Text = "CSA形式";
			// 
			// kIF形式ToolStripMenuItem
			// 
			this.kIF形式ToolStripMenuItem.Name = "kIF形式ToolStripMenuItem";
			this.kIF形式ToolStripMenuItem.Size = new System.Drawing.Size(154, 28);
			this.kIF形式ToolStripMenuItem.Tag = "CopyKifuAsKif";
			this.kIF形式ToolStripMenuItem.Text = "KIF形式";
			// 
			// kI2形式ToolStripMenuItem
			// 
			this.kI2形式ToolStripMenuItem.Name = "kI2形式ToolStripMenuItem";
			this.kI2形式ToolStripMenuItem.Size = new System.Drawing.Size(154, 28);
			this.kI2形式ToolStripMenuItem.Tag = "CopyKifuAsKi2";
			this.kI2形式ToolStripMenuItem.Text = "KI2形式";
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new System.Drawing.Size(365, 6);
			// 
			// copyBoardAsKifToolStripMenuItem
			// 
			this.copyBoardAsKifToolStripMenuItem.Name = "copyBoardAsKifToolStripMenuItem";
			this.copyBoardAsKifToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.B)));
			this.copyBoardAsKifToolStripMenuItem.Size = new System.Drawing.Size(368, 28);
			this.copyBoardAsKifToolStripMenuItem.Tag = "CopyBoardAsKif";
			this.copyBoardAsKifToolStripMenuItem.Text = "KIF/KI2形式で局面をコピー(&K)";
			// 
			// copyBoardToolStripMenuItem
			// 
			this.copyBoardToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.cSA形式ToolStripMenuItem1,
			this.kIFKI2形式ToolStripMenuItem});
			this.copyBoardToolStripMenuItem.Name = "copyBoardToolStripMenuItem";
			this.copyBoardToolStripMenuItem.Size = new System.Drawing.Size(368, 28);
			this.copyBoardToolStripMenuItem.Text = "指定の形式で局面をコピー";
			// 
			// cSA形式ToolStripMenuItem1
			// 
			this.cSA形式ToolStripMenuItem1.Name = "cSA形式ToolStripMenuItem1";
			this.cSA形式ToolStripMenuItem1.Size = new System.Drawing.Size(181, 28);
			this.cSA形式ToolStripMenuItem1.Tag = "CopyBoardAsCsa";
			this.cSA形式ToolStripMenuItem1.Text = "CSA形式";
			// 
			// kIFKI2形式ToolStripMenuItem
			// 
			this.kIFKI2形式ToolStripMenuItem.Name = "kIFKI2形式ToolStripMenuItem";
			this.kIFKI2形式ToolStripMenuItem.Size = new System.Drawing.Size(181, 28);
			this.kIFKI2形式ToolStripMenuItem.Tag = "CopyBoardAsKif";
			this.kIFKI2形式ToolStripMenuItem.Text = "KIF/KI2形式";
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			this.toolStripSeparator3.Size = new System.Drawing.Size(365, 6);
			// 
			// pasteKifuToolStripMenuItem
			// 
			this.pasteKifuToolStripMenuItem.Name = "pasteKifuToolStripMenuItem";
			this.pasteKifuToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.V)));
			this.pasteKifuToolStripMenuItem.Size = new System.Drawing.Size(368, 28);
			this.pasteKifuToolStripMenuItem.Tag = "PasteKifu";
			this.pasteKifuToolStripMenuItem.Text = "棋譜の貼り付け(&V)";
			// 
			// 表示VToolStripMenuItem
			// 
			this.表示VToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.盤面反転TToolStripMenuItem,
			this.visibleEvaluationToolStripMenuItem});
			this.表示VToolStripMenuItem.Name = "表示VToolStripMenuItem";
			this.表示VToolStripMenuItem.Size = new System.Drawing.Size(78, 27);
			this.表示VToolStripMenuItem.Text = "表示(&V)";
			// 
			// 盤面反転TToolStripMenuItem
			// 
			this.盤面反転TToolStripMenuItem.Name = "盤面反転TToolStripMenuItem";
			this.盤面反転TToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.T)));
			this.盤面反転TToolStripMenuItem.Size = new System.Drawing.Size(237, 28);
			this.盤面反転TToolStripMenuItem.Tag = "FlipViewSide";
			this.盤面反転TToolStripMenuItem.Text = "盤面反転(T)";
			// 
			// visibleEvaluationToolStripMenuItem
			// 
			this.visibleEvaluationToolStripMenuItem.CheckOnClick = true;
			this.visibleEvaluationToolStripMenuItem.Name = "visibleEvaluationToolStripMenuItem";
			this.visibleEvaluationToolStripMenuItem.Size = new System.Drawing.Size(237, 28);
			this.visibleEvaluationToolStripMenuItem.Text = "評価値画像を表示(&E)";
			// 
			// 対局ToolStripMenuItem
			// 
			this.対局ToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.normalGameToolStripMenuItem,
			this.normalGameCurrentToolStripMenuItem,
			this.toolStripSeparator15,
			this.analyzeToolStripMenuItem,
			this.観戦WToolStripMenuItem,
			this.toolStripSeparator14,
			this.csaGameToolStripMenuItem,
			this.floodgateGameToolStripMenuItem});
			this.対局ToolStripMenuItem.Name = "対局ToolStripMenuItem";
			this.対局ToolStripMenuItem.Size = new System.Drawing.Size(79, 27);
			this.対局ToolStripMenuItem.Text = "対局(&G)";
			// 
			// normalGameToolStripMenuItem
			// 
			this.normalGameToolStripMenuItem.Name = "normalGameToolStripMenuItem";
			this.normalGameToolStripMenuItem.Size = new System.Drawing.Size(246, 28);
			this.normalGameToolStripMenuItem.Tag = "OpenNormalGameDialog";
			this.normalGameToolStripMenuItem.Text = "指定局面から対局(&G)";
			// 
			// normalGameCurrentToolStripMenuItem
			// 
			this.normalGameCurrentToolStripMenuItem.Name = "normalGameCurrentToolStripMenuItem";
			this.normalGameCurrentToolStripMenuItem.Size = new System.Drawing.Size(246, 28);
			this.normalGameCurrentToolStripMenuItem.Tag = "OpenNormalGameDialog_Current";
			this.normalGameCurrentToolStripMenuItem.Text = "現局面から対局(&C)";
			// 
			// toolStripSeparator15
			// 
			this.toolStripSeparator15.Name = "toolStripSeparator15";
			this.toolStripSeparator15.Size = new System.Drawing.Size(243, 6);
			// 
			// analyzeToolStripMenuItem
			// 
			this.analyzeToolStripMenuItem.Name = "analyzeToolStripMenuItem";
			this.analyzeToolStripMenuItem.Size = new System.Drawing.Size(246, 28);
			this.analyzeToolStripMenuItem.Tag = "OpenAnalyzeDialog";
			this.analyzeToolStripMenuItem.Text = "検討(&A)";
			// 
			// 観戦WToolStripMenuItem
			// 
			this.観戦WToolStripMenuItem.Name = "観戦WToolStripMenuItem";
			this.観戦WToolStripMenuItem.Size = new System.Drawing.Size(246, 28);
			this.観戦WToolStripMenuItem.Tag = "OpenWatchDialog";
			this.観戦WToolStripMenuItem.Text = "観戦(&W)";
			// 
			// toolStripSeparator14
			// 
			this.toolStripSeparator14.Name = "toolStripSeparator14";
			this.toolStripSeparator14.Size = new System.Drawing.Size(243, 6);
			// 
			// csaGameToolStripMenuItem
			// 
			this.csaGameToolStripMenuItem.Name = "csaGameToolStripMenuItem";
			this.csaGameToolStripMenuItem.Size = new System.Drawing.Size(246, 28);
			this.csaGameToolStripMenuItem.Tag = "OpenCsaGameDialog";
			this.csaGameToolStripMenuItem.Text = "サーバー通信対局(&N)";
			// 
			// floodgateGameToolStripMenuItem
			// 
			this.floodgateGameToolStripMenuItem.Name = "floodgateGameToolStripMenuItem";
			this.floodgateGameToolStripMenuItem.Size = new System.Drawing.Size(246, 28);
			this.floodgateGameToolStripMenuItem.Tag = "OpenFloodgateGameDialog";
			this.floodgateGameToolStripMenuItem.Text = "floodgate通信対局(&F)";
			// 
			// 局面編集BToolStripMenuItem
			// 
			this.局面編集BToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.startEditModeToolStripMenuItem,
			this.stopEditModeToolStripMenuItem,
			this.toolStripSeparator5,
			this.setNoHandicapBoardToolStripMenuItem,
			this.setProblemBoardToolStripMenuItem,
			this.toolStripMenuItem1,
			this.toolStripMenuItem3,
			this.flipBoardPiecesToolStripMenuItem,
			this.flipTurnToolStripMenuItem});
			this.局面編集BToolStripMenuItem.Name = "局面編集BToolStripMenuItem";
			this.局面編集BToolStripMenuItem.Size = new System.Drawing.Size(108, 27);
			this.局面編集BToolStripMenuItem.Text = "局面編集(&B)";
			// 
			// startEditModeToolStripMenuItem
			// 
			this.startEditModeToolStripMenuItem.Name = "startEditModeToolStripMenuItem";
			this.startEditModeToolStripMenuItem.Size = new System.Drawing.Size(284, 28);
			this.startEditModeToolStripMenuItem.Tag = "StartEditMode";
			this.startEditModeToolStripMenuItem.Text = "局面編集開始(&S)";
			// 
			// stopEditModeToolStripMenuItem
			// 
			this.stopEditModeToolStripMenuItem.Name = "stopEditModeToolStripMenuItem";
			this.stopEditModeToolStripMenuItem.Size = new System.Drawing.Size(284, 28);
			this.stopEditModeToolStripMenuItem.Tag = "StopEditMode";
			this.stopEditModeToolStripMenuItem.Text = "局面編集終了(&E)";
			// 
			// toolStripSeparator5
			// 
			this.toolStripSeparator5.Name = "toolStripSeparator5";
			this.toolStripSeparator5.Size = new System.Drawing.Size(281, 6);
			// 
			// setNoHandicapBoardToolStripMenuItem
			// 
			this.setNoHandicapBoardToolStripMenuItem.Name = "setNoHandicapBoardToolStripMenuItem";
			this.setNoHandicapBoardToolStripMenuItem.Size = new System.Drawing.Size(284, 28);
			this.setNoHandicapBoardToolStripMenuItem.Tag = "SetNoHandicapBoard";
			this.setNoHandicapBoardToolStripMenuItem.Text = "平手初期配置(&H)";
			// 
			// setProblemBoardToolStripMenuItem
			// 
			this.setProblemBoardToolStripMenuItem.Name = "setProblemBoardToolStripMenuItem";
			this.setProblemBoardToolStripMenuItem.Size = new System.Drawing.Size(284, 28);
			this.setProblemBoardToolStripMenuItem.Tag = "SetProblemBoard";
			this.setProblemBoardToolStripMenuItem.Text = "詰将棋用配置(&M)";
			// 
			// toolStripMenuItem1
			// 
			this.toolStripMenuItem1.Name = "toolStripMenuItem1";
			this.toolStripMenuItem1.Size = new System.Drawing.Size(284, 28);
			this.toolStripMenuItem1.Tag = "AllPieceToKomaBox";
			this.toolStripMenuItem1.Text = "すべての駒を駒箱へ(&K)";
			// 
			// toolStripMenuItem3
			// 
			this.toolStripMenuItem3.Name = "toolStripMenuItem3";
			this.toolStripMenuItem3.Size = new System.Drawing.Size(284, 28);
			this.toolStripMenuItem3.Tag = "KomaBoxPieceToWhiteHandBox";
			this.toolStripMenuItem3.Text = "駒箱の駒を後手の駒台に(&G)";
			// 
			// flipBoardPiecesToolStripMenuItem
			// 
			this.flipBoardPiecesToolStripMenuItem.Name = "flipBoardPiecesToolStripMenuItem";
			this.flipBoardPiecesToolStripMenuItem.Size = new System.Drawing.Size(284, 28);
			this.flipBoardPiecesToolStripMenuItem.Tag = "FlipBoardPieces";
			this.flipBoardPiecesToolStripMenuItem.Text = "先後反転(&I)";
			// 
			// flipTurnToolStripMenuItem
			// 
			this.flipTurnToolStripMenuItem.Name = "flipTurnToolStripMenuItem";
			this.flipTurnToolStripMenuItem.Size = new System.Drawing.Size(284, 28);
			this.flipTurnToolStripMenuItem.Tag = "FlipTurn";
			this.flipTurnToolStripMenuItem.Text = "手番変更(&F)";
			// 
			// settingToolStripMenuItem
			// 
			this.settingToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.engineListToolStripMenuItem,
			this.settingDialogToolStripMenuItem,
			this.toolStripSeparator6,
			this.settingEvaluationToolStripMenuItem});
			this.settingToolStripMenuItem.Name = "settingToolStripMenuItem";
			this.settingToolStripMenuItem.Size = new System.Drawing.Size(78, 27);
			this.settingToolStripMenuItem.Text = "設定(&S)";
			// 
			// engineListToolStripMenuItem
			// 
			this.engineListToolStripMenuItem.Name = "engineListToolStripMenuItem";
			this.engineListToolStripMenuItem.Size = new System.Drawing.Size(236, 28);
			this.engineListToolStripMenuItem.Tag = "OpenEngineListDialog";
			this.engineListToolStripMenuItem.Text = "エンジン設定(&E)";
			// 
			// settingDialogToolStripMenuItem
			// 
			this.settingDialogToolStripMenuItem.Name = "settingDialogToolStripMenuItem";
			this.settingDialogToolStripMenuItem.Size = new System.Drawing.Size(236, 28);
			this.settingDialogToolStripMenuItem.Tag = "OpenSettingDialog";
			this.settingDialogToolStripMenuItem.Text = "設定(&O)";
			// 
			// toolStripSeparator6
			// 
			this.toolStripSeparator6.Name = "toolStripSeparator6";
			this.toolStripSeparator6.Size = new System.Drawing.Size(233, 6);
			// 
			// settingEvaluationToolStripMenuItem
			// 
			this.settingEvaluationToolStripMenuItem.Name = "settingEvaluationToolStripMenuItem";
			this.settingEvaluationToolStripMenuItem.Size = new System.Drawing.Size(236, 28);
			this.settingEvaluationToolStripMenuItem.Text = "評価値画像の設定(&L)";
			// 
			// iscToolStripMenuItem
			// 
			this.iscToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.awsInstanceTypeToolStripMenuItem,
			this.autoTerminateMinutesToolStripMenuItem,
			this.awsLaunchToolStripMenuItem,
			this.awsTerminateToolStripMenuItem,
			this.toolStripSeparator10,
			this.toolStripMenuItem2,
			this.デザイン設定を開くSToolStripMenuItem,
			this.toolStripSeparator12,
			this.デザインファイルを読み込むOToolStripMenuItem,
			this.デザインファイルを保存SToolStripMenuItem});
			this.iscToolStripMenuItem.Name = "iscToolStripMenuItem";
			this.iscToolStripMenuItem.Size = new System.Drawing.Size(130, 27);
			this.iscToolStripMenuItem.Text = "配信(&B)";
			// 
			// awsInstanceTypeToolStripMenuItem
			// 
			this.awsInstanceTypeToolStripMenuItem.Name = "awsInstanceTypeToolStripMenuItem";
			this.awsInstanceTypeToolStripMenuItem.Size = new System.Drawing.Size(314, 28);
			this.awsInstanceTypeToolStripMenuItem.Text = "AWSインスタンスタイプ";
			// 
			// autoTerminateMinutesToolStripMenuItem
			// 
			this.autoTerminateMinutesToolStripMenuItem.Name = "autoTerminateMinutesToolStripMenuItem";
			this.autoTerminateMinutesToolStripMenuItem.Size = new System.Drawing.Size(314, 28);
			this.autoTerminateMinutesToolStripMenuItem.Text = "AWS自動停止までの時間";
			// 
			// awsLaunchToolStripMenuItem
			// 
			this.awsLaunchToolStripMenuItem.Name = "awsLaunchToolStripMenuItem";
			this.awsLaunchToolStripMenuItem.Size = new System.Drawing.Size(314, 28);
			this.awsLaunchToolStripMenuItem.Tag = "AWSLaunchInstance";
			this.awsLaunchToolStripMenuItem.Text = "AWSインスタンスを起動";
			// 
			// awsTerminateToolStripMenuItem
			// 
			this.awsTerminateToolStripMenuItem.Name = "awsTerminateToolStripMenuItem";
			this.awsTerminateToolStripMenuItem.Size = new System.Drawing.Size(314, 28);
			this.awsTerminateToolStripMenuItem.Tag = "AWSTerminateInstance";
			this.awsTerminateToolStripMenuItem.Text = "AWSインスタンスを停止";
			// 
			// toolStripSeparator10
			// 
			this.toolStripSeparator10.Name = "toolStripSeparator10";
			this.toolStripSeparator10.Size = new System.Drawing.Size(311, 6);
			// 
			// toolStripMenuItem2
			// 
			this.toolStripMenuItem2.Name = "toolStripMenuItem2";
			this.toolStripMenuItem2.Size = new System.Drawing.Size(314, 28);
			this.toolStripMenuItem2.Tag = "OpenDesignForm";
			this.toolStripMenuItem2.Text = "デザインウィンドウを開く(&W)";
			// 
			// デザイン設定を開くSToolStripMenuItem
			// 
			this.デザイン設定を開くSToolStripMenuItem.Name = "デザイン設定を開くSToolStripMenuItem";
			this.デザイン設定を開くSToolStripMenuItem.Size = new System.Drawing.Size(314, 28);
			this.デザイン設定を開くSToolStripMenuItem.Tag = "OpenDesignSettingDialog";
			this.デザイン設定を開くSToolStripMenuItem.Text = "デザイン設定を開く(&D)";
			// 
			// toolStripSeparator12
			// 
			this.toolStripSeparator12.Name = "toolStripSeparator12";
			this.toolStripSeparator12.Size = new System.Drawing.Size(311, 6);
			// 
			// デザインファイルを読み込むOToolStripMenuItem
			// 
			this.デザインファイルを読み込むOToolStripMenuItem.Name = "デザインファイルを読み込むOToolStripMenuItem";
			this.デザインファイルを読み込むOToolStripMenuItem.Size = new System.Drawing.Size(314, 28);
			this.デザインファイルを読み込むOToolStripMenuItem.Tag = "LoadDesignFile";
			this.デザインファイルを読み込むOToolStripMenuItem.Text = "デザインファイルを読み込む(&O)";
			// 
			// デザインファイルを保存SToolStripMenuItem
			// 
			this.デザインファイルを保存SToolStripMenuItem.Name = "デザインファイルを保存SToolStripMenuItem";
			this.デザインファイルを保存SToolStripMenuItem.Size = new System.Drawing.Size(314, 28);
			this.デザインファイルを保存SToolStripMenuItem.Tag = "SaveDesignFile";
			this.デザインファイルを保存SToolStripMenuItem.Text = "デザインファイルを保存(&S)";
			// 
			// ヘルプHToolStripMenuItem
			// 
			this.ヘルプHToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.ログ表示LToolStripMenuItem,
			this.エラーログ表示EToolStripMenuItem,
			this.toolStripSeparator4,
			this.バージョン確認VToolStripMenuItem});
			this.ヘルプHToolStripMenuItem.Name = "ヘルプHToolStripMenuItem";
			this.ヘルプHToolStripMenuItem.Size = new System.Drawing.Size(94, 27);
			this.ヘルプHToolStripMenuItem.Text = "ヘルプ(&H)";
			// 
			// ログ表示LToolStripMenuItem
			// 
			this.ログ表示LToolStripMenuItem.Name = "ログ表示LToolStripMenuItem";
			this.ログ表示LToolStripMenuItem.Size = new System.Drawing.Size(223, 28);
			this.ログ表示LToolStripMenuItem.Tag = "OpenLog";
			this.ログ表示LToolStripMenuItem.Text = "ログ表示(&L)";
			// 
			// エラーログ表示EToolStripMenuItem
			// 
			this.エラーログ表示EToolStripMenuItem.Name = "エラーログ表示EToolStripMenuItem";
			this.エラーログ表示EToolStripMenuItem.Size = new System.Drawing.Size(223, 28);
			this.エラーログ表示EToolStripMenuItem.Tag = "OpenErrorLog";
			this.エラーログ表示EToolStripMenuItem.Text = "エラーログ表示(&E)";
			// 
			// toolStripSeparator4
			// 
			this.toolStripSeparator4.Name = "toolStripSeparator4";
			this.toolStripSeparator4.Size = new System.Drawing.Size(220, 6);
			// 
			// バージョン確認VToolStripMenuItem
			// 
			this.バージョン確認VToolStripMenuItem.Name = "バージョン確認VToolStripMenuItem";
			this.バージョン確認VToolStripMenuItem.Size = new System.Drawing.Size(223, 28);
			this.バージョン確認VToolStripMenuItem.Tag = "OpenVersionDialog";
			this.バージョン確認VToolStripMenuItem.Text = "バージョン確認(&V)";
			// 
			// awsToolStripMenuItem
			// 
			this.awsToolStripMenuItem.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.awsToolStripMenuItem.Image = global::WhaleWatcher.Properties.Resources.flag_red;
			this.awsToolStripMenuItem.Name = "awsToolStripMenuItem";
			this.awsToolStripMenuItem.ShowShortcutKeys = false;
			this.awsToolStripMenuItem.Size = new System.Drawing.Size(124, 27);
			this.awsToolStripMenuItem.Text = "AWS削除中";
			// 
			// lastMoveToolStripTextBox
			// 
			this.lastMoveToolStripTextBox.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.lastMoveToolStripTextBox.Margin = new System.Windows.Forms.Padding(1, 0, 16, 0);
			this.lastMoveToolStripTextBox.Name = "lastMoveToolStripTextBox";
			this.lastMoveToolStripTextBox.ReadOnly = true;
			this.lastMoveToolStripTextBox.Size = new System.Drawing.Size(124, 27);
			// 
			// lastMoveToolStripMenuText
			// 
			this.lastMoveToolStripMenuText.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.lastMoveToolStripMenuText.Name = "lastMoveToolStripMenuText";
			this.lastMoveToolStripMenuText.Padding = new System.Windows.Forms.Padding(4, 0, 0, 0);
			this.lastMoveToolStripMenuText.Size = new System.Drawing.Size(84, 27);
			this.lastMoveToolStripMenuText.Text = "最終着手:";
			// 
			// toolStripSeparator9
			// 
			this.toolStripSeparator9.Name = "toolStripSeparator9";
			this.toolStripSeparator9.Size = new System.Drawing.Size(178, 6);
			// 
			// 継ぎ盤を開くBToolStripMenuItem
			// 
			this.継ぎ盤を開くBToolStripMenuItem.Name = "継ぎ盤を開くBToolStripMenuItem";
			this.継ぎ盤を開くBToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.B)));
			this.継ぎ盤を開くBToolStripMenuItem.Size = new System.Drawing.Size(181, 22);
			this.継ぎ盤を開くBToolStripMenuItem.Tag = "OpenAnotherBoardWindow";
			this.継ぎ盤を開くBToolStripMenuItem.Text = "継ぎ盤(&B)";
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.ColumnCount = 1;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.Controls.Add(this.iconMenuToolStrip, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.splitContainer1, 0, 1);
			this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 37);
			this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 2;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 312F));
			this.tableLayoutPanel1.Size = new System.Drawing.Size(1581, 914);
			this.tableLayoutPanel1.TabIndex = 2;
			// 
			// iconMenuToolStrip
			// 
			this.iconMenuToolStrip.ClickAction = Ragnarok.Forms.Controls.ClickAction.ActivateAndClick;
			this.iconMenuToolStrip.Font = new System.Drawing.Font("メイリオ", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
			this.iconMenuToolStrip.ImageScalingSize = new System.Drawing.Size(20, 20);
			this.iconMenuToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.gameToolStripDropDown,
			this.analyzeToolStripButton,
			this.toolStripButton1,
			this.toolStripButton3,
			this.inputToolStripButton,
			this.toolStripSeparator16,
			this.resignToolStripButton,
			this.mulliganToolStripButton,
			this.hurryupToolStripButton,
			this.gameToolStripSeparator,
			this.moveGotoFirstToolStripButton,
			this.undoContinueToolStripButton,
			this.undoToolStripButton,
			this.pauseToolStripButton,
			this.redoToolStripButton,
			this.redoContinueToolStripButton,
			this.moveGotoLastToolStripButton,
			this.toolStripSeparator13,
			this.moveCountToolStripLabel,
			this.toolStripSeparator11,
			this.stopToolStripButton,
			this.autoPlayToolStripButton,
			this.moveArrowToolStripButton,
			this.returnToMainToolStripButton,
			this.studyingToolStripButton});
			this.iconMenuToolStrip.Location = new System.Drawing.Point(0, 0);
			this.iconMenuToolStrip.Name = "iconMenuToolStrip";
			this.iconMenuToolStrip.Padding = new System.Windows.Forms.Padding(0, 0, 0, 1);
			this.iconMenuToolStrip.Size = new System.Drawing.Size(1581, 36);
			this.iconMenuToolStrip.TabIndex = 4;
			this.iconMenuToolStrip.Text = "toolStrip1";
			// 
			// gameToolStripDropDown
			// 
			this.gameToolStripDropDown.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.gameToolStripDropDown.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.指定局面から対局ToolStripMenuItem,
			this.現局面から対局ToolStripMenuItem});
			this.gameToolStripDropDown.Image = ((System.Drawing.Image)(resources.GetObject("gameToolStripDropDown.Image")));
			this.gameToolStripDropDown.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.gameToolStripDropDown.Name = "gameToolStripDropDown";
			this.gameToolStripDropDown.Size = new System.Drawing.Size(64, 32);
			this.gameToolStripDropDown.Tag = "GameCommand";
			this.gameToolStripDropDown.Text = "対局";
			// 
			// 指定局面から対局ToolStripMenuItem
			// 
			this.指定局面から対局ToolStripMenuItem.Name = "指定局面から対局ToolStripMenuItem";
			this.指定局面から対局ToolStripMenuItem.Size = new System.Drawing.Size(250, 32);
			this.指定局面から対局ToolStripMenuItem.Tag = "OpenNormalGameDialog";
			this.指定局面から対局ToolStripMenuItem.Text = "指定局面から対局";
			this.指定局面から対局ToolStripMenuItem.ToolTipText = "指定局面から対局を開始します。";
			// 
			// 現局面から対局ToolStripMenuItem
			// 
			this.現局面から対局ToolStripMenuItem.Name = "現局面から対局ToolStripMenuItem";
			this.現局面から対局ToolStripMenuItem.Size = new System.Drawing.Size(250, 32);
			this.現局面から対局ToolStripMenuItem.Tag = "OpenNormalGameDialog_Current";
			this.現局面から対局ToolStripMenuItem.Text = "現局面から対局";
			this.現局面から対局ToolStripMenuItem.ToolTipText = "現局面から対局を開始します。";
			// 
			// analyzeToolStripButton
			// 
			this.analyzeToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.analyzeToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.analyzeToolStripButton.Name = "analyzeToolStripButton";
			this.analyzeToolStripButton.Size = new System.Drawing.Size(54, 32);
			this.analyzeToolStripButton.Tag = "OpenAnalyzeDialog";
			this.analyzeToolStripButton.Text = "検討";
			this.analyzeToolStripButton.ToolTipText = "検討を開始します。";
			// 
			// toolStripButton1
			// 
			this.toolStripButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.toolStripButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButton1.Name = "toolStripButton1";
			this.toolStripButton1.Size = new System.Drawing.Size(54, 32);
			this.toolStripButton1.Tag = "OpenWatchDialog";
			this.toolStripButton1.Text = "観戦";
			this.toolStripButton1.ToolTipText = "対局の観戦を開始します。";
			// 
			// toolStripButton3
			// 
			this.toolStripButton3.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.toolStripButton3.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButton3.Name = "toolStripButton3";
			this.toolStripButton3.Size = new System.Drawing.Size(92, 32);
			this.toolStripButton3.Tag = "OpenLookbackDialog";
			this.toolStripButton3.Text = "棋譜解析";
			this.toolStripButton3.ToolTipText = "棋譜解析を開始します。";
			// 
			// inputToolStripButton
			// 
			this.inputToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.inputToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.inputToolStripButton.Name = "inputToolStripButton";
			this.inputToolStripButton.Size = new System.Drawing.Size(92, 32);
			this.inputToolStripButton.Tag = "OpenInputDialog";
			this.inputToolStripButton.Text = "棋譜入力";
			this.inputToolStripButton.ToolTipText = "棋譜入力モードを開始します。";
			// 
			// toolStripSeparator16
			// 
			this.toolStripSeparator16.Name = "toolStripSeparator16";
			this.toolStripSeparator16.Size = new System.Drawing.Size(6, 35);
			// 
			// resignToolStripButton
			// 
			this.resignToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.resignToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.resignToolStripButton.Margin = new System.Windows.Forms.Padding(0);
			this.resignToolStripButton.Name = "resignToolStripButton";
			this.resignToolStripButton.Size = new System.Drawing.Size(54, 35);
			this.resignToolStripButton.Tag = "Resign";
			this.resignToolStripButton.Text = "投了";
			this.resignToolStripButton.ToolTipText = "投了します。";
			// 
			// mulliganToolStripButton
			// 
			this.mulliganToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.mulliganToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.mulliganToolStripButton.Margin = new System.Windows.Forms.Padding(0);
			this.mulliganToolStripButton.Name = "mulliganToolStripButton";
			this.mulliganToolStripButton.Size = new System.Drawing.Size(73, 35);
			this.mulliganToolStripButton.Tag = "Mulligan";
			this.mulliganToolStripButton.Text = "待った";
			this.mulliganToolStripButton.ToolTipText = "待ったします。";
			// 
			// hurryupToolStripButton
			// 
			this.hurryupToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.hurryupToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.hurryupToolStripButton.Margin = new System.Windows.Forms.Padding(0);
			this.hurryupToolStripButton.Name = "hurryupToolStripButton";
			this.hurryupToolStripButton.Size = new System.Drawing.Size(92, 35);
			this.hurryupToolStripButton.Tag = "Immediate";
			this.hurryupToolStripButton.Text = "すぐ指す";
			this.hurryupToolStripButton.ToolTipText = "すぐに次の手を指させます。";
			// 
			// gameToolStripSeparator
			// 
			this.gameToolStripSeparator.Name = "gameToolStripSeparator";
			this.gameToolStripSeparator.Size = new System.Drawing.Size(6, 35);
			// 
			// moveGotoFirstToolStripButton
			// 
			this.moveGotoFirstToolStripButton.AutoToolTip = false;
			this.moveGotoFirstToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.moveGotoFirstToolStripButton.Image = global::WhaleWatcher.Properties.Resources.move_goto_first;
			this.moveGotoFirstToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.moveGotoFirstToolStripButton.Margin = new System.Windows.Forms.Padding(0);
			this.moveGotoFirstToolStripButton.Name = "moveGotoFirstToolStripButton";
			this.moveGotoFirstToolStripButton.Size = new System.Drawing.Size(29, 35);
			this.moveGotoFirstToolStripButton.Tag = "GotoFirstState";
			this.moveGotoFirstToolStripButton.Text = "toolStripButton1";
			// 
			// undoContinueToolStripButton
			// 
			this.undoContinueToolStripButton.AutoToolTip = false;
			this.undoContinueToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.undoContinueToolStripButton.Image = global::WhaleWatcher.Properties.Resources.move_undo_continue;
			this.undoContinueToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.undoContinueToolStripButton.Margin = new System.Windows.Forms.Padding(0);
			this.undoContinueToolStripButton.Name = "undoContinueToolStripButton";
			this.undoContinueToolStripButton.Size = new System.Drawing.Size(29, 35);
			this.undoContinueToolStripButton.Tag = "MoveUndoContinue";
			this.undoContinueToolStripButton.Text = "toolStripButton1";
			// 
			// undoToolStripButton
			// 
			this.undoToolStripButton.AutoToolTip = false;
			this.undoToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.undoToolStripButton.Image = global::WhaleWatcher.Properties.Resources.move_undo;
			this.undoToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.undoToolStripButton.Margin = new System.Windows.Forms.Padding(0);
			this.undoToolStripButton.Name = "undoToolStripButton";
			this.undoToolStripButton.Size = new System.Drawing.Size(29, 35);
			this.undoToolStripButton.Tag = "MoveUndo";
			this.undoToolStripButton.Text = "toolStripButton1";
			// 
			// pauseToolStripButton
			// 
			this.pauseToolStripButton.AutoToolTip = false;
			this.pauseToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.pauseToolStripButton.Image = global::WhaleWatcher.Properties.Resources.move_pause;
			this.pauseToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.pauseToolStripButton.Margin = new System.Windows.Forms.Padding(0);
			this.pauseToolStripButton.Name = "pauseToolStripButton";
			this.pauseToolStripButton.Size = new System.Drawing.Size(29, 35);
			this.pauseToolStripButton.Tag = "MoveStop";
			this.pauseToolStripButton.Text = "toolStripButton1";
			// 
			// redoToolStripButton
			// 
			this.redoToolStripButton.AutoToolTip = false;
			this.redoToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.redoToolStripButton.Image = global::WhaleWatcher.Properties.Resources.move_redo;
			this.redoToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.redoToolStripButton.Margin = new System.Windows.Forms.Padding(0);
			this.redoToolStripButton.Name = "redoToolStripButton";
			this.redoToolStripButton.Size = new System.Drawing.Size(29, 35);
			this.redoToolStripButton.Tag = "MoveRedo";
			this.redoToolStripButton.Text = "toolStripButton1";
			// 
			// redoContinueToolStripButton
			// 
			this.redoContinueToolStripButton.AutoToolTip = false;
			this.redoContinueToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.redoContinueToolStripButton.Image = global::WhaleWatcher.Properties.Resources.move_redo_continue;
			this.redoContinueToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.redoContinueToolStripButton.Margin = new System.Windows.Forms.Padding(0);
			this.redoContinueToolStripButton.Name = "redoContinueToolStripButton";
			this.redoContinueToolStripButton.Size = new System.Drawing.Size(29, 35);
			this.redoContinueToolStripButton.Tag = "MoveRedoContinue";
			this.redoContinueToolStripButton.Text = "toolStripButton1";
			// 
			// moveGotoLastToolStripButton
			// 
			this.moveGotoLastToolStripButton.AutoToolTip = false;
			this.moveGotoLastToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.moveGotoLastToolStripButton.Image = global::WhaleWatcher.Properties.Resources.move_goto_last;
			this.moveGotoLastToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.moveGotoLastToolStripButton.Margin = new System.Windows.Forms.Padding(0);
			this.moveGotoLastToolStripButton.Name = "moveGotoLastToolStripButton";
			this.moveGotoLastToolStripButton.Size = new System.Drawing.Size(29, 35);
			this.moveGotoLastToolStripButton.Tag = "GotoLastState";
			this.moveGotoLastToolStripButton.Text = "toolStripButton1";
			// 
			// toolStripSeparator13
			// 
			this.toolStripSeparator13.Name = "toolStripSeparator13";
			this.toolStripSeparator13.Size = new System.Drawing.Size(6, 35);
			// 
			// moveCountToolStripLabel
			// 
			this.moveCountToolStripLabel.Name = "moveCountToolStripLabel";
			this.moveCountToolStripLabel.Size = new System.Drawing.Size(92, 32);
			this.moveCountToolStripLabel.Text = "手数 100";
			// 
			// toolStripSeparator11
			// 
			this.toolStripSeparator11.Name = "toolStripSeparator11";
			this.toolStripSeparator11.Size = new System.Drawing.Size(6, 35);
			// 
			// stopToolStripButton
			// 
			this.stopToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("stopToolStripButton.Image")));
			this.stopToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.stopToolStripButton.Margin = new System.Windows.Forms.Padding(0);
			this.stopToolStripButton.Name = "stopToolStripButton";
			this.stopToolStripButton.Size = new System.Drawing.Size(74, 35);
			this.stopToolStripButton.Tag = "StopMode";
			this.stopToolStripButton.Text = "終了";
			this.stopToolStripButton.ToolTipText = "各モードを終了します。";
			// 
			// autoPlayToolStripButton
			// 
			this.autoPlayToolStripButton.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.autoPlayToolStripButton.CheckOnClick = true;
			this.autoPlayToolStripButton.Font = new System.Drawing.Font("メイリオ", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
			this.autoPlayToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("autoPlayToolStripButton.Image")));
			this.autoPlayToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.autoPlayToolStripButton.Margin = new System.Windows.Forms.Padding(0, 0, 4, 0);
			this.autoPlayToolStripButton.Name = "autoPlayToolStripButton";
			this.autoPlayToolStripButton.Size = new System.Drawing.Size(155, 35);
			this.autoPlayToolStripButton.Tag = "ToggleAutoPlay";
			this.autoPlayToolStripButton.Text = "変化を自動再生";
			this.autoPlayToolStripButton.ToolTipText = "変化を自動再生します。";
			// 
			// moveArrowToolStripButton
			// 
			this.moveArrowToolStripButton.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.moveArrowToolStripButton.CheckOnClick = true;
			this.moveArrowToolStripButton.Font = new System.Drawing.Font("メイリオ", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
			this.moveArrowToolStripButton.Image = global::WhaleWatcher.Properties.Resources.move_arrow;
			this.moveArrowToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.moveArrowToolStripButton.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.moveArrowToolStripButton.Name = "moveArrowToolStripButton";
			this.moveArrowToolStripButton.Size = new System.Drawing.Size(138, 35);
			this.moveArrowToolStripButton.Tag = "ToggleMoveArrow";
			this.moveArrowToolStripButton.Text = "候補手を表示";
			this.moveArrowToolStripButton.ToolTipText = "候補手を矢印で示すことを許可します。";
			// 
			// returnToMainToolStripButton
			// 
			this.returnToMainToolStripButton.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.returnToMainToolStripButton.Font = new System.Drawing.Font("メイリオ", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
			this.returnToMainToolStripButton.Image = global::WhaleWatcher.Properties.Resources.refresh_small;
			this.returnToMainToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.returnToMainToolStripButton.Margin = new System.Windows.Forms.Padding(0, 0, 4, 0);
			this.returnToMainToolStripButton.Name = "returnToMainToolStripButton";
			this.returnToMainToolStripButton.Size = new System.Drawing.Size(121, 35);
			this.returnToMainToolStripButton.Tag = "ReturnToMain";
			this.returnToMainToolStripButton.Text = "本譜に戻る";
			this.returnToMainToolStripButton.ToolTipText = "棋譜を本譜に戻します。";
			// 
			// studyingToolStripButton
			// 
			this.studyingToolStripButton.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.studyingToolStripButton.CheckOnClick = true;
			this.studyingToolStripButton.Font = new System.Drawing.Font("メイリオ", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
			this.studyingToolStripButton.Image = global::WhaleWatcher.Properties.Resources.information;
			this.studyingToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.studyingToolStripButton.Margin = new System.Windows.Forms.Padding(0, 0, 4, 0);
			this.studyingToolStripButton.Name = "studyingToolStripButton";
			this.studyingToolStripButton.Size = new System.Drawing.Size(121, 35);
			this.studyingToolStripButton.Tag = "ToggleStudying";
			this.studyingToolStripButton.Text = "変化を検討";
			this.studyingToolStripButton.ToolTipText = "変化の検討を行います。";
			// 
			// splitContainer1
			// 
			this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer1.Location = new System.Drawing.Point(5, 42);
			this.splitContainer1.Margin = new System.Windows.Forms.Padding(5, 6, 5, 6);
			this.splitContainer1.Name = "splitContainer1";
			this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// 
			// splitContainer1.Panel1
			// 
			this.splitContainer1.Panel1.Controls.Add(this.splitContainer2);
			// 
			// splitContainer1.Panel2
			// 
			this.splitContainer1.Panel2.Controls.Add(this.tabControl);
			this.splitContainer1.Size = new System.Drawing.Size(1571, 866);
			this.splitContainer1.SplitterDistance = 564;
			this.splitContainer1.SplitterWidth = 5;
			this.splitContainer1.TabIndex = 5;
			// 
			// splitContainer2
			// 
			this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer2.Location = new System.Drawing.Point(0, 0);
			this.splitContainer2.Margin = new System.Windows.Forms.Padding(5, 6, 5, 6);
			this.splitContainer2.Name = "splitContainer2";
			// 
			// splitContainer2.Panel1
			// 
			this.splitContainer2.Panel1.Controls.Add(this.glContainer);
			// 
			// splitContainer2.Panel2
			// 
			this.splitContainer2.Panel2.Controls.Add(this.splitContainer3);
			this.splitContainer2.Size = new System.Drawing.Size(1571, 564);
			this.splitContainer2.SplitterDistance = 1167;
			this.splitContainer2.SplitterWidth = 5;
			this.splitContainer2.TabIndex = 0;
			// 
			// glContainer
			// 
			this.glContainer.API = OpenTK.Windowing.Common.ContextAPI.OpenGL;
			this.glContainer.APIVersion = new System.Version(3, 3, 0, 0);
			this.glContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.glContainer.Flags = OpenTK.Windowing.Common.ContextFlags.Default;
			this.glContainer.IsEventDriven = true;
			this.glContainer.Location = new System.Drawing.Point(0, 0);
			this.glContainer.Margin = new System.Windows.Forms.Padding(0);
			this.glContainer.Name = "glContainer";
			this.glContainer.Profile = OpenTK.Windowing.Common.ContextProfile.Compatability;
			this.glContainer.ScreenHeight = 360;
			this.glContainer.ScreenSize = new System.Drawing.Size(640, 360);
			this.glContainer.ScreenWidth = 640;
			this.glContainer.Size = new System.Drawing.Size(1167, 564);
			this.glContainer.TabIndex = 0;
			// 
			// splitContainer3
			// 
			this.splitContainer3.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer3.Location = new System.Drawing.Point(0, 0);
			this.splitContainer3.Margin = new System.Windows.Forms.Padding(0);
			this.splitContainer3.Name = "splitContainer3";
			this.splitContainer3.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// 
			// splitContainer3.Panel1
			// 
			this.splitContainer3.Panel1.Controls.Add(this.kifuControl);
			// 
			// splitContainer3.Panel2
			// 
			this.splitContainer3.Panel2.Controls.Add(this.graphControl1);
			this.splitContainer3.Size = new System.Drawing.Size(399, 564);
			this.splitContainer3.SplitterDistance = 395;
			this.splitContainer3.SplitterWidth = 5;
			this.splitContainer3.TabIndex = 0;
			// 
			// kifuControl
			// 
			this.kifuControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.kifuControl.Location = new System.Drawing.Point(0, 0);
			this.kifuControl.Margin = new System.Windows.Forms.Padding(5, 6, 5, 6);
			this.kifuControl.Name = "kifuControl";
			this.kifuControl.Size = new System.Drawing.Size(399, 395);
			this.kifuControl.TabIndex = 0;
			// 
			// graphControl1
			// 
			this.graphControl1.BackColor = System.Drawing.SystemColors.Control;
			this.graphControl1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.graphControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.graphControl1.Location = new System.Drawing.Point(0, 0);
			this.graphControl1.Margin = new System.Windows.Forms.Padding(0);
			this.graphControl1.Name = "graphControl1";
			this.graphControl1.Size = new System.Drawing.Size(399, 164);
			this.graphControl1.TabIndex = 0;
			this.graphControl1.TextPadding = ((System.Drawing.PointF)(resources.GetObject("graphControl1.TextPadding")));
			// 
			// tabControl
			// 
			this.tabControl.Controls.Add(this.analyzePage);
			this.tabControl.Controls.Add(this.gamePage);
			this.tabControl.Controls.Add(this.commentPage);
			this.tabControl.Controls.Add(this.debugPage);
			this.tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControl.Location = new System.Drawing.Point(0, 0);
			this.tabControl.Margin = new System.Windows.Forms.Padding(0);
			this.tabControl.Name = "tabControl";
			this.tabControl.Padding = new System.Drawing.Point(0, 0);
			this.tabControl.SelectedIndex = 0;
			this.tabControl.Size = new System.Drawing.Size(1571, 297);
			this.tabControl.TabIndex = 0;
			// 
			// gamePage
			// 
			this.gamePage.Controls.Add(this.infoControl1);
			this.gamePage.Location = new System.Drawing.Point(4, 34);
			this.gamePage.Margin = new System.Windows.Forms.Padding(0);
			this.gamePage.Name = "gamePage";
			this.gamePage.Size = new System.Drawing.Size(1563, 259);
			this.gamePage.TabIndex = 0;
			this.gamePage.Text = "対局";
			this.gamePage.UseVisualStyleBackColor = true;
			// 
			// infoControl1
			// 
			this.infoControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.infoControl1.Location = new System.Drawing.Point(0, 0);
			this.infoControl1.Margin = new System.Windows.Forms.Padding(4, 6, 4, 6);
			this.infoControl1.Name = "infoControl1";
			this.infoControl1.Size = new System.Drawing.Size(1563, 259);
			this.infoControl1.TabIndex = 0;
			// 
			// analyzePage
			// 
			this.analyzePage.BackColor = System.Drawing.SystemColors.Control;
			this.analyzePage.Controls.Add(this.analyzeControl1);
			this.analyzePage.Location = new System.Drawing.Point(4, 34);
			this.analyzePage.Margin = new System.Windows.Forms.Padding(0);
			this.analyzePage.Name = "analyzePage";
			this.analyzePage.Size = new System.Drawing.Size(1563, 259);
			this.analyzePage.TabIndex = 1;
			this.analyzePage.Text = "検討";
			// 
			// analyzeControl1
			// 
			this.analyzeControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.analyzeControl1.Font = new System.Drawing.Font("Meiryo UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
			this.analyzeControl1.Location = new System.Drawing.Point(0, 0);
			this.analyzeControl1.Margin = new System.Windows.Forms.Padding(5, 6, 5, 6);
			this.analyzeControl1.Name = "analyzeControl1";
			this.analyzeControl1.Size = new System.Drawing.Size(1563, 259);
			this.analyzeControl1.TabIndex = 0;
			// 
			// commentPage
			// 
			this.commentPage.Controls.Add(this.commentControl1);
			this.commentPage.Location = new System.Drawing.Point(4, 34);
			this.commentPage.Margin = new System.Windows.Forms.Padding(0);
			this.commentPage.Name = "commentPage";
			this.commentPage.Size = new System.Drawing.Size(1563, 259);
			this.commentPage.TabIndex = 2;
			this.commentPage.Text = "コメント";
			this.commentPage.UseVisualStyleBackColor = true;
			// 
			// commentControl1
			// 
			this.commentControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.commentControl1.Location = new System.Drawing.Point(0, 0);
			this.commentControl1.Margin = new System.Windows.Forms.Padding(6, 6, 6, 6);
			this.commentControl1.Name = "commentControl1";
			this.commentControl1.Size = new System.Drawing.Size(1563, 259);
			this.commentControl1.TabIndex = 0;
			// 
			// debugPage
			// 
			this.debugPage.Controls.Add(this.debugControl);
			this.debugPage.Location = new System.Drawing.Point(4, 34);
			this.debugPage.Margin = new System.Windows.Forms.Padding(0);
			this.debugPage.Name = "debugPage";
			this.debugPage.Size = new System.Drawing.Size(1563, 259);
			this.debugPage.TabIndex = 3;
			this.debugPage.Text = "デバッグログ";
			this.debugPage.UseVisualStyleBackColor = true;
			// 
			// debugControl
			// 
			this.debugControl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.debugControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.debugControl.Location = new System.Drawing.Point(0, 0);
			this.debugControl.Margin = new System.Windows.Forms.Padding(0);
			this.debugControl.Name = "debugControl";
			this.debugControl.Size = new System.Drawing.Size(1563, 259);
			this.debugControl.TabIndex = 0;
			// 
			// MainForm
			// 
			this.AllowDrop = true;
			this.AutoScaleDimensions = new System.Drawing.SizeF(120F, 120F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoSize = true;
			this.ClientSize = new System.Drawing.Size(1581, 951);
			this.Controls.Add(this.tableLayoutPanel1);
			this.Controls.Add(this.mainMenuStrip);
			this.Font = new System.Drawing.Font("Meiryo UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
			this.KeyPreview = true;
			this.MainMenuStrip = this.mainMenuStrip;
			this.Margin = new System.Windows.Forms.Padding(5, 6, 5, 6);
			this.Name = "MainForm";
			this.Text = "WhaleWatcher";
			this.mainMenuStrip.ResumeLayout(false);
			this.mainMenuStrip.PerformLayout();
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.iconMenuToolStrip.ResumeLayout(false);
			this.iconMenuToolStrip.PerformLayout();
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
			this.splitContainer1.ResumeLayout(false);
			this.splitContainer2.Panel1.ResumeLayout(false);
			this.splitContainer2.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).EndInit();
			this.splitContainer2.ResumeLayout(false);
			this.splitContainer3.Panel1.ResumeLayout(false);
			this.splitContainer3.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainer3)).EndInit();
			this.splitContainer3.ResumeLayout(false);
			this.tabControl.ResumeLayout(false);
			this.gamePage.ResumeLayout(false);
			this.analyzePage.ResumeLayout(false);
			this.commentPage.ResumeLayout(false);
			this.debugPage.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// Designer-created controls, all assigned in InitializeComponent. The null! initializers
		/// only satisfy nullable analysis until the constructor's first call fills them.
		/// </summary>
		private Ragnarok.Forms.Controls.MenuStripEx mainMenuStrip = null!;
		private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem = null!;
		private System.Windows.Forms.ToolStripMenuItem openToolStripMenuItem = null!;
		private System.Windows.Forms.ToolStripMenuItem saveToolStripMenuItem = null!;
		private System.Windows.Forms.ToolStripMenuItem saveAsToolStripMenuItem = null!;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1 = null!;
		private System.Windows.Forms.ToolStripMenuItem closeToolStripMenuItem = null!;
		private System.Windows.Forms.ToolStripMenuItem 編集EToolStripMenuItem = null!;
		private System.Windows.Forms.ToolStripMenuItem copyKifuAsKifToolStripMenuItem = null!;
		private System.Windows.Forms.ToolStripMenuItem copyKifuToolStripMenuItem = null!;
		private System.Windows.Forms.ToolStripMenuItem cSA形式ToolStripMenuItem = null!;
		private System.Windows.Forms.ToolStripMenuItem kIF形式ToolStripMenuItem = null!;
		private System.Windows.Forms.ToolStripMenuItem kI2形式ToolStripMenuItem = null!;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2 = null!;
		private System.Windows.Forms.ToolStripMenuItem copyBoardAsKifToolStripMenuItem = null!;
		private System.Windows.Forms.ToolStripMenuItem copyBoardToolStripMenuItem = null!;
		private System.Windows.Forms.ToolStripMenuItem cSA形式ToolStripMenuItem1 = null!;
		private System.Windows.Forms.ToolStripMenuItem kIFKI2形式ToolStripMenuItem = null!;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator3 = null!;
		private System.Windows.Forms.ToolStripMenuItem pasteKifuToolStripMenuItem = null!;
		private System.Windows.Forms.ToolStripMenuItem 対局ToolStripMenuItem = null!;
		private System.Windows.Forms.ToolStripMenuItem normalGameCurrentToolStripMenuItem = null!;
		private System.Windows.Forms.ToolStripMenuItem csaGameToolStripMenuItem = null!;
		private System.Windows.Forms.ToolStripMenuItem floodgateGameToolStripMenuItem = null!;
		private System.Windows.Forms.ToolStripMenuItem analyzeToolStripMenuItem = null!;
		private System.Windows.Forms.ToolStripMenuItem 局面編集BToolStripMenuItem = null!;
		private System.Windows.Forms.ToolStripMenuItem startEditModeToolStripMenuItem = null!;
		private System.Windows.Forms.ToolStripMenuItem stopEditModeToolStripMenuItem = null!;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator5 = null!;
		private System.Windows.Forms.ToolStripMenuItem setNoHandicapBoardToolStripMenuItem = null!;
		private System.Windows.Forms.ToolStripMenuItem setProblemBoardToolStripMenuItem = null!;
		private System.Windows.Forms.ToolStripMenuItem flipBoardPiecesToolStripMenuItem = null!;
		private System.Windows.Forms.ToolStripMenuItem flipTurnToolStripMenuItem = null!;
		private System.Windows.Forms.ToolStripMenuItem settingToolStripMenuItem = null!;
		private System.Windows.Forms.ToolStripMenuItem engineListToolStripMenuItem = null!;
		private System.Windows.Forms.ToolStripMenuItem settingDialogToolStripMenuItem = null!;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator6 = null!;
		private System.Windows.Forms.ToolStripMenuItem settingEvaluationToolStripMenuItem = null!;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1 = null!;
		private Ragnarok.Forms.Controls.ToolStripEx iconMenuToolStrip = null!;
		private System.Windows.Forms.ToolStripMenuItem 表示VToolStripMenuItem = null!;
		private System.Windows.Forms.ToolStripMenuItem 盤面反転TToolStripMenuItem = null!;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator9 = null!;
		private System.Windows.Forms.ToolStripMenuItem visibleEvaluationToolStripMenuItem = null!;
		private System.Windows.Forms.ToolStripButton resignToolStripButton = null!;
		private System.Windows.Forms.ToolStripButton mulliganToolStripButton = null!;
		private System.Windows.Forms.ToolStripButton hurryupToolStripButton = null!;
		private System.Windows.Forms.ToolStripButton moveArrowToolStripButton = null!;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator11 = null!;
		private System.Windows.Forms.ToolStripButton moveGotoFirstToolStripButton = null!;
		private System.Windows.Forms.ToolStripButton undoContinueToolStripButton = null!;
		private System.Windows.Forms.ToolStripButton undoToolStripButton = null!;
		private System.Windows.Forms.ToolStripButton pauseToolStripButton = null!;
		private System.Windows.Forms.ToolStripButton redoToolStripButton = null!;
		private System.Windows.Forms.ToolStripButton redoContinueToolStripButton = null!;
		private System.Windows.Forms.ToolStripButton moveGotoLastToolStripButton = null!;
		private System.Windows.Forms.ToolStripMenuItem 継ぎ盤を開くBToolStripMenuItem = null!;
		private System.Windows.Forms.ToolStripButton analyzeToolStripButton = null!;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator13 = null!;
		private System.Windows.Forms.ToolStripLabel moveCountToolStripLabel = null!;
		private System.Windows.Forms.ToolStripMenuItem normalGameToolStripMenuItem = null!;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator14 = null!;
		private System.Windows.Forms.ToolStripMenuItem 観戦WToolStripMenuItem = null!;
		private System.Windows.Forms.ToolStripMenuItem ヘルプHToolStripMenuItem = null!;
		private System.Windows.Forms.ToolStripMenuItem ログ表示LToolStripMenuItem = null!;
		private System.Windows.Forms.ToolStripMenuItem エラーログ表示EToolStripMenuItem = null!;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator4 = null!;
		private System.Windows.Forms.ToolStripMenuItem バージョン確認VToolStripMenuItem = null!;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator15 = null!;
		/// <summary>
		/// Hidden by BindMenuCommands, and OnModeChanged does not show it again.
		/// </summary>
		private System.Windows.Forms.ToolStripButton inputToolStripButton = null!;
		private System.Windows.Forms.ToolStripButton autoPlayToolStripButton = null!;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem1 = null!;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem3 = null!;
		private System.Windows.Forms.SplitContainer splitContainer1 = null!;
		private System.Windows.Forms.SplitContainer splitContainer2 = null!;
		private System.Windows.Forms.TabControl tabControl = null!;
		private System.Windows.Forms.TabPage gamePage = null!;
		private System.Windows.Forms.TabPage analyzePage = null!;
		private WhaleLibrary.View.InfoControl infoControl1 = null!;
		private System.Windows.Forms.TabPage commentPage = null!;
		private WhaleLibrary.View.AnalyzeControl analyzeControl1 = null!;
		private System.Windows.Forms.TabPage debugPage = null!;
		private WhaleLibrary.View.DebugControl debugControl = null!;
		private System.Windows.Forms.SplitContainer splitContainer3 = null!;
		private WhaleLibrary.View.GraphControl graphControl1 = null!;
		private WhaleLibrary.View.KifuControl kifuControl = null!;
		private WhaleLibrary.View.CommentControl commentControl1 = null!;
		/// <summary>
		/// Shown and hidden together with the resign, mulligan and hurry-up buttons in
		/// OnModeChanged.
		/// </summary>
		private System.Windows.Forms.ToolStripSeparator gameToolStripSeparator = null!;
		private System.Windows.Forms.ToolStripButton studyingToolStripButton = null!;
		private System.Windows.Forms.ToolStripMenuItem iscToolStripMenuItem = null!;
		private System.Windows.Forms.ToolStripMenuItem awsLaunchToolStripMenuItem = null!;
		private System.Windows.Forms.ToolStripMenuItem awsTerminateToolStripMenuItem = null!;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator10 = null!;
		/// <summary>
		/// The right-aligned status item on the main menu. BindMenuCommands hides it.
		/// </summary>
		private System.Windows.Forms.ToolStripMenuItem awsToolStripMenuItem = null!;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem2 = null!;
		private System.Windows.Forms.ToolStripMenuItem デザイン設定を開くSToolStripMenuItem = null!;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator12 = null!;
		private System.Windows.Forms.ToolStripMenuItem 新規作成NToolStripMenuItem = null!;
		private System.Windows.Forms.ToolStripMenuItem awsInstanceTypeToolStripMenuItem = null!;
		private System.Windows.Forms.ToolStripMenuItem デザインファイルを読み込むOToolStripMenuItem = null!;
		private System.Windows.Forms.ToolStripMenuItem デザインファイルを保存SToolStripMenuItem = null!;
		private System.Windows.Forms.ToolStripButton toolStripButton3 = null!;
		private System.Windows.Forms.ToolStripDropDownButton gameToolStripDropDown = null!;
		private System.Windows.Forms.ToolStripMenuItem 指定局面から対局ToolStripMenuItem = null!;
		private System.Windows.Forms.ToolStripMenuItem 現局面から対局ToolStripMenuItem = null!;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator16 = null!;
		private System.Windows.Forms.ToolStripButton stopToolStripButton = null!;
		private System.Windows.Forms.ToolStripTextBox lastMoveToolStripTextBox = null!;
		private System.Windows.Forms.ToolStripMenuItem lastMoveToolStripMenuText = null!;
		private System.Windows.Forms.ToolStripMenuItem 棋譜を初期化IToolStripMenuItem = null!;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator7 = null!;
		/// <summary>
		/// Hosts every GL element. Its ScreenWidth and ScreenHeight of 640 and 360 are also used to
		/// map mouse positions for the design model.
		/// </summary>
		private WhaleLibrary.View.OpenGL.GLContainer glContainer = null!;
		private System.Windows.Forms.ToolStripMenuItem autoTerminateMinutesToolStripMenuItem = null!;
		private System.Windows.Forms.ToolStripButton returnToMainToolStripButton = null!;
		private System.Windows.Forms.ToolStripButton toolStripButton1 = null!;
	}
}
