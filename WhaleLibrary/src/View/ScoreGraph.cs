/*
 * A window that hosts a single graph control filling its client area, with its open state,
 * location and size kept in the view model's settings under the ScoreGraph keys.
 */
namespace WhaleLibrary.View
{
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using Ragnarok.Forms.Bindings;
    using WhaleLibrary.View.Controls;
    using WhaleLibrary.ViewModel;

    public class ScoreGraph : Form
    {
        private readonly BindingsCollection bindings;
        private IContainer components;
        private GraphControl graphControl1;

        public ScoreGraph(ScoreGraphViewModel model)
        {
            this.InitializeComponent();
            ViewUtil.InitializeForm(this);
            bindings = new BindingsCollection(this);
            ViewUtil.LoadLocationAndSize(this, model.Settings, bindings, "AS_ScoreGraphOpened", "AS_ScoreGraphLocation", "AS_ScoreGraphSize");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.graphControl1 = new GraphControl();
            this.SuspendLayout();
            this.graphControl1.BackColor = SystemColors.ControlLight;
            this.graphControl1.Dock = DockStyle.Fill;
            this.graphControl1.Location = new Point(0, 0);
            this.graphControl1.Margin = new Padding(0);
            this.graphControl1.Name = "graphControl1";
            this.graphControl1.Size = new Size(330, 184);
            this.graphControl1.TabIndex = 0;
            this.AutoScaleDimensions = new SizeF(8f, 15f);
            this.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(330, 184);
            base.Controls.Add(this.graphControl1);
            this.Font = new Font("MS UI Gothic", 11.25f, FontStyle.Regular, GraphicsUnit.Point, 128);
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "ScoreGraph";
            base.ShowInTaskbar = false;
            this.Text = "評価値グラフ";
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Left empty so the form skips its own background fill; the docked graph control covers
        /// the whole client area.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }
    }
}
