/*
 * Lets the user pick one USI engine from a drop-down and passes every change of selection, with
 * the current title text, to a UsiEngineHolder. Init must run first, because SelectedData and
 * every property built on it read the combo box's current item.
 */
using WhaleLibrary.Usi;

namespace WhaleWatcher.View.Control;

/// <summary>
/// エンジンを一つ選ぶコントロールです。選ばれたエンジンはすぐに裏で起動されます。
/// </summary>
public class EngineSelectControl : UserControl
{
    /// <summary>
    /// Each control owns its own holder, so the four selectors in EnginesControl start and
    /// disconnect their engines independently.
    /// </summary>
    private readonly UsiEngineHolder holder = new();

    public EngineSelectControl()
    {
        InitializeComponent();
        this.engineComboBox.SelectedIndexChanged += (_, _) => holder.StartCreate(SelectedData, this.titleLabel.Text);
    }

    /// <summary>
    /// 見出しと選べるエンジン(「なし」を含む)を設定し、指定されたIDのエンジン(無ければ先頭)を選びます。
    /// </summary>
    public void Init(string title, List<UsiEngineData> engineDataList, Guid selectedId)
    {
        // The title is set before SelectedIndex because assigning SelectedIndex raises
        // SelectedIndexChanged, and that handler reads titleLabel.Text.
        this.titleLabel.Text = title;
        this.engineComboBox.Items.AddRange(engineDataList.ToArray());
        // An ID that is not in the list gives -1 from FindIndex, and Math.Max turns it into 0, so
        // the first entry is selected.
        this.engineComboBox.SelectedIndex = Math.Max(0, engineDataList.FindIndex(e => e.Id == selectedId));
    }

    private UsiEngineData SelectedData => (UsiEngineData)this.engineComboBox.SelectedItem;

    /// <summary>
    /// 選ばれたエンジンのID
    /// </summary>
    public Guid SelectedEngineId => SelectedData.Id;

    /// <summary>
    /// 選ばれたエンジンの名前
    /// </summary>
    public string EngineName => SelectedData.Name;

    /// <summary>
    /// 起動が終わるのを待って、そのエンジンを返します。起動に失敗したときは null です。
    /// </summary>
    public UsiEngine? Engine => holder.GetEngine(true);

    /// <summary>
    /// 起動中または起動したエンジンを切断します。
    /// </summary>
    public void DisconnectEngine() => holder.Disconnect();

    #region デザイナーで生成されたコード
    private void InitializeComponent()
    {
        this.titleLabel = new Label();
        this.engineComboBox = new ComboBox();
        this.SuspendLayout();
        //
        // titleLabel
        //
        this.titleLabel.AutoSize = true;
        this.titleLabel.Location = new Point(3, 8);
        this.titleLabel.Name = "titleLabel";
        //
        // engineComboBox
        //
        this.engineComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        this.engineComboBox.Location = new Point(130, 4);
        this.engineComboBox.Name = "engineComboBox";
        this.engineComboBox.Size = new Size(400, 28);
        this.engineComboBox.TabIndex = 0;
        //
        // EngineSelectControl
        //
        this.Controls.Add(this.titleLabel);
        this.Controls.Add(this.engineComboBox);
        this.Name = "EngineSelectControl";
        this.Size = new Size(536, 36);
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    private Label titleLabel = null!;
    private ComboBox engineComboBox = null!;
    #endregion
}
