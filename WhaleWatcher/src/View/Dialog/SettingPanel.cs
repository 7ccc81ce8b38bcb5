/*
 * Lays out one settings tab as a two-column table, with a heading in column 0 and its control in
 * column 1. Each public Add method creates a control, ties it to a property of the given model,
 * and hands it to AddRow, which appends it as the next row. As a result, rows show in call order.
 * AddTab wraps a new panel in a scrolling TabPage. Most links go through the panel's
 * BindingsCollection. However, flag boxes and the color button write their values back to the
 * model themselves, by reflection.
 */
using Ragnarok.Forms.Bindings;
using Ragnarok.Forms.Converter;
using WhaleLibrary.View;
using WhaleWatcher.Model;
using WhaleWatcher.View.Control;

namespace WhaleWatcher.View.Dialog;

/// <summary>
/// 設定ダイアログのタブの中身です。見出しと、モデルのプロパティに結び付けたコントロールを1行ずつ並べます。
/// </summary>
internal sealed class SettingPanel : TableLayoutPanel
{
    /// <summary>
    /// Created with this panel as its owner; every Add method except AddFont registers its control
    /// here.
    /// </summary>
    private readonly BindingsCollection bindings;

    private SettingPanel()
    {
        bindings = new(this);
        ColumnCount = 2;
        AutoSize = true;
        AutoSizeMode = AutoSizeMode.GrowAndShrink;
        Padding = new Padding(4);
    }

    /// <summary>
    /// タブを追加し、その中身を返します。
    /// </summary>
    public static SettingPanel AddTab(TabControl tabControl, string text)
    {
        var panel = new SettingPanel();
        // AddPage docks content to Fill, and this is then overridden to Top. That lets the
        // auto-sized panel keep its own height, so the page can scroll once the rows are taller
        // than the tab.
        AddPage(tabControl, text, panel).AutoScroll = true;
        panel.Dock = DockStyle.Top;
        return panel;
    }

    /// <summary>
    /// コントロールを中身にしたタブを追加します。
    /// </summary>
    public static TabPage AddPage(TabControl tabControl, string text, System.Windows.Forms.Control content)
    {
        content.Dock = DockStyle.Fill;
        var page = new TabPage(text) { UseVisualStyleBackColor = true };
        page.Controls.Add(content);
        tabControl.TabPages.Add(page);
        return page;
    }

    /// <summary>
    /// 行を追加します。見出しがnullなら、コントロールが行の全体を使います。
    /// </summary>
    private void AddRow(string? label, params System.Windows.Forms.Control[] controls)
    {
        // A single control is placed as is. Several controls are wrapped, in the given order, in
        // an auto-sized FlowLayoutPanel, and none gives an empty flow panel.
        var content = controls.Length == 1
            ? controls[0]
            : new FlowLayoutPanel { AutoSize = true, Margin = Padding.Empty };
        if (controls.Length > 1)
        {
            content.Controls.AddRange(controls);
        }

        // RowCount++ yields the old count as the new row's index. For example, with two rows
        // present, row is 2 and RowCount becomes 3.
        var row = RowCount++;
        RowStyles.Add(new RowStyle(SizeType.AutoSize));
        if (label is null)
        {
            Controls.Add(content, 0, row);
            SetColumnSpan(content, 2);
        }
        else
        {
            Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left }, 0, row);
            Controls.Add(content, 1, row);
        }
    }

    public void AddCheck(string text, object model, string property)
    {
        var check = new CheckBox { Text = text, AutoSize = true };
        bindings.Add(check, nameof(CheckBox.Checked), model, property);
        AddRow(null, check);
    }

    /// <summary>
    /// フラグの1ビットを切り替えるチェックボックスを追加します。
    /// </summary>
    public void AddFlag(string text, object model, string property, Enum flag)
    {
        var check = new CheckBox { Text = text, AutoSize = true };
        // Only the model-to-box direction is bound, turning the whole enum value into
        // HasFlag(flag) for this one bit. A bool alone cannot rebuild the enum, so the write-back
        // is done below. A zero flag would always show checked, because HasFlag(0) is always true.
        bindings.Add(check, nameof(CheckBox.Checked), model, property, BindingMode.OneWay,
            null, (_, v) => ((Enum)v).HasFlag(flag));
        check.CheckedChanged += (_, __) =>
        {
            var info = model.GetType().GetProperty(property)!;
            // The bits are merged as Int64 so that any enum underlying type works. For example,
            // with the value 0b0101 and the bit 0b0010, checking gives 0b0111 and unchecking gives
            // 0b0101. When the binding sets Checked from the model, the same bits are written
            // back, so nothing changes.
            var bits = Convert.ToInt64(info.GetValue(model));
            var bit = Convert.ToInt64(flag);
            info.SetValue(model, Enum.ToObject(info.PropertyType, check.Checked ? bits | bit : bits & ~bit));
        };
        AddRow(null, check);
    }

    public void AddNumber(string label, object model, string property, decimal min, decimal max, int decimalPlaces = 0)
    {
        AddRow(label, Number(model, property, min, max, decimalPlaces));
    }

    /// <summary>
    /// X座標とY座標の行を追加します。
    /// </summary>
    public void AddPoint(string label, NotifyPoint point)
    {
        AddRow(label, new Label { Text = "X:", AutoSize = true }, Number(point, nameof(NotifyPoint.X), -1000, 9999),
            new Label { Text = "Y:", AutoSize = true }, Number(point, nameof(NotifyPoint.Y), -1000, 9999));
    }

    /// <summary>
    /// 位置と大きさの2行を追加します。
    /// </summary>
    public void AddRect(NotifyRect rect)
    {
        AddRow("位置：", Number(rect, nameof(NotifyRect.X), -1000, 9999), Number(rect, nameof(NotifyRect.Y), -1000, 9999));
        AddRow("大きさ：", Number(rect, nameof(NotifyRect.Width), 0, 9999), Number(rect, nameof(NotifyRect.Height), 0, 9999));
    }

    public void AddText(string label, object model, string property)
    {
        var textBox = new TextBox { Width = 250 };
        bindings.Add(textBox, nameof(TextBox.Text), model, property);
        AddRow(label, textBox);
    }

    /// <summary>
    /// 候補から選べて、直接入力もできる行を追加します。
    /// </summary>
    public void AddCombo(string label, object model, string property, IEnumerable<string> items)
    {
        var comboBox = new ComboBox { Width = 250 };
        // The items are only suggestions; the binding is on Text, so a value that is not in the
        // list is also stored.
        comboBox.Items.AddRange(items.Cast<object>().ToArray());
        bindings.Add(comboBox, nameof(ComboBox.Text), model, property);
        AddRow(label, comboBox);
    }

    /// <summary>
    /// 押すと色選択ダイアログを開く、その色のボタンを追加します。
    /// </summary>
    public void AddColor(string label, object model, string property)
    {
        var button = new Button { Text = "表示色", Width = 150 };
        // Looked up once, when the row is built. The property must exist and hold a Color, or the
        // cast fails on click.
        var info = model.GetType().GetProperty(property)!;
        bindings.Add(button, nameof(Button.BackColor), model, property);
        button.Click += (_, __) => info.SetValue(model, ViewUtil.SelectColor((Color)info.GetValue(model)));
        AddRow(label, button);
    }

    public void AddFont(FontModel font)
    {
        var control = new FontControl { Width = 402 };
        control.BindModel(font);
        AddRow(null, control);
    }

    private NumericUpDown Number(object model, string property, decimal min, decimal max, int decimalPlaces = 0)
    {
        var number = new NumericUpDown
        {
            Minimum = min,
            Maximum = max,
            DecimalPlaces = decimalPlaces,
            Increment = decimalPlaces > 0 ? 0.05m : 1,
            Width = 82,
        };
        // The converter bridges Value, which is decimal, and the model properties, which are int
        // or double here.
        bindings.Add(number, nameof(NumericUpDown.Value), model, property, new ValueToDecimalConverter());
        return number;
    }
}
