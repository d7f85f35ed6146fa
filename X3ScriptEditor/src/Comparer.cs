/*
 * Shows two scripts side by side for comparison, working on copies of the two given boxes' text:
 * the left copy is editable, the right one is read-only, and a line-number column sits between
 * them. A 200 ms timer keeps the line numbers and the right box scrolled to match the left box.
 * Compare highlights, by line number, each line whose trimmed text differs, and it runs when the
 * form opens, on every resize and on the button. On closing, the left copy is written back into
 * the caller's box, and edits to the left command field go straight into the first script page.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;


namespace X3_Script_Editor
{
    public class Comparer : Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button buttonCompare;
        private System.Windows.Forms.TextBox textScript1;
        private System.Windows.Forms.TextBox textScript2;
        private System.Windows.Forms.TextBox textCommand2;
        private System.Windows.Forms.TextBox textCommand1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private ScriptingBox editBox1;
        private ScriptingBox editBox2;
        private LineNumberBox lineNumbers;
        private System.Windows.Forms.Timer scrollTimer;
        private Editor editor;
        /// <summary>
        /// The caller's box that the left copy came from; ClosingDown overwrites its Rtf with the
        /// left copy's, so edits made here reach the editor.
        /// </summary>
        private ScriptingBox original;
        private ScriptPage page1;
        private ScriptPage page2;

        protected override void Dispose(bool disposing)
        {
            Destruct();
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: a three-column table at 45/10/45 percent and three rows at 90/5/5
        /// percent. Rows 1 and 2 hold the script name and command fields, and row 0 is left for the
        /// boxes the constructor adds. Only textCommand1 is writable and wired to a handler.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Comparer));
            this.buttonCompare = new System.Windows.Forms.Button();
            this.textScript1 = new System.Windows.Forms.TextBox();
            this.textScript2 = new System.Windows.Forms.TextBox();
            this.textCommand2 = new System.Windows.Forms.TextBox();
            this.textCommand1 = new System.Windows.Forms.TextBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonCompare
            // 
            this.buttonCompare.AutoSize = true;
            this.buttonCompare.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.buttonCompare.Location = new System.Drawing.Point(0, 533);
            this.buttonCompare.Name = "buttonCompare";
            this.buttonCompare.Size = new System.Drawing.Size(1024, 24);
            this.buttonCompare.TabIndex = 0;
            this.buttonCompare.Text = "Compare";
            this.buttonCompare.UseVisualStyleBackColor = true;
            this.buttonCompare.Click += new System.EventHandler(this.ClickCompare);
            // 
            // textScript1
            // 
            this.textScript1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textScript1.Location = new System.Drawing.Point(3, 482);
            this.textScript1.Name = "textScript1";
            this.textScript1.ReadOnly = true;
            this.textScript1.Size = new System.Drawing.Size(454, 20);
            this.textScript1.TabIndex = 1;
            // 
            // textScript2
            // 
            this.textScript2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textScript2.Location = new System.Drawing.Point(565, 482);
            this.textScript2.Name = "textScript2";
            this.textScript2.ReadOnly = true;
            this.textScript2.Size = new System.Drawing.Size(456, 20);
            this.textScript2.TabIndex = 2;
            // 
            // textCommand2
            // 
            this.textCommand2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textCommand2.Location = new System.Drawing.Point(565, 508);
            this.textCommand2.Name = "textCommand2";
            this.textCommand2.ReadOnly = true;
            this.textCommand2.Size = new System.Drawing.Size(456, 20);
            this.textCommand2.TabIndex = 4;
            // 
            // textCommand1
            // 
            this.textCommand1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textCommand1.Location = new System.Drawing.Point(3, 508);
            this.textCommand1.Name = "textCommand1";
            this.textCommand1.Size = new System.Drawing.Size(454, 20);
            this.textCommand1.TabIndex = 3;
            this.textCommand1.TextChanged += new System.EventHandler(this.ChangeCommand);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 45F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 10F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 45F));
            this.tableLayoutPanel1.Controls.Add(this.textCommand1, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.textScript1, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.textCommand2, 2, 2);
            this.tableLayoutPanel1.Controls.Add(this.textScript2, 2, 1);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 90F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 5F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 5F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(1024, 533);
            this.tableLayoutPanel1.TabIndex = 5;
            // 
            // Comparer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1024, 557);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.buttonCompare);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "Comparer";
            this.ShowInTaskbar = false;
            this.Text = "Comparer";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// The boxes shown are new ScriptingBox copies, so the caller's boxes stay untouched until
        /// the form closes.
        /// </summary>
        public Comparer(Editor ed, ScriptingBox ed1, ScriptingBox ed2, ScriptPage p1, ScriptPage p2)
        {
            InitializeComponent();

            editor = ed;
            original = ed1;
            editBox1 = new ScriptingBox(editor);
            editBox1.Location = new System.Drawing.Point(8, 8);
            // Heights leave 120 pixels of the form's outer height for the field and button rows;
            // OnResize reapplies the same rule.
            editBox1.Size = new System.Drawing.Size(484, this.Height - 120);
            tableLayoutPanel1.Controls.Add(editBox1, 0, 0);

            editBox2 = new ScriptingBox(editor);
            editBox2.Location = new System.Drawing.Point(532, 8);
            editBox2.Size = new System.Drawing.Size(484, this.Height - 120);
            editBox2.ReadOnly = true;
            tableLayoutPanel1.Controls.Add(editBox2, 2, 0);

            page1 = p1;
            page2 = p2;

            editBox1.HorizontalSynchronisation = true;
            editBox2.HorizontalSynchronisation = true;

            lineNumbers = new LineNumberBox(9999);
            lineNumbers.Location = new System.Drawing.Point(492, 8);
            lineNumbers.Size = new System.Drawing.Size(40, this.Height - 120);
            lineNumbers.TabStop = false;
            tableLayoutPanel1.Controls.Add(lineNumbers, 1, 0);

            textScript1.Width = editBox1.Width;
            textScript2.Width = editBox2.Width;
            textCommand1.Width = editBox1.Width;
            textCommand2.Width = editBox2.Width;

            textScript1.Location = new System.Drawing.Point(editBox1.Location.X, editBox1.Location.Y + editBox1.Height + 8);
            textScript2.Location = new System.Drawing.Point(editBox2.Location.X, editBox1.Location.Y + editBox1.Height + 8);
            textCommand1.Location = new System.Drawing.Point(editBox1.Location.X, editBox1.Location.Y + editBox1.Height + 36);
            textCommand2.Location = new System.Drawing.Point(editBox2.Location.X, editBox1.Location.Y + editBox1.Height + 36);

            textScript1.Text = p1.ScriptName;
            textScript2.Text = p2.ScriptName;
            textCommand1.Text = p1.ScriptCommand;
            textCommand2.Text = p2.ScriptCommand;

            // Polls every 200 ms instead of reacting to scroll events; ClosingDown removes the
            // handler again.
            scrollTimer = new Timer();
            scrollTimer.Interval = 200;
            scrollTimer.Enabled = true;
            scrollTimer.Tick += new System.EventHandler(OnTick);

            this.Resize += new System.EventHandler(this.OnResize);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(ClosingDown);

            // Texts are loaded only after every control exists, so Compare can mark differences
            // before the form is first shown.
            editBox1.Text = ed1.Text;
            editBox2.Text = ed2.Text;

            Compare();
        }

        /// <summary>
        /// Unhooks and disposes the timer first so no tick syncs the boxes while they close, then
        /// copies the left box's Rtf, with its formatting, to the original.
        /// </summary>
        private void ClosingDown(object sender, FormClosingEventArgs e)
        {
            scrollTimer.Tick -= new EventHandler(OnTick);
            scrollTimer.Dispose();
            original.Rtf = editBox1.Rtf;
        }

        private void Destruct()
        {

        }

        private void OnTick(object sender, EventArgs e)
        {
            try
            {
                lineNumbers.SynchroniseScrollBars(editBox1);
                editBox2.SynchroniseScrollBars(editBox1);
            }
            catch (Exception)
            {
                // On any failure the handler detaches itself, so syncing stops for the rest of the
                // form's life while the timer keeps ticking with nothing attached.
                scrollTimer.Tick -= new EventHandler(OnTick);
            }
        }
        /// <summary>
        /// Widths split evenly: with a 1024-pixel form, 40-pixel line numbers and the left box at X
        /// 8, each box is (1024 - 64) / 2 = 480 wide, the line numbers sit at 488 and the right box
        /// at 528.
        /// </summary>
        private void OnResize(object sender, EventArgs e)
        {
            Compare();
            lineNumbers.Height = this.Height - 120;
            editBox1.Height = this.Height - 120;
            editBox2.Height = this.Height - 120;

            editBox1.Width = (this.Width - (lineNumbers.Width + 24)) / 2;
            editBox2.Width = editBox1.Width;
            editBox2.Location = new System.Drawing.Point(editBox1.Location.X + editBox1.Width + 40, 8);
            lineNumbers.Location = new System.Drawing.Point(editBox1.Location.X + editBox1.Width, 8);

            textScript1.Width = editBox1.Width;
            textScript2.Width = editBox2.Width;
            textCommand1.Width = editBox1.Width;
            textCommand2.Width = editBox2.Width;

            textScript1.Location = new System.Drawing.Point(editBox1.Location.X, editBox1.Location.Y + editBox1.Height + 8);
            textScript2.Location = new System.Drawing.Point(editBox2.Location.X, editBox1.Location.Y + editBox1.Height + 8);
            textCommand1.Location = new System.Drawing.Point(editBox1.Location.X, editBox1.Location.Y + editBox1.Height + 36);
            textCommand2.Location = new System.Drawing.Point(editBox2.Location.X, editBox1.Location.Y + editBox1.Height + 36);
        }

        public void Compare()
        {
            try
            {
                ArrayList first = new ArrayList();
                ArrayList second = new ArrayList();


                for (int i = 0; i < editBox1.Lines.Length; i++)
                {
                    string line1 = editBox1.Lines[i].Trim();
                    if (i < editBox2.Lines.Length)
                    {
                        string line2 = editBox2.Lines[i].Trim();
                        if (line1 != line2)
                        {
                            first.Add((i + 1).ToString());
                            second.Add((i + 1).ToString());
                        }
                    }
                    else
                    {
                        first.Add((i + 1).ToString());
                    }
                }
                editBox1.Highlight(first);
                editBox2.Highlight(second);
            }
            catch (Exception e)
            {
                // Any failure while reading lines or highlighting is logged rather than thrown, so
                // a resize or click never ends in an exception.
                Logger.LogError(e, "Error during comparison");
            }
        }

        private void ClickCompare(object sender, EventArgs e)
        {
            Compare();
        }

        /// <summary>
        /// Only the left command is written back; the right command field is read-only and has no
        /// handler.
        /// </summary>
        private void ChangeCommand(object sender, EventArgs e)
        {
            page1.ScriptCommand = textCommand1.Text;
        }

    }
}
