/*
 * Keeps an editable copy of the engine list from the settings object. Each add, update or remove
 * changes the copy under LazyLock, then Save writes the whole list back into the settings and
 * saves them. Without a settings object, the list lives only in memory.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Ragnarok;
using Ragnarok.ObjectModel;
using Ragnarok.Utility;

using WhaleLibrary.Usi;
using WhaleLibrary.Usi.Engine;

namespace WhaleLibrary.Model
{
	/// <summary>
	/// USIエンジンの情報のリストを保持するモデルです。
	/// </summary>
	public sealed class EngineListModel : NotifyObject
	{
		#region 定数・変数
		private readonly EngineSettingsBase esettings;
        #endregion

        #region プロパティ・データソース
        public List<UsiEngineData> EngineDataList { get => this.GetValue<List<UsiEngineData>>(); private set => this.SetValue(value); }
		#endregion

		#region コンストラクタ・デストラクタ

		/// <summary>
		/// <see cref="EngineListModel"/> クラスの新しいインスタンスを初期化します。
		/// </summary>
		public EngineListModel(EngineSettingsBase esettings)
		{
			this.esettings = esettings;

			if (esettings == null)
			{
				this.EngineDataList = new List<UsiEngineData>();
			}
			else
			{
				// A copy, so edits reach the settings list only when Save copies them back.
				this.EngineDataList = new List<UsiEngineData>(esettings.EngineDataList);
			}
		}
		#endregion

		#region メソッド
		/// <summary>
		/// 指定されたIDを持つUsiEngineDataを検索します。
		/// </summary>
		/// <param name="id">
		/// 検索するエンジンのID。
		/// </param>
		/// <returns>
		/// 見付かった場合は、UsiEngineData。
		/// 見付からなかった場合は、null。
		/// </returns>
		public UsiEngineData FindData(Guid id)
		{
			using (this.LazyLock())
			{
				// Matches by Id; if several entries share an Id, the first one is returned.
				return this.EngineDataList.FirstOrDefault(e => e.Id == id);
			}
		}

		/// <summary>
		/// 指定されたエンジンの情報を更新し、保存します。
		/// </summary>
		/// <param name="cengine">
		/// 保存するエンジン。
		/// </param>
		public void UpdateData(UsiComputerEngine cengine)
		{
			if (cengine == null) { throw new ArgumentNullException(nameof(cengine)); }

            using (this.LazyLock())

            {
				var data = this.FindData(cengine.Id);
				// Updating needs an existing entry with the engine's Id; new engines go through
				// AddData.
				if (data == null) { throw new InvalidOperationException("対応するエンジンが存在しません。"); }

				data.Update(cengine);

				this.Save();
			}
		}

		/// <summary>
		/// 指定されたエンジンの情報を追加し、保存します。
		/// </summary>
		/// <param name="cengine">
		/// 保存するエンジン。
		/// </param>
		public void AddData(UsiComputerEngine cengine)
		{
			if (cengine == null) { throw new ArgumentNullException("cengine"); }

			using (this.LazyLock())
			{
				// There is no Id check here, so adding the same engine twice makes two entries,
				// and FindData finds the first one.
				var data = UsiEngineData.FromEngine(cengine);
				this.EngineDataList.Add(data);

				this.Save();
			}
		}

		/// <summary>
		/// 指定されたインスタンスに対応するデータを削除し、保存します。
		/// </summary>
		/// <param name="data">
		/// 削除するデータ。
		/// </param>
		public void RemoveData(UsiEngineData data)
		{
			if (data == null) { throw new ArgumentNullException(nameof(data)); }

			using (this.LazyLock())
			{
				// Entries are matched by Id, not by reference, and Save runs only when RemoveIf
				// reports that it removed something.
				if (this.EngineDataList.RemoveIf((e) => (e.Id == data.Id)))
				{
					this.Save();
				}
			}
		}

		/// <summary>
		/// 指定された位置にあるデータを削除し、保存します。
		/// </summary>
		/// <param name="index">
		/// 削除するデータの位置。
		/// </param>
		public void RemoveData(Int32 index)
		{
			// Valid indexes run from 0 to Count - 1; with 3 entries, index 3 throws.
			if ((0 > index) || (this.EngineDataList.Count <= index))
			{
				throw new IndexOutOfRangeException(nameof(index));
			}

			using (this.LazyLock())
			{
				this.EngineDataList.RemoveAt(index);

				this.Save();
			}
		}

		/// <summary>
		/// データを保存します。
		/// </summary>
		private void Save()
		{
			// Without a settings object there is nowhere to save, so changes stay in memory.
			if (this.esettings == null) { return; }

			using (this.LazyLock())
			{
				var list = this.esettings.EngineDataList;
				// Clearing and refilling makes the settings list match this list's entries and
				// order before the settings are saved.
				list.Clear();
				this.EngineDataList.ForEach((e) => list.Add(e));
				this.esettings.Save();
			}
		}
		#endregion
	}
}
