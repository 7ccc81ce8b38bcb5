/*
 * Groups four EngineSelectControl instances and initializes them with one shared list of choices,
 * taking each control's preselected engine ID from a callback indexed 0 to 3. The settings-based
 * Init puts the "none" entry in front of the registered engines and reads the keys prefix +
 * SelectedEngineId1 through 4. EngineList then gathers each control's engine in that same order,
 * so position n in it always belongs to the nth selector.
 */
using Ragnarok;
using WhaleLibrary.Usi;
using WhaleWatcher.ViewModel;

namespace WhaleWatcher.View.Control;

/// <summary>
/// 検討に使うエンジンを四つまで選ぶコントロールです。
/// </summary>
public class EnginesControl : UserControl
{
    public EnginesControl()
    {
        InitializeComponent();
        // The order of this list fixes the index n used by Init and the position of each engine in
        // EngineList.
        EngineSelectControls = new() { engineSelectControl1, engineSelectControl2, engineSelectControl3, engineSelectControl4 };
    }

    /// <summary>
    /// エンジンごとの選択コントロール
    /// </summary>
    public List<EngineSelectControl> EngineSelectControls { get; }

    /// <summary>
    /// 起動したエンジンのリスト。起動に失敗したエンジンは null になります。
    /// </summary>
    public List<UsiEngine?> EngineList => EngineSelectControls.Select(e => e.Engine).ToList();

    /// <summary>
    /// 設定の「prefix + SelectedEngineId1..4」に保存されたエンジンを選びます。
    /// </summary>
    public void Init(WatchDialogViewModel model, string settingPrefix)
    {
        var engineDataList = TheApp.CopyEngineDataListAWS();
        // CopyEngineDataListAWS returns a new list, so inserting the "none" entry does not change
        // the registered engine list.
        engineDataList.Insert(0, UsiEngineData.CreateNull());
        Init(engineDataList, n => model.Settings.GetValue<Guid>($"{settingPrefix}SelectedEngineId{n + 1}"));
    }

    /// <summary>
    /// 選べるエンジン(「なし」を含む)と、n番目(0から)のコントロールで選ぶエンジンのIDを指定して初期化します。
    /// </summary>
    public void Init(List<UsiEngineData> engineDataListWithNone, Func<int, Guid> selectedId)
    {
        // Every control gets the same list instance, and its title number comes from n + 1, so n =
        // 0 is shown as 検討エンジン1.
        EngineSelectControls.ForEachWithIndex((c, n) => c.Init($"検討エンジン{n + 1}", engineDataListWithNone, selectedId(n)));
    }

    #region デザイナーで生成されたコード
    private void InitializeComponent()
    {
        this.flowLayoutPanel = new FlowLayoutPanel();
        this.engineSelectControl1 = new EngineSelectControl();
        this.engineSelectControl2 = new EngineSelectControl();
        this.engineSelectControl3 = new EngineSelectControl();
        this.engineSelectControl4 = new EngineSelectControl();
        this.flowLayoutPanel.SuspendLayout();
        this.SuspendLayout();
        //
        // flowLayoutPanel
        //
        this.flowLayoutPanel.AutoSize = true;
        this.flowLayoutPanel.Controls.Add(this.engineSelectControl1);
        this.flowLayoutPanel.Controls.Add(this.engineSelectControl2);
        this.flowLayoutPanel.Controls.Add(this.engineSelectControl3);
        this.flowLayoutPanel.Controls.Add(this.engineSelectControl4);
        this.flowLayoutPanel.FlowDirection = FlowDirection.TopDown;
        this.flowLayoutPanel.Location = new Point(0, 0);
        this.flowLayoutPanel.Name = "flowLayoutPanel";
        this.flowLayoutPanel.WrapContents = false;
        //
        // EnginesControl
        //
        this.AutoSize = true;
        this.Controls.Add(this.flowLayoutPanel);
        this.Name = "EnginesControl";
        this.flowLayoutPanel.ResumeLayout(false);
        this.flowLayoutPanel.PerformLayout();
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    private FlowLayoutPanel flowLayoutPanel = null!;
    private EngineSelectControl engineSelectControl1 = null!;
    private EngineSelectControl engineSelectControl2 = null!;
    private EngineSelectControl engineSelectControl3 = null!;
    private EngineSelectControl engineSelectControl4 = null!;
    #endregion
}
