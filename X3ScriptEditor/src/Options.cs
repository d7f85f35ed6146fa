/*
 * Lets the user edit the editor's options. The constructor copies directory paths, mod catalogue
 * files, flags, the language choice, colours and fonts from the Editor and its Config.Settings
 * into the controls. SaveSettings copies them all back and saves when OK is pressed. Until then,
 * colours and fonts are held only on the six sample text boxes, which SetColour, SaveColour,
 * SetFont and SaveFont read and write as strings. Language radios are paired by list index with
 * the editor's menu items, and picking one can switch the editor's language at once. The saved
 * flag, set only by SaveSettings, decides whether closing the form asks for confirmation.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace X3_Script_Editor
{
	/// <summary>
	/// Summary description for Options.
	/// </summary>
	public class Options : System.Windows.Forms.Form
	{
		#region Variables & Components------------------------------------------
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button buttonBrowseX3;
		private System.Windows.Forms.Button buttonBrowseScripts;
		private System.Windows.Forms.TextBox textX3Directory;
		private System.Windows.Forms.TextBox textScriptDirectory;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.CheckBox checkSyntax;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.GroupBox groupLanguages;
		private System.Windows.Forms.RadioButton radioLang1;
		private System.Windows.Forms.RadioButton radioLang2;
		private System.Windows.Forms.RadioButton radioLang3;
		private System.Windows.Forms.RadioButton radioLang4;
		private System.Windows.Forms.RadioButton radioLang5;
		private System.Windows.Forms.RadioButton radioLang6;
		private System.Windows.Forms.RadioButton radioLang7;
		/// <summary>
		/// The editor whose properties, menu items and Config.Settings the constructor reads and
		/// SaveSettings writes back.
		/// </summary>
		private Editor				_editor;
		/// <summary>
		/// The seven language radio buttons, reordered in the constructor so that index i lines up
		/// with index i of editorLanguages.
		/// </summary>
		private ArrayList			radioGaGa;	
		/// <summary>
		/// The editor's language menu items, in the order the constructor adds them. SelectLanguage
		/// and SaveSettings set their Checked flags from the radios.
		/// </summary>
		private ArrayList			editorLanguages;
		private System.Windows.Forms.CheckBox checkPostprocess;
		private System.Windows.Forms.CheckBox checkBackups;
		private System.Windows.Forms.CheckBox checkAutoIncrement;
		private System.Windows.Forms.CheckBox checkNoEmptyTabs;
		private System.Windows.Forms.TextBox textScriptEditor;
		private System.Windows.Forms.TextBox textObjectList;
		private System.Windows.Forms.TextBox textResultsBox;
		private System.Windows.Forms.TextBox textScriptData;
		private System.Windows.Forms.Button buttonColourSE;
		private System.Windows.Forms.Button buttonBackSE;
		private System.Windows.Forms.Button buttonFontSE;
		private System.Windows.Forms.Button buttonColourOL;
		private System.Windows.Forms.Button buttonBackOL;
		private System.Windows.Forms.Button buttonFontOL;
		private System.Windows.Forms.Button buttonColourRD;
		private System.Windows.Forms.Button buttonBackRD;
		private System.Windows.Forms.Button buttonFontRD;
		private System.Windows.Forms.Button buttonColourSI;
		private System.Windows.Forms.Button buttonBackSI;
		private System.Windows.Forms.Button buttonFontSI;
		private System.Windows.Forms.GroupBox groupAppearance;
		private System.Windows.Forms.CheckBox checkCaseSensitive;
		private System.Windows.Forms.TextBox textX2ScriptDirectory;
		private System.Windows.Forms.TextBox textX2Directory;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Button buttonFontAC;
		private System.Windows.Forms.Button buttonBackAC;
		private System.Windows.Forms.Button buttonColourAC;
		private System.Windows.Forms.TextBox textAutocomplete;
		private System.Windows.Forms.Button buttonFontCV;
		private System.Windows.Forms.Button buttonBackCV;
		private System.Windows.Forms.Button buttonColourCV;
		private System.Windows.Forms.TextBox textConflictViewer;
		private System.Windows.Forms.Button buttonCancel;
		/// <summary>
		/// Starts false and is set only by SaveSettings. Cancel and the window's close box leave it
		/// false, so ClosingDown asks before closing.
		/// </summary>
		private bool saved;
		private System.Windows.Forms.TextBox textX3TCScriptDirectory;
		private System.Windows.Forms.TextBox textX3TCDirectory;
		private System.Windows.Forms.Button button3;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Button button4;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabX3TC;
		private System.Windows.Forms.TabPage tabX3;
		private System.Windows.Forms.TabPage tabX2;
		private System.Windows.Forms.TextBox textX3TCmodfile;
		private System.Windows.Forms.Button button5;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.TextBox textX3modfile;
		private System.Windows.Forms.Button button6;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.TextBox textX2modfile;
		private System.Windows.Forms.Button button7;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.CheckBox checkUpdateCheck;
		private System.Windows.Forms.TabPage tabX3AP;
		private System.Windows.Forms.TextBox textX3APmodfile;
		private System.Windows.Forms.Button button8;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.TextBox textX3APScriptDirectory;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.TextBox textX3APDirectory;
		private System.Windows.Forms.Button button9;
		private System.Windows.Forms.Button button10;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.CheckBox checkIndentComments;
		private System.Windows.Forms.Label labelX3APWarning;
		/// <summary>
		/// Stored from the constructor argument. SelectLanguage is the only code that reads it.
		/// </summary>
		private bool onStartup;
		#endregion--------------------------------------------- Variables/Components
		#region Construct/Destruct----------------------------------------------
		/// <summary>
		/// Passes false, so selecting a language while this dialog is open calls the editor's
		/// ChangeLanguage at once.
		/// </summary>
		public Options(Editor ed) : this(ed,false) {}
		/// <summary>
		/// Sets up the dialog from the editor's current state. When onStartup is true, choosing a
		/// language only marks the menu item and does not call ChangeLanguage.
		/// </summary>
		public Options(Editor ed, bool onStartup)
		{
			// Required for Windows Form Designer support
			InitializeComponent();
			// Must be assigned before the SetColour and SetFont calls below, because they read
			// _editor.Config.
			_editor = ed;
			this.onStartup = onStartup;
			// Collects the seven radio buttons so they can be paired by index with the editor's
			// language menu items.
			radioGaGa = new ArrayList();
			// The foreach casts every child of groupLanguages to RadioButton. Adding any other
			// control to that group box makes this loop throw InvalidCastException.
			foreach (RadioButton control in this.groupLanguages.Controls)
				radioGaGa.Add(control);
			
			// The designer adds radioLang7 first and radioLang1 last, so the collection comes out
			// in reverse. Reversing it makes index 0 radioLang1, matching the first entry of
			// editorLanguages. If the designer's add order changes, the radio-to-language pairing
			// silently shifts.
			radioGaGa.Reverse();
			// The order here must match radioGaGa exactly, and both lists must hold seven entries,
			// or the index lookups below pair the wrong items or fail.
			editorLanguages = new ArrayList();
			// Each of these members is read back with an "as MenuItem" cast. Anything that is not
			// a MenuItem becomes null, and the later item.Text access then throws.
			editorLanguages.Add(ed.Lang33);
			editorLanguages.Add(ed.Lang34);
			editorLanguages.Add(ed.Lang39);
			editorLanguages.Add(ed.Lang42);
			editorLanguages.Add(ed.Lang44);
			editorLanguages.Add(ed.Lang48);
			editorLanguages.Add(ed.Lang49);
			// Runs once per radio button and indexes editorLanguages with the same i, so the two
			// lists must hold the same number of entries.
			for (int i = 0; i < radioGaGa.Count; i++)
			{
				RadioButton radio = radioGaGa[i] as RadioButton;
				MenuItem item = editorLanguages[i] as MenuItem;
				// The radio label copies the menu text. SaveSettings takes the language code from
				// the menu item's text, not from this label.
				radio.Text = item.Text;
				// Checked is set before the handler is attached, so filling in the initial state
				// never runs SelectLanguage.
				radio.Checked = item.Checked;
				radio.CheckedChanged += new EventHandler(this.SelectLanguage);
			}

			// These six flags come from the editor. The syntax-highlighting and post-processing
			// boxes are not set here.
			checkBackups.Checked = ed.MakeBackups;
			checkAutoIncrement.Checked = ed.AutoIncrementVersion;
			checkNoEmptyTabs.Checked = ed.NoEmptyTabs;
			checkCaseSensitive.Checked = ed.CaseSensitiveAutocomplete;
			checkUpdateCheck.Checked = ed.CheckForScriptChanges;
			checkIndentComments.Checked = ed.IndentComments;

			// Get Colours
			SetColour(textScriptEditor,"ColourSE",true);
			SetColour(textObjectList,"ColourOL",true);
			SetColour(textResultsBox,"ColourRB",true);
			SetColour(textScriptData,"ColourSI",true);
			SetColour(textConflictViewer, "ColourCV",true);
			SetColour(textAutocomplete, "ColourAC", true);

			// Background colours
			SetColour(textScriptEditor,"BackSE",false);
			SetColour(textObjectList,"BackOL",false);
			SetColour(textResultsBox,"BackRB",false);
			SetColour(textScriptData,"BackSI",false);
			SetColour(textConflictViewer, "BackCV", false);
			SetColour(textAutocomplete, "BackAC", false);

			// Fonts
			SetFont(textScriptEditor,"FontSE");
			SetFont(textObjectList,"FontOL");
			SetFont(textResultsBox,"FontRB");
			SetFont(textScriptData,"FontSI");
			SetFont(textConflictViewer, "FontCV");
			SetFont(textAutocomplete, "FontAC");

			// Directories
			this.textX2Directory.Text = ed.X2Directory;
			this.textX2ScriptDirectory.Text = ed.X2ScriptsDirectory;
			this.textX2modfile.Text = ed.X2ModFile;
			// Same order rule as the X2 pair: the install path is assigned first, then the stored
			// script path replaces the one ChangeX3Dir derives.
			this.textX3Directory.Text = ed.X3Directory;
			this.textScriptDirectory.Text = ed.X3ScriptsDirectory;
			this.textX3modfile.Text = ed.X3ModFile;
			// Same order rule, with ChangeX3TCDir deriving the script path.
			this.textX3TCDirectory.Text = ed.X3TCDirectory;
			this.textX3TCScriptDirectory.Text = ed.X3TCScriptsDirectory;
			this.textX3TCmodfile.Text = ed.X3TCModFile;
			// Same order rule, with ChangeX3APDir deriving the script path.
			this.textX3APDirectory.Text = ed.X3APDirectory;
			this.textX3APScriptDirectory.Text = ed.X3APScriptsDirectory;
			this.textX3APmodfile.Text = ed.X3APModFile;
		}
		/// <summary>
		/// Reads a colour stored as "R,G,B", for example "0,255,0" for lime, and applies it as the
		/// fore or back colour. If the key is absent, the designer colour stays. A value with fewer
		/// than three parts or a non-number throws here. Alpha is not stored, so the colour is
		/// always opaque.
		/// </summary>
		private void SetColour(Control control, string setting, bool foreColour)
		{
			// A missing key is not an error. The sample box then keeps the colour set in
			// InitializeComponent.
			if (_editor.Config.Settings.ContainsKey(setting))
			{
				string colour = (string)_editor.Config.Settings[setting];
				// Only the first three parts are used, so "10,20,30,40" reads as R=10, G=20, B=30.
				string[] values = colour.Split(',');
				// Color.FromArgb throws ArgumentException when a part lies outside 0 to 255, for
				// example "300,0,0".
				Color theColour = Color.FromArgb(int.Parse(values[0]),int.Parse(values[1]),int.Parse(values[2]));
				if (foreColour)
					control.ForeColor = theColour;
				else
					control.BackColor = theColour;
			}
		}
		/// <summary>
		/// Writes only R, G and B in the "R,G,B" form that SetColour reads back, so any alpha is
		/// dropped.
		/// </summary>
		private void SaveColour(Control control, string setting, bool foreColour)
		{
			Color theColour = foreColour ? control.ForeColor : control.BackColor;
			// For example, Color.Lime is written as "0,255,0", and SetColour turns that back into
			// the same RGB colour.
			string colour = theColour.R.ToString() + "," + theColour.G.ToString() + "," + theColour.B.ToString();
			_editor.Config.Settings[setting] = colour;
		}
		/// <summary>
		/// Reads a font stored as "name:size", for example "Courier New:8.25". If there is no size
		/// part, the size is 8. Style and unit are not stored, so the font always comes back
		/// regular. The size is parsed in the current culture.
		/// </summary>
		private void SetFont(Control control, string setting)
		{
			if (_editor.Config.Settings.ContainsKey(setting))
			{
				string fontData = _editor.Config.Settings[setting] as string;
				// A font name that contains ':' splits into more than two parts. For example,
				// "A:B:9" then fails the length check, so the name becomes "A" and the size 8.
				string[] values = fontData.Split(':');
				string fontName = values[0];
				float fontSize = 8;
				if (values.Length == 2)
					fontSize = float.Parse(values[1]);

				Font f = new Font(fontName,fontSize);
				if (f != null)
					control.Font = f;
			}
		}
		/// <summary>
		/// Writes "name:size", using the current culture's number format, which SetFont parses
		/// back. Bold, italic and other styles are not kept.
		/// </summary>
		private void SaveFont(Control control, string setting)
		{
			// Font.Size is in the font's own unit. SetFont rebuilds the font in points, so a font
			// in another unit comes back with the same number but a different real size.
			_editor.Config.Settings[setting] = control.Font.Name + ":" + control.Font.Size.ToString();
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if( disposing )
			{
				// InitializeComponent here never assigns components, so it stays null unless other
				// code sets it.
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion--------------------------------------------- Construct/Destruct
		#region Milk and cookies------------------------------------------------
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Options));
			this.label1 = new System.Windows.Forms.Label();
			this.textX3Directory = new System.Windows.Forms.TextBox();
			this.buttonBrowseX3 = new System.Windows.Forms.Button();
			this.buttonBrowseScripts = new System.Windows.Forms.Button();
			this.textScriptDirectory = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.buttonOK = new System.Windows.Forms.Button();
			this.checkSyntax = new System.Windows.Forms.CheckBox();
			this.groupLanguages = new System.Windows.Forms.GroupBox();
			this.radioLang7 = new System.Windows.Forms.RadioButton();
			this.radioLang6 = new System.Windows.Forms.RadioButton();
			this.radioLang5 = new System.Windows.Forms.RadioButton();
			this.radioLang4 = new System.Windows.Forms.RadioButton();
			this.radioLang3 = new System.Windows.Forms.RadioButton();
			this.radioLang2 = new System.Windows.Forms.RadioButton();
			this.radioLang1 = new System.Windows.Forms.RadioButton();
			this.checkPostprocess = new System.Windows.Forms.CheckBox();
			this.checkBackups = new System.Windows.Forms.CheckBox();
			this.checkAutoIncrement = new System.Windows.Forms.CheckBox();
			this.checkNoEmptyTabs = new System.Windows.Forms.CheckBox();
			this.textScriptEditor = new System.Windows.Forms.TextBox();
			this.textObjectList = new System.Windows.Forms.TextBox();
			this.textResultsBox = new System.Windows.Forms.TextBox();
			this.textScriptData = new System.Windows.Forms.TextBox();
			this.buttonColourSE = new System.Windows.Forms.Button();
			this.buttonBackSE = new System.Windows.Forms.Button();
			this.buttonFontSE = new System.Windows.Forms.Button();
			this.buttonColourOL = new System.Windows.Forms.Button();
			this.buttonBackOL = new System.Windows.Forms.Button();
			this.buttonFontOL = new System.Windows.Forms.Button();
			this.buttonColourRD = new System.Windows.Forms.Button();
			this.buttonBackRD = new System.Windows.Forms.Button();
			this.buttonFontRD = new System.Windows.Forms.Button();
			this.buttonColourSI = new System.Windows.Forms.Button();
			this.buttonBackSI = new System.Windows.Forms.Button();
			this.buttonFontSI = new System.Windows.Forms.Button();
			this.groupAppearance = new System.Windows.Forms.GroupBox();
			this.buttonFontAC = new System.Windows.Forms.Button();
			this.buttonBackAC = new System.Windows.Forms.Button();
			this.buttonColourAC = new System.Windows.Forms.Button();
			this.textAutocomplete = new System.Windows.Forms.TextBox();
			this.buttonFontCV = new System.Windows.Forms.Button();
			this.buttonBackCV = new System.Windows.Forms.Button();
			this.buttonColourCV = new System.Windows.Forms.Button();
			this.textConflictViewer = new System.Windows.Forms.TextBox();
			this.checkCaseSensitive = new System.Windows.Forms.CheckBox();
			this.textX2ScriptDirectory = new System.Windows.Forms.TextBox();
			this.textX2Directory = new System.Windows.Forms.TextBox();
			this.button1 = new System.Windows.Forms.Button();
			this.label3 = new System.Windows.Forms.Label();
			this.button2 = new System.Windows.Forms.Button();
			this.label4 = new System.Windows.Forms.Label();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.textX3TCScriptDirectory = new System.Windows.Forms.TextBox();
			this.textX3TCDirectory = new System.Windows.Forms.TextBox();
			this.button3 = new System.Windows.Forms.Button();
			this.label5 = new System.Windows.Forms.Label();
			this.button4 = new System.Windows.Forms.Button();
			this.label6 = new System.Windows.Forms.Label();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabX3AP = new System.Windows.Forms.TabPage();
			this.textX3APmodfile = new System.Windows.Forms.TextBox();
			this.button8 = new System.Windows.Forms.Button();
			this.label10 = new System.Windows.Forms.Label();
			this.textX3APScriptDirectory = new System.Windows.Forms.TextBox();
			this.label11 = new System.Windows.Forms.Label();
			this.textX3APDirectory = new System.Windows.Forms.TextBox();
			this.button9 = new System.Windows.Forms.Button();
			this.button10 = new System.Windows.Forms.Button();
			this.label12 = new System.Windows.Forms.Label();
			this.tabX3TC = new System.Windows.Forms.TabPage();
			this.textX3TCmodfile = new System.Windows.Forms.TextBox();
			this.button5 = new System.Windows.Forms.Button();
			this.label7 = new System.Windows.Forms.Label();
			this.tabX3 = new System.Windows.Forms.TabPage();
			this.textX3modfile = new System.Windows.Forms.TextBox();
			this.button6 = new System.Windows.Forms.Button();
			this.label8 = new System.Windows.Forms.Label();
			this.tabX2 = new System.Windows.Forms.TabPage();
			this.textX2modfile = new System.Windows.Forms.TextBox();
			this.button7 = new System.Windows.Forms.Button();
			this.label9 = new System.Windows.Forms.Label();
			this.checkUpdateCheck = new System.Windows.Forms.CheckBox();
			this.checkIndentComments = new System.Windows.Forms.CheckBox();
			this.labelX3APWarning = new System.Windows.Forms.Label();
			this.groupLanguages.SuspendLayout();
			this.groupAppearance.SuspendLayout();
			this.tabControl1.SuspendLayout();
			this.tabX3AP.SuspendLayout();
			this.tabX3TC.SuspendLayout();
			this.tabX3.SuspendLayout();
			this.tabX2.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(6, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(328, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "X3 Directory (location of X3.exe)";
			// 
			// textX3Directory
			// 
			this.textX3Directory.Location = new System.Drawing.Point(6, 26);
			this.textX3Directory.Name = "textX3Directory";
			this.textX3Directory.Size = new System.Drawing.Size(256, 20);
			this.textX3Directory.TabIndex = 1;
			this.textX3Directory.TextChanged += new System.EventHandler(this.ChangeX3Dir);
			// 
			// buttonBrowseX3
			// 
			this.buttonBrowseX3.Location = new System.Drawing.Point(270, 26);
			this.buttonBrowseX3.Name = "buttonBrowseX3";
			this.buttonBrowseX3.Size = new System.Drawing.Size(64, 20);
			this.buttonBrowseX3.TabIndex = 2;
			this.buttonBrowseX3.Text = "Browse";
			this.buttonBrowseX3.Click += new System.EventHandler(this.clickBrowseX3);
			// 
			// buttonBrowseScripts
			// 
			this.buttonBrowseScripts.Location = new System.Drawing.Point(270, 67);
			this.buttonBrowseScripts.Name = "buttonBrowseScripts";
			this.buttonBrowseScripts.Size = new System.Drawing.Size(64, 20);
			this.buttonBrowseScripts.TabIndex = 4;
			this.buttonBrowseScripts.Text = "Browse";
			this.buttonBrowseScripts.Click += new System.EventHandler(this.clickBrowseScripts);
			// 
			// textScriptDirectory
			// 
			this.textScriptDirectory.Location = new System.Drawing.Point(6, 67);
			this.textScriptDirectory.Name = "textScriptDirectory";
			this.textScriptDirectory.Size = new System.Drawing.Size(256, 20);
			this.textScriptDirectory.TabIndex = 3;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(6, 51);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(328, 16);
			this.label2.TabIndex = 3;
			this.label2.Text = "X3 Script Directory (where you keep your scripts)";
			// 
			// buttonOK
			// 
			this.buttonOK.Location = new System.Drawing.Point(41, 335);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(108, 24);
			this.buttonOK.TabIndex = 40;
			this.buttonOK.Text = "&OK";
			this.buttonOK.Click += new System.EventHandler(this.clickOK);
			// 
			// checkSyntax
			// 
			this.checkSyntax.Checked = true;
			this.checkSyntax.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkSyntax.Location = new System.Drawing.Point(12, 199);
			this.checkSyntax.Name = "checkSyntax";
			this.checkSyntax.Size = new System.Drawing.Size(136, 16);
			this.checkSyntax.TabIndex = 9;
			this.checkSyntax.Text = "&Syntax Highlighting";
			// 
			// groupLanguages
			// 
			this.groupLanguages.Controls.Add(this.radioLang7);
			this.groupLanguages.Controls.Add(this.radioLang6);
			this.groupLanguages.Controls.Add(this.radioLang5);
			this.groupLanguages.Controls.Add(this.radioLang4);
			this.groupLanguages.Controls.Add(this.radioLang3);
			this.groupLanguages.Controls.Add(this.radioLang2);
			this.groupLanguages.Controls.Add(this.radioLang1);
			this.groupLanguages.Location = new System.Drawing.Point(375, 12);
			this.groupLanguages.Name = "groupLanguages";
			this.groupLanguages.Size = new System.Drawing.Size(335, 96);
			this.groupLanguages.TabIndex = 8;
			this.groupLanguages.TabStop = false;
			this.groupLanguages.Text = "Languages";
			// 
			// radioLang7
			// 
			this.radioLang7.Location = new System.Drawing.Point(232, 16);
			this.radioLang7.Name = "radioLang7";
			this.radioLang7.Size = new System.Drawing.Size(88, 24);
			this.radioLang7.TabIndex = 21;
			this.radioLang7.Text = "radioButton7";
			// 
			// radioLang6
			// 
			this.radioLang6.Location = new System.Drawing.Point(120, 64);
			this.radioLang6.Name = "radioLang6";
			this.radioLang6.Size = new System.Drawing.Size(104, 24);
			this.radioLang6.TabIndex = 20;
			this.radioLang6.Text = "radioButton6";
			// 
			// radioLang5
			// 
			this.radioLang5.Location = new System.Drawing.Point(120, 40);
			this.radioLang5.Name = "radioLang5";
			this.radioLang5.Size = new System.Drawing.Size(104, 24);
			this.radioLang5.TabIndex = 19;
			this.radioLang5.Text = "radioButton5";
			// 
			// radioLang4
			// 
			this.radioLang4.Location = new System.Drawing.Point(120, 16);
			this.radioLang4.Name = "radioLang4";
			this.radioLang4.Size = new System.Drawing.Size(104, 24);
			this.radioLang4.TabIndex = 18;
			this.radioLang4.Text = "radioButton4";
			// 
			// radioLang3
			// 
			this.radioLang3.Location = new System.Drawing.Point(8, 64);
			this.radioLang3.Name = "radioLang3";
			this.radioLang3.Size = new System.Drawing.Size(104, 24);
			this.radioLang3.TabIndex = 17;
			this.radioLang3.Text = "radioButton3";
			// 
			// radioLang2
			// 
			this.radioLang2.Location = new System.Drawing.Point(8, 40);
			this.radioLang2.Name = "radioLang2";
			this.radioLang2.Size = new System.Drawing.Size(104, 24);
			this.radioLang2.TabIndex = 16;
			this.radioLang2.Text = "radioButton2";
			// 
			// radioLang1
			// 
			this.radioLang1.Location = new System.Drawing.Point(8, 16);
			this.radioLang1.Name = "radioLang1";
			this.radioLang1.Size = new System.Drawing.Size(104, 24);
			this.radioLang1.TabIndex = 15;
			this.radioLang1.Text = "radioButton1";
			// 
			// checkPostprocess
			// 
			this.checkPostprocess.Checked = true;
			this.checkPostprocess.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkPostprocess.Location = new System.Drawing.Point(170, 195);
			this.checkPostprocess.Name = "checkPostprocess";
			this.checkPostprocess.Size = new System.Drawing.Size(192, 24);
			this.checkPostprocess.TabIndex = 10;
			this.checkPostprocess.Text = "Enabling macro post-processing";
			// 
			// checkBackups
			// 
			this.checkBackups.Checked = true;
			this.checkBackups.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBackups.Location = new System.Drawing.Point(170, 225);
			this.checkBackups.Name = "checkBackups";
			this.checkBackups.Size = new System.Drawing.Size(208, 24);
			this.checkBackups.TabIndex = 12;
			this.checkBackups.Text = "Make backups when saving";
			// 
			// checkAutoIncrement
			// 
			this.checkAutoIncrement.Checked = true;
			this.checkAutoIncrement.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkAutoIncrement.Location = new System.Drawing.Point(12, 229);
			this.checkAutoIncrement.Name = "checkAutoIncrement";
			this.checkAutoIncrement.Size = new System.Drawing.Size(142, 16);
			this.checkAutoIncrement.TabIndex = 11;
			this.checkAutoIncrement.Text = "&Auto increment version";
			// 
			// checkNoEmptyTabs
			// 
			this.checkNoEmptyTabs.Location = new System.Drawing.Point(12, 253);
			this.checkNoEmptyTabs.Name = "checkNoEmptyTabs";
			this.checkNoEmptyTabs.Size = new System.Drawing.Size(142, 28);
			this.checkNoEmptyTabs.TabIndex = 13;
			this.checkNoEmptyTabs.Text = "Auto-open empty script";
			// 
			// textScriptEditor
			// 
			this.textScriptEditor.BackColor = System.Drawing.Color.Black;
			this.textScriptEditor.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.textScriptEditor.ForeColor = System.Drawing.Color.Lime;
			this.textScriptEditor.Location = new System.Drawing.Point(8, 23);
			this.textScriptEditor.Name = "textScriptEditor";
			this.textScriptEditor.ReadOnly = true;
			this.textScriptEditor.Size = new System.Drawing.Size(158, 20);
			this.textScriptEditor.TabIndex = 0;
			this.textScriptEditor.Text = "Script Editor";
			// 
			// textObjectList
			// 
			this.textObjectList.BackColor = System.Drawing.SystemColors.Window;
			this.textObjectList.Location = new System.Drawing.Point(8, 54);
			this.textObjectList.Name = "textObjectList";
			this.textObjectList.ReadOnly = true;
			this.textObjectList.Size = new System.Drawing.Size(158, 20);
			this.textObjectList.TabIndex = 1;
			this.textObjectList.Text = "Object List";
			// 
			// textResultsBox
			// 
			this.textResultsBox.BackColor = System.Drawing.SystemColors.Window;
			this.textResultsBox.Location = new System.Drawing.Point(8, 87);
			this.textResultsBox.Name = "textResultsBox";
			this.textResultsBox.ReadOnly = true;
			this.textResultsBox.Size = new System.Drawing.Size(158, 20);
			this.textResultsBox.TabIndex = 2;
			this.textResultsBox.Text = "Results Display";
			// 
			// textScriptData
			// 
			this.textScriptData.BackColor = System.Drawing.SystemColors.Window;
			this.textScriptData.Location = new System.Drawing.Point(8, 119);
			this.textScriptData.Name = "textScriptData";
			this.textScriptData.ReadOnly = true;
			this.textScriptData.Size = new System.Drawing.Size(158, 20);
			this.textScriptData.TabIndex = 3;
			this.textScriptData.Text = "Script Information";
			// 
			// buttonColourSE
			// 
			this.buttonColourSE.Location = new System.Drawing.Point(172, 22);
			this.buttonColourSE.Name = "buttonColourSE";
			this.buttonColourSE.Size = new System.Drawing.Size(47, 21);
			this.buttonColourSE.TabIndex = 22;
			this.buttonColourSE.Text = "Colour";
			this.buttonColourSE.UseVisualStyleBackColor = true;
			this.buttonColourSE.Click += new System.EventHandler(this.ChangeColour);
			// 
			// buttonBackSE
			// 
			this.buttonBackSE.Location = new System.Drawing.Point(225, 22);
			this.buttonBackSE.Name = "buttonBackSE";
			this.buttonBackSE.Size = new System.Drawing.Size(47, 21);
			this.buttonBackSE.TabIndex = 23;
			this.buttonBackSE.Text = "Back";
			this.buttonBackSE.UseVisualStyleBackColor = true;
			this.buttonBackSE.Click += new System.EventHandler(this.ChangeBackground);
			// 
			// buttonFontSE
			// 
			this.buttonFontSE.Location = new System.Drawing.Point(278, 22);
			this.buttonFontSE.Name = "buttonFontSE";
			this.buttonFontSE.Size = new System.Drawing.Size(47, 21);
			this.buttonFontSE.TabIndex = 24;
			this.buttonFontSE.Text = "Font";
			this.buttonFontSE.UseVisualStyleBackColor = true;
			this.buttonFontSE.Click += new System.EventHandler(this.ChangeFont);
			// 
			// buttonColourOL
			// 
			this.buttonColourOL.Location = new System.Drawing.Point(172, 54);
			this.buttonColourOL.Name = "buttonColourOL";
			this.buttonColourOL.Size = new System.Drawing.Size(47, 21);
			this.buttonColourOL.TabIndex = 25;
			this.buttonColourOL.Text = "Colour";
			this.buttonColourOL.UseVisualStyleBackColor = true;
			this.buttonColourOL.Click += new System.EventHandler(this.ChangeColour);
			// 
			// buttonBackOL
			// 
			this.buttonBackOL.Location = new System.Drawing.Point(225, 54);
			this.buttonBackOL.Name = "buttonBackOL";
			this.buttonBackOL.Size = new System.Drawing.Size(47, 21);
			this.buttonBackOL.TabIndex = 26;
			this.buttonBackOL.Text = "Back";
			this.buttonBackOL.UseVisualStyleBackColor = true;
			this.buttonBackOL.Click += new System.EventHandler(this.ChangeBackground);
			// 
			// buttonFontOL
			// 
			this.buttonFontOL.Location = new System.Drawing.Point(278, 54);
			this.buttonFontOL.Name = "buttonFontOL";
			this.buttonFontOL.Size = new System.Drawing.Size(47, 21);
			this.buttonFontOL.TabIndex = 27;
			this.buttonFontOL.Text = "Font";
			this.buttonFontOL.UseVisualStyleBackColor = true;
			this.buttonFontOL.Click += new System.EventHandler(this.ChangeFont);
			// 
			// buttonColourRD
			// 
			this.buttonColourRD.Location = new System.Drawing.Point(172, 87);
			this.buttonColourRD.Name = "buttonColourRD";
			this.buttonColourRD.Size = new System.Drawing.Size(47, 21);
			this.buttonColourRD.TabIndex = 28;
			this.buttonColourRD.Text = "Colour";
			this.buttonColourRD.UseVisualStyleBackColor = true;
			this.buttonColourRD.Click += new System.EventHandler(this.ChangeColour);
			// 
			// buttonBackRD
			// 
			this.buttonBackRD.Location = new System.Drawing.Point(225, 87);
			this.buttonBackRD.Name = "buttonBackRD";
			this.buttonBackRD.Size = new System.Drawing.Size(47, 21);
			this.buttonBackRD.TabIndex = 29;
			this.buttonBackRD.Text = "Back";
			this.buttonBackRD.UseVisualStyleBackColor = true;
			this.buttonBackRD.Click += new System.EventHandler(this.ChangeBackground);
			// 
			// buttonFontRD
			// 
			this.buttonFontRD.Location = new System.Drawing.Point(278, 87);
			this.buttonFontRD.Name = "buttonFontRD";
			this.buttonFontRD.Size = new System.Drawing.Size(47, 21);
			this.buttonFontRD.TabIndex = 30;
			this.buttonFontRD.Text = "Font";
			this.buttonFontRD.UseVisualStyleBackColor = true;
			this.buttonFontRD.Click += new System.EventHandler(this.ChangeFont);
			// 
			// buttonColourSI
			// 
			this.buttonColourSI.Location = new System.Drawing.Point(172, 119);
			this.buttonColourSI.Name = "buttonColourSI";
			this.buttonColourSI.Size = new System.Drawing.Size(47, 21);
			this.buttonColourSI.TabIndex = 31;
			this.buttonColourSI.Text = "Colour";
			this.buttonColourSI.UseVisualStyleBackColor = true;
			this.buttonColourSI.Click += new System.EventHandler(this.ChangeColour);
			// 
			// buttonBackSI
			// 
			this.buttonBackSI.Location = new System.Drawing.Point(225, 119);
			this.buttonBackSI.Name = "buttonBackSI";
			this.buttonBackSI.Size = new System.Drawing.Size(47, 21);
			this.buttonBackSI.TabIndex = 32;
			this.buttonBackSI.Text = "Back";
			this.buttonBackSI.UseVisualStyleBackColor = true;
			this.buttonBackSI.Click += new System.EventHandler(this.ChangeBackground);
			// 
			// buttonFontSI
			// 
			this.buttonFontSI.Location = new System.Drawing.Point(278, 119);
			this.buttonFontSI.Name = "buttonFontSI";
			this.buttonFontSI.Size = new System.Drawing.Size(47, 21);
			this.buttonFontSI.TabIndex = 33;
			this.buttonFontSI.Text = "Font";
			this.buttonFontSI.UseVisualStyleBackColor = true;
			this.buttonFontSI.Click += new System.EventHandler(this.ChangeFont);
			// 
			// groupAppearance
			// 
			this.groupAppearance.Controls.Add(this.buttonFontAC);
			this.groupAppearance.Controls.Add(this.buttonBackAC);
			this.groupAppearance.Controls.Add(this.buttonColourAC);
			this.groupAppearance.Controls.Add(this.textAutocomplete);
			this.groupAppearance.Controls.Add(this.buttonFontCV);
			this.groupAppearance.Controls.Add(this.buttonBackCV);
			this.groupAppearance.Controls.Add(this.buttonColourCV);
			this.groupAppearance.Controls.Add(this.textConflictViewer);
			this.groupAppearance.Controls.Add(this.buttonFontSI);
			this.groupAppearance.Controls.Add(this.buttonBackSI);
			this.groupAppearance.Controls.Add(this.buttonColourSI);
			this.groupAppearance.Controls.Add(this.buttonFontRD);
			this.groupAppearance.Controls.Add(this.buttonBackRD);
			this.groupAppearance.Controls.Add(this.buttonColourRD);
			this.groupAppearance.Controls.Add(this.buttonFontOL);
			this.groupAppearance.Controls.Add(this.buttonBackOL);
			this.groupAppearance.Controls.Add(this.buttonColourOL);
			this.groupAppearance.Controls.Add(this.buttonFontSE);
			this.groupAppearance.Controls.Add(this.buttonBackSE);
			this.groupAppearance.Controls.Add(this.buttonColourSE);
			this.groupAppearance.Controls.Add(this.textScriptData);
			this.groupAppearance.Controls.Add(this.textResultsBox);
			this.groupAppearance.Controls.Add(this.textObjectList);
			this.groupAppearance.Controls.Add(this.textScriptEditor);
			this.groupAppearance.Location = new System.Drawing.Point(375, 117);
			this.groupAppearance.Name = "groupAppearance";
			this.groupAppearance.Size = new System.Drawing.Size(335, 212);
			this.groupAppearance.TabIndex = 13;
			this.groupAppearance.TabStop = false;
			this.groupAppearance.Text = "Appearance";
			// 
			// buttonFontAC
			// 
			this.buttonFontAC.Location = new System.Drawing.Point(278, 182);
			this.buttonFontAC.Name = "buttonFontAC";
			this.buttonFontAC.Size = new System.Drawing.Size(47, 21);
			this.buttonFontAC.TabIndex = 39;
			this.buttonFontAC.Text = "Font";
			this.buttonFontAC.UseVisualStyleBackColor = true;
			this.buttonFontAC.Click += new System.EventHandler(this.ChangeFont);
			// 
			// buttonBackAC
			// 
			this.buttonBackAC.Location = new System.Drawing.Point(225, 182);
			this.buttonBackAC.Name = "buttonBackAC";
			this.buttonBackAC.Size = new System.Drawing.Size(47, 21);
			this.buttonBackAC.TabIndex = 38;
			this.buttonBackAC.Text = "Back";
			this.buttonBackAC.UseVisualStyleBackColor = true;
			this.buttonBackAC.Click += new System.EventHandler(this.ChangeBackground);
			// 
			// buttonColourAC
			// 
			this.buttonColourAC.Location = new System.Drawing.Point(172, 182);
			this.buttonColourAC.Name = "buttonColourAC";
			this.buttonColourAC.Size = new System.Drawing.Size(47, 21);
			this.buttonColourAC.TabIndex = 37;
			this.buttonColourAC.Text = "Colour";
			this.buttonColourAC.UseVisualStyleBackColor = true;
			this.buttonColourAC.Click += new System.EventHandler(this.ChangeColour);
			// 
			// textAutocomplete
			// 
			this.textAutocomplete.BackColor = System.Drawing.SystemColors.Window;
			this.textAutocomplete.Location = new System.Drawing.Point(8, 182);
			this.textAutocomplete.Name = "textAutocomplete";
			this.textAutocomplete.ReadOnly = true;
			this.textAutocomplete.Size = new System.Drawing.Size(158, 20);
			this.textAutocomplete.TabIndex = 22;
			this.textAutocomplete.Text = "Autocomplete";
			// 
			// buttonFontCV
			// 
			this.buttonFontCV.Location = new System.Drawing.Point(278, 151);
			this.buttonFontCV.Name = "buttonFontCV";
			this.buttonFontCV.Size = new System.Drawing.Size(47, 21);
			this.buttonFontCV.TabIndex = 36;
			this.buttonFontCV.Text = "Font";
			this.buttonFontCV.UseVisualStyleBackColor = true;
			this.buttonFontCV.Click += new System.EventHandler(this.ChangeFont);
			// 
			// buttonBackCV
			// 
			this.buttonBackCV.Location = new System.Drawing.Point(225, 151);
			this.buttonBackCV.Name = "buttonBackCV";
			this.buttonBackCV.Size = new System.Drawing.Size(47, 21);
			this.buttonBackCV.TabIndex = 35;
			this.buttonBackCV.Text = "Back";
			this.buttonBackCV.UseVisualStyleBackColor = true;
			this.buttonBackCV.Click += new System.EventHandler(this.ChangeBackground);
			// 
			// buttonColourCV
			// 
			this.buttonColourCV.Location = new System.Drawing.Point(172, 151);
			this.buttonColourCV.Name = "buttonColourCV";
			this.buttonColourCV.Size = new System.Drawing.Size(47, 21);
			this.buttonColourCV.TabIndex = 34;
			this.buttonColourCV.Text = "Colour";
			this.buttonColourCV.UseVisualStyleBackColor = true;
			this.buttonColourCV.Click += new System.EventHandler(this.ChangeColour);
			// 
			// textConflictViewer
			// 
			this.textConflictViewer.BackColor = System.Drawing.SystemColors.Window;
			this.textConflictViewer.Location = new System.Drawing.Point(8, 151);
			this.textConflictViewer.Name = "textConflictViewer";
			this.textConflictViewer.ReadOnly = true;
			this.textConflictViewer.Size = new System.Drawing.Size(158, 20);
			this.textConflictViewer.TabIndex = 18;
			this.textConflictViewer.Text = "Conflict Viewer";
			// 
			// checkCaseSensitive
			// 
			this.checkCaseSensitive.Location = new System.Drawing.Point(170, 255);
			this.checkCaseSensitive.Name = "checkCaseSensitive";
			this.checkCaseSensitive.Size = new System.Drawing.Size(187, 24);
			this.checkCaseSensitive.TabIndex = 14;
			this.checkCaseSensitive.Text = "Autocomplete is case sensitive";
			// 
			// textX2ScriptDirectory
			// 
			this.textX2ScriptDirectory.Location = new System.Drawing.Point(6, 67);
			this.textX2ScriptDirectory.Name = "textX2ScriptDirectory";
			this.textX2ScriptDirectory.Size = new System.Drawing.Size(256, 20);
			this.textX2ScriptDirectory.TabIndex = 7;
			// 
			// textX2Directory
			// 
			this.textX2Directory.Location = new System.Drawing.Point(6, 26);
			this.textX2Directory.Name = "textX2Directory";
			this.textX2Directory.Size = new System.Drawing.Size(256, 20);
			this.textX2Directory.TabIndex = 5;
			this.textX2Directory.TextChanged += new System.EventHandler(this.ChangeX2Dir);
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(270, 67);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(64, 20);
			this.button1.TabIndex = 8;
			this.button1.Text = "Browse";
			this.button1.Click += new System.EventHandler(this.clickBrowseX2Scripts);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(6, 51);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(335, 16);
			this.label3.TabIndex = 18;
			this.label3.Text = "X2 Script Directory (where you keep your scripts)";
			// 
			// button2
			// 
			this.button2.Location = new System.Drawing.Point(270, 26);
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size(64, 20);
			this.button2.TabIndex = 6;
			this.button2.Text = "Browse";
			this.button2.Click += new System.EventHandler(this.clickBrowseX2);
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(6, 8);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(335, 16);
			this.label4.TabIndex = 15;
			this.label4.Text = "X2 Directory (location of X2.exe)";
			// 
			// buttonCancel
			// 
			this.buttonCancel.Location = new System.Drawing.Point(170, 335);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(108, 24);
			this.buttonCancel.TabIndex = 41;
			this.buttonCancel.Text = "&Cancel";
			this.buttonCancel.Click += new System.EventHandler(this.ClickCancel);
			// 
			// textX3TCScriptDirectory
			// 
			this.textX3TCScriptDirectory.Location = new System.Drawing.Point(6, 67);
			this.textX3TCScriptDirectory.Name = "textX3TCScriptDirectory";
			this.textX3TCScriptDirectory.Size = new System.Drawing.Size(256, 20);
			this.textX3TCScriptDirectory.TabIndex = 46;
			// 
			// textX3TCDirectory
			// 
			this.textX3TCDirectory.Location = new System.Drawing.Point(6, 26);
			this.textX3TCDirectory.Name = "textX3TCDirectory";
			this.textX3TCDirectory.Size = new System.Drawing.Size(256, 20);
			this.textX3TCDirectory.TabIndex = 43;
			this.textX3TCDirectory.TextChanged += new System.EventHandler(this.ChangeX3TCDir);
			// 
			// button3
			// 
			this.button3.Location = new System.Drawing.Point(270, 67);
			this.button3.Name = "button3";
			this.button3.Size = new System.Drawing.Size(64, 20);
			this.button3.TabIndex = 47;
			this.button3.Text = "Browse";
			this.button3.Click += new System.EventHandler(this.clickBrowseTCScripts);
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(6, 51);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(328, 16);
			this.label5.TabIndex = 45;
			this.label5.Text = "X3TC Script Directory (where you keep your scripts)";
			// 
			// button4
			// 
			this.button4.Location = new System.Drawing.Point(270, 26);
			this.button4.Name = "button4";
			this.button4.Size = new System.Drawing.Size(64, 20);
			this.button4.TabIndex = 44;
			this.button4.Text = "Browse";
			this.button4.Click += new System.EventHandler(this.clickBrowseTC);
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(6, 8);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(328, 16);
			this.label6.TabIndex = 42;
			this.label6.Text = "X3TC Directory (location of X3TC.exe)";
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.tabX3AP);
			this.tabControl1.Controls.Add(this.tabX3TC);
			this.tabControl1.Controls.Add(this.tabX3);
			this.tabControl1.Controls.Add(this.tabX2);
			this.tabControl1.Location = new System.Drawing.Point(12, 12);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(350, 175);
			this.tabControl1.TabIndex = 48;
			// 
			// tabX3AP
			// 
			this.tabX3AP.Controls.Add(this.labelX3APWarning);
			this.tabX3AP.Controls.Add(this.textX3APmodfile);
			this.tabX3AP.Controls.Add(this.button8);
			this.tabX3AP.Controls.Add(this.label10);
			this.tabX3AP.Controls.Add(this.textX3APScriptDirectory);
			this.tabX3AP.Controls.Add(this.label11);
			this.tabX3AP.Controls.Add(this.textX3APDirectory);
			this.tabX3AP.Controls.Add(this.button9);
			this.tabX3AP.Controls.Add(this.button10);
			this.tabX3AP.Controls.Add(this.label12);
			this.tabX3AP.Location = new System.Drawing.Point(4, 22);
			this.tabX3AP.Name = "tabX3AP";
			this.tabX3AP.Padding = new System.Windows.Forms.Padding(3);
			this.tabX3AP.Size = new System.Drawing.Size(342, 149);
			this.tabX3AP.TabIndex = 3;
			this.tabX3AP.Text = "X3 Albion Prelude";
			this.tabX3AP.UseVisualStyleBackColor = true;
			// 
			// textX3APmodfile
			// 
			this.textX3APmodfile.Location = new System.Drawing.Point(6, 107);
			this.textX3APmodfile.Name = "textX3APmodfile";
			this.textX3APmodfile.Size = new System.Drawing.Size(256, 20);
			this.textX3APmodfile.TabIndex = 58;
			// 
			// button8
			// 
			this.button8.Location = new System.Drawing.Point(270, 107);
			this.button8.Name = "button8";
			this.button8.Size = new System.Drawing.Size(64, 20);
			this.button8.TabIndex = 59;
			this.button8.Text = "Browse";
			this.button8.Click += new System.EventHandler(this.clickBrowseX3APmod);
			// 
			// label10
			// 
			this.label10.Location = new System.Drawing.Point(6, 91);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(328, 16);
			this.label10.TabIndex = 57;
			this.label10.Text = "Mod cat/dat file";
			// 
			// textX3APScriptDirectory
			// 
			this.textX3APScriptDirectory.Location = new System.Drawing.Point(6, 67);
			this.textX3APScriptDirectory.Name = "textX3APScriptDirectory";
			this.textX3APScriptDirectory.Size = new System.Drawing.Size(256, 20);
			this.textX3APScriptDirectory.TabIndex = 55;
			// 
			// label11
			// 
			this.label11.Location = new System.Drawing.Point(6, 8);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(328, 16);
			this.label11.TabIndex = 51;
			this.label11.Text = "X3AP Addon Directory (NOT the location of X3AP.exe)";
			// 
			// textX3APDirectory
			// 
			this.textX3APDirectory.Location = new System.Drawing.Point(6, 26);
			this.textX3APDirectory.Name = "textX3APDirectory";
			this.textX3APDirectory.Size = new System.Drawing.Size(256, 20);
			this.textX3APDirectory.TabIndex = 52;
			this.textX3APDirectory.TextChanged += new System.EventHandler(this.ChangeX3APDir);
			// 
			// button9
			// 
			this.button9.Location = new System.Drawing.Point(270, 26);
			this.button9.Name = "button9";
			this.button9.Size = new System.Drawing.Size(64, 20);
			this.button9.TabIndex = 53;
			this.button9.Text = "Browse";
			this.button9.Click += new System.EventHandler(this.clickBrowseAP);
			// 
			// button10
			// 
			this.button10.Location = new System.Drawing.Point(270, 67);
			this.button10.Name = "button10";
			this.button10.Size = new System.Drawing.Size(64, 20);
			this.button10.TabIndex = 56;
			this.button10.Text = "Browse";
			this.button10.Click += new System.EventHandler(this.clickBrowseAPScripts);
			// 
			// label12
			// 
			this.label12.Location = new System.Drawing.Point(6, 51);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(328, 16);
			this.label12.TabIndex = 54;
			this.label12.Text = "X3AP Script Directory (where you keep your scripts)";
			// 
			// tabX3TC
			// 
			this.tabX3TC.Controls.Add(this.textX3TCmodfile);
			this.tabX3TC.Controls.Add(this.button5);
			this.tabX3TC.Controls.Add(this.label7);
			this.tabX3TC.Controls.Add(this.textX3TCScriptDirectory);
			this.tabX3TC.Controls.Add(this.label6);
			this.tabX3TC.Controls.Add(this.textX3TCDirectory);
			this.tabX3TC.Controls.Add(this.button4);
			this.tabX3TC.Controls.Add(this.button3);
			this.tabX3TC.Controls.Add(this.label5);
			this.tabX3TC.Location = new System.Drawing.Point(4, 22);
			this.tabX3TC.Name = "tabX3TC";
			this.tabX3TC.Padding = new System.Windows.Forms.Padding(3);
			this.tabX3TC.Size = new System.Drawing.Size(342, 149);
			this.tabX3TC.TabIndex = 0;
			this.tabX3TC.Text = "X3 Terran Conflict";
			this.tabX3TC.UseVisualStyleBackColor = true;
			// 
			// textX3TCmodfile
			// 
			this.textX3TCmodfile.Location = new System.Drawing.Point(6, 107);
			this.textX3TCmodfile.Name = "textX3TCmodfile";
			this.textX3TCmodfile.Size = new System.Drawing.Size(256, 20);
			this.textX3TCmodfile.TabIndex = 49;
			// 
			// button5
			// 
			this.button5.Location = new System.Drawing.Point(270, 107);
			this.button5.Name = "button5";
			this.button5.Size = new System.Drawing.Size(64, 20);
			this.button5.TabIndex = 50;
			this.button5.Text = "Browse";
			this.button5.Click += new System.EventHandler(this.clickBrowseX3TCmod);
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(6, 91);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(328, 16);
			this.label7.TabIndex = 48;
			this.label7.Text = "Mod cat/dat file";
			// 
			// tabX3
			// 
			this.tabX3.Controls.Add(this.textX3modfile);
			this.tabX3.Controls.Add(this.button6);
			this.tabX3.Controls.Add(this.label8);
			this.tabX3.Controls.Add(this.textScriptDirectory);
			this.tabX3.Controls.Add(this.label1);
			this.tabX3.Controls.Add(this.buttonBrowseX3);
			this.tabX3.Controls.Add(this.label2);
			this.tabX3.Controls.Add(this.buttonBrowseScripts);
			this.tabX3.Controls.Add(this.textX3Directory);
			this.tabX3.Location = new System.Drawing.Point(4, 22);
			this.tabX3.Name = "tabX3";
			this.tabX3.Padding = new System.Windows.Forms.Padding(3);
			this.tabX3.Size = new System.Drawing.Size(342, 149);
			this.tabX3.TabIndex = 1;
			this.tabX3.Text = "X3 Reunion";
			this.tabX3.UseVisualStyleBackColor = true;
			// 
			// textX3modfile
			// 
			this.textX3modfile.Location = new System.Drawing.Point(6, 107);
			this.textX3modfile.Name = "textX3modfile";
			this.textX3modfile.Size = new System.Drawing.Size(256, 20);
			this.textX3modfile.TabIndex = 52;
			// 
			// button6
			// 
			this.button6.Location = new System.Drawing.Point(270, 107);
			this.button6.Name = "button6";
			this.button6.Size = new System.Drawing.Size(64, 20);
			this.button6.TabIndex = 53;
			this.button6.Text = "Browse";
			this.button6.Click += new System.EventHandler(this.clickBrowseX3mod);
			// 
			// label8
			// 
			this.label8.Location = new System.Drawing.Point(6, 91);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(328, 16);
			this.label8.TabIndex = 51;
			this.label8.Text = "Mod cat/dat file";
			// 
			// tabX2
			// 
			this.tabX2.Controls.Add(this.textX2modfile);
			this.tabX2.Controls.Add(this.button7);
			this.tabX2.Controls.Add(this.label9);
			this.tabX2.Controls.Add(this.textX2ScriptDirectory);
			this.tabX2.Controls.Add(this.label4);
			this.tabX2.Controls.Add(this.button2);
			this.tabX2.Controls.Add(this.textX2Directory);
			this.tabX2.Controls.Add(this.label3);
			this.tabX2.Controls.Add(this.button1);
			this.tabX2.Location = new System.Drawing.Point(4, 22);
			this.tabX2.Name = "tabX2";
			this.tabX2.Size = new System.Drawing.Size(342, 149);
			this.tabX2.TabIndex = 2;
			this.tabX2.Text = "X2 The Threat";
			this.tabX2.UseVisualStyleBackColor = true;
			// 
			// textX2modfile
			// 
			this.textX2modfile.Location = new System.Drawing.Point(6, 107);
			this.textX2modfile.Name = "textX2modfile";
			this.textX2modfile.Size = new System.Drawing.Size(256, 20);
			this.textX2modfile.TabIndex = 52;
			// 
			// button7
			// 
			this.button7.Location = new System.Drawing.Point(270, 107);
			this.button7.Name = "button7";
			this.button7.Size = new System.Drawing.Size(64, 20);
			this.button7.TabIndex = 53;
			this.button7.Text = "Browse";
			this.button7.Click += new System.EventHandler(this.clickBrowseX2mod);
			// 
			// label9
			// 
			this.label9.Location = new System.Drawing.Point(6, 91);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(328, 16);
			this.label9.TabIndex = 51;
			this.label9.Text = "Mod cat/dat file";
			// 
			// checkUpdateCheck
			// 
			this.checkUpdateCheck.Location = new System.Drawing.Point(12, 283);
			this.checkUpdateCheck.Name = "checkUpdateCheck";
			this.checkUpdateCheck.Size = new System.Drawing.Size(156, 37);
			this.checkUpdateCheck.TabIndex = 49;
			this.checkUpdateCheck.Text = "Check for script changes while editing";
			// 
			// checkIndentComments
			// 
			this.checkIndentComments.Location = new System.Drawing.Point(170, 289);
			this.checkIndentComments.Name = "checkIndentComments";
			this.checkIndentComments.Size = new System.Drawing.Size(187, 24);
			this.checkIndentComments.TabIndex = 50;
			this.checkIndentComments.Text = "Indent Comments";
			// 
			// labelX3APWarning
			// 
			this.labelX3APWarning.AutoSize = true;
			this.labelX3APWarning.Location = new System.Drawing.Point(9, 133);
			this.labelX3APWarning.Name = "labelX3APWarning";
			this.labelX3APWarning.Size = new System.Drawing.Size(283, 13);
			this.labelX3APWarning.TabIndex = 60;
			this.labelX3APWarning.Text = "[NOTE: To use X3AP you need to set your X3TC path too]";
			// 
			// Options
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(740, 371);
			this.Controls.Add(this.checkIndentComments);
			this.Controls.Add(this.tabControl1);
			this.Controls.Add(this.checkUpdateCheck);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.checkCaseSensitive);
			this.Controls.Add(this.groupAppearance);
			this.Controls.Add(this.checkNoEmptyTabs);
			this.Controls.Add(this.checkAutoIncrement);
			this.Controls.Add(this.checkBackups);
			this.Controls.Add(this.checkPostprocess);
			this.Controls.Add(this.checkSyntax);
			this.Controls.Add(this.groupLanguages);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "Options";
			this.ShowInTaskbar = false;
			this.Text = "Options";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ClosingDown);
			this.groupLanguages.ResumeLayout(false);
			this.groupAppearance.ResumeLayout(false);
			this.groupAppearance.PerformLayout();
			this.tabControl1.ResumeLayout(false);
			this.tabX3AP.ResumeLayout(false);
			this.tabX3AP.PerformLayout();
			this.tabX3TC.ResumeLayout(false);
			this.tabX3TC.PerformLayout();
			this.tabX3.ResumeLayout(false);
			this.tabX3.PerformLayout();
			this.tabX2.ResumeLayout(false);
			this.tabX2.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion------------------------------------ Milk and cookies (end)
		#region Property Accession----------------------------------------------
		/// <summary>
		/// Only some options are exposed as properties. The rest are read straight from their
		/// controls in SaveSettings.
		/// </summary>
		public string X3Directory
		{
			// Setting this also fires ChangeX3Dir, which replaces the X3 script directory text.
			get { return this.textX3Directory.Text; }
			set { this.textX3Directory.Text = value; }
		}
		/// <summary>
		/// SaveSettings reads this into the editor's X3ScriptsDirectory.
		/// </summary>
		public string ScriptsDirectory
		{
			get { return this.textScriptDirectory.Text; }
			set { this.textScriptDirectory.Text = value; }
		}
		/// <summary>
		/// Only SaveSettings reads this, when it copies the value to the editor.
		/// </summary>
		public bool SyntaxHighlighting
		{
			get { return this.checkSyntax.Checked; }
			set { this.checkSyntax.Checked = value; }
		}
		/// <summary>
		/// Read by SaveSettings for the editor's PostProcess flag.
		/// </summary>
		public bool PostProcess
		{
			get { return this.checkPostprocess.Checked; }
			set { this.checkPostprocess.Checked = value; }
		}
		/// <summary>
		/// The constructor fills the check box from the editor, and SaveSettings reads it back
		/// through this property.
		/// </summary>
		public bool MakeBackups
		{
			get { return this.checkBackups.Checked; }
			set { this.checkBackups.Checked = value; }
		}
		//---------------------------------------------- Property Accession (end)
		#endregion
		#region Button handling-------------------------------------------------
		private void clickBrowseX3(object sender, System.EventArgs e)
		{
			FolderBrowserDialog minibrowself = new FolderBrowserDialog();
			// Install-directory browsers hide the new-folder button, while the script-directory
			// browsers below show it, because a script folder may not exist yet.
			minibrowself.ShowNewFolderButton = false;
			// The dialog result is ignored. A new dialog starts with an empty SelectedPath, so
			// cancelling leaves the path empty and the length check keeps the current text.
			minibrowself.ShowDialog(this);
			string path = minibrowself.SelectedPath;
			// Setting this text also rewrites the X3 script directory through ChangeX3Dir.
			if (path.Length > 0) this.textX3Directory.Text = path;
		}
		private void clickBrowseScripts(object sender, System.EventArgs e)
		{
			FolderBrowserDialog minibrowself = new FolderBrowserDialog();
			// The script path is assigned directly here, and nothing else is derived from it.
			minibrowself.ShowNewFolderButton = true;
			minibrowself.ShowDialog(this);
			string path = minibrowself.SelectedPath;
			if (path.Length > 0) this.textScriptDirectory.Text = path;
		}
		private void clickBrowseX2(object sender, System.EventArgs e)
		{
			FolderBrowserDialog minibrowself = new FolderBrowserDialog();
			minibrowself.ShowNewFolderButton = false;
			minibrowself.ShowDialog(this);
			string path = minibrowself.SelectedPath;
			// Fires ChangeX2Dir, so the X2 script directory is reset to this path plus "\Scripts".
			if (path.Length > 0) this.textX2Directory.Text = path;
		}
		private void clickBrowseX2Scripts(object sender, System.EventArgs e)
		{
			FolderBrowserDialog minibrowself = new FolderBrowserDialog();
			minibrowself.ShowNewFolderButton = true;
			minibrowself.ShowDialog(this);
			string path = minibrowself.SelectedPath;
			// Changing only the script path leaves the X2 install path as it is.
			if (path.Length > 0) this.textX2ScriptDirectory.Text = path;
		}
		private void clickBrowseTCScripts(object sender, System.EventArgs e)
		{
			FolderBrowserDialog minibrowself = new FolderBrowserDialog();
			minibrowself.ShowNewFolderButton = true;
			minibrowself.ShowDialog(this);
			string path = minibrowself.SelectedPath;
			if (path.Length > 0) this.textX3TCScriptDirectory.Text = path;
		}
		private void clickBrowseTC(object sender, System.EventArgs e)
		{
			FolderBrowserDialog minibrowself = new FolderBrowserDialog();
			minibrowself.ShowNewFolderButton = false;
			minibrowself.ShowDialog(this);
			string path = minibrowself.SelectedPath;
			// Fires ChangeX3TCDir, which resets the X3TC script directory.
			if (path.Length > 0) this.textX3TCDirectory.Text = path;
		}

		private void clickBrowseAPScripts(object sender, System.EventArgs e)
		{
			FolderBrowserDialog minibrowself = new FolderBrowserDialog();
			minibrowself.ShowNewFolderButton = true;
			minibrowself.ShowDialog(this);
			string path = minibrowself.SelectedPath;
			// Like the other script browsers, an empty selection from a cancelled dialog leaves
			// the current text.
			if (path.Length > 0) this.textX3APScriptDirectory.Text = path;
		}
		private void clickBrowseAP(object sender, System.EventArgs e)
		{
			FolderBrowserDialog minibrowself = new FolderBrowserDialog();
			minibrowself.ShowNewFolderButton = false;
			minibrowself.ShowDialog(this);
			string path = minibrowself.SelectedPath;
			// Fires ChangeX3APDir, which resets the X3AP script directory.
			if (path.Length > 0) this.textX3APDirectory.Text = path;
		}
		private void clickBrowseX2mod(object sender, EventArgs e)
		{
			OpenFileDialog open = new OpenFileDialog();
			// The file dialog opens in the install directory typed on the same tab, even if that
			// path has not been saved yet.
			open.InitialDirectory = this.textX2Directory.Text;
			open.Filter = "Catalogue files|*.cat";
			// Unlike the folder browsers, these handlers check the dialog result, so Cancel
			// returns before any text changes and before the restart notice.
			if (open.ShowDialog(this) != DialogResult.OK) return;
			// The path is only held in the text box. It reaches the editor when SaveSettings runs
			// on OK.
			this.textX2modfile.Text = open.FileName;
			// The mod catalogue is only read when the tool starts, so the user is told a restart
			// is needed.
			MessageBox.Show("This will not take effect until you restart the Exscriptor.", "Please note", MessageBoxButtons.OK, MessageBoxIcon.Information);
		}
		private void clickBrowseX3mod(object sender, EventArgs e)
		{
			OpenFileDialog open = new OpenFileDialog();
			open.Filter = "Catalogue files|*.cat";
			// Starts in the X3 install directory currently typed on the same tab.
			open.InitialDirectory = this.textX3Directory.Text;
			if (open.ShowDialog(this) != DialogResult.OK) return;
			this.textX3modfile.Text = open.FileName;
			MessageBox.Show("This will not take effect until you restart the Exscriptor.", "Please note", MessageBoxButtons.OK,MessageBoxIcon.Information);
		}
		private void clickBrowseX3TCmod(object sender, EventArgs e)
		{
			OpenFileDialog open = new OpenFileDialog();
			open.Filter = "Catalogue files|*.cat";
			// Starts in the X3TC install directory currently typed on the same tab.
			open.InitialDirectory = this.textX3TCDirectory.Text;
			if (open.ShowDialog(this) != DialogResult.OK) return;
			this.textX3TCmodfile.Text = open.FileName;
			MessageBox.Show("This will not take effect until you restart the Exscriptor.", "Please note", MessageBoxButtons.OK, MessageBoxIcon.Information);
		}
		private void clickBrowseX3APmod(object sender, EventArgs e)
		{
			OpenFileDialog open = new OpenFileDialog();
			open.Filter = "Catalogue files|*.cat";
			// Starts in the X3AP addon directory, not in the X3TC one.
			open.InitialDirectory = this.textX3APDirectory.Text;
			if (open.ShowDialog(this) != DialogResult.OK) return;
			this.textX3APmodfile.Text = open.FileName;
			MessageBox.Show("This will not take effect until you restart the Exscriptor.", "Please note", MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		/// <summary>
		/// Closes only if SaveSettings succeeded. On failure the dialog stays open so the path can
		/// be corrected.
		/// </summary>
		private void clickOK(object sender, System.EventArgs e)
		{
			// Close raises FormClosing, and ClosingDown lets it through without asking because
			// SaveSettings has already set saved.
			if (SaveSettings()) Close();
		}
		private void ClickCancel(object sender, System.EventArgs e)
		{
			// The confirmation is asked in ClosingDown, not here. Answering No there cancels the
			// close and keeps the dialog open.
			Close();
		}
		#endregion---------------------------------------------------- Buttons
		#region Processing------------------------------------------------------
		/// <summary>
		/// Copies everything from the dialog into the editor and saves the configuration. Returns
		/// false without saving the configuration when an X3AP directory is set but the X3TC
		/// directory is empty.
		/// </summary>
		private bool SaveSettings(){
			// X3AP is set up as an add-on on top of X3TC, as the dialog's own note says, so an
			// X3AP path alone is refused before anything reaches the editor.
			if (this.textX3APDirectory.Text != "" && this.textX3TCDirectory.Text == "")
			{
				// The check runs before saved is set, so after this warning a later Cancel still
				// asks for confirmation.
				MessageBox.Show(this, "To use X3AP files, you also need to set the path to X3TC", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}
			// Set before anything is applied so that ClosingDown does not ask about unsaved
			// settings when OK closes the form.
			saved = true;
			// All these properties are written even if unchanged, so the editor always ends up
			// holding exactly what the dialog shows.
			_editor.X3APDirectory = this.textX3APDirectory.Text;
			_editor.X3APScriptsDirectory = this.textX3APScriptDirectory.Text;
			_editor.X3TCDirectory = this.textX3TCDirectory.Text;
			_editor.X3TCScriptsDirectory = this.textX3TCScriptDirectory.Text;
			// The X3 pair goes through the form's properties, and the other games' paths are read
			// straight from their text boxes. Both read the same controls.
			_editor.X3Directory = this.X3Directory;
			_editor.X3ScriptsDirectory = this.ScriptsDirectory;
			_editor.X2Directory = this.textX2Directory.Text;
			_editor.X2ScriptsDirectory = this.textX2ScriptDirectory.Text;
			_editor.X2ModFile = this.textX2modfile.Text;
			_editor.X3ModFile = this.textX3modfile.Text;
			_editor.X3TCModFile = this.textX3TCmodfile.Text;
			_editor.X3APModFile = this.textX3APmodfile.Text;
			// Syntax highlighting and post-processing are written from their check boxes, but the
			// constructor does not load them from the editor.
			_editor.SyntaxHighlighting = this.SyntaxHighlighting;
			_editor.PostProcess = this.PostProcess;
			_editor.MakeBackups = this.MakeBackups;
			_editor.AutoIncrementVersion = this.checkAutoIncrement.Checked;
			_editor.NoEmptyTabs = this.checkNoEmptyTabs.Checked;
			_editor.CaseSensitiveAutocomplete = this.checkCaseSensitive.Checked;
			_editor.CheckForScriptChanges = this.checkUpdateCheck.Checked;
			_editor.IndentComments = this.checkIndentComments.Checked;

			// Uses the same index pairing as the constructor. The language code is the first two
			// characters of the checked item's text, so each item text must be at least two
			// characters long.
			for (int i = 0; i < radioGaGa.Count; i++)
			{
				RadioButton radio = radioGaGa[i] as RadioButton;
				MenuItem item = editorLanguages[i] as MenuItem;
				// Every menu item's check is set from its radio, so the menu shows the same single
				// selection as the dialog.
				item.Checked = radio.Checked;
				if (radio.Checked)
				{
					// For example, a menu text of "Ab Something" gives the code "Ab". If no radio
					// is checked, the editor's Language is not assigned.
					_editor.Language = item.Text.Substring(0,2);
				}
			}
			// Colours
			SaveColour(textScriptEditor,"ColourSE",true);
			SaveColour(textObjectList,"ColourOL",true);
			SaveColour(textResultsBox,"ColourRB",true);
			SaveColour(textScriptData,"ColourSI",true);
			SaveColour(textConflictViewer,"ColourCV",true);
			SaveColour(textAutocomplete,"ColourAC",true);
			// Backs
			SaveColour(textScriptEditor,"BackSE",false);
			SaveColour(textObjectList,"BackOL",false);
			SaveColour(textResultsBox,"BackRB",false);
			SaveColour(textScriptData,"BackSI",false);
			SaveColour(textConflictViewer,"BackCV",false);
			SaveColour(textAutocomplete,"BackAC",false);
			// Fonts
			SaveFont(textScriptEditor,"FontSE");
			SaveFont(textObjectList,"FontOL");
			SaveFont(textResultsBox,"FontRB");
			SaveFont(textScriptData,"FontSI");
			SaveFont(textConflictViewer,"FontCV");
			SaveFont(textAutocomplete, "FontAC");

			// Appearance is applied and the configuration saved only after all colour and font
			// keys are written, so both see the complete set.
			_editor.UpdateAppearance();
			_editor.SaveSettings();
			return true;
		}
		/// <summary>
		/// Runs for both the radio being cleared and the one being set, so only the checked one
		/// acts. The editor's language changes live while the dialog is open, except during
		/// startup.
		/// </summary>
		private void SelectLanguage(object sender, EventArgs e)
		{
			// Each call visits all seven pairs, so menu checks also clear for the radio that was
			// just unchecked.
			for (int i = 0; i < radioGaGa.Count; i++)
			{
				RadioButton radio = radioGaGa[i] as RadioButton;
				MenuItem item = editorLanguages[i] as MenuItem;
				item.Checked = radio.Checked;
				if (radio.Checked)
				{
					// In startup mode only the menu checks move here. The language itself is set
					// when SaveSettings runs on OK.
					if (!this.onStartup)
						_editor.ChangeLanguage(item,e);
				}
			}
		}
		private void ChangeX3Dir(object sender, EventArgs e)
		{
			// Every edit of the install path replaces the script path, including one typed by
			// hand. For example, "C:\X3" gives "C:\X3\Scripts".
			textScriptDirectory.Text = textX3Directory.Text + "\\Scripts";
		}
		private void ChangeX3TCDir(object sender, EventArgs e)
		{
			// Same rule as ChangeX3Dir. The constructor also triggers this, before it assigns the
			// stored X3TC script path.
			textX3TCScriptDirectory.Text = textX3TCDirectory.Text + "\\Scripts";
		}
		private void ChangeX3APDir(object sender, EventArgs e)
		{
			// Appends "\Scripts" to whatever is typed in the X3AP addon field, using the same rule
			// as the other games.
			textX3APScriptDirectory.Text = textX3APDirectory.Text + "\\Scripts";
		}
		private void ChangeX2Dir(object sender, EventArgs e)
		{
			// Also fires during construction, before the stored X2 script path is assigned over
			// the derived one.
			textX2ScriptDirectory.Text = textX2Directory.Text + "\\Scripts";
		}
		/// <summary>
		/// Maps the clicked Colour button to its sample box. The sample box holds the value until
		/// SaveSettings stores it.
		/// </summary>
		private void ChangeColour(object sender, EventArgs e)
		{
			// The sender is compared by reference with each Colour button. An unknown sender
			// leaves control null, and nothing happens.
			Control control = null;
			if (sender == this.buttonColourOL) control = this.textObjectList;
			else if (sender == this.buttonColourSI) control = this.textScriptData;
			else if (sender == this.buttonColourSE) control = this.textScriptEditor;
			else if (sender == this.buttonColourRD) control = this.textResultsBox;
			else if (sender == this.buttonColourCV) control = this.textConflictViewer;
			else if (sender == this.buttonColourAC) control = this.textAutocomplete;
			if (control != null)
			{
				ColorDialog cd = new ColorDialog();
				// The dialog starts from the sample's current fore colour, which is either the
				// loaded setting or the designer default.
				cd.Color = control.ForeColor;
				// The dialog result is ignored. On cancel, Color keeps the value set above, so the
				// sample does not change.
				cd.ShowDialog(this);
				Color c = cd.Color;
				// Only the sample box changes here, and nothing reaches the editor until
				// SaveSettings runs.
				control.ForeColor = c;
			}
		}
		private void ChangeBackground(object sender, EventArgs e)
		{
			// Maps each Back button to the same sample box that the matching Colour button uses.
			TextBox control = null;
			if (sender == this.buttonBackOL) control = this.textObjectList;
			else if (sender == this.buttonBackSI) control = this.textScriptData;
			else if (sender == this.buttonBackSE) control = this.textScriptEditor;
			else if (sender == this.buttonBackRD) control = this.textResultsBox;
			else if (sender == this.buttonBackCV) control = this.textConflictViewer;
			else if (sender == this.buttonBackAC) control = this.textAutocomplete;

			if (control != null)
			{
				ColorDialog cd = new ColorDialog();
				// The dialog starts from the current back colour. As in ChangeColour, the result
				// is ignored, so Cancel assigns the same colour back.
				cd.Color = control.BackColor;
				cd.ShowDialog(this);
				Color c = cd.Color;
				control.BackColor = c;
			}
		}
		/// <summary>
		/// FontDialog can throw for some fonts, for example fonts it cannot handle as TrueType. The
		/// error is logged and shown, and the sample font stays as it was.
		/// </summary>
		private void ChangeFont(object sender, EventArgs e)
		{
			// Created outside the try so that the finally block can dispose it on every path,
			// including when an exception is thrown.
			FontDialog fd = new FontDialog();
			try
			{
				Control control = null;
				// Same reference-matching scheme as ChangeColour. An unknown sender skips the
				// dialog entirely.
				if (sender == this.buttonFontOL) control = this.textObjectList;
				else if (sender == this.buttonFontSI) control = this.textScriptData;
				else if (sender == this.buttonFontSE) control = this.textScriptEditor;
				else if (sender == this.buttonFontRD) control = this.textResultsBox;
				else if (sender == this.buttonFontCV) control = this.textConflictViewer;
				else if (sender == this.buttonFontAC) control = this.textAutocomplete;
				if (control != null)
				{
					fd.Font = control.Font;
					// The result is ignored. On Cancel the Font property keeps the value assigned
					// above, so the sample keeps its font.
					fd.ShowDialog(this);
					Font f = fd.Font;
					control.Font = f;
				}
			}
			catch (Exception ex)
			{
				// The exception is logged through Logger and shown to the user, then the method
				// returns normally with the sample unchanged.
				Logger.LogError(ex,"Error while choosing font");
				MessageBox.Show(this,"Cannot choose that font: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			finally
			{
				// Runs whether or not a font was picked or an exception was thrown.
				fd.Dispose();
			}
		}
		/// <summary>
		/// Also runs when OK closes the form. The saved flag skips the question in that case.
		/// Answering No keeps the dialog open.
		/// </summary>
		private void ClosingDown(object sender, FormClosingEventArgs e)
		{
			if (!saved)
			{
				DialogResult dr = MessageBox.Show("Do you want to close the Options without saving settings?", "Are you sure?", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
				// Setting e.Cancel stops the close. Yes closes without writing the settings, but a
				// language chosen while the dialog was open has already been applied through
				// SelectLanguage and stays applied.
				if (dr == DialogResult.No) e.Cancel = true;
			}
		}
		//----------------------------------------------------------- Functions
		#endregion--------------------------------------------------------------

	}
}
