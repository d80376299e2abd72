using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Microsoft.VisualBasic.CompilerServices;
namespace Gra2Eepic
{
    [DesignerGenerated()]
    public partial class Form1 : System.Windows.Forms.Form
    {
        // フォームがコンポーネントの一覧をクリーンアップするために dispose をオーバーライドします。
        [DebuggerNonUserCode()]
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && components is object)
                {
                    components.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        // Windows フォーム デザイナーで必要です
        private System.ComponentModel.IContainer components;

        // メモ: 以下のプロシージャは Windows フォーム デザイナーで必要です。
        // Windows フォーム デザイナーを使って変更できます。  
        // コード エディターを使って変更しないでください。
        [DebuggerStepThrough()]
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            PictureBox1 = new PictureBox();
            NumericUpDown1 = new NumericUpDown();
            Label1 = new Label();
            Label2 = new Label();
            ToolTip1 = new ToolTip(components);
            CheckBox1 = new CheckBox();
            ((System.ComponentModel.ISupportInitialize)PictureBox1).BeginInit();
            ((System.ComponentModel.ISupportInitialize)NumericUpDown1).BeginInit();
            SuspendLayout();
            // 
            // PictureBox1
            // 
            PictureBox1.BorderStyle = BorderStyle.Fixed3D;
            PictureBox1.Image = (Image)resources.GetObject("PictureBox1.Image");
            PictureBox1.Location = new Point(0, 0);
            PictureBox1.Margin = new Padding(3, 4, 3, 4);
            PictureBox1.Name = "PictureBox1";
            PictureBox1.Size = new Size(357, 254);
            PictureBox1.SizeMode = PictureBoxSizeMode.AutoSize;
            PictureBox1.TabIndex = 0;
            PictureBox1.TabStop = false;
            // 
            // NumericUpDown1
            // 
            NumericUpDown1.BackColor = SystemColors.Control;
            NumericUpDown1.Font = new Font("メイリオ", 9.0f, FontStyle.Bold, GraphicsUnit.Point, ((byte)(128)));
            NumericUpDown1.ForeColor = SystemColors.HotTrack;
            NumericUpDown1.Increment = new decimal(new int[] { 10, 0, 0, 0 });
            NumericUpDown1.Location = new Point(280, 2);
            NumericUpDown1.Margin = new Padding(3, 4, 3, 4);
            NumericUpDown1.Minimum = new decimal(new int[] { 5, 0, 0, 0 });
            NumericUpDown1.Name = "NumericUpDown1";
            NumericUpDown1.Size = new Size(52, 25);
            NumericUpDown1.TabIndex = 1;
            NumericUpDown1.TextAlign = HorizontalAlignment.Right;
            NumericUpDown1.Value = new decimal(new int[] { 50, 0, 0, 0 });
            // 
            // Label1
            // 
            Label1.Font = new Font("メイリオ", 9.0f, FontStyle.Bold, GraphicsUnit.Point, ((byte)(128)));
            Label1.ForeColor = SystemColors.HotTrack;
            Label1.Location = new Point(332, 5);
            Label1.Name = "Label1";
            Label1.Size = new Size(20, 20);
            Label1.TabIndex = 2;
            Label1.Text = "%";
            // 
            // Label2
            // 
            Label2.AutoSize = true;
            Label2.Font = new Font("メイリオ", 9.0f, FontStyle.Bold, GraphicsUnit.Point, ((byte)(128)));
            Label2.ForeColor = SystemColors.HotTrack;
            Label2.Location = new Point(232, 5);
            Label2.Name = "Label2";
            Label2.Size = new Size(47, 18);
            Label2.TabIndex = 3;
            Label2.Text = "Scale:";
            // 
            // CheckBox1
            // 
            CheckBox1.Checked = true;
            CheckBox1.CheckState = CheckState.Checked;
            CheckBox1.Enabled = false;
            CheckBox1.Font = new Font("メイリオ", 9.0f, FontStyle.Bold, GraphicsUnit.Point, ((byte)(128)));
            CheckBox1.ForeColor = SystemColors.HotTrack;
            CheckBox1.Location = new Point(325, 34);
            CheckBox1.Name = "CheckBox1";
            CheckBox1.Size = new Size(110, 20);
            CheckBox1.TabIndex = 4;
            CheckBox1.Text = "Dot-Dashed";
            CheckBox1.UseVisualStyleBackColor = true;
            CheckBox1.Visible = false;
            // 
            // Form1
            // 
            AllowDrop = true;
            AutoScaleDimensions = new SizeF(7.0f, 18.0f);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = SystemColors.ScrollBar;
            ClientSize = new Size(354, 252);
            Controls.Add(CheckBox1);
            Controls.Add(Label2);
            Controls.Add(Label1);
            Controls.Add(NumericUpDown1);
            Controls.Add(PictureBox1);
            Font = new Font("メイリオ", 9.0f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(128)));
            Icon = (Icon)resources.GetObject("$this.Icon");
            Margin = new Padding(3, 4, 3, 4);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "Form1";
            Text = "Gra2Eepic: Ngraph to LaTeX";
            ((System.ComponentModel.ISupportInitialize)PictureBox1).EndInit();
            ((System.ComponentModel.ISupportInitialize)NumericUpDown1).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        private PictureBox _PictureBox1;

        internal virtual PictureBox PictureBox1
        {
            get
            {
                return _PictureBox1;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _PictureBox1 = value;
            }
        }

        private NumericUpDown _NumericUpDown1;

        internal virtual NumericUpDown NumericUpDown1
        {
            get
            {
                return _NumericUpDown1;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                var withEventsField__NumericUpDown1_ValueChanged_sender = _NumericUpDown1;
                if (withEventsField__NumericUpDown1_ValueChanged_sender is object)
                {
                    withEventsField__NumericUpDown1_ValueChanged_sender.ValueChanged -= NumericUpDown1_ValueChanged;
                }

                _NumericUpDown1 = value;
                withEventsField__NumericUpDown1_ValueChanged_sender = _NumericUpDown1;
                if (withEventsField__NumericUpDown1_ValueChanged_sender is object)
                {
                    withEventsField__NumericUpDown1_ValueChanged_sender.ValueChanged += NumericUpDown1_ValueChanged;
                }
            }
        }

        private Label _Label1;

        internal virtual Label Label1
        {
            get
            {
                return _Label1;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _Label1 = value;
            }
        }

        private Label _Label2;

        internal virtual Label Label2
        {
            get
            {
                return _Label2;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _Label2 = value;
            }
        }

        private ToolTip _ToolTip1;

        internal virtual ToolTip ToolTip1
        {
            get
            {
                return _ToolTip1;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _ToolTip1 = value;
            }
        }

        private CheckBox _CheckBox1;

        internal virtual CheckBox CheckBox1
        {
            get
            {
                return _CheckBox1;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                var withEventsField__CheckBox1_CheckedChanged_sender = _CheckBox1;
                if (withEventsField__CheckBox1_CheckedChanged_sender is object)
                {
                    withEventsField__CheckBox1_CheckedChanged_sender.CheckedChanged -= CheckBox1_CheckedChanged;
                }

                _CheckBox1 = value;
                withEventsField__CheckBox1_CheckedChanged_sender = _CheckBox1;
                if (withEventsField__CheckBox1_CheckedChanged_sender is object)
                {
                    withEventsField__CheckBox1_CheckedChanged_sender.CheckedChanged += CheckBox1_CheckedChanged;
                }
            }
        }
    }
}
