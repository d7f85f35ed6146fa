/*
 * Shows, for each game mode in xdata.Conflicts, every ID with more than one entry, with those
 * entries as child nodes. The constructor fills and sorts the tree first, then applies an optional
 * foreground colour, background colour and font from the editor's settings; OK only closes the
 * window.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace X3_Script_Editor
{
	/// <summary>
	/// Summary description for ConflictViewer.
	/// </summary>
	public class ConflictViewer : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TreeView treeConflicts;
		private System.Windows.Forms.Button buttonOK;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public ConflictViewer(XData xdata, Editor editor)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			SetupTreeView(xdata);
			// Sorting comes after SetupTreeView has tagged the last stored entry, so the tag
			// follows list order while the children are displayed in text order.
			treeConflicts.Sort();

			// Load modified settings
			if (editor.Config.Settings.ContainsKey("ColourCV"))
			{
				// Each colour setting must hold three comma-separated integers in red, green, blue
				// order, such as "0,0,255" for blue.
				string colour = editor.Config.Settings["ColourCV"];
				string[] cols = colour.Split(new char[] {','});
				Color foreground = Color.FromArgb(int.Parse(cols[0]), int.Parse(cols[1]), int.Parse(cols[2]));
				treeConflicts.ForeColor = foreground;
			}

			if (editor.Config.Settings.ContainsKey("BackCV"))
			{
				string colour = editor.Config.Settings["BackCV"];
				string[] cols = colour.Split(new char[] {','});
				Color foreground = Color.FromArgb(int.Parse(cols[0]), int.Parse(cols[1]), int.Parse(cols[2]));
				treeConflicts.BackColor = foreground;
			}

			if (editor.Config.Settings.ContainsKey("FontCV"))
			{
				string name = editor.Config.Settings["FontCV"];
				Font f = new Font(name, 8.0f);

				if (f!=null)
					treeConflicts.Font = f;
			}

		}


		private void ClickOK(object sender, System.EventArgs e)
		{
			this.Close();
		}


		private void SetupTreeView(XData xdata)
		{
			ConflictChecker conflicts = xdata.Conflicts;

			treeConflicts.BeginUpdate();

			foreach (String gameMode in conflicts.Conflicts.Keys)
			{
				TreeNode gmNode = new TreeNode(gameMode);

				foreach (String id in conflicts.Conflicts[gameMode].Keys)
				{
					bool gotDesc = false;
					TreeNode idNode = new TreeNode("ID: "+id);

					// An ID with a single entry gets no node, yet the game-mode node is still
					// added even when it ends up with no children.
					if (conflicts.Conflicts[gameMode][id].Count>1)
					{
						for (int i=0;i<conflicts.Conflicts[gameMode][id].Count;i++)
						{
							string desc = (string)conflicts.Conflicts[gameMode][id][i];
							// Only the first entry whose characters 2 to 5 read 0001 labels the ID
							// node, using its text from character 8 on.
							if (desc.Substring(2,4) == "0001")
							{
								if (!gotDesc)
								{
									idNode.Text = idNode.Text + " ("+desc.Substring(8)+")";
									gotDesc = true;
								}
							}
							// The last entry in the list is marked in use; with entries A, B and
							// C, only C gets the suffix.
							if (i == conflicts.Conflicts[gameMode][id].Count-1)
								idNode.Nodes.Add(new TreeNode(desc+" (IN USE)"));
							else
								idNode.Nodes.Add(new TreeNode(desc));
						}
						gmNode.Nodes.Add(idNode);
					}
				}
				treeConflicts.Nodes.Add(gmNode);
			}

			treeConflicts.EndUpdate();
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConflictViewer));
			this.treeConflicts = new System.Windows.Forms.TreeView();
			this.buttonOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// treeConflicts
			// 
			this.treeConflicts.Location = new System.Drawing.Point(13, 12);
			this.treeConflicts.Name = "treeConflicts";
			this.treeConflicts.Size = new System.Drawing.Size(565, 512);
			this.treeConflicts.TabIndex = 0;
			// 
			// buttonOK
			// 
			this.buttonOK.Location = new System.Drawing.Point(235, 535);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(124, 26);
			this.buttonOK.TabIndex = 1;
			this.buttonOK.Text = "OK";
			this.buttonOK.UseVisualStyleBackColor = true;
			this.buttonOK.Click += new System.EventHandler(this.ClickOK);
			// 
			// ConflictViewer
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(592, 573);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.treeConflicts);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "ConflictViewer";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "ConflictViewer";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
