/*
 * Wraps an EngineListModel for a dialog. EngineDataList is the model's own list object, and
 * CreateEngine builds an engine instance from one of its entries. AddEngine and RemoveEngine pass
 * changes on to the model.
 */
using System;
using System.Collections.Generic;
using WhaleLibrary.Model;
using WhaleLibrary.Usi;
using WhaleLibrary.Usi.Engine;

namespace WhaleLibrary.ViewModel
{
    /// <summary>
    /// モードに応じた画面が対象としているエンジンのリストを扱うためのViewModel
    /// </summary>
    public sealed class EngineListDialogModel
    {
        private readonly EngineListModel model;

        /// <summary>
        /// 初期化する
        /// </summary>
        /// <param name="model">対象のエンジンリストのモデル</param>
        public EngineListDialogModel(EngineListModel model)
        {
            if (model == null)
                throw new ArgumentNullException("model");
            this.model = model;
            // Shares the model's list reference rather than copying it, so changes the model makes
            // to that list object show here.
            this.EngineDataList = model.EngineDataList;
        }

        /// <summary>
        /// 対象のエンジンデータリストを取得する
        /// </summary>
        public List<UsiEngineData> EngineDataList { get; private set; }

        /// <summary>
        /// 指定したインデックスからエンジンのインスタンスを作成する
        /// </summary>
        /// <param name="index">対象のインデックス</param>
        /// <returns>生成したエンジンのインスタンス</returns>
        public UsiEngine CreateEngine(int index)
        {
            try
            {
                if (index < 0)
                    return null;
                // An index past the end throws here and is handled by the catch below, so the
                // caller gets null after the error is shown.
                var data = EngineDataList[index];
                if (data == null)
                    return null;
                return UsiEngineHolder.Create(data, "N");
            }
            catch (Exception e)
            {
                TheWhale.ShowError(e, "エンジンの作成に失敗しました。");
            }
            return null;
        }

        /// <summary>
        /// エンジンのデータを登録する
        /// </summary>
        /// <param name="connectData">登録するエンジンの接続データ</param>
        public void AddEngine(UsiConnectData connectData)
        {
            // The engine made from connectData is disposed once AddData returns; the as cast
            // passes null to the model if the engine is not a UsiComputerEngine.
            using (var engine = UsiEngineHolder.Create(UsiEngineData.CreateEngine(connectData), "N"))
            {
                model.AddData(engine as UsiComputerEngine);
            }
        }

        /// <summary>
        /// 指定したインデックス要素の対象エンジンを削除する
        /// </summary>
        /// <param name="index">削除する要素のインデックス</param>
        public void RemoveEngine(int index)
        {
            model.RemoveData(index);
        }
    }
}
