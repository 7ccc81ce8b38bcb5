/*
 * Declares the user settings as typed properties, each a thin wrapper that reads and writes one
 * value under a string key through the base class's GetValue/SetValue. The key is a separate
 * literal that matches the property name, so renaming one without the other makes the property
 * read and write a different stored entry. DefaultValue attributes declare each default. Prefixes
 * group related keys, though some keys sit in a region whose name differs from their prefix.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using Ragnarok.Forms.Utility;
using WhaleLibrary.Effect;
using WhaleLibrary.Model;
using WhaleLibrary.ViewModel;

namespace WhaleLibrary
{
	/// <summary>
	/// Settings.csの独自定義記述部
	/// </summary>
	[Serializable]
	public class SettingsBase : FormsSettingsBase
	{
		// ************************************************************
		// プロパティ定義

		/******・・・ プロパティ設定クイックスタート ・・・*********************

  		 内容に応じてGetValue/SetValueのジェネリックを指定してすぐに使えます。
		 以後そのキーで設定を扱えるように、プロパティ名をキー名と揃えるとよいでしょう。

		 プロパティ名は、プロパティグループ名(アンダースコア終わり)+説明文とかだと

		 よいのではないでしょうかね。

 		****************************************************・・・ Developer Note ***/

		#region Auto_Start

		[DefaultValue("先手")]
		public string AS_BlackPlayerName
		{
			// Same pattern for every property below: the getter and the setter each repeat the key
			// literal, so both must be edited together.
			get { return GetValue<string>("AS_BlackPlayerName"); }
			set { SetValue("AS_BlackPlayerName", value); }
		}

		[DefaultValue("後手")]
		public string AS_WhitePlayerName
		{
			get { return GetValue<string>("AS_WhitePlayerName"); }
			set { SetValue("AS_WhitePlayerName", value); }
		}

		/// <summary>
		/// 評価値描画を使用する
		/// </summary>
		[DefaultValue(true)]
		public bool AS_UseEvaluation
		{
			get { return GetValue<bool>("AS_UseEvaluation"); }
			set { SetValue("AS_UseEvaluation", value); }
		}

		[DefaultValue(true)]
		public bool AS_IsShowEvaluationValue1
		{
			// The keys ending in 1 and 2 form two parallel sets (show value, full width, image set
			// title) with identical defaults; changing one set's keys or defaults does not affect
			// the other.
			get { return GetValue<bool>("AS_IsShowEvaluationValue1"); }
			set { SetValue("AS_IsShowEvaluationValue1", value); }
		}

		[DefaultValue(false)]
		public bool AS_IsValueFullWidth1
		{
			get { return GetValue<bool>("AS_IsValueFullWidth1"); }
			set { SetValue("AS_IsValueFullWidth1", value); }
		}

		[DefaultValue("大合神クジラちゃん")]
		public string AS_EvaluationImageSetTitle1
		{
			get { return GetValue<string>("AS_EvaluationImageSetTitle1"); }
			set { SetValue("AS_EvaluationImageSetTitle1", value); }
		}



		[DefaultValue(true)]
		public bool AS_IsShowEvaluationValue2
		{
			get { return GetValue<bool>("AS_IsShowEvaluationValue2"); }
			set { SetValue("AS_IsShowEvaluationValue2", value); }
		}

		[DefaultValue(false)]
		public bool AS_IsValueFullWidth2
		{
			get { return GetValue<bool>("AS_IsValueFullWidth2"); }
			set { SetValue("AS_IsValueFullWidth2", value); }
		}

		[DefaultValue("大合神クジラちゃん")]
		public string AS_EvaluationImageSetTitle2
		{
			get { return GetValue<string>("AS_EvaluationImageSetTitle2"); }
			set { SetValue("AS_EvaluationImageSetTitle2", value); }
		}


		/// <summary>
		/// 棋譜を読み込んだ後、最後の局面を表示する。
		/// falseにすると1手目が表示される。
		/// </summary>
		[DefaultValue(true)]
		public bool KI_ShowLastBoardAfterLoadingKifu
		{
			// This key has the KI_ prefix but sits in the Auto_Start region, so searching by
			// region alone misses it.
			get { return GetValue<bool>("KI_ShowLastBoardAfterLoadingKifu"); }
			set { SetValue("KI_ShowLastBoardAfterLoadingKifu", value); }
		}

		#endregion

		#region Kifu

		[DefaultValue(true)]
		public bool KI_IncludeKifuComment
		{
			// Both kifu flags default to true.
			get { return GetValue<bool>("KI_IncludeKifuComment"); }
			set { SetValue("KI_IncludeKifuComment", value); }
		}

		[DefaultValue(true)]
		public bool KI_IncludeKifuReport
		{
			get { return GetValue<bool>("KI_IncludeKifuReport"); }
			set { SetValue("KI_IncludeKifuReport", value); }
		}
		#endregion

		#region Image

		[DefaultValue(true)]
		public bool AS_UseArrowVisible
		{
			// An AS_ key placed in the Image region; it defaults to true.
			get { return GetValue<bool>("AS_UseArrowVisible"); }
			set { SetValue("AS_UseArrowVisible", value); }
		}

		[DefaultValue("default")]
		public string IM_PieceImageFileName
		{
			// The three image file name settings default to the literal string "default" rather
			// than a path.
			get { return GetValue<string>("IM_PieceImageFileName"); }
			set { SetValue("IM_PieceImageFileName", value); }
		}

		[DefaultValue("default")]
		public string IM_BoardImageFileName
		{
			get { return GetValue<string>("IM_BoardImageFileName"); }
			set { SetValue("IM_BoardImageFileName", value); }
		}

		[DefaultValue("default")]
		public string IM_PieceBoxImageFileName
		{
			get { return GetValue<string>("IM_PieceBoxImageFileName"); }
			set { SetValue("IM_PieceBoxImageFileName", value); }
		}

		[DefaultValue(0.7)]
		public double IM_BoardOpacity
		{
			// Stored as a double; the declared default is 0.7.
			get { return GetValue<double>("IM_BoardOpacity"); }
			set { SetValue("IM_BoardOpacity", value); }
		}

		#endregion Image

		#region Effect
		/// <summary>
		/// エフェクトを有効にするか
		/// </summary>
		[DefaultValue(true)]
		public bool EF_UseEffect
		{
			get { return GetValue<bool>("EF_UseEffect"); }
			// The explicit <bool> type argument matches what inference would pick; the unannotated
			// setters elsewhere behave the same.
			set { SetValue<bool>("EF_UseEffect", value); }
		}

		/// <summary>
		/// エフェクトの発生/無効化を管理するフラグ
		/// </summary>
		[DefaultValue(EffectFlags.Default)]
		public EffectFlags EF_EffectFlag
		{
			get { return GetValue<EffectFlags>("EF_EffectFlag"); }
			set { SetValue("EF_EffectFlag", value); }
		}

		#endregion Effect

		#region Background
		/// <summary>
		/// 背景エフェクトを使用するか
		/// </summary>
		[DefaultValue(true)]
		public bool BG_UseBackgroundEffect
		{
			// The background effect is on by default, but BG_BackgroundEffectFlag defaults to
			// None.
			get { return GetValue<bool>("BG_UseBackgroundEffect"); }
			set { SetValue("BG_UseBackgroundEffect", value); }
		}

		[DefaultValue(BackgroundEffectFlags.None)]
		public BackgroundEffectFlags BG_BackgroundEffectFlag
		{
			get { return GetValue<BackgroundEffectFlags>("BG_BackgroundEffectFlag"); }
			set { SetValue("BG_BackgroundEffectFlag", value); }
		}

		[DefaultValue("#ffffffff")]
		public Color BG_BackColor
		{
			// The default is declared as a hex string rather than a Color value.
			get { return GetValue<Color>("BG_BackColor"); }
			set { SetValue("BG_BackColor", value); }
		}
		/// <summary>
		/// These six path settings carry no DefaultValue attribute, so unlike the others they
		/// declare no default.
		/// </summary>
		public string BG_WhaleBackgroundImagePath
		{
			get { return GetValue<string>("BG_WhaleBackgroundImagePath"); }
			set { SetValue("BG_WhaleBackgroundImagePath", value); }
		}

		public string BG_BackgroundImagePath
		{
			get { return GetValue<string>("BG_BackgroundImagePath"); }
			set { SetValue("BG_BackgroundImagePath", value); }
		}

		public string BG_SpringImagePath
		{
			get { return GetValue<string>("BG_SpringImagePath"); }
			set { SetValue("BG_SpringImagePath", value); }
		}

		public string BG_SummerImagePath
		{
			get { return GetValue<string>("BG_SummerImagePath"); }
			set { SetValue("BG_SummerImagePath", value); }
		}

		public string BG_AutumnImagePath
		{
			get { return GetValue<string>("BG_AutumnImagePath"); }
			set { SetValue("BG_AutumnImagePath", value); }
		}

		public string BG_WinterImagePath
		{
			get { return GetValue<string>("BG_WinterImagePath"); }
			set { SetValue("BG_WinterImagePath", value); }
		}

		#endregion Background

		#region Sound
		/// <summary>
		/// SEのセットの名前。
		/// </summary>
		/// <remarks>
		/// 個別ではなく「SEセット」の単位で選んでもらいたいので。
		/// </remarks>
		[DefaultValue("東北ずん子")]
		public string SE_SoundSetTitle
		{
			get { return GetValue<string>("SE_SoundSetTitle"); }
			set { SetValue<string>("SE_SoundSetTitle", value); }
		}

		/// <summary>
		/// SEを再生するか
		/// </summary>
		[DefaultValue(true)]
		public bool SE_UseSound
		{
			get { return GetValue<bool>("SE_UseSound"); }
			set { SetValue<bool>("SE_UseSound", value); }
		}

		[DefaultValue(SoundFlags.Default)]
		public SoundFlags SE_SoundFlags
		{
			get { return GetValue<SoundFlags>("SE_SoundFlags"); }
			set { SetValue<SoundFlags>("SE_SoundFlags", value); }
		}

		/// <summary>
		/// SEの音量[0～100]
		/// </summary>
		[DefaultValue(50)]
		public int SE_SoundVolume
		{
			// The setter stores the value as given; the 0–100 range in the summary is not checked
			// here.
			get { return GetValue<int>("SE_SoundVolume"); }
			set { SetValue<int>("SE_SoundVolume", value); }
		}
		#endregion Sound

		#region Auto-Play

		[DefaultValue(false)]
		public bool AS_UseAutoPlay
		{
			// An AS_ key in the Auto-Play region; auto-play is off by default.
			get { return GetValue<bool>("AS_UseAutoPlay"); }
			set { SetValue("AS_UseAutoPlay", value); }
		}

		[DefaultValue(20000)]
		public int AP_AutoPlayIntervalMS
		{
			// The MS suffix marks milliseconds: the default 20000 is 20 seconds.
			get { return GetValue<int>("AP_AutoPlayIntervalMS"); }
			set { SetValue("AP_AutoPlayIntervalMS", value); }
		}

		[DefaultValue(5)]
		public int AP_AutoPlayMinimumMoveCount
		{
			// The minimum (5) and maximum (10) move counts are separate keys, and nothing here
			// keeps the minimum at or below the maximum.
			get { return GetValue<int>("AP_AutoPlayMinimumMoveCount"); }
			set { SetValue("AP_AutoPlayMinimumMoveCount", value); }
		}

		[DefaultValue(10)]
		public int AP_AutoPlayMaximumMoveCount
		{
			get { return GetValue<int>("AP_AutoPlayMaximumMoveCount"); }
			set { SetValue("AP_AutoPlayMaximumMoveCount", value); }
		}

		[DefaultValue(1500)]
		public int AP_AutoPlayMoveIntervalMS
		{
			// Default 1500 ms, i.e. 1.5 seconds.
			get { return GetValue<int>("AP_AutoPlayMoveIntervalMS"); }
			set { SetValue("AP_AutoPlayMoveIntervalMS", value); }
		}

		[DefaultValue(500)]
		public int AP_AutoPlayBeginningIntervalMS
		{
			// The beginning and ending intervals both default to 500 ms, half a second.
			get { return GetValue<int>("AP_AutoPlayBeginningIntervalMS"); }
			set { SetValue("AP_AutoPlayBeginningIntervalMS", value); }
		}

		[DefaultValue(500)]
		public int AP_AutoPlayEndingIntervalMS
		{
			get { return GetValue<int>("AP_AutoPlayEndingIntervalMS"); }
			set { SetValue("AP_AutoPlayEndingIntervalMS", value); }
		}

		[DefaultValue(3)]
		public int AS_AnalyzeMultiPVCount
		{
			// Default of 3 for the analysis multi-PV count.
			get { return GetValue<int>("AS_AnalyzeMultiPVCount"); }
			set { SetValue("AS_AnalyzeMultiPVCount", value); }
		}

		[DefaultValue(ThinkColumnTypes.AnalyzeDefault)]
		public ThinkColumnTypes AS_AnalyzeVisibleColumns
		{
			// Defaults to the AnalyzeDefault value of ThinkColumnTypes.
			get { return GetValue<ThinkColumnTypes>("AS_AnalyzeVisibleColumns"); }
			set { SetValue("AS_AnalyzeVisibleColumns", value); }
		}

		#endregion Auto-Play
	}
}
