using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Ragnarok;
using Ragnarok.Forms;
using Ragnarok.Forms.Utility;
using Ragnarok.OpenGL;
using Ragnarok.Utility;
using Ragnarok.Xaml;
using WhaleLibrary.Core;
using WhaleLibrary.Effect;
using WhaleLibrary.Model;
using WhaleLibrary.View;
using WhaleLibrary.View.OpenGL;
using WhaleLibrary.ViewModel;

namespace WhaleLibrary
{
	/// <summary>
	/// 大クジラ側のアプリ初期値処理を実装している。
	/// CA1724:型名が名前空間 “XXX” 内の別の型と競合しています
	///		→ 仕様です
	/// </summary>
	public static class TheWhale
	{

		/// <summary>
		/// 静的な初期値代入
		/// IDesignModeが落ちデザイナを表示できなくなる事故が多発するため、
		/// 静的初期化クラスは作らない事。
		/// </summary>
		public static void Initialize(SettingsBase settings, EngineSettingsBase engineSettings)
		{
			// XamlによるDataBinding有効化
			var dummy = new CalcExtension();


			// ******** 初期化処理 ********

			// システム初期化。
			ShogiInitializer.Initialize();

			// 設定ファイル
			TheWhale.Settings = settings;

			// フレームタイマー
			TheWhale.FrameTimer = new FrameTimer(60);

			// エンジン一覧
			TheWhale.EngineListModel = new EngineListModel(engineSettings);

			// Soundまわりのmixer作成
			TheWhale.SoundManager = new SoundManager(settings);

			// Time管理用
			TheWhale.TimeManager = new TimeManager();

			// ゲーム木。
			TheWhale.NodeTree = new MoveNodeTree();
			// 自動再生管理部
			TheWhale.AutoPlayManager = new AutoPlayManager(settings);
			// ゲーム進行の管理部
			TheWhale.GameModel = new GameModel();

			// 棋譜ヘッダと設定のバインドを行う
			TheWhale.NodeTree.Header.Bind(settings);

			// メイン画面
			TheWhale.MainViewModel = new MainViewModel(settings, NodeTree);

			// Analyze用ViewModel作成
			TheWhale.AnalyzeViewModel = new AnalyzeViewModel(settings);

			// Score Analyze
			TheWhale.ScoreGraphViewModel = new ScoreGraphViewModel(settings);

			// MoveArrow
			TheWhale.MoveArrowViewModel = new MoveArrowViewModel(settings);

			// DebugView
			TheWhale.DebugViewModel = new DebugViewModel();


			// 指し手のイベントを購読する
			TheWhale.NodeTree.CurrNodeChanged += new EventHandler<MakeMoveEventArgs>(OnBoardChanged);

			// ゲームシーンのタイマー起動
			TheWhale.FrameTimer.Start();
		}

		/// <summary>
		/// 終了時に実行する処理
		/// </summary>
		public static void Uninitialize()
		{
			if (TheWhale.FrameTimer != null)
				TheWhale.FrameTimer.Stop();

			// Call this only after Initialize, because AutoPlayManager is disposed without a null
			// check, unlike FrameTimer.
			TheWhale.AutoPlayManager.Dispose();
		}


		/// <summary>ディレクトリ:実行ファイル</summary>
		public static Uri AsmDir { get { return new Uri(new Uri(Assembly.GetExecutingAssembly().Location), "xxx"); } }
		/// <summary>ディレクトリ:Data</summary>
		public static Uri DataDir { get { return new Uri(new Uri(Assembly.GetExecutingAssembly().Location), "Data/xxx"); } }

		/// <summary>
		/// アイコン
		/// </summary>
		public static Icon AppIcon
		{
			// Initialize does not set this, so the host assigns it.
			get;
			set;
		}

		/// <summary>
		/// 個人設定
		/// </summary>
		public static SettingsBase Settings { get; private set; }

		/// <summary>
		/// エンジン設定
		/// </summary>
		public static EngineListModel EngineListModel { get; private set; }

		/// <summary>
		/// ゲーム木
		/// </summary>
		public static MoveNodeTree NodeTree { get; private set; }

		/// <summary>
		/// エフェクトの制御する
		/// </summary>
		public static EffectManager EffectManager { get; set; }

		/// <summary>
		/// 自動再生用タイマー
		/// </summary>
		public static AutoPlayManager AutoPlayManager { get; private set; }

		/// <summary>
		/// 時間の管理部
		/// </summary>
		public static TimeManager TimeManager { get; private set; }

		/// <summary>
		/// サウンドのマネージャ
		/// </summary>
		public static SoundManager SoundManager { get; private set; }

		/// <summary>
		/// ゲーム用のタイマー
		/// </summary>
		public static FrameTimer FrameTimer { get; private set; }

		/// <summary>
		/// ゲーム進行の管理部
		/// </summary>
		public static GameModel GameModel { get; private set; }

		/// <summary>
		/// メイン画面モデル
		/// </summary>
		public static MainViewModel MainViewModel { get; private set; }

		/// <summary>
		/// 解析画面モデル
		/// </summary>
		public static AnalyzeViewModel AnalyzeViewModel { get; private set; }

		/// <summary>
		/// 評価値モデル
		/// </summary>
		public static ScoreGraphViewModel ScoreGraphViewModel { get; private set; }

		/// <summary>
		/// 指し手のモデルViewModel
		/// </summary>
		public static MoveArrowViewModel MoveArrowViewModel { get; private set; }

		/// <summary>
		/// デバッグViewのデータとロジック
		/// </summary>
		public static DebugViewModel DebugViewModel { get; private set; }

		/// <summary>
		/// メイン画面への参照。
		/// 開発者は、する必要がある時だけ使うこと。
		/// </summary>
		public static Form MainWindow { get; set; }

		/// <summary>
		/// 描画要素への参照
		/// </summary>
		public static GLShogiElement ShogiElement { get; set; }

		/// <summary>
		/// スレッド動作中に、コンテキスト設定を奪われた際に
		/// 前のコンテキストを復元するために保存しておくもの
		/// </summary>
		public static OpenTK.Windowing.Common.IGraphicsContext CurrentContext { get; set; }

		/// <summary>
		/// 指し手が生じた場合のListener
		/// </summary>
		private static void OnBoardChanged(object sender, MakeMoveEventArgs e)
		{
			// This cast assumes a MoveNodeTree raised the event. Sound plays only for forward,
			// real moves; undo steps, events with a null Move and special moves such as resign are
			// skipped.
			var nodeTree = (MoveNodeTree)sender;

			// SE再生
			if (!e.IsUndo && e.Move != null && !e.Move.IsSpecialMove && TheWhale.SoundManager != null)
			{
				// 1手進めた分を戻す
				Board board = nodeTree.Board.Clone(true);
				// The tree's board already includes the move. Undoing one step on a clone gives
				// the position before it, which the literal conversion needs, and leaves the shown
				// board untouched.
				board.Undo();

				// 局面から棋譜文字列を生成
				var literal = board.ConvertLiteralFromMove(e.Move, false);

				// SE再生
				if (literal != null && literal.Validate())
					TheWhale.SoundManager.PlayMoveSE(literal);
			}
		}

		/// <summary>
		/// openGLの情報をファイル出力する
		/// </summary>
		public static void OutOpenGLInfo(string path)
		{
			// GLまわりの情報取得

			try
			{
				// Gathering the info and writing the file are both inside the try. Any failure is
				// only logged, so the caller is never told.
				var openGLInfo = Misc.ShowAnalyze();
				System.IO.File.WriteAllText(path, openGLInfo);
			}
			catch (Exception ex)
			{
				Log.ErrorException(ex, path + "の出力に失敗しました＞＜");
			}
		}

		/// <summary>
		/// エラーメッセージを表示する
		/// </summary>
		public static void ShowError(Exception ex, string message)
		{
			// 呼び出し先が別スレッドでも動くように
			FormsUtil.UIProcess(() =>
			{
				// Without an exception this falls back to the message-only overload, which queues
				// one more UIProcess call.
				if (ex != null)
					DialogUtil.ShowError(TheWhale.MainWindow, ex, message);
				else
					ShowError(message);
			});
		}
		/// <summary>
		/// エラーメッセージを表示する
		/// </summary>
		public static void ShowError(string message)
		{
			// 呼び出し先が別スレッドでも動くように
			FormsUtil.UIProcess(() => DialogUtil.ShowError(MainWindow, message));
		}

		/// <summary>
		/// メッセージを表示
		/// </summary>
		public static void ShowMessage(string message, string title)
        {
			// 呼び出し先が別スレッドでも動くように
			FormsUtil.UIProcess(() => DialogUtil.Show(MainWindow, message, title, MessageBoxButtons.OK));
		}

	}
}
