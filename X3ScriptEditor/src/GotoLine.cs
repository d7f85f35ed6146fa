/*
 * Dialog that moves the editor's caret to the start of a typed line number, counted from 1, and
 * then closes; Cancel or a non-numeric entry closes it without moving the caret.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace X3_Script_Editor
{
	/// <summary>
	/// Summary description for GotoLine.
	/// </summary>
	public class GotoLine : System.Windows.Forms.Form
	{
		private Editor editor;
		private System.Windows.Forms.TextBox textLine;
		private System.Windows.Forms.Button buttonGo;
		private System.Windows.Forms.Button buttonCancel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public GotoLine(Editor ed)
		{
			editor = ed;
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}


		private void Goto(object sender, EventArgs e)
        {
			int lineNo = 0;
			int charPos = 0;
			bool parse = Int32.TryParse(textLine.Text, out lineNo);

			if (editor.EditBox != null)
			{
				if (parse)
				{
					string[] lines = editor.EditBox.Lines;

					for (int i=0;i<lines.Length;i++)
					{
						if ((i+1) == lineNo) break;
						charPos+=lines[i].Length+1;
					}
					// A number of 0, a negative number or one past the last line never hits the
					// break, so the offset runs past the end of the text.
					editor.EditBox.SelectionStart = charPos;
				}
			}
			this.Close();
		}


		private void Cancel(object sender, EventArgs e)
		{
			this.Close();
		}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GotoLine));
			this.textLine = new System.Windows.Forms.TextBox();
			this.buttonGo = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// textLine
			// 
			this.textLine.Location = new System.Drawing.Point(12, 12);
			this.textLine.Name = "textLine";
			this.textLine.Size = new System.Drawing.Size(272, 20);
			this.textLine.TabIndex = 0;
			// 
			// buttonGo
			// 
			this.buttonGo.Location = new System.Drawing.Point(69, 38);
			this.buttonGo.Name = "buttonGo";
			this.buttonGo.Size = new System.Drawing.Size(75, 23);
			this.buttonGo.TabIndex = 1;
			this.buttonGo.Text = "Goto line";
			this.buttonGo.UseVisualStyleBackColor = true;
			this.buttonGo.Click += new System.EventHandler(this.Goto);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(150, 38);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 2;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			this.buttonCancel.Click += new System.EventHandler(this.Cancel);
			// 
			// GotoLine
			// 
			this.AcceptButton = this.buttonGo;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(298, 70);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonGo);
			this.Controls.Add(this.textLine);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "GotoLine";
			this.ShowInTaskbar = false;
			this.Text = "GotoLine";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
