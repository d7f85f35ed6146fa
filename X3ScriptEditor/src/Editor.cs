/*
 * Runs the script editor's main window. At start it reads the settings through the shared
 * Configuration, loads the chosen game's data into a fresh XData, and opens the files passed in or
 * an empty tab. Each tab is a ScriptPage, and the information pane mirrors the selected page
 * through showPage, while _showingPage stops those writes from marking the page changed in
 * ChangeInfo. Saving runs SaveScript, which calls compile to expand macros, parse with Compiler
 * and put the macros back, and then writes the XML. Closing the window walks the tabs through
 * CloseScript, which may ask to save, and a two-second timer offers to reload scripts whose files
 * changed on disk.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace X3_Script_Editor
{
    /// <summary>
    /// The editor's main window: the script tabs, the results display, the script information
    /// pane and the object list, with the menus that open the dialogs.
    /// </summary>
    public class Editor : System.Windows.Forms.Form
    {
        public static string Version1 = "1.2";
        public static string Version2 = "43";
        public static string ReleaseDate = "14 December 2026";

        #region Variables & Components------------------------------------------
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.MainMenu mainMenu;
        private System.Windows.Forms.MenuItem menuFile;
        private System.Windows.Forms.MenuItem menuNew;
        private System.Windows.Forms.MenuItem menuOpen;
        private System.Windows.Forms.MenuItem menuSave;
        private System.Windows.Forms.MenuItem menuSaveAs;
        private System.Windows.Forms.MenuItem menuClose;
        private System.Windows.Forms.MenuItem menuExit;
        private System.Windows.Forms.MenuItem menuEdit;
        private System.Windows.Forms.MenuItem menuFind;
        private System.Windows.Forms.MenuItem menuGoto;
        private System.Windows.Forms.MenuItem menuAutoCommand;
        private System.Windows.Forms.MenuItem menuAutoConstant;
        private System.Windows.Forms.MenuItem menuAutoText;
        private System.Windows.Forms.MenuItem menuScript;
        private System.Windows.Forms.MenuItem menuAddArgument;
        private System.Windows.Forms.MenuItem menuOptions;
        private System.Windows.Forms.MenuItem menuGame;
        private System.Windows.Forms.MenuItem menuX2;
        private System.Windows.Forms.MenuItem menuX3;
        private System.Windows.Forms.MenuItem menuX3TC;
        private System.Windows.Forms.MenuItem menuX3AP;
        private System.Windows.Forms.MenuItem menuLanguage;
        /// <summary>
        /// Each item's text begins with its two-digit code: ChangeLanguage takes the first two
        /// characters, and the constructor checks the item whose text starts with _language.
        /// </summary>
        public System.Windows.Forms.MenuItem Lang33;
        public System.Windows.Forms.MenuItem Lang34;
        public System.Windows.Forms.MenuItem Lang39;
        public System.Windows.Forms.MenuItem Lang42;
        public System.Windows.Forms.MenuItem Lang44;
        public System.Windows.Forms.MenuItem Lang48;
        public System.Windows.Forms.MenuItem Lang49;
        private System.Windows.Forms.MenuItem menuTools;
        private System.Windows.Forms.MenuItem menuValidate;
        private System.Windows.Forms.MenuItem menuCompare;
        private System.Windows.Forms.MenuItem menuConflicts;
        private System.Windows.Forms.MenuItem menuViewXML;
        private System.Windows.Forms.MenuItem menuHelp;
        private System.Windows.Forms.MenuItem menuAbout;
        private System.Windows.Forms.TabControl scriptTabs;
        private System.Windows.Forms.RichTextBox results;
        private System.Windows.Forms.Panel panelRight;
        private System.Windows.Forms.GroupBox groupInfo;
        private System.Windows.Forms.Label labelName;
        private System.Windows.Forms.Label labelVersion;
        private System.Windows.Forms.Label labelDescription;
        private System.Windows.Forms.Label labelCommand;
        private System.Windows.Forms.Label labelArguments;
        private System.Windows.Forms.TextBox textName;
        private System.Windows.Forms.TextBox textVersion;
        private System.Windows.Forms.TextBox textDescription;
        private System.Windows.Forms.TextBox textCommand;
        private System.Windows.Forms.ListBox listArguments;
        private System.Windows.Forms.Button buttonAddArgument;
        private System.Windows.Forms.ListBox objectList;
        private System.Windows.Forms.Splitter splitterBottom;
        private System.Windows.Forms.Splitter splitterRight;
        private System.Windows.Forms.Timer fileTimer;
        #endregion

        private Configuration _config;
        /// <summary>
        /// Replaced, never refilled, each time loadGameData runs; a failed load leaves in place the
        /// new XData that initialise failed on.
        /// </summary>
        private XData _xdata;
        /// <summary>
        /// Its numeric value is used as the index of the game's item in the Game menu by
        /// checkGameMenu, ClickGame and SaveSettings.
        /// </summary>
        private GameMode _gameMode;
        /// <summary>
        /// The two-digit code at the start of a Language menu item, such as "44"; "44" is also the
        /// default when the settings have none.
        /// </summary>
        private string _language;
        private string _thisDirectory;
        private FindReplace _findReplace;
        /// <summary>
        /// True only while showPage fills the information pane, so ChangeInfo ignores the
        /// TextChanged events those writes raise.
        /// </summary>
        private bool _showingPage;
        /// <summary>
        /// True only while ClosingDown runs, so CloseScript doesn't make a fresh empty tab as each
        /// tab closes.
        /// </summary>
        private bool _closing;

        /// <summary>
        /// Read in the constructor and written back by SaveSettings; an empty string, the default,
        /// means the folder or file isn't set.
        /// </summary>
        public string X2Directory, X3Directory, X3TCDirectory, X3APDirectory;
        public string X2ScriptsDirectory, X3ScriptsDirectory, X3TCScriptsDirectory, X3APScriptsDirectory;
        public string X2ModFile, X3ModFile, X3TCModFile, X3APModFile;
        /// <summary>
        /// Stored as "True" or "False"; any other stored text reads as false.
        /// </summary>
        public bool MakeBackups, AutoIncrementVersion, NoEmptyTabs, CaseSensitiveAutocomplete;
        public bool CheckForScriptChanges, IndentComments, PostProcess;

        public Editor(string[] files)
        {
            InitializeComponent();
            _thisDirectory = AppDomain.CurrentDomain.BaseDirectory;
            _config = Configuration.Get();
            X2Directory = setting("X2Directory", "");
            X3Directory = setting("X3Directory", "");
            X3TCDirectory = setting("X3TCDirectory", "");
            X3APDirectory = setting("X3APDirectory", "");
            X2ScriptsDirectory = setting("X2ScriptsDirectory", "");
            X3ScriptsDirectory = setting("X3ScriptsDirectory", "");
            X3TCScriptsDirectory = setting("X3TCScriptsDirectory", "");
            X3APScriptsDirectory = setting("X3APScriptsDirectory", "");
            X2ModFile = setting("X2ModFile", "");
            X3ModFile = setting("X3ModFile", "");
            X3TCModFile = setting("X3TCModFile", "");
            X3APModFile = setting("X3APModFile", "");
            MakeBackups = setting("MakeBackups", "True") == "True";
            AutoIncrementVersion = setting("AutoIncrementVersion", "True") == "True";
            NoEmptyTabs = setting("NoEmptyTabs", "True") == "True";
            CaseSensitiveAutocomplete = setting("CaseSensitiveAutocomplete", "False") == "True";
            CheckForScriptChanges = setting("CheckForScriptChanges", "True") == "True";
            IndentComments = setting("IndentComments", "True") == "True";
            PostProcess = setting("PostProcess", "True") == "True";
            // The default "X3TC" is used only when the key is absent; a stored name that isn't a
            // GameMode member makes Enum.Parse throw.
            _gameMode = (GameMode)Enum.Parse(typeof(GameMode), setting("Game", "X3TC"));
            _language = setting("Language", "44");
            // Checks each item whose text starts with the code, so "44" checks "44 - English" and
            // clears the rest.
            foreach (MenuItem item in menuLanguage.MenuItems)
                item.Checked = item.Text.StartsWith(_language);
            checkGameMenu();
            UpdateAppearance();

            // With no folder for the chosen game, the Options dialog opens before any game data is
            // loaded.
            if (GameDirectory == "")
                showOptions(true);
            loadGameData();
            // Files from the command line open in tabs; with none, an empty script tab is made
            // only when NoEmptyTabs is on.
            if (files.Length > 0)
                LoadFiles(files);
            else if (NoEmptyTabs)
                NewScript();
        }

        /// <summary>
        /// The lookup is case-sensitive, as the dictionary uses the default string comparer; a key
        /// the file didn't have gives the default.
        /// </summary>
        private string setting(string key, string defaultValue)
        {
            return _config.Settings.ContainsKey(key) ? _config.Settings[key] : defaultValue;
        }

        /// <summary>
        /// The designer's container holds the main menu and the file timer, so both are disposed
        /// with it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// The menu Index values matter: ClickGame casts the clicked Game item's Index to GameMode,
        /// and SaveSettings reads the Game item back by that index.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.mainMenu = new System.Windows.Forms.MainMenu(this.components);
            this.menuFile = new System.Windows.Forms.MenuItem();
            this.menuNew = new System.Windows.Forms.MenuItem();
            this.menuOpen = new System.Windows.Forms.MenuItem();
            this.menuSave = new System.Windows.Forms.MenuItem();
            this.menuSaveAs = new System.Windows.Forms.MenuItem();
            this.menuClose = new System.Windows.Forms.MenuItem();
            this.menuExit = new System.Windows.Forms.MenuItem();
            this.menuEdit = new System.Windows.Forms.MenuItem();
            this.menuFind = new System.Windows.Forms.MenuItem();
            this.menuGoto = new System.Windows.Forms.MenuItem();
            this.menuAutoCommand = new System.Windows.Forms.MenuItem();
            this.menuAutoConstant = new System.Windows.Forms.MenuItem();
            this.menuAutoText = new System.Windows.Forms.MenuItem();
            this.menuScript = new System.Windows.Forms.MenuItem();
            this.menuAddArgument = new System.Windows.Forms.MenuItem();
            this.menuOptions = new System.Windows.Forms.MenuItem();
            this.menuGame = new System.Windows.Forms.MenuItem();
            this.menuX2 = new System.Windows.Forms.MenuItem();
            this.menuX3 = new System.Windows.Forms.MenuItem();
            this.menuX3TC = new System.Windows.Forms.MenuItem();
            this.menuX3AP = new System.Windows.Forms.MenuItem();
            this.menuLanguage = new System.Windows.Forms.MenuItem();
            this.Lang33 = new System.Windows.Forms.MenuItem();
            this.Lang34 = new System.Windows.Forms.MenuItem();
            this.Lang39 = new System.Windows.Forms.MenuItem();
            this.Lang42 = new System.Windows.Forms.MenuItem();
            this.Lang44 = new System.Windows.Forms.MenuItem();
            this.Lang48 = new System.Windows.Forms.MenuItem();
            this.Lang49 = new System.Windows.Forms.MenuItem();
            this.menuTools = new System.Windows.Forms.MenuItem();
            this.menuValidate = new System.Windows.Forms.MenuItem();
            this.menuCompare = new System.Windows.Forms.MenuItem();
            this.menuConflicts = new System.Windows.Forms.MenuItem();
            this.menuViewXML = new System.Windows.Forms.MenuItem();
            this.menuHelp = new System.Windows.Forms.MenuItem();
            this.menuAbout = new System.Windows.Forms.MenuItem();
            this.scriptTabs = new System.Windows.Forms.TabControl();
            this.results = new System.Windows.Forms.RichTextBox();
            this.panelRight = new System.Windows.Forms.Panel();
            this.groupInfo = new System.Windows.Forms.GroupBox();
            this.labelName = new System.Windows.Forms.Label();
            this.labelVersion = new System.Windows.Forms.Label();
            this.labelDescription = new System.Windows.Forms.Label();
            this.labelCommand = new System.Windows.Forms.Label();
            this.labelArguments = new System.Windows.Forms.Label();
            this.textName = new System.Windows.Forms.TextBox();
            this.textVersion = new System.Windows.Forms.TextBox();
            this.textDescription = new System.Windows.Forms.TextBox();
            this.textCommand = new System.Windows.Forms.TextBox();
            this.listArguments = new System.Windows.Forms.ListBox();
            this.buttonAddArgument = new System.Windows.Forms.Button();
            this.objectList = new System.Windows.Forms.ListBox();
            this.splitterBottom = new System.Windows.Forms.Splitter();
            this.splitterRight = new System.Windows.Forms.Splitter();
            this.fileTimer = new System.Windows.Forms.Timer(this.components);
            this.panelRight.SuspendLayout();
            this.groupInfo.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainMenu
            // 
            this.mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuFile, this.menuEdit, this.menuScript, this.menuGame, this.menuLanguage, this.menuTools, this.menuHelp});
            // 
            // menuFile
            // 
            this.menuFile.Index = 0;
            this.menuFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuNew, this.menuOpen, this.menuSave, this.menuSaveAs, this.menuClose, this.menuExit});
            this.menuFile.Text = "&File";
            this.menuNew.Index = 0;
            this.menuNew.Shortcut = System.Windows.Forms.Shortcut.CtrlN;
            this.menuNew.Text = "&New";
            this.menuNew.Click += new System.EventHandler(this.ClickNew);
            this.menuOpen.Index = 1;
            this.menuOpen.Shortcut = System.Windows.Forms.Shortcut.CtrlO;
            this.menuOpen.Text = "&Open...";
            this.menuOpen.Click += new System.EventHandler(this.ClickOpen);
            this.menuSave.Index = 2;
            this.menuSave.Shortcut = System.Windows.Forms.Shortcut.CtrlS;
            this.menuSave.Text = "&Save (compile)";
            this.menuSave.Click += new System.EventHandler(this.ClickSave);
            this.menuSaveAs.Index = 3;
            this.menuSaveAs.Text = "Save &As...";
            this.menuSaveAs.Click += new System.EventHandler(this.ClickSaveAs);
            this.menuClose.Index = 4;
            this.menuClose.Shortcut = System.Windows.Forms.Shortcut.CtrlW;
            this.menuClose.Text = "&Close";
            this.menuClose.Click += new System.EventHandler(this.ClickClose);
            this.menuExit.Index = 5;
            this.menuExit.Text = "E&xit";
            this.menuExit.Click += new System.EventHandler(this.ClickExit);
            // 
            // menuEdit
            // 
            this.menuEdit.Index = 1;
            this.menuEdit.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuFind, this.menuGoto, this.menuAutoCommand, this.menuAutoConstant, this.menuAutoText});
            this.menuEdit.Text = "&Edit";
            this.menuFind.Index = 0;
            this.menuFind.Shortcut = System.Windows.Forms.Shortcut.CtrlF;
            this.menuFind.Text = "&Find / Replace...";
            this.menuFind.Click += new System.EventHandler(this.ClickFind);
            this.menuGoto.Index = 1;
            this.menuGoto.Shortcut = System.Windows.Forms.Shortcut.CtrlG;
            this.menuGoto.Text = "&Go to line...";
            this.menuGoto.Click += new System.EventHandler(this.ClickGoto);
            this.menuAutoCommand.Index = 2;
            this.menuAutoCommand.Shortcut = System.Windows.Forms.Shortcut.CtrlJ;
            this.menuAutoCommand.Text = "Autocomplete &command...";
            this.menuAutoCommand.Click += new System.EventHandler(this.ClickAutoComplete);
            this.menuAutoConstant.Index = 3;
            this.menuAutoConstant.Shortcut = System.Windows.Forms.Shortcut.CtrlK;
            this.menuAutoConstant.Text = "Autocomplete [co&nstant]...";
            this.menuAutoConstant.Click += new System.EventHandler(this.ClickAutoComplete);
            this.menuAutoText.Index = 4;
            this.menuAutoText.Shortcut = System.Windows.Forms.Shortcut.CtrlL;
            this.menuAutoText.Text = "Autocomplete {&text reference}...";
            this.menuAutoText.Click += new System.EventHandler(this.ClickAutoComplete);
            // 
            // menuScript
            // 
            this.menuScript.Index = 2;
            this.menuScript.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuAddArgument, this.menuOptions});
            this.menuScript.Text = "&Script";
            this.menuAddArgument.Index = 0;
            this.menuAddArgument.Text = "&Add argument...";
            this.menuAddArgument.Click += new System.EventHandler(this.ClickAddArgument);
            this.menuOptions.Index = 1;
            this.menuOptions.Text = "&Options...";
            this.menuOptions.Click += new System.EventHandler(this.ClickOptions);
            // 
            // menuGame
            // 
            this.menuGame.Index = 3;
            this.menuGame.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuX2, this.menuX3, this.menuX3TC, this.menuX3AP});
            this.menuGame.Text = "&Game";
            this.menuX2.Index = 0;
            this.menuX2.RadioCheck = true;
            this.menuX2.Text = "X2";
            this.menuX2.Click += new System.EventHandler(this.ClickGame);
            this.menuX3.Index = 1;
            this.menuX3.RadioCheck = true;
            this.menuX3.Text = "X3";
            this.menuX3.Click += new System.EventHandler(this.ClickGame);
            this.menuX3TC.Index = 2;
            this.menuX3TC.RadioCheck = true;
            this.menuX3TC.Text = "X3TC";
            this.menuX3TC.Click += new System.EventHandler(this.ClickGame);
            this.menuX3AP.Index = 3;
            this.menuX3AP.RadioCheck = true;
            this.menuX3AP.Text = "X3AP";
            this.menuX3AP.Click += new System.EventHandler(this.ClickGame);
            // 
            // menuLanguage
            // 
            this.menuLanguage.Index = 4;
            this.menuLanguage.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.Lang33, this.Lang34, this.Lang39, this.Lang42, this.Lang44, this.Lang48, this.Lang49});
            this.menuLanguage.Text = "&Language";
            this.Lang33.Index = 0;
            this.Lang33.RadioCheck = true;
            this.Lang33.Text = "33 - French";
            this.Lang33.Click += new System.EventHandler(this.ChangeLanguage);
            this.Lang34.Index = 1;
            this.Lang34.RadioCheck = true;
            this.Lang34.Text = "34 - Spanish";
            this.Lang34.Click += new System.EventHandler(this.ChangeLanguage);
            this.Lang39.Index = 2;
            this.Lang39.RadioCheck = true;
            this.Lang39.Text = "39 - Italian";
            this.Lang39.Click += new System.EventHandler(this.ChangeLanguage);
            this.Lang42.Index = 3;
            this.Lang42.RadioCheck = true;
            this.Lang42.Text = "42 - Czech";
            this.Lang42.Click += new System.EventHandler(this.ChangeLanguage);
            this.Lang44.Index = 4;
            this.Lang44.RadioCheck = true;
            this.Lang44.Text = "44 - English";
            this.Lang44.Click += new System.EventHandler(this.ChangeLanguage);
            this.Lang48.Index = 5;
            this.Lang48.RadioCheck = true;
            this.Lang48.Text = "48 - Polish";
            this.Lang48.Click += new System.EventHandler(this.ChangeLanguage);
            this.Lang49.Index = 6;
            this.Lang49.RadioCheck = true;
            this.Lang49.Text = "49 - German";
            this.Lang49.Click += new System.EventHandler(this.ChangeLanguage);
            // 
            // menuTools
            // 
            this.menuTools.Index = 5;
            this.menuTools.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuValidate, this.menuCompare, this.menuConflicts, this.menuViewXML});
            this.menuTools.Text = "&Tools";
            this.menuValidate.Index = 0;
            this.menuValidate.Text = "&Validate all scripts...";
            this.menuValidate.Click += new System.EventHandler(this.ClickValidate);
            this.menuCompare.Index = 1;
            this.menuCompare.Text = "&Compare with next script...";
            this.menuCompare.Click += new System.EventHandler(this.ClickCompare);
            this.menuConflicts.Index = 2;
            this.menuConflicts.Text = "Text id c&onflicts...";
            this.menuConflicts.Click += new System.EventHandler(this.ClickConflicts);
            this.menuViewXML.Index = 3;
            this.menuViewXML.Text = "View &XML...";
            this.menuViewXML.Click += new System.EventHandler(this.ClickViewXML);
            // 
            // menuHelp
            // 
            this.menuHelp.Index = 6;
            this.menuHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuAbout});
            this.menuHelp.Text = "&Help";
            this.menuAbout.Index = 0;
            this.menuAbout.Text = "&About...";
            this.menuAbout.Click += new System.EventHandler(this.ClickAbout);
            // 
            // scriptTabs
            // 
            this.scriptTabs.Dock = System.Windows.Forms.DockStyle.Fill;
            this.scriptTabs.Name = "scriptTabs";
            this.scriptTabs.SelectedIndexChanged += new System.EventHandler(this.ChangeTab);
            // 
            // results
            // 
            this.results.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.results.Height = 110;
            this.results.Name = "results";
            this.results.ReadOnly = true;
            this.results.WordWrap = false;
            this.splitterBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.splitterRight.Dock = System.Windows.Forms.DockStyle.Right;
            // 
            // panelRight
            // 
            this.panelRight.Controls.Add(this.objectList);
            this.panelRight.Controls.Add(this.groupInfo);
            this.panelRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.panelRight.Name = "panelRight";
            this.panelRight.Width = 300;
            // 
            // groupInfo
            // 
            this.groupInfo.Controls.Add(this.labelName);
            this.groupInfo.Controls.Add(this.textName);
            this.groupInfo.Controls.Add(this.labelVersion);
            this.groupInfo.Controls.Add(this.textVersion);
            this.groupInfo.Controls.Add(this.labelDescription);
            this.groupInfo.Controls.Add(this.textDescription);
            this.groupInfo.Controls.Add(this.labelCommand);
            this.groupInfo.Controls.Add(this.textCommand);
            this.groupInfo.Controls.Add(this.labelArguments);
            this.groupInfo.Controls.Add(this.listArguments);
            this.groupInfo.Controls.Add(this.buttonAddArgument);
            this.groupInfo.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupInfo.Height = 250;
            this.groupInfo.Name = "groupInfo";
            this.groupInfo.Text = "Script information";
            this.labelName.Location = new System.Drawing.Point(8, 20);
            this.labelName.Size = new System.Drawing.Size(75, 20);
            this.labelName.Text = "Name";
            this.textName.Location = new System.Drawing.Point(85, 18);
            this.textName.Size = new System.Drawing.Size(205, 20);
            this.textName.TextChanged += new System.EventHandler(this.ChangeInfo);
            this.labelVersion.Location = new System.Drawing.Point(8, 44);
            this.labelVersion.Size = new System.Drawing.Size(75, 20);
            this.labelVersion.Text = "Version";
            this.textVersion.Location = new System.Drawing.Point(85, 42);
            this.textVersion.Size = new System.Drawing.Size(60, 20);
            this.textVersion.TextChanged += new System.EventHandler(this.ChangeInfo);
            this.labelDescription.Location = new System.Drawing.Point(8, 68);
            this.labelDescription.Size = new System.Drawing.Size(75, 20);
            this.labelDescription.Text = "Description";
            this.textDescription.Location = new System.Drawing.Point(85, 66);
            this.textDescription.Size = new System.Drawing.Size(205, 20);
            this.textDescription.TextChanged += new System.EventHandler(this.ChangeInfo);
            this.labelCommand.Location = new System.Drawing.Point(8, 92);
            this.labelCommand.Size = new System.Drawing.Size(75, 20);
            this.labelCommand.Text = "Command";
            this.textCommand.Location = new System.Drawing.Point(85, 90);
            this.textCommand.Size = new System.Drawing.Size(205, 20);
            this.textCommand.TextChanged += new System.EventHandler(this.ChangeInfo);
            this.labelArguments.Location = new System.Drawing.Point(8, 116);
            this.labelArguments.Size = new System.Drawing.Size(75, 20);
            this.labelArguments.Text = "Arguments";
            this.listArguments.Location = new System.Drawing.Point(8, 136);
            this.listArguments.Size = new System.Drawing.Size(282, 80);
            this.listArguments.DoubleClick += new System.EventHandler(this.EditArgument);
            this.buttonAddArgument.Location = new System.Drawing.Point(8, 220);
            this.buttonAddArgument.Size = new System.Drawing.Size(110, 24);
            this.buttonAddArgument.Text = "Add argument...";
            this.buttonAddArgument.Click += new System.EventHandler(this.ClickAddArgument);
            // 
            // objectList
            // 
            this.objectList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.objectList.Name = "objectList";
            this.objectList.DoubleClick += new System.EventHandler(this.InsertObject);
            // 
            // fileTimer
            // 
            this.fileTimer.Enabled = true;
            this.fileTimer.Interval = 2000;
            this.fileTimer.Tick += new System.EventHandler(this.CheckFiles);
            // 
            // Editor
            // 
            this.AllowDrop = true;
            this.ClientSize = new System.Drawing.Size(1000, 700);
            this.Controls.Add(this.scriptTabs);
            this.Controls.Add(this.splitterRight);
            this.Controls.Add(this.panelRight);
            this.Controls.Add(this.splitterBottom);
            this.Controls.Add(this.results);
            this.Menu = this.mainMenu;
            this.Name = "Editor";
            this.Text = "X3 Script Editor";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ClosingDown);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.DragFiles);
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.DropFiles);
            this.groupInfo.ResumeLayout(false);
            this.groupInfo.PerformLayout();
            this.panelRight.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Windows Forms needs a single-threaded apartment for its dialogs, clipboard and drag and
        /// drop.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // Set before the Editor is built, because its constructor can already log through
            // Logger when the game data fails to load.
            Logger.ExeLocation = Path.GetDirectoryName(Application.ExecutablePath);
            Application.EnableVisualStyles();
            // The command-line arguments become the files opened in the first tabs.
            Application.Run(new Editor(args));
        }

        #region Properties
        public Configuration Config
        {
            get { return _config; }
        }
        public XData XData
        {
            get { return _xdata; }
        }
        public GameMode GameMode
        {
            get { return _gameMode; }
        }
        public string Language
        {
            get { return _language; }
            set { _language = value; }
        }
        public string ThisDirectory
        {
            get { return _thisDirectory; }
        }
        public TabControl ScriptTabs
        {
            get { return scriptTabs; }
        }
        /// <summary>
        /// Null when no tab is selected or the selected tab isn't a ScriptPage.
        /// </summary>
        public ScriptPage CurrentScript
        {
            get { return scriptTabs.SelectedTab as ScriptPage; }
        }
        public ScriptingBox EditBox
        {
            get { return CurrentScript == null ? null : CurrentScript.EditBox; }
        }
        /// <summary>
        /// The key is always present, since Configuration sets it before reading the file; the
        /// value is stored as "True" or "False".
        /// </summary>
        public bool SyntaxHighlighting
        {
            get { return _config.Settings["syntax highlighting"] == "True"; }
            set { _config.Settings["syntax highlighting"] = value.ToString(); }
        }

        /// <summary>
        /// The folder the game data is read from: X3AP is an add-on read from the X3TC folder.
        /// </summary>
        private string GameDirectory
        {
            get
            {
                switch (_gameMode)
                {
                    case GameMode.X2: return X2Directory;
                    case GameMode.X3: return X3Directory;
                    case GameMode.X3TC: return X3TCDirectory;
                    // An empty X3AP folder gives "", so the constructor still opens Options;
                    // otherwise the X3TC folder is returned.
                    default: return X3APDirectory == "" ? "" : X3TCDirectory;
                }
            }
        }

        private string ScriptsDirectory
        {
            get
            {
                switch (_gameMode)
                {
                    case GameMode.X2: return X2ScriptsDirectory;
                    case GameMode.X3: return X3ScriptsDirectory;
                    case GameMode.X3TC: return X3TCScriptsDirectory;
                    // The default branch covers X3AP, which keeps its own scripts folder and mod
                    // file.
                    default: return X3APScriptsDirectory;
                }
            }
        }

        private string ModFile
        {
            get
            {
                switch (_gameMode)
                {
                    case GameMode.X2: return X2ModFile;
                    case GameMode.X3: return X3ModFile;
                    case GameMode.X3TC: return X3TCModFile;
                    default: return X3APModFile;
                }
            }
        }
        #endregion

        #region Game data
        /// <summary>
        /// Loads the chosen game's data anew, and lists its commands in the object list.
        /// </summary>
        private void loadGameData()
        {
            // A new XData and a cleared list come first, so nothing from the previous game stays
            // in the list, even when this load fails.
            _xdata = new XData();
            objectList.Items.Clear();
            // On failure the error is logged and shown in the results display, and the object list
            // stays empty.
            try
            {
                _xdata.initialise(GameDirectory, _language, _gameMode, ModFile);
            }
            catch (Exception e)
            {
                Logger.LogError(e, "Could not load the game data");
                results.Text = "Could not load the " + _gameMode + " game data from '" + GameDirectory + "': " + e.Message + "\n";
                return;
            }
            results.Text = "Loaded the " + _gameMode + " game data from " + GameDirectory + "\n";
            foreach (string warning in _xdata.Warnings)
                results.AppendText(warning + "\n");

            ArrayList commands = new ArrayList();
            // Each value is a string array: the command text with %0, %1 and so on as
            // placeholders, then one name per placeholder; {"%0 fire at %1", "ship", "target"}
            // becomes "<ship> fire at <target>".
            foreach (DictionaryEntry entry in _xdata.CommandParams)
            {
                string id = entry.Key as string;
                // These three command ids are left out of the list.
                if (id == "101" || id == "104" || id == "112")
                    continue;
                string[] info = entry.Value as string[];
                string text = info[0];
                for (int i = 1; i < info.Length; i++)
                    text = text.Replace("%" + (i - 1), "<" + info[i] + ">");
                commands.Add(text);
            }
            // Sorted by the displayed text, so the object list and command autocomplete show the
            // commands alphabetically.
            commands.Sort();
            objectList.Items.AddRange(commands.ToArray());
        }

        /// <summary>
        /// The game menu lists the games in GameMode's order.
        /// </summary>
        private void checkGameMenu()
        {
            // The item whose Index equals the numeric value of _gameMode is checked, and every
            // other item is cleared.
            foreach (MenuItem item in menuGame.MenuItems)
                item.Checked = item.Index == (int)_gameMode;
        }

        private void ClickGame(object sender, EventArgs e)
        {
            // Casts the clicked item's Index straight to GameMode, so the Game menu order has to
            // match the enum.
            _gameMode = (GameMode)((MenuItem)sender).Index;
            checkGameMenu();
            loadGameData();
            // The game choice is saved at once; ChangeLanguage, by contrast, doesn't call
            // SaveSettings itself.
            SaveSettings();
        }

        /// <summary>
        /// Picks the language of the clicked menu item and loads the game data in it.
        /// </summary>
        public void ChangeLanguage(object sender, EventArgs e)
        {
            MenuItem item = sender as MenuItem;
            foreach (MenuItem other in menuLanguage.MenuItems)
                other.Checked = other == item;
            // Takes the two-digit prefix, so "49 - German" gives "49".
            _language = item.Text.Substring(0, 2);
            loadGameData();
        }
        #endregion

        #region Settings
        private void showOptions(bool onStartup)
        {
            // onStartup is true when the constructor opens the dialog because the chosen game has
            // no folder set.
            Options options = new Options(this, onStartup);
            // The current highlighting and post-process flags are handed over before the dialog
            // opens modally.
            options.SyntaxHighlighting = SyntaxHighlighting;
            options.PostProcess = PostProcess;
            options.ShowDialog(this);
        }

        /// <summary>
        /// A language picked in Options loads the data at once (ChangeLanguage); new folders or
        /// mod files load it when the dialog closes.
        /// </summary>
        private void ClickOptions(object sender, EventArgs e)
        {
            string directory = GameDirectory, mod = ModFile;
            showOptions(false);
            if (GameDirectory != directory || ModFile != mod)
                loadGameData();
        }

        /// <summary>
        /// Writes the folders, flags, game and language into the settings file.
        /// </summary>
        public void SaveSettings()
        {
            _config.Settings["X2Directory"] = X2Directory;
            _config.Settings["X3Directory"] = X3Directory;
            _config.Settings["X3TCDirectory"] = X3TCDirectory;
            _config.Settings["X3APDirectory"] = X3APDirectory;
            _config.Settings["X2ScriptsDirectory"] = X2ScriptsDirectory;
            _config.Settings["X3ScriptsDirectory"] = X3ScriptsDirectory;
            _config.Settings["X3TCScriptsDirectory"] = X3TCScriptsDirectory;
            _config.Settings["X3APScriptsDirectory"] = X3APScriptsDirectory;
            _config.Settings["X2ModFile"] = X2ModFile;
            _config.Settings["X3ModFile"] = X3ModFile;
            _config.Settings["X3TCModFile"] = X3TCModFile;
            _config.Settings["X3APModFile"] = X3APModFile;
            _config.Settings["MakeBackups"] = MakeBackups.ToString();
            _config.Settings["AutoIncrementVersion"] = AutoIncrementVersion.ToString();
            _config.Settings["NoEmptyTabs"] = NoEmptyTabs.ToString();
            _config.Settings["CaseSensitiveAutocomplete"] = CaseSensitiveAutocomplete.ToString();
            _config.Settings["CheckForScriptChanges"] = CheckForScriptChanges.ToString();
            _config.Settings["IndentComments"] = IndentComments.ToString();
            _config.Settings["PostProcess"] = PostProcess.ToString();
            // Stores the Game menu item's text, such as "X3TC", which the constructor parses back
            // with Enum.Parse.
            _config.Settings["Game"] = menuGame.MenuItems[(int)_gameMode].Text;
            _config.Settings["Language"] = _language;
            // Save rewrites the whole file from the dictionary, so keys this method doesn't set,
            // such as the colours and fonts, are kept.
            _config.Save();
        }

        /// <summary>
        /// Reads "r,g,b", such as "255,128,0"; a missing key gives the default, but a malformed
        /// value throws from int.Parse, the array index or Color.FromArgb.
        /// </summary>
        private Color colour(string key, Color defaultColour)
        {
            if (!_config.Settings.ContainsKey(key))
                return defaultColour;
            string[] rgb = _config.Settings[key].Split(',');
            return Color.FromArgb(int.Parse(rgb[0]), int.Parse(rgb[1]), int.Parse(rgb[2]));
        }

        /// <summary>
        /// "name:size", such as "Courier New:10", gives a 10 point font; a value without exactly
        /// one ':' gives the named font at 8 points.
        /// </summary>
        private Font font(string key, Font defaultFont)
        {
            if (!_config.Settings.ContainsKey(key))
                return defaultFont;
            string[] parts = _config.Settings[key].Split(':');
            return new Font(parts[0], parts.Length == 2 ? float.Parse(parts[1]) : 8);
        }

        /// <summary>
        /// Applies the colours and fonts Options saved to the script editor (SE), object list
        /// (OL), results display (RB) and script information (SI) panes.
        /// </summary>
        public void UpdateAppearance()
        {
            // currentFont is static, so one editor font serves every page, including pages added
            // later through addPage.
            ScriptingBox.currentFont = font("FontSE", ScriptingBox.currentFont);
            foreach (ScriptPage page in scriptTabs.TabPages)
                applyAppearance(page);
            objectList.ForeColor = colour("ColourOL", SystemColors.WindowText);
            objectList.BackColor = colour("BackOL", SystemColors.Window);
            objectList.Font = font("FontOL", objectList.Font);
            results.ForeColor = colour("ColourRB", SystemColors.WindowText);
            results.BackColor = colour("BackRB", SystemColors.Window);
            results.Font = font("FontRB", results.Font);
            // Every control in the information pane takes the SI text colour and font; labels and
            // the button keep their own background.
            foreach (Control control in groupInfo.Controls)
            {
                control.ForeColor = colour("ColourSI", SystemColors.WindowText);
                if (!(control is System.Windows.Forms.Label) && !(control is Button))
                    control.BackColor = colour("BackSI", SystemColors.Window);
                control.Font = font("FontSI", control.Font);
            }
        }

        private void applyAppearance(ScriptPage page)
        {
            // With no saved colours, the script box shows white text on black.
            page.EditBox.ForeColor = colour("ColourSE", Color.White);
            page.EditBox.BackColor = colour("BackSE", Color.Black);
            page.EditBox.Font = ScriptingBox.currentFont;
            page.EditBox.UpdateFont();
            // the box shows its text at the half-point size of its RTF, so the numbers use that too
            page.LineNumbers.Font = new Font(ScriptingBox.currentFont.FontFamily, (float)Math.Round(ScriptingBox.currentFont.Size * 2) / 2);
            page.EditBox.UpdateText();
        }
        #endregion

        #region Scripts
        public ScriptPage NewScript()
        {
            // Every new script is titled "new script"; addPage selects it and empties the
            // information pane for it.
            return addPage(new ScriptPage(this, "new script"));
        }

        /// <summary>
        /// The page is shown first: a box that gets its window later loses its colours (OnShown).
        /// </summary>
        private ScriptPage addPage(ScriptPage page)
        {
            scriptTabs.TabPages.Add(page);
            scriptTabs.SelectedTab = page;
            applyAppearance(page);
            // Called even though selecting the tab may already have raised ChangeTab, so the pane
            // shows the new page either way.
            showPage();
            return page;
        }

        /// <summary>
        /// Opens each file in a tab: .xml and .pck scripts decompiled, anything else as text.
        /// </summary>
        public void LoadFiles(string[] files)
        {
            // A file that fails to open is logged and reported, and the rest still open.
            foreach (string file in files)
            {
                try
                {
                    openFile(file);
                }
                catch (Exception e)
                {
                    Logger.LogError(e, "Could not open " + file);
                    results.AppendText("Could not open " + file + ": " + e.Message + "\n");
                }
            }
        }

        private void openFile(string file)
        {
            // The tab is titled with the file name, without folder or extension.
            ScriptPage page = new ScriptPage(this, Path.GetFileNameWithoutExtension(file));
            string ext = Path.GetExtension(file).ToLower();
            if (ext == ".xml" || ext == ".pck")
            {
                Script script = new Decompiler(_xdata).decompile(file, _gameMode);
                // outputToText gives the lines as an ArrayList; they are joined with "\n", as the
                // box's text uses.
                page.EditBox.Text = string.Join("\n", (string[])script.outputToText().ToArray(typeof(string)));
                page.ScriptName = script.Name;
                page.ScriptCommand = script.Command;
                page.Description = script.Description;
                page.ScriptVersion = script.ScriptVersion;
                page.Arguments.AddRange(script.Arguments);
                // Post-processing runs before indent, so the lines it rebuilds are indented too.
                if (PostProcess)
                    new Preprocessor(this).Postprocess(page.EditBox);
                indent(page.EditBox);
            }
            else
                page.EditBox.Text = File.ReadAllText(file).Replace("\r", "");
            page.FileName = file;
            // Marked as saved, since the tab now matches the file just read.
            page.Unsaved = false;
            addPage(page);
            results.AppendText("Opened " + file + "\n");
        }

        /// <summary>
        /// Indents each block one space deeper than the one around it; comment lines too when
        /// IndentComments is on.
        /// </summary>
        private void indent(ScriptingBox box)
        {
            string[] lines = box.Lines;
            int depth = 0;
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i].Trim();
                // "else" and "else if" close the block before them and open a new one: "if a",
                // "x", "else", "y", "end" get depths 0, 1, 0, 1, 0.
                bool elseLine = line == "else" || line.StartsWith("else if ");
                // depth > 0 stops a stray "end" from taking the depth below zero, which the string
                // constructor would reject.
                if ((line == "end" || elseLine) && depth > 0)
                    depth--;
                // Empty lines get no spaces, and lines starting with "*" stay at the left margin
                // unless IndentComments is on.
                lines[i] = (line.Length > 0 && (IndentComments || !line.StartsWith("*")) ? new string(' ', depth) : "") + line;
                // The keywords are matched with a trailing space, so a bare "while" or a word such
                // as "ifx" opens no block.
                if (elseLine || line.StartsWith("if ") || line.StartsWith("while ") || line.StartsWith("for ") || line.StartsWith("foreach "))
                    depth++;
            }
            // The whole box text is replaced with the indented lines, joined with "\n".
            box.Text = string.Join("\n", lines);
        }

        /// <summary>
        /// Compiles the script with its macros expanded first; errors are listed and their lines
        /// shown red, and then there is no script.
        /// </summary>
        private Script compile(ScriptPage page, string file)
        {
            // The PostProcess flag on the preprocessor decides whether the macros are put back
            // after a successful compile.
            Preprocessor preprocessor = new Preprocessor(this);
            preprocessor.PostProcess = PostProcess;
            // Cleared so that only this compile's messages show.
            results.Text = "";
            // The preprocessor works on the box itself; its errors are appended as given, with no
            // newline added.
            if (!preprocessor.Preprocess(page.EditBox))
            {
                foreach (string error in preprocessor.Errors)
                    results.AppendText(error);
                return null;
            }

            Compiler compiler = new Compiler(_xdata);
            Script script = compiler.parse(new ArrayList(page.EditBox.Lines), page.Arguments, file, _gameMode);
            System.Collections.Generic.List<int> errorLines = new System.Collections.Generic.List<int>();
            foreach (Exception e in compiler.Exceptions)
            {
                XSE_ParseException pe = e as XSE_ParseException;
                // Each line number goes into the list once, even when several errors fall on it.
                if (pe != null && !errorLines.Contains(pe.LineNumber + 1))
                    errorLines.Add(pe.LineNumber + 1);
                results.AppendText((pe != null ? "Error on line " + (pe.LineNumber + 1) + ": " : "Error: ") + e.Message + "\n");
            }
            foreach (string warning in compiler.Warnings)
                results.AppendText("Warning: " + warning + "\n");
            if (compiler.Exceptions.Count > 0)
            {
                errorLines.Sort();
                // Highlight takes the line numbers as strings, sorted in ascending order.
                page.EditBox.Highlight(new ArrayList(errorLines.ConvertAll(n => n.ToString())));
                return null;
            }

            if (preprocessor.PostProcess)
            {
                // the macros come back as plain, unindented text, shown again as after opening
                bool unsaved = page.Unsaved;
                preprocessor.Postprocess(page.EditBox);
                indent(page.EditBox);
                // Restores the flag that Postprocess and indent may have changed by rewriting the
                // box, so compiling alone doesn't mark a page changed.
                page.Unsaved = unsaved;
            }
            // The page's information fields replace whatever the compiler put on the script.
            script.Name = page.ScriptName;
            script.Description = page.Description;
            script.Command = page.ScriptCommand;
            script.ScriptVersion = page.ScriptVersion;
            return script;
        }

        /// <summary>
        /// Compiles the script to the game's script XML, raising its version and keeping a backup
        /// of the old file when asked for.
        /// </summary>
        public bool SaveScript(ScriptPage page, string file)
        {
            Script script = compile(page, file);
            if (script == null)
                return false;
            // "3" becomes "4", and a non-number such as "" or "1.2" restarts at "1"; this runs
            // only after a successful compile, so a failed save doesn't raise the version.
            if (AutoIncrementVersion)
            {
                int version;
                page.ScriptVersion = int.TryParse(page.ScriptVersion, out version) ? (version + 1).ToString() : "1";
                script.ScriptVersion = page.ScriptVersion;
            }
            // The backup sits beside the file with ".bak" added, replacing any older backup.
            if (MakeBackups && File.Exists(file))
                File.Copy(file, file + ".bak", true);
            script.outputToXML(file, false);

            // The page now points at the saved XML, even when it was opened from a .pck or text
            // file.
            page.FileName = file;
            page.Unsaved = false;
            // Refreshes the information pane so a raised version shows.
            showPage();
            results.AppendText("Compiled " + page.ScriptName + " to " + file + "\n");
            return true;
        }

        private string saveFileName(ScriptPage page, bool ask)
        {
            // Without ask, a page that has a file saves to the same name with .xml, so "a.pck"
            // becomes "a.xml"; a page whose FileName is empty always gets the dialog.
            if (!ask && page.FileName != "")
                return Path.ChangeExtension(page.FileName, ".xml");
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Filter = "Script files|*.xml";
            dialog.InitialDirectory = ScriptsDirectory;
            dialog.FileName = page.ScriptName + ".xml";
            // Null when the dialog is cancelled, which every caller takes to mean don't save.
            return dialog.ShowDialog(this) == DialogResult.OK ? dialog.FileName : null;
        }

        private void ClickSave(object sender, EventArgs e)
        {
            // Does nothing when there is no tab or the dialog is cancelled.
            string file = CurrentScript == null ? null : saveFileName(CurrentScript, false);
            if (file != null)
                SaveScript(CurrentScript, file);
        }

        private void ClickSaveAs(object sender, EventArgs e)
        {
            string file = CurrentScript == null ? null : saveFileName(CurrentScript, true);
            if (file != null)
                SaveScript(CurrentScript, file);
        }

        /// <summary>
        /// Closes a tab, asking first when it has unsaved changes; false when the user keeps it.
        /// </summary>
        public bool CloseScript(ScriptPage page)
        {
            if (page.Unsaved)
            {
                DialogResult answer = MessageBox.Show(this, "Save the changes to " + page.ScriptName + "?", "Unsaved changes", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                if (answer == DialogResult.Cancel)
                    return false;
                if (answer == DialogResult.Yes)
                {
                    // Yes saves by the same path as Save, asking for a name only when the page has
                    // no file; a cancelled dialog or a failed compile keeps the tab open.
                    string file = saveFileName(page, false);
                    if (file == null || !SaveScript(page, file))
                        return false;
                }
            }
            page.Closed = true;
            // the focus would pass to the tab control while it has no tab to show (Mono)
            if (page.Contains(ActiveControl))
                ActiveControl = scriptTabs;
            scriptTabs.TabPages.Remove(page);
            // Mono shows no page in the closed one's place until a tab is selected anew
            int selected = scriptTabs.SelectedIndex;
            scriptTabs.SelectedIndex = -1;
            scriptTabs.SelectedIndex = selected;
            // Without _closing, ClosingDown's loop would gain a new empty tab after each one it
            // closes and never finish.
            if (scriptTabs.TabCount == 0 && NoEmptyTabs && !_closing)
                NewScript();
            showPage();
            return true;
        }

        private void ClickNew(object sender, EventArgs e)
        {
            NewScript();
        }

        private void ClickOpen(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "Scripts|*.xml;*.pck;*.txt|All files|*.*";
            dialog.InitialDirectory = ScriptsDirectory;
            dialog.Multiselect = true;
            if (dialog.ShowDialog(this) == DialogResult.OK)
                LoadFiles(dialog.FileNames);
        }

        private void ClickClose(object sender, EventArgs e)
        {
            if (CurrentScript != null)
                CloseScript(CurrentScript);
        }

        private void ClickExit(object sender, EventArgs e)
        {
            Close();
        }

        private void ClosingDown(object sender, FormClosingEventArgs e)
        {
            _closing = true;
            // Closes the first tab each time round, and stops, cancelling the window's close, as
            // soon as the user keeps a tab.
            while (scriptTabs.TabCount > 0 && !e.Cancel)
                e.Cancel = !CloseScript(scriptTabs.TabPages[0] as ScriptPage);
            _closing = false;
        }

        private void DragFiles(object sender, DragEventArgs e)
        {
            // Only file drops are accepted; other data keeps no drop effect, so it can't be
            // dropped on the window.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
                e.Effect = DragDropEffects.Move;
        }

        private void DropFiles(object sender, DragEventArgs e)
        {
            LoadFiles(e.Data.GetData(DataFormats.FileDrop) as string[]);
        }

        /// <summary>
        /// Offers to reload a script whose file changed on disk while it is open.
        /// </summary>
        private void CheckFiles(object sender, EventArgs e)
        {
            if (!CheckForScriptChanges)
                return;
            foreach (ScriptPage page in scriptTabs.TabPages)
            {
                if (!page.FileChanged())
                    continue;
                if (MessageBox.Show(this, page.FileName + " has changed. Reload it?", "Script changed", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                    continue;
                // Cleared so that CloseScript closes the tab without asking to save it.
                page.Unsaved = false;
                CloseScript(page);
                // The reloaded script opens as a new tab at the end of the tab row.
                LoadFiles(new string[] { page.FileName });
                // Stops after one reload; any other changed file is offered on a later tick.
                return;
            }
        }
        #endregion

        #region Script information
        /// <summary>
        /// Shows the current script's information in the pane.
        /// </summary>
        private void showPage()
        {
            ScriptPage page = CurrentScript;
            _showingPage = true;
            textName.Text = page == null ? "" : page.ScriptName;
            textVersion.Text = page == null ? "" : page.ScriptVersion;
            textDescription.Text = page == null ? "" : page.Description;
            textCommand.Text = page == null ? "" : page.ScriptCommand;
            // The argument list is refilled from the page's Arguments, or left empty when there is
            // no page.
            listArguments.Items.Clear();
            if (page != null)
                listArguments.Items.AddRange(page.Arguments.ToArray());
            _showingPage = false;
        }

        private void ChangeTab(object sender, EventArgs e)
        {
            showPage();
        }

        /// <summary>
        /// The colours given to a box before the window shows do not survive it, so they are
        /// given again.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            foreach (ScriptPage page in scriptTabs.TabPages)
                page.EditBox.UpdateText();
        }

        private void ChangeInfo(object sender, EventArgs e)
        {
            ScriptPage page = CurrentScript;
            if (_showingPage || page == null)
                return;
            // All four fields are copied on any one edit, and the page is marked unsaved.
            page.ScriptName = textName.Text;
            page.ScriptVersion = textVersion.Text;
            page.Description = textDescription.Text;
            page.ScriptCommand = textCommand.Text;
            page.Unsaved = true;
        }

        public void AddArgument(ScriptArgument argument)
        {
            // Needs a selected script, because CurrentScript is used without a null check; the
            // pane is then redrawn to show the new argument.
            CurrentScript.Arguments.Add(argument);
            showPage();
        }

        private void ClickAddArgument(object sender, EventArgs e)
        {
            if (CurrentScript != null)
                new ArgumentEditor(this).ShowDialog(this);
        }

        private void EditArgument(object sender, EventArgs e)
        {
            ScriptArgument argument = listArguments.SelectedItem as ScriptArgument;
            if (argument == null)
                return;
            // The list is refilled after the dialog so any change to the argument shows.
            new ArgumentEditor(this, argument).ShowDialog(this);
            showPage();
        }

        private void InsertObject(object sender, EventArgs e)
        {
            // Replaces the selection, or inserts at the caret, with the entry's text, its <name>
            // placeholders included.
            if (EditBox != null && objectList.SelectedItem != null)
                EditBox.SelectedText = objectList.SelectedItem.ToString();
        }
        #endregion

        #region Tools
        private void ClickFind(object sender, EventArgs e)
        {
            if (EditBox == null)
                return;
            // One Find/Replace window is kept and reused until it is disposed, and each opening
            // moves its start to the caret.
            if (_findReplace == null || _findReplace.IsDisposed)
                _findReplace = new FindReplace(this, EditBox.SelectedText, EditBox.SelectionStart);
            _findReplace.Position = EditBox.SelectionStart;
            _findReplace.Show(this);
        }

        private void ClickGoto(object sender, EventArgs e)
        {
            if (EditBox != null)
                new GotoLine(this).ShowDialog(this);
        }

        private void ClickAutoComplete(object sender, EventArgs e)
        {
            if (EditBox == null)
                return;
            ArrayList choices = new ArrayList();
            AutoComplete.BracketType brackets = AutoComplete.BracketType.None;
            // The clicked menu item picks the list: commands from the object list with no
            // brackets, constants in [], or names in {}.
            if (sender == menuAutoCommand)
                choices.AddRange(objectList.Items);
            else if (sender == menuAutoConstant)
            {
                brackets = AutoComplete.BracketType.Square;
                for (int i = 0; i < _xdata.Constants.Count; i++)
                    choices.Add(_xdata.Constants.NameAt(i));
            }
            else
            {
                brackets = AutoComplete.BracketType.Curly;
                // Names from the five tables are merged with no duplicates, in the order they are
                // first met.
                foreach (DoubleDictionary names in new DoubleDictionary[] { _xdata.ObjectNames, _xdata.Wares, _xdata.Ships, _xdata.Stations, _xdata.SectorNames })
                    for (int i = 0; i < names.Count; i++)
                        if (!choices.Contains(names.NameAt(i)))
                            choices.Add(names.NameAt(i));
            }
            new AutoComplete(this, choices, brackets, CaseSensitiveAutocomplete).ShowDialog(this);
        }

        /// <summary>
        /// Replaces the current selection in the script box with the given text, or does nothing
        /// when no tab is open.
        /// </summary>
        public void AutoCompleteCallback(string text)
        {
            if (EditBox != null)
                EditBox.SelectedText = text;
        }

        private void ClickValidate(object sender, EventArgs e)
        {
            new Validater(this).Show(this);
        }

        /// <summary>
        /// Compares the current script with the tab after it.
        /// </summary>
        private void ClickCompare(object sender, EventArgs e)
        {
            if (scriptTabs.TabCount < 2)
            {
                MessageBox.Show(this, "Open two scripts to compare them.", "Compare");
                return;
            }
            ScriptPage first = CurrentScript;
            // Wraps round to the first tab: with three tabs and the last selected, index 2 is
            // paired with index 0.
            ScriptPage second = scriptTabs.TabPages[(scriptTabs.SelectedIndex + 1) % scriptTabs.TabCount] as ScriptPage;
            Comparer comparer = new Comparer(this, first.EditBox, second.EditBox, first, second);
            comparer.Show(this);
            // the marks made before the window shows do not survive it under Mono
            comparer.Compare();
        }

        private void ClickConflicts(object sender, EventArgs e)
        {
            new ConflictViewer(_xdata, this).Show(this);
        }

        /// <summary>
        /// Shows the current script compiled, as the XML the game reads.
        /// </summary>
        private void ClickViewXML(object sender, EventArgs e)
        {
            ScriptPage page = CurrentScript;
            if (page == null)
                return;
            // Runs the same compile as saving, without raising the version, and its messages
            // replace the results display.
            Script script = compile(page, page.FileName);
            if (script == null)
                return;
            // The XML is written to the temporary folder under the script's name and then read
            // back for display.
            string file = Path.Combine(Path.GetTempPath(), page.ScriptName + ".xml");
            script.outputToXML(file, false);
            Form view = new Form();
            view.Text = page.ScriptName + ".xml";
            view.Size = new Size(800, 600);
            XMLBox box = new XMLBox();
            box.Dock = DockStyle.Fill;
            // A line break goes between each "><" pair, so the tags show one per line.
            box.Text = File.ReadAllText(file).Replace("><", ">\n<");
            box.ReadOnly = true;
            view.Controls.Add(box);
            view.Show(this);
        }

        private void ClickAbout(object sender, EventArgs e)
        {
            new About().ShowDialog(this);
        }
        #endregion
    }
}
