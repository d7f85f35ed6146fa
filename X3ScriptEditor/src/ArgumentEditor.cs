/*
 * Collects a script argument's name, type and description and passes the result to an Editor. One
 * constructor starts in add mode. The other fills the fields from an existing ScriptArgument and
 * switches to edit mode. On OK, add checks the name and the type, then turns the type's display
 * name into a code through the editor's ParamTypes. It then either hands a new ScriptArgument to
 * AddArgument or overwrites the held argument, and marks the current script unsaved.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text.RegularExpressions;

namespace X3_Script_Editor
{
	/// <summary>
	/// Dialog that either adds a new script argument (adding is true) or edits an existing
	/// ScriptArgument in place (adding is false).
	/// </summary>
	public class ArgumentEditor : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.TextBox textName;
		private System.Windows.Forms.TextBox textDesc;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.ComboBox comboType;
        /// <summary>
        /// Supplies the ParamTypes lookup, AddArgument and CurrentScript that add uses; both
        /// constructors set it.
        /// </summary>
        private Editor _editor;
        /// <summary>
        /// True after the one-argument constructor and false after the edit constructor; add uses
        /// it to choose between creating a new argument and changing the existing one.
        /// </summary>
        private bool adding;
        private System.Windows.Forms.Button buttonCancel;
        /// <summary>
        /// Set only by the edit constructor and stays null when adding; add reads it only when
        /// adding is false.
        /// </summary>
        private ScriptArgument argument;

		public ArgumentEditor(Editor editor)
		{
			InitializeComponent();
			
			_editor = editor;
            adding = true;
		}

        /// <summary>
        /// Edit mode: fields are prefilled from arg, and OK writes back into that same object
        /// instead of adding a new one.
        /// </summary>
        public ArgumentEditor(Editor editor, ScriptArgument arg)
        {
            // Must run first so that the text boxes and the combo exist before they are filled
            // below.
            InitializeComponent();

            _editor = editor;
            argument = arg;

            textName.Text = arg.Name;
            textDesc.Text = arg.Description;
            // The combo is a DropDownList, so a type string not in the list leaves it unselected
            // and the empty-type check on OK rejects it.
            comboType.Text = arg.Type;

            // Set the mode
            adding = false;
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ArgumentEditor));
            this.textName = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.textDesc = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.buttonOK = new System.Windows.Forms.Button();
            this.comboType = new System.Windows.Forms.ComboBox();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // textName
            // 
            this.textName.Location = new System.Drawing.Point(112, 8);
            this.textName.Name = "textName";
            this.textName.Size = new System.Drawing.Size(256, 20);
            this.textName.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(8, 10);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(96, 16);
            this.label1.TabIndex = 1;
            this.label1.Text = "Argument Name";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(8, 34);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(96, 16);
            this.label2.TabIndex = 3;
            this.label2.Text = "Argument Type";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // textDesc
            // 
            this.textDesc.Location = new System.Drawing.Point(112, 56);
            this.textDesc.Name = "textDesc";
            this.textDesc.Size = new System.Drawing.Size(256, 20);
            this.textDesc.TabIndex = 2;
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(8, 58);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(96, 16);
            this.label3.TabIndex = 5;
            this.label3.Text = "Argument Desc";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // buttonOK
            // 
            this.buttonOK.Location = new System.Drawing.Point(84, 82);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(88, 24);
            this.buttonOK.TabIndex = 3;
            this.buttonOK.Text = "OK";
            this.buttonOK.Click += new System.EventHandler(this.add);
            // 
            // comboType
            // 
            this.comboType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboType.Items.AddRange(new object[] {
            "Flight Retcode",
            "Number",
            "Object Command",
            "Object Command/Signal",
            "Object Signal",
            "Relation",
            "String",
            "Value",
            "Var/All Wares",
            "Var/Array",
            "Var/Asteroid",
            "Var/Boolean",
            "Var/Class",
            "Var/Constant",
            "Var/Environment",
            "Var/Flying Ware",
            "Var/Homebase and Resource",
            "Var/Homebase and Product",
            "Var/Homebase and Ware",
            "Var/Jumpdrive Gate",
            "Var/Number",
            "Var/Passenger",
            "Var/Passenger of Ship",
            "Var/Quest",
            "Var/Race",
            "Var/Script Data Type",
            "Var/Sector",
            "Var/Sector Position",
            "Var/Ship",
            "Var/Ship and Passenger",
            "Var/Ship and Ware",
            "Var/Ship Type",
            "Var/Ship Type/Station Type",
            "Var/Ship owned by Player",
            "Var/Ship/Station",
            "Var/Ship/Station owned by Player",
            "Var/Station",
            "Var/Station and Product",
            "Var/Station and Resource",
            "Var/Station and Ware",
            "Var/Station owned by Player",
            "Var/Station Type",
            "Var/Station/Carrier",
            "Var/Station/Carrier to dock at",
            "Var/Station/Carrier owned by Player",
            "Var/Stations Serial",
            "Var/String",
            "Var/Transport Class",
            "Var/Ware",
            "Var/Ware of Ship",
            "Var/Warpgate",
            "Var/Wing",
            "Var/Wing Command"});
            this.comboType.Location = new System.Drawing.Point(112, 32);
            this.comboType.Name = "comboType";
            this.comboType.Size = new System.Drawing.Size(256, 21);
            this.comboType.TabIndex = 1;
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(204, 82);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(88, 24);
            this.buttonCancel.TabIndex = 6;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.Click += new System.EventHandler(this.ClickCancel);
            // 
            // ArgumentEditor
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(376, 111);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.comboType);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.textDesc);
            this.Controls.Add(this.textName);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ArgumentEditor";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Add Arguments";
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// For example "Ship2" passes the name check, while "2Ship", "my_ship" and an empty name
		/// fail it, because the pattern needs a leading letter followed only by letters or digits.
		/// </summary>
		private void add(object sender, System.EventArgs e)
		{
			//test name.
			string argName = textName.Text;
			string argDesc = textDesc.Text;
			string argType = comboType.Text;

			//Check the name is acceptable
			Match newMatch = Regex.Match(argName, @"^[a-zA-Z]([a-zA-Z]|[0-9])*$");

			if (!newMatch.Success)
			{
				MessageBox.Show(this, "Argument names must start with a letter and should contain only letters and numbers!");
				return;
			}

			// Check it has a type
			if (argType.Length == 0)
			{
				// comboType.Text is empty only when nothing is picked, because the drop-down list
				// style blocks free typing.
				MessageBox.Show(this, "You must select a type!");
				return;
			}

			//Success, so get type string.
			string outputstr = _editor.XData.ParamTypes.GetKey(argType);

			// Add or change the record
            if (adding)
            {
                // The new argument carries both the display type and the code that was looked up
                // for it.
                _editor.AddArgument(new ScriptArgument(argName, argType, outputstr, argDesc));
            }
            else
            {
                // The object is changed in place, so anything already holding it sees the new
                // values without the argument being added again.
                argument.Name = argName;
                argument.Description = argDesc;
                argument.Type = argType;
                // Same lookup as outputstr, so in both modes TypeCode is derived from the display
                // name.
                argument.TypeCode = _editor.XData.ParamTypes.GetKey(argType);
            }
            // Both an added and an edited argument leave the script unsaved.
            _editor.CurrentScript.Unsaved = true;

			// OK closes the form; both validation failures return first, so the dialog stays open
			// for correction.
			Close();

		}

        /// <summary>
        /// Closes without touching the editor or the argument, so the script's unsaved flag is left
        /// as it was.
        /// </summary>
        private void ClickCancel(object sender, System.EventArgs e)
        {
            Close();
        }
	}
}
