/*
 * Shows a dialog where the user filters a list of script commands by typing and sends the chosen
 * one back to the Editor. The constructor fills both the visible list and a master copy, and each
 * keystroke rebuilds the visible list from that copy. Accept picks a command, strips a leading
 * '@', wraps it in the bracket kind given at construction, passes it to
 * Editor.AutoCompleteCallback and closes the form.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace X3_Script_Editor
{
	public class AutoComplete : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox command;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private Button accept;
		private Button cancel;
		/// <summary>
		/// Master list of every command passed in; the visible list is rebuilt from it, so
		/// filtering never loses entries.
		/// </summary>
		private ArrayList originalChoices;
		private ListBox choices;
		private Editor editor;
		private BracketType bracketType;

		public AutoComplete(Editor editor, ArrayList commands, BracketType bracketType, bool caseSensitive)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			this.editor = editor;
			this.bracketType = bracketType;

			this.CaseSensitive = caseSensitive;

			choices.BeginUpdate();

			originalChoices = new ArrayList();
			foreach (object i in commands)
			{
				choices.Items.Add(i);
				originalChoices.Add(i);
			}

			choices.EndUpdate();


			// If required, set colours in the form according to config file
			if (editor.Config.Settings.ContainsKey("ColourAC"))
			{
				// The setting is read as three comma-separated decimals; fewer parts or a
				// non-number part throws.
				string[] hex = editor.Config.Settings["ColourAC"].Split(',');
				Color col = Color.FromArgb(int.Parse(hex[0]), int.Parse(hex[1]), int.Parse(hex[2]));

				// Set the colours
				this.choices.ForeColor = col;
				this.command.ForeColor = col;
			}
			if (editor.Config.Settings.ContainsKey("BackAC"))
			{
				string[] hex = editor.Config.Settings["BackAC"].Split(',');
				Color col = Color.FromArgb(int.Parse(hex[0]), int.Parse(hex[1]), int.Parse(hex[2]));

				// Set the colours
				this.choices.BackColor = col;
				this.command.BackColor = col;
			}
			if (editor.Config.Settings.ContainsKey("FontAC"))
			{
				string font = editor.Config.Settings["FontAC"];
				// Only the face name comes from the setting; the size is fixed at 8 points.
				System.Drawing.Font f = new System.Drawing.Font(font, 8.0f);

				// Set the font
				if (f != null)
				{
					this.choices.Font = f;
					this.command.Font = f;
				}
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AutoComplete));
            this.command = new System.Windows.Forms.TextBox();
            this.accept = new System.Windows.Forms.Button();
            this.cancel = new System.Windows.Forms.Button();
            this.choices = new System.Windows.Forms.ListBox();
            this.SuspendLayout();
            // 
            // command
            // 
            this.command.Location = new System.Drawing.Point(0, 0);
            this.command.Name = "command";
            this.command.Size = new System.Drawing.Size(376, 20);
            this.command.TabIndex = 0;
            this.command.TextChanged += new System.EventHandler(this.commandTextChanged);
            // 
            // accept
            // 
            this.accept.Location = new System.Drawing.Point(376, 0);
            this.accept.Name = "accept";
            this.accept.Size = new System.Drawing.Size(64, 24);
            this.accept.TabIndex = 2;
            this.accept.Text = "Accept";
            this.accept.Click += new System.EventHandler(this.clickAccept);
            // 
            // cancel
            // 
            this.cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancel.Location = new System.Drawing.Point(440, 0);
            this.cancel.Name = "cancel";
            this.cancel.Size = new System.Drawing.Size(64, 24);
            this.cancel.TabIndex = 3;
            this.cancel.Text = "Cancel";
            this.cancel.Click += new System.EventHandler(this.clickCancel);
            // 
            // choices
            // 
            this.choices.Location = new System.Drawing.Point(0, 24);
            this.choices.Name = "choices";
            this.choices.ScrollAlwaysVisible = true;
            this.choices.Size = new System.Drawing.Size(504, 199);
            this.choices.TabIndex = 1;
            this.choices.DoubleClick += new System.EventHandler(this.select);
            // 
            // AutoComplete
            // 
            this.AcceptButton = this.accept;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.cancel;
            this.ClientSize = new System.Drawing.Size(506, 229);
            this.Controls.Add(this.choices);
            this.Controls.Add(this.cancel);
            this.Controls.Add(this.accept);
            this.Controls.Add(this.command);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AutoComplete";
            this.ShowInTaskbar = false;
            this.Text = "AutoComplete";
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

		public bool CaseSensitive
		{
			get;set;
		}

		/// <summary>
		/// Keeps master entries containing the typed text anywhere, not just at the start; with
		/// CaseSensitive false both sides are lower-cased, so "ARR" matches "size of array".
		/// Entries are cast to string here, so the list must hold strings.
		/// </summary>
		private void commandTextChanged(object sender, EventArgs e)
		{
			choices.BeginUpdate();
			choices.Items.Clear();
			foreach (string i in originalChoices)
			{
				string cmdText = command.Text;
				string choiceText = i;
				if (!CaseSensitive)
				{
					cmdText = cmdText.ToLower();
					choiceText = i.ToLower();
				}
				if (choiceText.IndexOf(cmdText, 0) >= 0)
					choices.Items.Add(i);
			}

			choices.EndUpdate();
		}

		private void clickAccept(object sender, EventArgs e)
		{
			// A single remaining match wins even if the typed text differs, then a highlighted
			// entry when nothing was typed, then the raw typed text.
			string cmd = "";
			// Select the first item
			if (choices.Items.Count == 1) cmd = choices.Items[0] as string;
			// If the command hasn't changed and one of the choices is highlighted, use that
			else if (choices.SelectedIndex >= 0 && command.Text == "") cmd = choices.SelectedItem.ToString();
			// Otherwise, use the command entered!!!
			else cmd = command.Text;
			// Only a leading '@' is removed, so "@foo" with Curly brackets becomes "{foo}".
			if (cmd.StartsWith("@"))
			{
				cmd = cmd.Remove(cmd.IndexOf('@'), 1);
			}
			if (bracketType == BracketType.Curly)
			{
				cmd = "{" + cmd + "}";
			}
			else if (bracketType == BracketType.Square)
			{
				cmd = "[" + cmd + "]";
			}
			editor.AutoCompleteCallback(cmd);
			// The dialog closes itself after calling back.
			this.Close();
		}

		private void clickCancel(object sender, EventArgs e)
		{
			this.Close();
		}

		private void select(object sender, EventArgs e)
		{
			// Setting the text fires commandTextChanged, which narrows the list to entries
			// containing the picked one.
			command.Text = choices.SelectedItem as string;
		}

		public void sort()
		{
			// All entries are shown again after sorting, whatever filter text is already typed.
			originalChoices.Sort();
			choices.BeginUpdate();
			choices.Items.Clear();
			foreach (object i in originalChoices) choices.Items.Add(i);
			choices.EndUpdate();
		}

		/// <summary>
		/// None leaves the accepted command unwrapped.
		/// </summary>
		public enum BracketType
		{
			None = 0,
			Curly = 1,
			Square = 2
		}
	}
}
