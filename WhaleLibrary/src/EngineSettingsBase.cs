/*
 * Keeps the list of USI engine entries in engine.config, stored under a string key through the
 * base class's GetValue/SetValue. After settings load, a missing list is replaced by
 * CreateDefaultList's result, or by an empty list when that returns null, so EngineDataList is not
 * null once loading has run.
 */
using System;
using System.Collections.Generic;
using Ragnarok.Utility;
using WhaleLibrary.Usi;

namespace WhaleLibrary
{
	/// <summary>
	/// EngineSettings.csの独自処理部分
	/// デフォルトの定義を使用するなら、EngineSettingsBaseを継承して適当に作ってください。
	/// </summary>
	[Serializable]
	public class EngineSettingsBase : AppSettingsBase
	{
		public EngineSettingsBase()
		{
			base.FileName = "engine.config";
		}

		// ************************************************************
		// プロパティ定義

		/******・・・ プロパティ設定クイックスタート ・・・*********************

  		 内容に応じてGetValue/SetValueのジェネリックを指定してすぐに使えます。
		 GetValueは文字列キーを使用して設定の値を取得します。

		 再利用できるように、プロパティ名と文字列キーは同じ名前にしてください。

		****************************************************・・・ Developer Note ***/

		public List<UsiEngineData> EngineDataList
		{
			get { return GetValue<List<UsiEngineData>>("EngineDataList"); }
			private set { SetValue("EngineDataList", value); }
		}

		/// <summary>
		/// Subclasses override this to seed default engines; the null returned here makes the load
		/// step fall back to an empty list.
		/// </summary>
		public virtual List<UsiEngineData> CreateDefaultList()
		{
			return null;
		}

		protected override void OnSettingsLoaded(object sender, SettingsLoadedEventArgs e)
		{
			base.OnSettingsLoaded(sender, e);

			if (EngineDataList == null)
			{
				EngineDataList = CreateDefaultList() ?? new List<UsiEngineData>();
			}
		}
	}
}
