/*
 * Exposes analysis and training settings to a view: the engines in use, single-engine mode, the
 * think limit, the MultiPV count and which info columns are shown. AnalyzeNode, EngineList,
 * IsSingleMode, UseMultiPV and ThinkLimit live in the NotifyObject value store through GetValue
 * and SetValue. The MultiPV count and column visibility instead read and write fields of the
 * shared SettingsBase directly. MultiPVCount layers UseMultiPV over the stored count, and each of
 * the eight Visible properties maps to one bit of a single flags field.
 */
using Ragnarok.ObjectModel;
using System.Collections.Generic;
using WhaleLibrary.Model;
using WhaleLibrary.Usi;

namespace WhaleLibrary.ViewModel
{
    /// <summary>
    /// 解析・トレーニング機能に関するViewModel
    /// </summary>
    public sealed class AnalyzeViewModel : NotifyObject
    {
        /// <summary>
        /// Settings is assigned before AddDependModel(settings) is called, and the DependOn
        /// attributes below that name SettingsBase members relate to this same settings object.
        /// </summary>
        public AnalyzeViewModel(SettingsBase settings)
        {
            Settings = settings;
            AnalyzeNode = null;
            EngineList = new List<UsiEngine>();
            ThinkLimit = new ThinkLimit();
            IsSingleMode = false;
            this.AddDependModel(settings);
        }

        /// <summary>
        /// 設定のインスタンスを取得する
        /// </summary>
        public SettingsBase Settings { get; private set; }

        public MoveNode AnalyzeNode
        {
            get { return GetValue<MoveNode>(nameof(AnalyzeNode)); }
            set { SetValue(nameof(AnalyzeNode), value); }
        }

        /// <summary>
        /// 解析・トレーニングで使用するエンジンのリストを取得または設定する
        /// </summary>
        public List<UsiEngine> EngineList
        {
            get { return GetValue<List<UsiEngine>>(nameof(EngineList)); }
            set
            {
                SetValue(nameof(EngineList), value);
            }
        }

        /// <summary>
        /// エンジンが1つかどうかを表す値を取得または設定する
        /// </summary>
        public bool IsSingleMode
        {
            get { return GetValue<bool>(nameof(IsSingleMode)); }
            set { SetValue(nameof(IsSingleMode), value); }
        }

        /// <summary>
        /// MultiPVを有効にするかどうかを表す値を取得または設定する。
        /// </summary>
        public bool UseMultiPV
        {
            get { return GetValue<bool>(nameof(UseMultiPV)); }
            set { SetValue(nameof(UseMultiPV), value); }
        }

        /// <summary> 内部でのMultiPV数 </summary>
        [DependOn(typeof(SettingsBase), nameof(SettingsBase.AS_AnalyzeMultiPVCount))]
        public int InternalMultiPVCount
        {
            // Has no value of its own: reads and writes go straight to
            // Settings.AS_AnalyzeMultiPVCount, so the stored count survives UseMultiPV being
            // switched off and on again.
            get { return Settings.AS_AnalyzeMultiPVCount; }
            set { Settings.AS_AnalyzeMultiPVCount = value; }
        }

        /// <summary>
        /// MultiPV数
        /// </summary>
        [DependOn(nameof(UseMultiPV))]
        [DependOn(nameof(InternalMultiPVCount))]
        public int MultiPVCount
        {
            // With UseMultiPV off the result is 1 whatever is stored; for example, a stored count
            // of 5 gives 1 while UseMultiPV is off and 5 while it is on.
            get { return UseMultiPV ? InternalMultiPVCount : 1; }
            set
            {
                // Writes made while UseMultiPV is off are dropped, leaving the stored count
                // unchanged.
                if (UseMultiPV)
                    InternalMultiPVCount = value;
            }
        }

        /// <summary>
        /// 思考時間を取得または設定する
        /// </summary>
        public ThinkLimit ThinkLimit
        {
            get { return GetValue<ThinkLimit>(nameof(ThinkLimit)); }
            set { SetValue(nameof(ThinkLimit), value); }
        }

        /// <summary>
        /// 指定した列が表示されるかどうかを返す
        /// </summary>
        /// <param name="type">対象の列</param>
        private bool Get(ThinkColumnTypes type) { return (type & Settings.AS_AnalyzeVisibleColumns) != 0; }

        /// <summary>
        /// 指定した列を表示するかどうかを設定する
        /// </summary>
        /// <param name="type">対象の列</param>
        /// <param name="value">表示するかどうか</param>
        private void Set(ThinkColumnTypes type, bool value)
        {
            // Only the bit for type changes: with Score and Depth shown, Set(Depth, false) leaves
            // only Score shown, and Set(Score, true) changes nothing.
            if (value)
                Settings.AS_AnalyzeVisibleColumns |= type;
            else
                Settings.AS_AnalyzeVisibleColumns &= ~type;
        }

        #region 各対局情報列の表示
        /// <summary>
        /// All of these share AS_AnalyzeVisibleColumns, so each is declared as depending on that
        /// one field; a write to any column flips only its own bit through Set.
        /// </summary>
        [DependOn(typeof(SettingsBase), nameof(SettingsBase.AS_AnalyzeVisibleColumns))]
        public bool VisibleScoreColumn { get { return Get(ThinkColumnTypes.Score); } set { Set(ThinkColumnTypes.Score, value); } }
        [DependOn(typeof(SettingsBase), nameof(SettingsBase.AS_AnalyzeVisibleColumns))]
        public bool VisibleWinRateColumn { get { return Get(ThinkColumnTypes.WinRate); } set { Set(ThinkColumnTypes.WinRate, value); } }
        [DependOn(typeof(SettingsBase), nameof(SettingsBase.AS_AnalyzeVisibleColumns))]
        public bool VisibleScoreBoundColumn { get { return Get(ThinkColumnTypes.ScoreBound); } set { Set(ThinkColumnTypes.ScoreBound, value); } }
        [DependOn(typeof(SettingsBase), nameof(SettingsBase.AS_AnalyzeVisibleColumns))]
        public bool VisibleDepthColumn { get { return Get(ThinkColumnTypes.Depth); } set { Set(ThinkColumnTypes.Depth, value); } }
        [DependOn(typeof(SettingsBase), nameof(SettingsBase.AS_AnalyzeVisibleColumns))]
        public bool VisibleNodesColumn { get { return Get(ThinkColumnTypes.Nodes); } set { Set(ThinkColumnTypes.Nodes, value); } }
        [DependOn(typeof(SettingsBase), nameof(SettingsBase.AS_AnalyzeVisibleColumns))]
        public bool VisibleNpsColumn { get { return Get(ThinkColumnTypes.Nps); } set { Set(ThinkColumnTypes.Nps, value); } }
        [DependOn(typeof(SettingsBase), nameof(SettingsBase.AS_AnalyzeVisibleColumns))]
        public bool VisibleCurrMoveColumn { get { return Get(ThinkColumnTypes.CurrMove); } set { Set(ThinkColumnTypes.CurrMove, value); } }
        [DependOn(typeof(SettingsBase), nameof(SettingsBase.AS_AnalyzeVisibleColumns))]
        public bool VisiblePVSeqColumn { get { return Get(ThinkColumnTypes.PVSeq); } set { Set(ThinkColumnTypes.PVSeq, value); } }
        #endregion
    }
}
