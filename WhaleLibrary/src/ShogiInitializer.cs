/*
 * Initializes the Ragnarok forms utilities, then sets FlintSharp's global screen size to a fixed
 * 640×360 and installs GLImageLoader as its image loader.
 */
using FlintSharp;
using Ragnarok.Forms;
using WhaleLibrary.Effect.FlintSharpEx;

namespace WhaleLibrary
{
	/// <summary>
	/// FlintSharpやRagnarok系を初期化するクラス。
	/// </summary>
	public static class ShogiInitializer
	{
		public static void Initialize()
		{
			// ******** 初期化処理 ********

			FormsUtil.Initialize();

			// Flint設定
			// 画面サイズは固定なので範囲を固定化しておく。
			Utils.ScreenSize = new System.Windows.Size(640, 360);
			// 画像ローダ
			Utils.ImageLoader = new GLImageLoader();
		}
	}
}
