/*
 * Holds the state the main window binds to: board view options, a busy counter that drives the
 * cursor and command re-evaluation, image choices persisted in the settings object, and evaluation
 * display flags. Most properties either keep their value through NotifyObject's GetValue/SetValue
 * or forward to settings. DependOn attributes declare which source properties each derived
 * property is computed from, including settings properties, because settings and the node tree are
 * registered as depend models. The static image lists are rebuilt from the data directory on every
 * access. Each image getter falls back to a built-in bitmap when the stored title matches no
 * entry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using WhaleLibrary.Core;
using WhaleLibrary.Model;
using WhaleLibrary.View.OpenGL;
using Ragnarok;
using Ragnarok.ObjectModel;
using Ragnarok.Forms;
using System.Drawing;
using System.Windows.Forms;

namespace WhaleLibrary.ViewModel
{
	using EditMode = WhaleLibrary.EditMode;

	/// <summary>
	/// アプリケーションのメインビューモデルです。
	/// </summary>
	public sealed class MainViewModel : NotifyObject
	{
		/// <summary>
		/// Title of the built-in image placed first in every image list. It is also the value
		/// written back to settings when a stored title is not found.
		/// </summary>
		public const string DefaultImageTitle = "default";

		/// <summary>
		/// Backing store for persisted display options; the forwarding properties read and write it
		/// directly.
		/// </summary>
		private readonly SettingsBase settings;

		public MainViewModel(SettingsBase settings, MoveNodeTree nodeTree)
		{
			this.settings = settings;
			this.NodeTree = nodeTree;
			this.EditMode = EditMode.Normal;
			this.ViewSide = Colour.Black;
			this.CanMakeMoveByGui = true;
			this.UseEvaluationElement1 = true;

			// Each change of IsBusy calls FormsUtil.InvalidateCommand so that bound commands are
			// re-evaluated.
			this.AddPropertyChangedHandler(nameof(IsBusy), (_, __) => FormsUtil.InvalidateCommand());

			// 依存モデルの設定
			this.AddDependModel(settings);
			this.AddDependModel(nodeTree);
		}

		// 基本プロパティ
		public MoveNodeTree NodeTree { get; private set; }
		public Colour ViewSide {
			get { return GetValue<Colour>(); }
			set { SetValue(value); }
		}
		public MovingPiece MovingPiece {
			get { return GetValue<MovingPiece>(); }
			set { SetValue(value); }
		}
		public EditMode EditMode {
			get { return GetValue<EditMode>(); }
			set { SetValue(value); }
		}
		public bool CanMakeMoveByGui {
			get { return GetValue<bool>(); }
			set { SetValue(value); }
		}
		/// <summary>
		/// A counter rather than a flag so that nested busy periods stack: two SetBusy(true) calls
		/// and one SetBusy(false) leave it at 1, still busy.
		/// </summary>
		public int BusyCount {
			get { return GetValue<int>(); }
			private set { SetValue(value); }
		}
		[DependOn(nameof(BusyCount))]
		public Cursor Cursor {
			get { return (BusyCount != 0) ? Cursors.WaitCursor : Cursors.Default; }
		}
		[DependOn(nameof(BusyCount))]
		public bool IsBusy
		{
			get { return (BusyCount > 0); }
		}
		/// <summary>
		/// Calls must be paired, because each true adds one and each false subtracts one with no
		/// clamping at zero. The update runs inside the LazyLock() scope.
		/// </summary>
		public void SetBusy(bool busy)
		{
			using (LazyLock()) {
				BusyCount += busy ? 1 : -1;
			}
		}

		#region 画像ファイル関連
		// 棋譜ファイルのパス
		public string RepresentFilePath {
			get { return GetValue<string>(); }
			set { SetValue(value); }
		}

		// 駒画像ファイル
		[DependOn(typeof(SettingsBase), nameof(SettingsBase.IM_PieceImageFileName))]
		public string PieceImageFileName {
			get { return settings.IM_PieceImageFileName; }
			set { settings.IM_PieceImageFileName = value; }
		}
		[DependOn(nameof(PieceImageFileName))]
		public Bitmap PieceImage {
			// Looks the title up in a freshly built list. If nothing matches, for example when the
			// file is gone or DataDir is null so the list is empty, it writes DefaultImageTitle
			// back into settings and returns the built-in bitmap. Reading this property can
			// therefore change settings.
			get {
				string title = this.PieceImageFileName;
				var data = PieceImageDataList.FirstOrDefault(e => e.Title == title);
				if (data == null) {
					this.PieceImageFileName = DefaultImageTitle;
					return GLShogiElement.DefaultPieceBitmap;
				}
				return data.Bitmap;
			}
		}

		// 盤面画像ファイル
		[DependOn(typeof(SettingsBase), nameof(SettingsBase.IM_BoardImageFileName))]
		public string BoardImageFileName
		{
			get { return settings.IM_BoardImageFileName; }
			set { settings.IM_BoardImageFileName = value; }
		}
		[DependOn(nameof(BoardImageFileName))]
		public Bitmap BoardImage
		{
			// Same lookup and fallback as PieceImage, against the board image list.
			get {
				string title = this.BoardImageFileName;
				var data = BoardImageDataList.FirstOrDefault(e => e.Title == title);
				if (data == null) {
					this.BoardImageFileName = DefaultImageTitle;
					return GLShogiElement.DefaultBoardBitmap;
				}
				return data.Bitmap;
			}
		}

		// 駒台画像ファイル
		[DependOn(typeof(SettingsBase), nameof(SettingsBase.IM_PieceBoxImageFileName))]
		public string PieceBoxImageFileName
		{
			get { return settings.IM_PieceBoxImageFileName; }
			set { settings.IM_PieceBoxImageFileName = value; }
		}
		[DependOn(nameof(PieceBoxImageFileName))]
		public Bitmap PieceBoxImage
		{
			// Same lookup and fallback as PieceImage, against the piece box image list.
			get {
				string title = this.PieceBoxImageFileName;
				var data = PieceBoxImageDataList.FirstOrDefault(e => e.Title == title);
				if (data == null) {
					this.PieceBoxImageFileName = DefaultImageTitle;
					return GLShogiElement.DefaultPieceBoxBitmap;
				}
				return data.Bitmap;
			}
		}

		// 盤面画像の透過度
		[DependOn(typeof(SettingsBase), nameof(SettingsBase.IM_BoardOpacity))]
		public double BoardOpacity
		{
			get { return settings.IM_BoardOpacity; }
			// The value is passed through MathUtil.Between with bounds 0 and 1 before being
			// stored.
			set { settings.IM_BoardOpacity = Ragnarok.MathEx.MathUtil.Between(0, 1, value); }
		}
		[DependOn(nameof(BoardOpacity))]
		public decimal BoardOpacityDecimal
		{
			// Percent view of the opacity for numeric input: 0.35 reads as 35, and setting 42
			// stores 0.42, which is then bounded by BoardOpacity's setter.
			get { return (decimal)(BoardOpacity * 100); }
			set { BoardOpacity = Convert.ToDouble(value / 100.0m); }
		}

		// 末端変化の枠線透過度
		public double VariationBorderOpacity {
			get { return GetValue<double>(); }
			set { SetValue(value); }
		}

		/// <summary>
		/// Each access builds a new collection and rescans the folder, so a held reference does not
		/// pick up later file changes.
		/// </summary>
		public static NotifyCollection<ImageData> PieceImageDataList {
			get { return CreateImageList("Piece", GLShogiElement.DefaultPieceBitmap); }
		}
		public static NotifyCollection<ImageData> BoardImageDataList
		{
			get { return CreateImageList("Board", GLShogiElement.DefaultBoardBitmap); }
		}
		public static NotifyCollection<ImageData> PieceBoxImageDataList
		{
			get { return CreateImageList("PieceBox", GLShogiElement.DefaultPieceBoxBitmap); }
		}
		private static NotifyCollection<ImageData> CreateImageList(string typeDir, Bitmap defaultImage)
		{
			// Without a data directory the list is empty, without even the default entry, so the
			// image getters fall back to their built-in bitmaps.
			if (TheWhale.DataDir == null) {
				return new NotifyCollection<ImageData>();
			}
			var defaultData = new ImageData(DefaultImageTitle, defaultImage, false);
			var loadedImages = LoadImageList(typeDir);
			var col = new NotifyCollection<ImageData>();
			// The default entry comes first, followed by the loaded files in enumeration order.
			col.Add(defaultData);
			loadedImages.ForEach(e => col.Add(e));
			return col;
		}
		private static List<ImageData> LoadImageList(string typeDir)
		{
			// 指定ディレクトリから画像ファイルを取得して返す
			var dataDir = new Uri(TheWhale.DataDir, "Image/" + typeDir);
			// A missing folder makes EnumerateFiles throw DirectoryNotFoundException. Files for
			// which LoadImageData returns null are dropped.
			return Directory.EnumerateFiles(dataDir.LocalPath, "*")
				.Where(e => IsImageFile(e))
				.Select(e => ImageData.LoadImageData(e))
				.Where(e => e != null)
				.ToList();
		}
		private static bool IsImageFile(string path)
		{
			// Only .bmp, .jpg and .png pass, case-insensitively; .jpeg and every other extension
			// are rejected.
			if (string.IsNullOrEmpty(path)) {
				return false;
			}
			string ext = Path.GetExtension(path);
			return ext.Equals(".bmp", StringComparison.InvariantCultureIgnoreCase)
				|| ext.Equals(".jpg", StringComparison.InvariantCultureIgnoreCase)
				|| ext.Equals(".png", StringComparison.InvariantCultureIgnoreCase);
		}
		#endregion

		#region 思考情報表示関連

		// 原点のエンジン評価値
		public Score EvaluationScore1 {
			get { return GetValue<Score>(); }
			set { SetValue(value); }
		}
		// 末端のエンジン評価値
		public Score EvaluationScore2 {
			get { return GetValue<Score>(); }
			set { SetValue(value); }
		}
		// 末端変化の評価値
		public Score VariationScore1 {
			get { return GetValue<Score>(); }
			set { SetValue(value); }
		}

		// 原点に表示する評価値
		// 末端変化の評価値を返す
		[DependOn(nameof(EvaluationScore1))]
		[DependOn(nameof(VariationScore1))]
		public Score DisplayScore1
		{
			// The variation score takes precedence when it is set; otherwise the engine score at
			// the origin is shown.
			get { return this.VariationScore1 ?? this.EvaluationScore1; }
		}
		[DependOn(nameof(EvaluationScore2))]
		public Score DisplayScore2
		{
			get { return this.EvaluationScore2; }
		}

		// 評価値の表示設定
		[DependOn(typeof(SettingsBase), nameof(SettingsBase.AS_UseEvaluation))]
		public bool UseEvaluation {
			get { return settings.AS_UseEvaluation; }
			set { settings.AS_UseEvaluation = value; }
		}
		public bool UseEvaluationElement1 {
			get { return GetValue<bool>(); }
			set { SetValue(value); }
		}
		[DependOn(nameof(UseEvaluation))]
		[DependOn(nameof(UseEvaluationElement1))]
		public bool IsVisibleEvaluationElement1
		{
			// The element is visible only when both the global setting and the per-element flag
			// are true.
			get { return (this.UseEvaluation && this.UseEvaluationElement1); }
		}
		public bool UseEvaluationElement2 {
			get { return GetValue<bool>(); }
			set { SetValue(value); }
		}
		[DependOn(nameof(UseEvaluation))]
		[DependOn(nameof(UseEvaluationElement2))]
		public bool IsVisibleEvaluationElement2
		{
			get { return (this.UseEvaluation && this.UseEvaluationElement2); }
		}

		// 評価値の文字表示フラグ
		[DependOn(typeof(SettingsBase), nameof(SettingsBase.AS_IsShowEvaluationValue1))]
		public bool IsShowEvaluationValue1 {
			get { return settings.AS_IsShowEvaluationValue1; }
			set { settings.AS_IsShowEvaluationValue1 = value; }
		}
		// 数値を全角表示する
		[DependOn(typeof(SettingsBase), nameof(SettingsBase.AS_IsValueFullWidth1))]
		public bool IsValueFullWidth1
		{
			get { return settings.AS_IsValueFullWidth1; }
			set { settings.AS_IsValueFullWidth1 = value; }
		}
		[DependOn(typeof(SettingsBase), nameof(SettingsBase.AS_IsValueFullWidth2))]
		public bool IsValueFullWidth2
		{
			get { return settings.AS_IsValueFullWidth2; }
			set { settings.AS_IsValueFullWidth2 = value; }
		}

		// 表示に使用する画像
		[DependOn(typeof(SettingsBase), nameof(SettingsBase.AS_EvaluationImageSetTitle1))]
		public string EvaluationImageSetTitle1 {
			get { return settings.AS_EvaluationImageSetTitle1; }
			set { settings.AS_EvaluationImageSetTitle1 = value; }
		}
		[DependOn(typeof(SettingsBase), nameof(SettingsBase.AS_IsShowEvaluationValue2))]
		public bool IsShowEvaluationValue2 {
			get { return settings.AS_IsShowEvaluationValue2; }
			set { settings.AS_IsShowEvaluationValue2 = value; }
		}
		[DependOn(typeof(SettingsBase), nameof(SettingsBase.AS_EvaluationImageSetTitle2))]
		public string EvaluationImageSetTitle2 {
			get { return settings.AS_EvaluationImageSetTitle2; }
			set { settings.AS_EvaluationImageSetTitle2 = value; }
		}

		#endregion
	}
}
