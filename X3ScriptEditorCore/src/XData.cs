/*
 * Builds the script editor's lookup tables from the game's packed archives in a fixed order.
 * initialise calls initXVFS, loadLanguageFiles, loadTypesFiles and loadCommandParams, and each
 * later step reads tables that an earlier one filled. loadLanguageFiles parses the main language
 * file into _languageXml and copies selected pages into DoubleDictionary tables. It then scans the
 * t folder for page files, whose commands are kept apart as user commands. loadTypesFiles builds
 * ware, ship and station names from semicolon-separated type files, and loadCommandParams reads a
 * per-game parameter XML from disk. Missing required files throw, while most other problems are
 * added to _warnings and loading continues.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Xml;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace X3_Script_Editor
{
    /// <summary>
    /// Loads the game's packed data archives once and keeps every lookup the script editor reads
    /// afterwards: text pages from the language file and page files, the type tables, and the
    /// command parameter file. All the dictionaries are filled by initialise and only read through
    /// the properties after that.
    /// </summary>
    public class XData
    {
        /// <summary>
        /// Set from the result of initXVFS. Each loader returns at once while it is false. initXVFS
        /// returns early once it is true, so the archives are opened at most once per instance,
        /// even when initialise is called again after a failed attempt.
        /// </summary>
        private bool _fileSystemLoaded;
        /// <summary>
        /// Set only as the last step of initialise. While it is true, initialise returns true at
        /// once and ignores its arguments, so a different game mode, language or mod file needs a
        /// new instance.
        /// </summary>
        private bool _initialised;

        private string _x3path;
        /// <summary>
        /// Read by every loader. It picks the language and type file names, decides which missing
        /// pages produce a warning, chooses TMissiles or TRockets for maintype 10, and selects the
        /// command parameter file. It keeps the enum's default value until initialise stores the
        /// caller's mode.
        /// </summary>
        private GameMode _gameID;

        /// <summary>
        /// Holds the whole parsed main language file after loading. It stays referenced because
        /// resolveXMLReference searches its pages on every call, including calls made later through
        /// the public removeXMLrefsFromString. Before the parse, or after a failed parse sets it to
        /// null, such a lookup throws.
        /// </summary>
        private XmlDocument _languageXml;
        /// <summary>
        /// Used in three ways. It builds the main language file name, it filters which page files
        /// the scan accepts, and prefix + "0001" is the source label for every conflict entry taken
        /// from the main file. With "44" that label is "440001".
        /// </summary>
        private string _languagePrefix;
        /// <summary>
        /// Keeps the parsed parameter file from loadCommandParams. The editor reads commands
        /// through _commandParams and _commandKeys, which are copied from it.
        /// </summary>
        private XmlDocument _commandParamsXml;

        /// <summary>
        /// Maps a key built from a command's formal code to the command id text. The key is the
        /// code with parameter markers, spaces, tabs and commas dropped. loadCommandParams fills it
        /// and refuses a repeated key, except for command 1185.
        /// </summary>
        private StringDictionary _commandKeys = new StringDictionary();
        /// <summary>
        /// Maps a command id text to a string array with the InnerText of every child of that
        /// command's node in the parameter file. The formal code is at index 0.
        /// </summary>
        private Hashtable _commandParams = new Hashtable();
        /// <summary>
        /// Keyed by text id as a string. Later pages and later page files overwrite earlier entries
        /// with the same id, so the last one loaded wins.
        /// </summary>
        private DoubleDictionary _objectNames = new DoubleDictionary(); // shipnames, stationnames, dummy items
        /// <summary>
        /// Keyed by race id text. Filled from page 1266 and its 301266 and 351266 overlays, from
        /// text 809 of page 35 under key "10", and from page 1266 of accepted page files.
        /// loadTypeFile reads it to put a race name in front of ship and station names.
        /// </summary>
        private DoubleDictionary _raceNames = new DoubleDictionary();

        /// <summary>
        /// Filled from page 2000 and then overlay 352000. Entries are stored with references
        /// expanded but brackets kept. ParamTypes and ScriptRefTypes both return this table.
        /// </summary>
        private DoubleDictionary _scriptTypes = new DoubleDictionary();
        /// <summary>
        /// Filled from page 2001 and then overlay 352001. An overlay entry replaces the base entry
        /// with the same id.
        /// </summary>
        private DoubleDictionary _scriptOperators = new DoubleDictionary();
        /// <summary>
        /// Filled from page 2002, then overlays 352002 and 382002 in that order, so an id present
        /// in all three ends with the 382002 text.
        /// </summary>
        private DoubleDictionary _scriptConstants = new DoubleDictionary();
        /// <summary>
        /// Filled from page 2003 and overlays 302003, 352003 and 382003, read in that order, so the
        /// last page holding an id gives the stored text.
        /// </summary>
        private DoubleDictionary _scriptCommands = new DoubleDictionary();
        /// <summary>
        /// Filled from page 2004 and its only overlay, 352004.
        /// </summary>
        private DoubleDictionary _scriptHiddenCommands = new DoubleDictionary();
        /// <summary>
        /// Filled from page 2005 and overlays 302005, 352005 and 382005.
        /// </summary>
        private DoubleDictionary _scriptMenuNames = new DoubleDictionary();
        /// <summary>
        /// Filled from page 2006 and its three overlays. A fixed list of ids gets a " (object
        /// class)" suffix when stored, and each page applies its own list.
        /// </summary>
        private DoubleDictionary _scriptObjectClasses = new DoubleDictionary();
        /// <summary>
        /// Filled from page 2007 and overlay 352007.
        /// </summary>
        private DoubleDictionary _scriptReturns = new DoubleDictionary();
        /// <summary>
        /// Filled only from pages 2008, 302008, 352008 and 382008 of the main language file. The
        /// same pages in separate page files go to _userCommands and never reach this table.
        /// </summary>
        private DoubleDictionary _scriptObjectCommands = new DoubleDictionary();
        /// <summary>
        /// Filled from page 2009 and overlay 352009.
        /// </summary>
        private DoubleDictionary _scriptFltRet = new DoubleDictionary();
        /// <summary>
        /// Filled from page 2010 and overlays 302010 and 352010 of the main file. The long-name
        /// pages of page files feed _userCommandLongNames.
        /// </summary>
        private DoubleDictionary _scriptObjectCommandsLong = new DoubleDictionary();
        /// <summary>
        /// Filled from page 2011 and overlays 302011 and 352011 of the main file. The short-name
        /// pages of page files feed _userCommandShortNames.
        /// </summary>
        private DoubleDictionary _scriptObjectCommandsShort = new DoubleDictionary();
        /// <summary>
        /// Filled from page 2012 and overlays 302012 and 352012.
        /// </summary>
        private DoubleDictionary _scriptDefines = new DoubleDictionary();
        /// <summary>
        /// Filled from page 2013 and overlays 302013 and 352013.
        /// </summary>
        private DoubleDictionary _scriptDataTypes = new DoubleDictionary();
        /// <summary>
        /// Filled from pages 352028 and 382028 of the main file. The main file's base page 2028 is
        /// not read, while page files add their 2028 pages to _userWingCommands.
        /// </summary>
        private DoubleDictionary _scriptWingCommands = new DoubleDictionary();
        /// <summary>
        /// Filled from page 352030 of the main file only. No warning is added when that page is
        /// absent.
        /// </summary>
        private DoubleDictionary _scriptWingCommandsLong = new DoubleDictionary();
        /// <summary>
        /// Filled from page 352031 of the main file only. No warning is added when that page is
        /// absent.
        /// </summary>
        private DoubleDictionary _scriptWingCommandsShort = new DoubleDictionary();

        private Hashtable _types = new Hashtable();
        /// <summary>
        /// Keys are "maintype:subtype" for maintypes 8 to 16, filled by loadTypeFile. Several ware
        /// files share this table, and their distinct maintypes keep the keys apart.
        /// </summary>
        private DoubleDictionary _wares = new DoubleDictionary();
        /// <summary>
        /// Keys use maintype 6 for TFactories and 5 for TDocks.
        /// </summary>
        private DoubleDictionary _stations = new DoubleDictionary();
        /// <summary>
        /// Keys use maintype 7, all from TShips.
        /// </summary>
        private DoubleDictionary _ships = new DoubleDictionary();

        /// <summary>
        /// Filled after all type files have loaded. It receives NameAt for every ware index with
        /// ':' replaced by '_', and is then sorted. _shipNames and _stationNames are built the same
        /// way from their own tables.
        /// </summary>
        private ArrayList _wareNames = new ArrayList();
        private ArrayList _shipNames = new ArrayList();
        private ArrayList _stationNames = new ArrayList();
        /// <summary>
        /// Holds exactly three possible entries from page 35, under the keys "1", "-1" and "0".
        /// </summary>
        private DoubleDictionary _relations = new DoubleDictionary();
        /// <summary>
        /// Filled from page 12 and keyed by text id minus 100.
        /// </summary>
        private DoubleDictionary _stationSerials = new DoubleDictionary();
        /// <summary>
        /// Filled from page 1999, for ids 0 to 5 only.
        /// </summary>
        private DoubleDictionary _transportClasses = new DoubleDictionary();
        /// <summary>
        /// Keys are integers computed from the digits of a sector text id, not the text id itself.
        /// The original text id reaches only the conflict checker.
        /// </summary>
        private DoubleDictionary _sectorNames = new DoubleDictionary();

        // command categories for quick lookup
        private string[] _basicCommands = new string[100];
        /// <summary>
        /// The slot index is the command id minus 200, so id 205 lands in slot 5. The arrays that
        /// follow take the next hundreds in order: fight 300, trade 400, special 500, piracy 600,
        /// custom 700, general 800, turret 900, signals 1000, station 1100, ship 1200 and fleet
        /// 1300. Each has 100 slots, one per id in its hundred, and unfilled slots stay null.
        /// </summary>
        private string[] _navCommands = new string[100];
        private string[] _fightCommands = new string[100];
        private string[] _tradeCommands = new string[100];
        private string[] _specialCommands = new string[100];
        private string[] _piracyCommands = new string[100];
        private string[] _customCommands = new string[100];
        private string[] _generalCommands = new string[100];
        private string[] _turretCommands = new string[100];
        /// <summary>
        /// Ids 1000 to 1099 are also copied into _signalsDict, keyed by the parsed id. Callers can
        /// look them up there by id text instead of by slot.
        /// </summary>
        private string[] _signals = new string[100];
        private string[] _stationCommands = new string[100];
        private string[] _shipCommands = new string[100];
        private string[] _fleetCommands = new string[100];

        // user defined commands
        private Hashtable _userCommands = new Hashtable();
        /// <summary>
        /// Keyed by id text from the short-name pages of page files. Each value is an ArrayList
        /// whose first element is the plain name from the first entry that used the id. Each later
        /// clash appends "fileName:name".
        /// </summary>
        private Hashtable _userCommandShortNames = new Hashtable();
        /// <summary>
        /// Same layout as the short-name table, filled from the page files' long-name pages 2010,
        /// 302010, 352010 and 382010.
        /// </summary>
        private Hashtable _userCommandLongNames = new Hashtable();
        /// <summary>
        /// Maps a page-file command name back to its id. Unlike the lists in _userCommands, a
        /// repeated name is simply overwritten, so the last file scanned decides.
        /// </summary>
        private StringDictionary _userCommandIDs = new StringDictionary();

        // wing command categories for quick lookup
        private string[] _basicWingCommands = new string[100];
        /// <summary>
        /// Each wing command array has 100 slots, but the loaders fill only slots 0 to 63 of each
        /// hundred. For example, id 263 goes into slot 63 of the nav array. Basic wing commands use
        /// ids 0 to 99 directly as the slot.
        /// </summary>
        private string[] _navWingCommands = new string[100];
        private string[] _fightWingCommands = new string[100];
        private string[] _tradeWingCommands = new string[100];
        private string[] _specialWingCommands = new string[100];
        private string[] _piracyWingCommands = new string[100];
        private string[] _customWingCommands = new string[100];
        private string[] _generalWingCommands = new string[100];
        private string[] _turretWingCommands = new string[100];
        
        // user defined wing commands
        private Hashtable _userWingCommands = new Hashtable();
        /// <summary>
        /// Page-file wing command short names from page 352031. The layout is the same as the user
        /// command tables: the first name, then one "fileName:name" element per clash.
        /// </summary>
        private Hashtable _userWingCommandShortNames = new Hashtable();
        /// <summary>
        /// Page-file wing command long names from page 352030, with the same
        /// first-name-then-clashes list layout.
        /// </summary>
        private Hashtable _userWingCommandLongNames = new Hashtable();
        /// <summary>
        /// Maps a page-file wing command name to its id. A later file with the same name overwrites
        /// the earlier id.
        /// </summary>
        private StringDictionary _userWingCommandIDs = new StringDictionary();

        // signals
        private StringDictionary _signalsDict = new StringDictionary();

        // warning list
        private ArrayList _warnings = new ArrayList();

        // conflict checker
        private ConflictChecker _conflicts;

        /// <summary>
        /// Defaults to the "44" language prefix until initialise supplies one.
        /// </summary>
        public XData()
        {
            // No archive is opened here; initialise does that. Until then every table is empty.
            _fileSystemLoaded = false;
            _languagePrefix = "44";
            // The checker gets a reference to this instance before any table is filled. The
            // loaders then feed it through AddItem with a source label, a category label, the text
            // id and the cleaned text.
            _conflicts = new ConflictChecker(this);
        }

        /// <summary>
        /// Main initialise routine, call before using this class
        /// </summary>
        /// <param name="pathToX3">The X3 install path</param>
        /// <param name="lang">xml language prefix 44 or GR</param>
        public bool initialise(string pathToX3, string lang, GameMode gameID, string modfile)
        {
            // This check comes before the assignments below, so a repeated call cannot change the
            // stored prefix or game mode of an instance that has already loaded.
            if (_initialised) { return true; }

            // Both values are stored before the archives are opened. Every loader reads them, and
            // readCurrentFile puts the game mode into its warning text.
            _languagePrefix = lang;
            _gameID = gameID;

            // try to open catdat files
            _fileSystemLoaded = initXVFS(pathToX3, modfile);
            // A false here comes only from XFS_OpenXFS. A mod catalogue that fails to load only
            // adds a warning.
            if (!_fileSystemLoaded)
            {
                // XVFS couldn't open the cat/dat files - do not continue after this
                throw new XSE_FileNotFoundException("Could not open the " + _gameID + " data files - please check configuration!");
            }

            // load the common strings for the selected language
            loadLanguageFiles();

            // load type data
            loadTypesFiles();

            // load the list of commands and parameter types
            loadCommandParams();

            // This is set only after every load step has succeeded, so PathToX3 stays null while
            // loading is incomplete or after it fails.
            _x3path = pathToX3;

            // If any step above throws, this flag stays false and a later call runs the steps
            // again. initXVFS then skips reopening because _fileSystemLoaded is already true. The
            // tables and the conflict checker still hold the entries added by the earlier attempt.
            _initialised = true;

            // Every path that reaches the end returns true. Failure is reported only through
            // exceptions from the steps above, so callers must catch them rather than test the
            // result.
            return true;
        }

        /// <summary>
        /// Initialise XVFS - only needed once we can read X3's install path
        /// </summary>
        /// <returns>True if catdat files are loaded</returns>
        private bool initXVFS(string pathToX3, string modfile)
        {
            // Keeps the mod catalogue from being appended a second time when initialise is retried
            // after a failure.
            if (_fileSystemLoaded) { return true; }

            // Only a return value of exactly 1 counts as opened. Any other value leaves the flag
            // false, and initialise then throws.
            _fileSystemLoaded = XVFS.XFS_OpenXFS(pathToX3) == 1;

            // add user's mod file if appliciable
            if (_fileSystemLoaded && modfile.Length > 0 && File.Exists(modfile))
            {
                // The mod catalogue is appended only after the base archives opened, and only for
                // a non-empty path that exists on disk. modfile must not be null, because its
                // Length is read first.
                int success = XVFS.XFS_AppendCatalog(modfile);
                // Only a return of 0 counts as failure here. It adds a warning but does not change
                // this method's result, so initialisation goes on.
                if (success == 0)
                {
                    _warnings.Add("Could not load mod cat/dat: " + modfile + ".");
                }
            }

            // Returns the base-archive result only. The outcome of the mod catalogue shows up only
            // in Warnings.
            return _fileSystemLoaded;
        }

        /// <summary>
        /// Read the currently loaded file from the catdat
        /// </summary>
        private string readCurrentFile()
        {
            // Reads whichever file the latest find selected. A file state other than 1 returns
            // null without opening anything, and the caller receives that null as the file text.
            if (XVFS.XFS_FileState() != 1)
            {
                return null;
            }

            string xml = "";

            // The calls run in the order open, size, read, close. The buffer is sized from the
            // opened file and filled in a single read.
            XVFS.XFS_OpenFile();
            int size = XVFS.XFS_FileSize();
            byte[] basedata = new byte[size];
            XVFS.XFS_ReadFile(basedata, size);
            // The bytes are decoded as UTF-8, whatever encoding the file itself declares.
            char[] chars = Encoding.UTF8.GetChars(basedata);
            xml = new string(chars);
            
            // check if the file is in the correct format for this X3 game
            try
            {
                string fileName = XVFS.XFS_FileName();
                // When the first six bytes equal the fixed values tested here, a warning naming
                // the file is added. The text decoded above is kept and returned as it is. The
                // surrounding try stops an exception from the file-name call from ending the read.
                if (basedata.Length >= 6 && basedata[0] == 255 && basedata[1] == 254 && basedata[2] == 60
                    && basedata[3] == 0 && basedata[4] == 63 && basedata[5] == 0)
                {
                    _warnings.Add("XML File " + XVFS.XFS_FileName() + " may not be in the correct XML format for " + _gameID + " - please check.");
                }
            }
            catch (Exception e)
            {
                // ignore this issue - just loading missing page warnings
            }

            // The archive file is closed before cleaning, because CleanXML needs only the decoded
            // string.
            XVFS.XFS_CloseFile();

            // CleanXML runs after decoding, so it works on characters rather than raw bytes.
            xml = CleanXML(xml);

            // The result has not been parsed. Each caller runs LoadXml on it and handles parse
            // errors in its own way.
            return xml;
        }

        #region Load XML Files

        /// <summary>
        /// Load strings from the t\0001-L0##.xml file
        /// </summary>
        private void loadLanguageFiles()
        {
            // Returns without loading anything when the archives are not open. initialise throws
            // before calling this in that state.
            if (!_fileSystemLoaded) { return; }

            string xml = "";

            // These checks compare enum values, so they depend on GameMode being declared in
            // release order. With prefix "44" the name is "t\\440001" for X2 and X3,
            // "t\\0001-L044" for X3TC, and "addon\\t\\0001-L044" for X3AP and later.
            string languageFileName = "t\\" + _languagePrefix + "0001";
            if (_gameID >= GameMode.X3TC)
            {
                languageFileName = "t\\0001-L0" + _languagePrefix;
            }
            if (_gameID >= GameMode.X3AP)
            {
                languageFileName = "addon\\" + languageFileName;
            }

            // Only a return of 1 counts as found. The find started here selects the file that
            // readCurrentFile opens, so the read must happen before the find is ended.
            if (XVFS.XFS_FindFirstFile(languageFileName) == 1)
            {
                try
                {
                    xml = readCurrentFile();
                }
                catch (Exception e)
                {
                    // A read error on the main language file is wrapped and rethrown, which stops
                    // initialisation. A page file that fails to read in the scan below only adds a
                    // warning.
                    throw new XSE_FileReadErrorException("Found but could not read from main language file " + languageFileName + ".", e);
                }
                // The find is ended only on success. If the read fails, the exception leaves the
                // find open.
                XVFS.XFS_EndFind();
            }
            else
            {
                // No reference can be resolved without the main language file. Its absence stops
                // initialisation with an exception that names the computed file name.
                throw new XSE_FileNotFoundException("Could not open main language file (" + languageFileName + ") - please ensure the settings are correct.");
            }

            StringReader sr = new StringReader(xml);
            XmlTextReader reader = new XmlTextReader(sr);

            _languageXml = new XmlDocument();
            // Resolving external entities is turned off, so loading the text never fetches
            // anything outside the archive.
            _languageXml.XmlResolver = null;
            try
            {
                // The cleaned text is parsed in one call. A parse error clears _languageXml and is
                // rethrown wrapped, which stops initialisation before any page is copied.
                _languageXml.LoadXml(xml);
            }
            catch (XmlException xmlex)
            {
                _languageXml = null; // close the file if it fails to load
                throw new XSE_FileReadErrorException("Could not read from main language file " + languageFileName + ".xml.", xmlex);
            }

            // A document can parse yet have no child nodes. That case is treated as a failed load.
            if (_languageXml.ChildNodes.Count == 0)
            {
                _languageXml = null; // close the file if it fails to load
                throw new XSE_FileReadErrorException("Could not read from main language file " + languageFileName + ".xml.");
            }

            // Step through the XML nodes
            XmlNode page = _languageXml.DocumentElement.SelectSingleNode("//page[@id='17']");
            // Page 17 is read first. Its entries go to _objectNames by id, with references
            // expanded and then the first bracketed group removed. For example, "Cargo (old)" is
            // stored as "Cargo " with the trailing space kept, because removeBrackets does not
            // trim. Each entry is also registered with the conflict checker under the main file's
            // label.
            if (page != null)
            {
                foreach (XmlNode textNode in page.ChildNodes)
                {
                    // Children with no attributes, such as text and comment nodes, and elements
                    // with no id are skipped. The other page loops below use the same guard.
                    if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                    {
                        // textNumber is never read. int.Parse still runs, though, so a non-numeric
                        // id throws and aborts the whole load here. Page 380017 alone wraps this
                        // in a try.
                        int textNumber = int.Parse(textNode.Attributes["id"].Value);
                        _objectNames[textNode.Attributes["id"].Value] = removeBrackets(removeXMLrefsFromString(textNode.InnerText));
                        _conflicts.AddItem(_languagePrefix + "0001", "17 - Object names", textNode.Attributes["id"].Value, removeBrackets(removeXMLrefsFromString(textNode.InnerText)));
                    }
                }
            }
            else
            {
                // Only a missing base page 17 adds a warning. The overlay pages read next are
                // optional, and an absent one is skipped silently.
                _warnings.Add("Could not load data from page 17 (object names) of " + languageFileName + ".xml");
            }
            // The overlays run after page 17 in the order 300017, 350017, 380017, 302017, 352017.
            // An id present on more than one of them keeps the text from the last page read.
            page = _languageXml.DocumentElement.SelectSingleNode("//page[@id='300017']");
            if (page != null)
            {
                foreach (XmlNode textNode in page.ChildNodes)
                {
                    if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                    {
                        int textNumber = int.Parse(textNode.Attributes["id"].Value);
                        _objectNames[textNode.Attributes["id"].Value] = removeBrackets(removeXMLrefsFromString(textNode.InnerText));
                        _conflicts.AddItem(_languagePrefix + "0001", "17 - Object names", textNode.Attributes["id"].Value, removeBrackets(removeXMLrefsFromString(textNode.InnerText)));
                    }
                }
            }
            page = _languageXml.DocumentElement.SelectSingleNode("//page[@id='350017']");
            if (page != null)
            {
                foreach (XmlNode textNode in page.ChildNodes)
                {
                    if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                    {
                        int textNumber = int.Parse(textNode.Attributes["id"].Value);
                        _objectNames[textNode.Attributes["id"].Value] = removeBrackets(removeXMLrefsFromString(textNode.InnerText));
                        _conflicts.AddItem(_languagePrefix + "0001", "17 - Object names", textNode.Attributes["id"].Value, removeBrackets(removeXMLrefsFromString(textNode.InnerText)));
                    }
                }
            }
            page = _languageXml.DocumentElement.SelectSingleNode("//page[@id='380017']");
            if (page != null)
            {
                foreach (XmlNode textNode in page.ChildNodes)
                {
                    // References on this page resolve against page 380017 when a "{,id}" reference
                    // leaves its page part empty. A malformed entry is skipped instead of aborting
                    // the load.
                    try
                    {
                        if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                        {
                            int textNumber = int.Parse(textNode.Attributes["id"].Value);
                            _objectNames[textNode.Attributes["id"].Value] = removeBrackets(removeXMLrefsFromString(textNode.InnerText, 380017));
                            _conflicts.AddItem(_languagePrefix + "0001", "17 - Object names", textNode.Attributes["id"].Value, removeBrackets(removeXMLrefsFromString(textNode.InnerText, 380017)));
                        }
                    }
                    catch
                    {
                        // do nothing - missing node "17,..." - skip it
                    }
                }
            }
            // The 2017 pages are registered with the conflict checker under their own category
            // label, not "17 - Object names".
            page = _languageXml.DocumentElement.SelectSingleNode("//page[@id='302017']");
            // The dummy item pages 302017 and 352017 also write into _objectNames. They can
            // replace an object name with the same id that an earlier page stored.
            if (page != null)
            {
                foreach (XmlNode textNode in page.ChildNodes)
                {
                    if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                    {
                        int textNumber = int.Parse(textNode.Attributes["id"].Value);
                        _objectNames[textNode.Attributes["id"].Value] = removeBrackets(removeXMLrefsFromString(textNode.InnerText));
                        _conflicts.AddItem(_languagePrefix + "0001", "2017 - Dummy Items", textNode.Attributes["id"].Value, removeBrackets(removeXMLrefsFromString(textNode.InnerText)));
                    }
                }
            }
            page = _languageXml.DocumentElement.SelectSingleNode("//page[@id='352017']");
            if (page != null)
            {
                foreach (XmlNode textNode in page.ChildNodes)
                {
                    if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                    {
                        int textNumber = int.Parse(textNode.Attributes["id"].Value);
                        _objectNames[textNode.Attributes["id"].Value] = removeBrackets(removeXMLrefsFromString(textNode.InnerText));
                        _conflicts.AddItem(_languagePrefix + "0001", "2017 - Dummy Items", textNode.Attributes["id"].Value, removeBrackets(removeXMLrefsFromString(textNode.InnerText)));
                    }
                }
            }

            // parameter names
            page = _languageXml.DocumentElement.SelectSingleNode("//page[@id='2000']");
            // From page 2000 on, most tables store the text with references expanded but with no
            // bracket removal. The type, operator and constant pages register nothing with the
            // conflict checker.
            if (page != null)
            {
                foreach (XmlNode textNode in page.ChildNodes)
                {
                    if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                    {
                        _scriptTypes[textNode.Attributes["id"].Value] = removeXMLrefsFromString(textNode.InnerText);
                    }
                }
            }
            else
            {
                _warnings.Add("Could not load from page 2000 (parameter types) of file " + languageFileName + ".xml");
            }
            // A missing 352000 page adds no warning. Only the base page 2000 is reported when
            // absent.
            page = _languageXml.DocumentElement.SelectSingleNode("//page[@id='352000']");
            if (page != null)
            {
                foreach (XmlNode textNode in page.ChildNodes)
                {
                    if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                    {
                        _scriptTypes[textNode.Attributes["id"].Value] = removeXMLrefsFromString(textNode.InnerText);
                    }
                }
            }

            // operators
            page = _languageXml.DocumentElement.SelectSingleNode("//page[@id='2001']");
            // Operators follow the same base-then-overlay order, so overlay 352001 replaces a base
            // text with the same id.
            if (page != null)
            {
                foreach (XmlNode textNode in page.ChildNodes)
                {
                    if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                    {
                        _scriptOperators[textNode.Attributes["id"].Value] = removeXMLrefsFromString(textNode.InnerText);
                    }
                }
            }
            else
            {
                _warnings.Add("Could not load from page 2001 (operators) of file " + languageFileName + ".xml");
            }
            page = _languageXml.DocumentElement.SelectSingleNode("//page[@id='352001']");
            if (page != null)
            {
                foreach (XmlNode textNode in page.ChildNodes)
                {
                    if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                    {
                        _scriptOperators[textNode.Attributes["id"].Value] = removeXMLrefsFromString(textNode.InnerText);
                    }
                }
            }

            // constants
            page = _languageXml.DocumentElement.SelectSingleNode("//page[@id='2002']");
            // Constants read three pages in the order 2002, 352002, 382002. The 382002 text is
            // kept for an id present on all three.
            if (page != null)
            {
                foreach (XmlNode textNode in page.ChildNodes)
                {
                    if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                    {
                        _scriptConstants[textNode.Attributes["id"].Value] = removeXMLrefsFromString(textNode.InnerText);
                    }
                }
            }
            else
            {
                _warnings.Add("Could not load from page 2002 (constants) of file " + languageFileName + ".xml");
            }
            page = _languageXml.DocumentElement.SelectSingleNode("//page[@id='352002']");
            if (page != null)
            {
                foreach (XmlNode textNode in page.ChildNodes)
                {
                    if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                    {
                        _scriptConstants[textNode.Attributes["id"].Value] = removeXMLrefsFromString(textNode.InnerText);
                    }
                }
            }
            page = _languageXml.DocumentElement.SelectSingleNode("//page[@id='382002']");
            if (page != null)
            {
                foreach (XmlNode textNode in page.ChildNodes)
                {
                    if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                    {
                        _scriptConstants[textNode.Attributes["id"].Value] = removeXMLrefsFromString(textNode.InnerText);
                    }
                }
            }

            // command names
            page = _languageXml.DocumentElement.SelectSingleNode("//page[@id='2003']");
            // Command names read pages 2003, 302003, 352003 and 382003 in turn. Only the missing
            // base page produces a warning.
            if (page != null)
            {
                foreach (XmlNode textNode in page.ChildNodes)
                {
                    if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                    {
                        _scriptCommands[textNode.Attributes["id"].Value] = removeXMLrefsFromString(textNode.InnerText);
                    }
                }
            }
            else
            {
                _warnings.Add("Could not load from page 2003 (command names) of file " + languageFileName + ".xml");
            }
            page = _languageXml.DocumentElement.SelectSingleNode("//page[@id='302003']");
            if (page != null)
            {
                foreach (XmlNode textNode in page.ChildNodes)
                {
                    if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                    {
                        _scriptCommands[textNode.Attributes["id"].Value] = removeXMLrefsFromString(textNode.InnerText);
                    }
                }
            }
            page = _languageXml.DocumentElement.SelectSingleNode("//page[@id='352003']");
            if (page != null)
            {
                foreach (XmlNode textNode in page.ChildNodes)
                {
                    if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                    {
                        _scriptCommands[textNode.Attributes["id"].Value] = removeXMLrefsFromString(textNode.InnerText);
                    }
                }
            }
            page = _languageXml.DocumentElement.SelectSingleNode("//page[@id='382003']");
            if (page != null)
            {
                foreach (XmlNode textNode in page.ChildNodes)
                {
                    if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                    {
                        _scriptCommands[textNode.Attributes["id"].Value] = removeXMLrefsFromString(textNode.InnerText);
                    }
                }
            }

            // hidden command names
            page = _languageXml.DocumentElement.SelectSingleNode("//page[@id='2004']");
            // Hidden commands have a single overlay, 352004, read after the base page.
            if (page != null)
            {
                foreach (XmlNode textNode in page.ChildNodes)
                {
                    if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                    {
                        _scriptHiddenCommands[textNode.Attributes["id"].Value] = removeXMLrefsFromString(textNode.InnerText);
                    }
                }
            }
            else
            {
                _warnings.Add("Could not load from page 2004 (hidden commands) of file " + languageFileName + ".xml");
            }
            page = _languageXml.DocumentElement.SelectSingleNode("//page[@id='352004']");
            if (page != null)
            {
                foreach (XmlNode textNode in page.ChildNodes)
                {
                    if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                    {
                        _scriptHiddenCommands[textNode.Attributes["id"].Value] = removeXMLrefsFromString(textNode.InnerText);
                    }
                }
            }

            // menu names
            page = _languageXml.DocumentElement.SelectSingleNode("//page[@id='2005']");
            // Menu names read 2005, 302005, 352005 and 382005 in turn. The later page's text is
            // kept for a shared id.
            if (page != null)
            {
                foreach (XmlNode textNode in page.ChildNodes)
                {
                    if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                    {
                        _scriptMenuNames[textNode.Attributes["id"].Value] = removeXMLrefsFromString(textNode.InnerText);
                    }
                }
            }
            else
            {
                _warnings.Add("Could not load from page 2005 (menu names) of file " + languageFileName + ".xml");
            }
            page = _languageXml.DocumentElement.SelectSingleNode("//page[@id='302005']");
            if (page != null)
            {
                foreach (XmlNode textNode in page.ChildNodes)
                {
                    if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                    {
                        _scriptMenuNames[textNode.Attributes["id"].Value] = removeXMLrefsFromString(textNode.InnerText);
                    }
                }
            }
            page = _languageXml.DocumentElement.SelectSingleNode("//page[@id='352005']");
            if (page != null)
            {
                foreach (XmlNode textNode in page.ChildNodes)
                {
                    if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                    {
                        _scriptMenuNames[textNode.Attributes["id"].Value] = removeXMLrefsFromString(textNode.InnerText);
                    }
                }
            }
            page = _languageXml.DocumentElement.SelectSingleNode("//page[@id='382005']");
            if (page != null)
            {
                foreach (XmlNode textNode in page.ChildNodes)
                {
                    if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                    {
                        _scriptMenuNames[textNode.Attributes["id"].Value] = removeXMLrefsFromString(textNode.InnerText);
                    }
                }
            }

            // object classes
            page = _languageXml.DocumentElement.SelectSingleNode("//page[@id='2006']");
            // On the base page 2006, a child without an id attribute (a comment or text node) is
            // skipped, as on the overlay pages.
            if (page != null)
            {
                foreach (XmlNode textNode in page.ChildNodes)
                {
                    if (textNode.Attributes == null || textNode.Attributes["id"] == null)
                        continue;
                    // References are expanded once per entry, before the id test, and the result
                    // is used by both branches.
                    string textValue = removeXMLrefsFromString(textNode.InnerText);
                    // The ids listed here get " (object class)" added to their name, so they stay
                    // distinct from identical names in other lookups. The 352006 and 382006
                    // overlays suffix a longer list than the base page and the 302006 overlay do.
                    if (textNode.Attributes["id"].Value == "2066" || textNode.Attributes["id"].Value == "2039" ||
                         textNode.Attributes["id"].Value == "2067" || textNode.Attributes["id"].Value == "2080" ||
                         textNode.Attributes["id"].Value == "2065" || textNode.Attributes["id"].Value == "2070" ||
                         textNode.Attributes["id"].Value == "2011" ||
                         textNode.Attributes["id"].Value == "2150" || textNode.Attributes["id"].Value == "2068")
                    {
                        // the names are too generic here, so they
                        // have been amended where previously duplicates
                        // otherwise, use sentence case like in the GUI:
                        // "object class: sector"
                        if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                        {
                            // Example: a text "Name" under id 2066 is stored as "Name (object
                            // class)", while the same text under an id not on the list is stored
                            // unchanged. Overlays run later and apply their own lists. An overlay
                            // can therefore add or drop the suffix for an id the base page handled
                            // the other way.
                            _scriptObjectClasses[textNode.Attributes["id"].Value] = textValue + " (object class)";
                        }
                    }
                    else if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                    {
                        _scriptObjectClasses[textNode.Attributes["id"].Value] = textValue;
                    }

                }
            }
            else
            {
                _warnings.Add("Could not load from page 2006 (object classes) of file " + languageFileName + ".xml");
            }
            // Overlay 302006 uses the same nine ids as the base page, so it suffixes exactly the
            // ids the base page does.
            page = _languageXml.DocumentElement.SelectSingleNode("//page[@id='302006']");
            if (page != null)
            {
                foreach (XmlNode textNode in page.ChildNodes)
                {
                    if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                    {
                        string textValue = removeXMLrefsFromString(textNode.InnerText);
                        if (textNode.Attributes["id"].Value == "2066" || textNode.Attributes["id"].Value == "2039" ||
                             textNode.Attributes["id"].Value == "2067" || textNode.Attributes["id"].Value == "2080" ||
                             textNode.Attributes["id"].Value == "2065" || textNode.Attributes["id"].Value == "2070" ||
                             textNode.Attributes["id"].Value == "2011" ||
                             textNode.Attributes["id"].Value == "2150" || textNode.Attributes["id"].Value == "2068")
                        {
                            // the names are too generic here, so they
                            // have been amended where previously duplicates
                            // otherwise, use sentence case like in the GUI:
                            // "object class: sector"
                            if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                            {
                                _scriptObjectClasses[textNode.Attributes["id"].Value] = textValue + " (object class)";
                            }
                        }
                        else if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                        {
                            _scriptObjectClasses[textNode.Attributes["id"].Value] = textValue;
                        }
                    }
                }
            }
            // Overlay 352006 suffixes fourteen ids: the base page's nine plus 2062, 2143, 2144,
            // 2146 and 2147.
            page = _languageXml.DocumentElement.SelectSingleNode("//page[@id='352006']");
            if (page != null)
            {
                foreach (XmlNode textNode in page.ChildNodes)
                {
                    if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                    {
                        string textValue = removeXMLrefsFromString(textNode.InnerText);
                        if (textNode.Attributes["id"].Value == "2066" || textNode.Attributes["id"].Value == "2039" ||
                             textNode.Attributes["id"].Value == "2067" || textNode.Attributes["id"].Value == "2080" ||
                             textNode.Attributes["id"].Value == "2065" || textNode.Attributes["id"].Value == "2070" ||
                             textNode.Attributes["id"].Value == "2062" || textNode.Attributes["id"].Value == "2011" ||
                             textNode.Attributes["id"].Value == "2143" || textNode.Attributes["id"].Value == "2144" ||
                             textNode.Attributes["id"].Value == "2146" || textNode.Attributes["id"].Value == "2147" ||
                             textNode.Attributes["id"].Value == "2150" || textNode.Attributes["id"].Value == "2068")
                        {
                            // the names are too generic here, so they
                            // have been amended where previously duplicates
                            // otherwise, use sentence case like in the GUI:
                            // "object class: sector"
                            if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                            {
                                _scriptObjectClasses[textNode.Attributes["id"].Value] = textValue + " (object class)";
                            }
                        }
                        else if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                        {
                            _scriptObjectClasses[textNode.Attributes["id"].Value] = textValue;
                        }
                    }
                }
            }
            // Overlay 382006 uses the same fourteen ids as 352006 and runs last. Its text and
            // suffix decision are final for any id it holds.
            page = _languageXml.DocumentElement.SelectSingleNode("//page[@id='382006']");
            if (page != null)
            {
                foreach (XmlNode textNode in page.ChildNodes)
                {
                    if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                    {
                        string textValue = removeXMLrefsFromString(textNode.InnerText);
                        if (textNode.Attributes["id"].Value == "2066" || textNode.Attributes["id"].Value == "2039" ||
                             textNode.Attributes["id"].Value == "2067" || textNode.Attributes["id"].Value == "2080" ||
                             textNode.Attributes["id"].Value == "2065" || textNode.Attributes["id"].Value == "2070" ||
                             textNode.Attributes["id"].Value == "2062" || textNode.Attributes["id"].Value == "2011" ||
                             textNode.Attributes["id"].Value == "2143" || textNode.Attributes["id"].Value == "2144" ||
                             textNode.Attributes["id"].Value == "2146" || textNode.Attributes["id"].Value == "2147" ||
                             textNode.Attributes["id"].Value == "2150" || textNode.Attributes["id"].Value == "2068")
                        {
                            // the names are too generic here, so they
                            // have been amended where previously duplicates
                            // otherwise, use sentence case like in the GUI:
                            // "object class: sector"
                            if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                            {
                                _scriptObjectClasses[textNode.Attributes["id"].Value] = textValue + " (object class)";
                            }
                        }
                        else if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                        {
                            _scriptObjectClasses[textNode.Attributes["id"].Value] = textValue;
                        }
                    }
                }
            }

            // returns
            page = _languageXml.DocumentElement.SelectSingleNode("//page[@id='2007']");
            // Returns and conditionals read base page 2007, then overlay 352007.
            if (page != null)
            {
                foreach (XmlNode textNode in page.ChildNodes)
                {
                    if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                    {
                        _scriptReturns[textNode.Attributes["id"].Value] = removeXMLrefsFromString(textNode.InnerText);
                    }
                }
            }
            else
            {
                _warnings.Add("Could not load from page 2007 (returns, conditionals) of file " + languageFileName + ".xml");
            }
            page = _languageXml.DocumentElement.SelectSingleNode("//page[@id='352007']");
            if (page != null)
            {
                foreach (XmlNode textNode in page.ChildNodes)
                {
                    if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                    {
                        _scriptReturns[textNode.Attributes["id"].Value] = removeXMLrefsFromString(textNode.InnerText);
                    }
                }
            }

            // object commands
            // also, commands are categorised as nav, fight, trade, special, piracy, custom, general, turret
            page = _languageXml.DocumentElement.SelectSingleNode("//page[@id='2008']");
            // Ids on this page are parsed as integers. A non-numeric id on page 2008 or its
            // overlays throws out of loadLanguageFiles and stops initialisation.
            if (page != null)
            {
                foreach (XmlNode textNode in page.ChildNodes)
                {
                    if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                    {
                        // The dictionary receives every entry, whatever its id. The category
                        // arrays below receive only ids from 200 to 1399.
                        _scriptObjectCommands[textNode.Attributes["id"].Value] = removeXMLrefsFromString(textNode.InnerText);
                        int x = int.Parse(textNode.Attributes["id"].Value);
                        // Example: id 305 falls in the 300 to 399 branch and is stored in
                        // _fightCommands slot 5. Id 150 or 1450 matches no branch and stays only
                        // in the dictionary and the conflict checker.
                        if (x >= 200 && x < 300)
                        {
                            _navCommands[x - 200] = removeXMLrefsFromString(textNode.InnerText);
                        }
                        else if (x >= 300 && x < 400)
                        {
                            _fightCommands[x - 300] = removeXMLrefsFromString(textNode.InnerText);
                        }
                        else if (x >= 400 && x < 500)
                        {
                            _tradeCommands[x - 400] = removeXMLrefsFromString(textNode.InnerText);
                        }
                        else if (x >= 500 && x < 600)
                        {
                            _specialCommands[x - 500] = removeXMLrefsFromString(textNode.InnerText);
                        }
                        else if (x >= 600 && x < 700)
                        {
                            _piracyCommands[x - 600] = removeXMLrefsFromString(textNode.InnerText);
                        }
                        else if (x >= 700 && x < 800)
                        {
                            _customCommands[x - 700] = removeXMLrefsFromString(textNode.InnerText);
                        }
                        else if (x >= 800 && x < 900)
                        {
                            _generalCommands[x - 800] = removeXMLrefsFromString(textNode.InnerText);
                        }
                        else if (x >= 900 && x < 1000)
                        {
                            _turretCommands[x - 900] = removeXMLrefsFromString(textNode.InnerText);
                        }
                        else if (x >= 1000 && x < 1100)
                        {
                            // Ids 1000 to 1099 fill _signals here and _signalsDict further down,
                            // so both hold the same names.
                            _signals[x - 1000] = removeXMLrefsFromString(textNode.InnerText);
                        }
                        else if (x >= 1100 && x < 1200)
                        {
                            _stationCommands[x - 1100] = removeXMLrefsFromString(textNode.InnerText);
                        }
                        else if (x >= 1200 && x < 1300)
                        {
                            _shipCommands[x - 1200] = removeXMLrefsFromString(textNode.InnerText);
                        }
                        else if (x >= 1300 && x < 1400)
                        {
                            _fleetCommands[x - 1300] = removeXMLrefsFromString(textNode.InnerText);
                        }
                        // The conflict entry is recorded with brackets removed, but the stored
                        // names keep their bracketed parts.
                        _conflicts.AddItem(_languagePrefix + "0001", "2008 - Commands", textNode.Attributes["id"].Value, removeBrackets(removeXMLrefsFromString(textNode.InnerText)));
                        if (x >= 1000 && x < 1100)
                        {
                            // The key is the parsed id turned back into text, so an id written
                            // "01005" is stored under "1005".
                            _signalsDict[x.ToString()] = removeXMLrefsFromString(textNode.InnerText);
                        }
                    }
                }
            }
            else
            {
                _warnings.Add("Could not load from page 2008 (object commands) of file " + languageFileName + ".xml");
            }
            // Overlay 302008 is handled the same way as the base page. Its entries replace base
            // names in the dictionary and in the category slots, and each is registered with the
            // conflict checker again.
            page = _languageXml.DocumentElement.SelectSingleNode("//page[@id='302008']");
            if (page != null)
            {
                foreach (XmlNode textNode in page.ChildNodes)
                {
                    if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                    {
                        _scriptObjectCommands[textNode.Attributes["id"].Value] = removeXMLrefsFromString(textNode.InnerText);
                        int x = int.Parse(textNode.Attributes["id"].Value);
                        if (x >= 200 && x < 300)
                        {
                            _navCommands[x - 200] = removeXMLrefsFromString(textNode.InnerText);
                        }
                        else if (x >= 300 && x < 400)
                        {
                            _fightCommands[x - 300] = removeXMLrefsFromString(textNode.InnerText);
                        }
                        else if (x >= 400 && x < 500)
                        {
                            _tradeCommands[x - 400] = removeXMLrefsFromString(textNode.InnerText);
                        }
                        else if (x >= 500 && x < 600)
                        {
                            _specialCommands[x - 500] = removeXMLrefsFromString(textNode.InnerText);
                        }
                        else if (x >= 600 && x < 700)
                        {
                            _piracyCommands[x - 600] = removeXMLrefsFromString(textNode.InnerText);
                        }
                        else if (x >= 700 && x < 800)
                        {
                            _customCommands[x - 700] = removeXMLrefsFromString(textNode.InnerText);
                        }
                        else if (x >= 800 && x < 900)
                        {
                            _generalCommands[x - 800] = removeXMLrefsFromString(textNode.InnerText);
                        }
                        else if (x >= 900 && x < 1000)
                        {
                            _turretCommands[x - 900] = removeXMLrefsFromString(textNode.InnerText);
                        }
                        else if (x >= 1000 && x < 1100)
                        {
                            _signals[x - 1000] = removeXMLrefsFromString(textNode.InnerText);
                        }
                        else if (x >= 1100 && x < 1200)
                        {
                            _stationCommands[x - 1100] = removeXMLrefsFromString(textNode.InnerText);
                        }
                        else if (x >= 1200 && x < 1300)
                        {
                            _shipCommands[x - 1200] = removeXMLrefsFromString(textNode.InnerText);
                        }
                        else if (x >= 1300 && x < 1400)
                        {
                            _fleetCommands[x - 1300] = removeXMLrefsFromString(textNode.InnerText);
                        }
                        _conflicts.AddItem(_languagePrefix + "0001", "2008 - Commands", textNode.Attributes["id"].Value, removeBrackets(removeXMLrefsFromString(textNode.InnerText)));
                        if (x >= 1000 && x < 1100)
                        {
                            _signalsDict[x.ToString()] = removeXMLrefsFromString(textNode.InnerText);
                        }
                    }
                }
            }
            // Overlay 352008 is processed the same way, after 302008.
            page = _languageXml.DocumentElement.SelectSingleNode("//page[@id='352008']");
            if (page != null)
            {
                foreach (XmlNode textNode in page.ChildNodes)
                {
                    if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                    {
                        _scriptObjectCommands[textNode.Attributes["id"].Value] = removeXMLrefsFromString(textNode.InnerText);
                        int x = int.Parse(textNode.Attributes["id"].Value);
                        if (x >= 200 && x < 300)
                        {
                            _navCommands[x - 200] = removeXMLrefsFromString(textNode.InnerText);
                        }
                        else if (x >= 300 && x < 400)
                        {
                            _fightCommands[x - 300] = removeXMLrefsFromString(textNode.InnerText);
                        }
                        else if (x >= 400 && x < 500)
                        {
                            _tradeCommands[x - 400] = removeXMLrefsFromString(textNode.InnerText);
                        }
                        else if (x >= 500 && x < 600)
                        {
                            _specialCommands[x - 500] = removeXMLrefsFromString(textNode.InnerText);
                        }
                        else if (x >= 600 && x < 700)
                        {
                            _piracyCommands[x - 600] = removeXMLrefsFromString(textNode.InnerText);
                        }
                        else if (x >= 700 && x < 800)
                        {
                            _customCommands[x - 700] = removeXMLrefsFromString(textNode.InnerText);
                        }
                        else if (x >= 800 && x < 900)
                        {
                            _generalCommands[x - 800] = removeXMLrefsFromString(textNode.InnerText);
                        }
                        else if (x >= 900 && x < 1000)
                        {
                            _turretCommands[x - 900] = removeXMLrefsFromString(textNode.InnerText);
                        }
                        else if (x >= 1000 && x < 1100)
                        {
                            _signals[x - 1000] = removeXMLrefsFromString(textNode.InnerText);
                        }
                        else if (x >= 1100 && x < 1200)
                        {
                            _stationCommands[x - 1100] = removeXMLrefsFromString(textNode.InnerText);
                        }
                        else if (x >= 1200 && x < 1300)
                        {
                            _shipCommands[x - 1200] = removeXMLrefsFromString(textNode.InnerText);
                        }
                        else if (x >= 1300 && x < 1400)
                        {
                            _fleetCommands[x - 1300] = removeXMLrefsFromString(textNode.InnerText);
                        }
                        _conflicts.AddItem(_languagePrefix + "0001", "2008 - Commands", textNode.Attributes["id"].Value, removeBrackets(removeXMLrefsFromString(textNode.InnerText)));
                        if (x >= 1000 && x < 1100)
                        {
                            _signalsDict[x.ToString()] = removeXMLrefsFromString(textNode.InnerText);
                        }
                    }
                }
            }
            // Overlay 382008 runs last of the object command pages, so its names are the final
            // values in the dictionary and the category arrays.
            page = _languageXml.DocumentElement.SelectSingleNode("//page[@id='382008']");
            if (page != null)
            {
                foreach (XmlNode textNode in page.ChildNodes)
                {
                    if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                    {
                        _scriptObjectCommands[textNode.Attributes["id"].Value] = removeXMLrefsFromString(textNode.InnerText);
                        int x = int.Parse(textNode.Attributes["id"].Value);
                        if (x >= 200 && x < 300)
                        {
                            _navCommands[x - 200] = removeXMLrefsFromString(textNode.InnerText);
                        }
                        else if (x >= 300 && x < 400)
                        {
                            _fightCommands[x - 300] = removeXMLrefsFromString(textNode.InnerText);
                        }
                        else if (x >= 400 && x < 500)
                        {
                            _tradeCommands[x - 400] = removeXMLrefsFromString(textNode.InnerText);
                        }
                        else if (x >= 500 && x < 600)
                        {
                            _specialCommands[x - 500] = removeXMLrefsFromString(textNode.InnerText);
                        }
                        else if (x >= 600 && x < 700)
                        {
                            _piracyCommands[x - 600] = removeXMLrefsFromString(textNode.InnerText);
                        }
                        else if (x >= 700 && x < 800)
                        {
                            _customCommands[x - 700] = removeXMLrefsFromString(textNode.InnerText);
                        }
                        else if (x >= 800 && x < 900)
                        {
                            _generalCommands[x - 800] = removeXMLrefsFromString(textNode.InnerText);
                        }
                        else if (x >= 900 && x < 1000)
                        {
                            _turretCommands[x - 900] = removeXMLrefsFromString(textNode.InnerText);
                        }
                        else if (x >= 1000 && x < 1100)
                        {
                            _signals[x - 1000] = removeXMLrefsFromString(textNode.InnerText);
                        }
                        else if (x >= 1100 && x < 1200)
                        {
                            _stationCommands[x - 1100] = removeXMLrefsFromString(textNode.InnerText);
                        }
                        else if (x >= 1200 && x < 1300)
                        {
                            _shipCommands[x - 1200] = removeXMLrefsFromString(textNode.InnerText);
                        }
                        else if (x >= 1300 && x < 1400)
                        {
                            _fleetCommands[x - 1300] = removeXMLrefsFromString(textNode.InnerText);
                        }
                        _conflicts.AddItem(_languagePrefix + "0001", "2008 - Commands", textNode.Attributes["id"].Value, removeBrackets(removeXMLrefsFromString(textNode.InnerText)));
                        if (x >= 1000 && x < 1100)
                        {
                            _signalsDict[x.ToString()] = removeXMLrefsFromString(textNode.InnerText);
                        }
                    }
                }
            }

            // wing commands
            page = _languageXml.DocumentElement.SelectSingleNode("//page[@id='352028']");
            // Wing commands start with overlay 352028. The main file's base page 2028 is not read
            // in this method.
            if (page != null)
            {
                foreach (XmlNode textNode in page.ChildNodes)
                {
                    if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                    {
                        _scriptWingCommands[textNode.Attributes["id"].Value] = removeXMLrefsFromString(textNode.InnerText);
                        int x = int.Parse(textNode.Attributes["id"].Value);
                        // Example: id 42 goes to basic slot 42, and id 263 goes to nav slot 63. Id
                        // 264 or 150 matches no branch and stays only in the dictionary and the
                        // conflict checker.
                        if (x < 100)
                        {
                            _basicWingCommands[x] = removeXMLrefsFromString(textNode.InnerText);
                        }
                        else if (x >= 200 && x < 264)
                        {
                            _navWingCommands[x - 200] = removeXMLrefsFromString(textNode.InnerText);
                        }
                        else if (x >= 300 && x < 364)
                        {
                            _fightWingCommands[x - 300] = removeXMLrefsFromString(textNode.InnerText);
                        }
                        else if (x >= 400 && x < 464)
                        {
                            _tradeWingCommands[x - 400] = removeXMLrefsFromString(textNode.InnerText);
                        }
                        else if (x >= 500 && x < 564)
                        {
                            _specialWingCommands[x - 500] = removeXMLrefsFromString(textNode.InnerText);
                        }
                        else if (x >= 600 && x < 664)
                        {
                            _piracyWingCommands[x - 600] = removeXMLrefsFromString(textNode.InnerText);
                        }
                        else if (x >= 700 && x < 764)
                        {
                            _customWingCommands[x - 700] = removeXMLrefsFromString(textNode.InnerText);
                        }
                        else if (x >= 800 && x < 864)
                        {
                            _generalWingCommands[x - 800] = removeXMLrefsFromString(textNode.InnerText);
                        }
                        else if (x >= 900 && x < 964)
                        {
                            _turretWingCommands[x - 900] = removeXMLrefsFromString(textNode.InnerText);
                        }
                        // Wing commands are registered under "2028 - Commands" even though they
                        // come from page 352028.
                        _conflicts.AddItem(_languagePrefix + "0001", "2028 - Commands", textNode.Attributes["id"].Value, removeBrackets(removeXMLrefsFromString(textNode.InnerText)));
                    }
                }
            }
            else if (_gameID >= GameMode.X3TC)
            {
                _warnings.Add("Could not load from page 352028 (wing commands) of file " + languageFileName + ".xml");
            }
            // Overlay 382028 is handled the same way and replaces any 352028 entry with the same
            // id.
            page = _languageXml.DocumentElement.SelectSingleNode("//page[@id='382028']");
            if (page != null)
            {
                foreach (XmlNode textNode in page.ChildNodes)
                {
                    if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                    {
                        _scriptWingCommands[textNode.Attributes["id"].Value] = removeXMLrefsFromString(textNode.InnerText);
                        int x = int.Parse(textNode.Attributes["id"].Value);
                        if (x < 100)
                        {
                            _basicWingCommands[x] = removeXMLrefsFromString(textNode.InnerText);
                        }
                        else if (x >= 200 && x < 264)
                        {
                            _navWingCommands[x - 200] = removeXMLrefsFromString(textNode.InnerText);
                        }
                        else if (x >= 300 && x < 364)
                        {
                            _fightWingCommands[x - 300] = removeXMLrefsFromString(textNode.InnerText);
                        }
                        else if (x >= 400 && x < 464)
                        {
                            _tradeWingCommands[x - 400] = removeXMLrefsFromString(textNode.InnerText);
                        }
                        else if (x >= 500 && x < 564)
                        {
                            _specialWingCommands[x - 500] = removeXMLrefsFromString(textNode.InnerText);
                        }
                        else if (x >= 600 && x < 664)
                        {
                            _piracyWingCommands[x - 600] = removeXMLrefsFromString(textNode.InnerText);
                        }
                        else if (x >= 700 && x < 764)
                        {
                            _customWingCommands[x - 700] = removeXMLrefsFromString(textNode.InnerText);
                        }
                        else if (x >= 800 && x < 864)
                        {
                            _generalWingCommands[x - 800] = removeXMLrefsFromString(textNode.InnerText);
                        }
                        else if (x >= 900 && x < 964)
                        {
                            _turretWingCommands[x - 900] = removeXMLrefsFromString(textNode.InnerText);
                        }
                        _conflicts.AddItem(_languagePrefix + "0001", "2028 - Commands", textNode.Attributes["id"].Value, removeBrackets(removeXMLrefsFromString(textNode.InnerText)));
                    }
                }
            }

            // flight returns
            page = _languageXml.DocumentElement.SelectSingleNode("//page[@id='2009']");
            // Flight returns read page 2009, then overlay 352009.
            if (page != null)
            {
                foreach (XmlNode textNode in page.ChildNodes)
                {
                    if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                    {
                        _scriptFltRet[textNode.Attributes["id"].Value] = removeXMLrefsFromString(textNode.InnerText);
                    }
                }
            }
            else
            {
                _warnings.Add("Could not load from page 2009 (flight returns) of file " + languageFileName + ".xml");
            }
            page = _languageXml.DocumentElement.SelectSingleNode("//page[@id='352009']");
            if (page != null)
            {
                foreach (XmlNode textNode in page.ChildNodes)
                {
                    if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                    {
                        _scriptFltRet[textNode.Attributes["id"].Value] = removeXMLrefsFromString(textNode.InnerText);
                    }
                }
            }

            // object commands long form
            page = _languageXml.DocumentElement.SelectSingleNode("//page[@id='2010']");
            // Long command names keep their bracketed parts in the table. The copy registered with
            // the conflict checker has its first bracketed group removed.
            if (page != null)
            {
                foreach (XmlNode textNode in page.ChildNodes)
                {
                    if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                    {
                        _scriptObjectCommandsLong[textNode.Attributes["id"].Value] = removeXMLrefsFromString(textNode.InnerText);
                        _conflicts.AddItem(_languagePrefix + "0001", "2010 - Long command names", textNode.Attributes["id"].Value, removeBrackets(removeXMLrefsFromString(textNode.InnerText)));
                    }
                }
            }
            else
            {
                _warnings.Add("Could not load from page 2010 (object command names) of file " + languageFileName + ".xml");
            }
            page = _languageXml.DocumentElement.SelectSingleNode("//page[@id='302010']");
            if (page != null)
            {
                foreach (XmlNode textNode in page.ChildNodes)
                {
                    if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                    {
                        _scriptObjectCommandsLong[textNode.Attributes["id"].Value] = removeXMLrefsFromString(textNode.InnerText);
                        _conflicts.AddItem(_languagePrefix + "0001", "2010 - Long command names", textNode.Attributes["id"].Value, removeBrackets(removeXMLrefsFromString(textNode.InnerText)));
                    }
                }
            }
            page = _languageXml.DocumentElement.SelectSingleNode("//page[@id='352010']");
            if (page != null)
            {
                foreach (XmlNode textNode in page.ChildNodes)
                {
                    if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                    {
                        _scriptObjectCommandsLong[textNode.Attributes["id"].Value] = removeXMLrefsFromString(textNode.InnerText);
                        _conflicts.AddItem(_languagePrefix + "0001", "2010 - Long command names", textNode.Attributes["id"].Value, removeBrackets(removeXMLrefsFromString(textNode.InnerText)));
                    }
                }
            }

            // wing commands long form
            page = _languageXml.DocumentElement.SelectSingleNode("//page[@id='352030']");
            // Long wing command names come only from page 352030. No base page or later overlay
            // can override them.
            if (page != null)
            {
                foreach (XmlNode textNode in page.ChildNodes)
                {
                    if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                    {
                        _scriptWingCommandsLong[textNode.Attributes["id"].Value] = removeXMLrefsFromString(textNode.InnerText);
                        _conflicts.AddItem(_languagePrefix + "0001", "2030 - Long wing command names", textNode.Attributes["id"].Value, removeBrackets(removeXMLrefsFromString(textNode.InnerText)));
                    }
                }
            }

            // object commands short form
            page = _languageXml.DocumentElement.SelectSingleNode("//page[@id='2011']");
            // Short command names read 2011, 302011 and 352011. Each entry is also registered
            // under "2011 - Short command names".
            if (page != null)
            {
                foreach (XmlNode textNode in page.ChildNodes)
                {
                    if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                    {
                        _scriptObjectCommandsShort[textNode.Attributes["id"].Value] = removeXMLrefsFromString(textNode.InnerText);
                        _conflicts.AddItem(_languagePrefix + "0001", "2011 - Short command names", textNode.Attributes["id"].Value, removeBrackets(removeXMLrefsFromString(textNode.InnerText)));
                    }
                }
            }
            else
            {
                _warnings.Add("Could not load from page 2011 (short object command names) of file " + languageFileName + ".xml");
            }
            page = _languageXml.DocumentElement.SelectSingleNode("//page[@id='302011']");
            if (page != null)
            {
                foreach (XmlNode textNode in page.ChildNodes)
                {
                    if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                    {
                        _scriptObjectCommandsShort[textNode.Attributes["id"].Value] = removeXMLrefsFromString(textNode.InnerText);
                        _conflicts.AddItem(_languagePrefix + "0001", "2011 - Short command names", textNode.Attributes["id"].Value, removeBrackets(removeXMLrefsFromString(textNode.InnerText)));
                    }
                }
            }
            page = _languageXml.DocumentElement.SelectSingleNode("//page[@id='352011']");
            if (page != null)
            {
                foreach (XmlNode textNode in page.ChildNodes)
                {
                    if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                    {
                        _scriptObjectCommandsShort[textNode.Attributes["id"].Value] = removeXMLrefsFromString(textNode.InnerText);
                        _conflicts.AddItem(_languagePrefix + "0001", "2011 - Short command names", textNode.Attributes["id"].Value, removeBrackets(removeXMLrefsFromString(textNode.InnerText)));
                    }
                }
            }

            // wing commands short form
            page = _languageXml.DocumentElement.SelectSingleNode("//page[@id='352031']");
            // Short wing command names come only from page 352031 and are registered under "2031 -
            // Short wing command names".
            if (page != null)
            {
                foreach (XmlNode textNode in page.ChildNodes)
                {
                    if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                    {
                        _scriptWingCommandsShort[textNode.Attributes["id"].Value] = removeXMLrefsFromString(textNode.InnerText);
                        _conflicts.AddItem(_languagePrefix + "0001", "2031 - Short wing command names", textNode.Attributes["id"].Value, removeBrackets(removeXMLrefsFromString(textNode.InnerText)));
                    }
                }
            }

            // found in conversations/*.pck/xml files and contains detailed scripting text (game language, not formal language)
            // used for defining formations, constants and shield/subsystem types, plus other things
            page = _languageXml.DocumentElement.SelectSingleNode("//page[@id='2012']");
            // Defines read 2012, 302012 and 352012 in turn. Only the base page warns when missing.
            if (page != null)
            {
                foreach (XmlNode textNode in page.ChildNodes)
                {
                    if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                    {
                        _scriptDefines[textNode.Attributes["id"].Value] = removeXMLrefsFromString(textNode.InnerText);
                    }
                }
            }
            else
            {
                _warnings.Add("Could not load from page 2012 (formations, constants) of file " + languageFileName + ".xml");
            }
            page = _languageXml.DocumentElement.SelectSingleNode("//page[@id='302012']");
            if (page != null)
            {
                foreach (XmlNode textNode in page.ChildNodes)
                {
                    if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                    {
                        _scriptDefines[textNode.Attributes["id"].Value] = removeXMLrefsFromString(textNode.InnerText);
                    }
                }
            }
            page = _languageXml.DocumentElement.SelectSingleNode("//page[@id='352012']");
            if (page != null)
            {
                foreach (XmlNode textNode in page.ChildNodes)
                {
                    if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                    {
                        _scriptDefines[textNode.Attributes["id"].Value] = removeXMLrefsFromString(textNode.InnerText);
                    }
                }
            }

            // object data type
            page = _languageXml.DocumentElement.SelectSingleNode("//page[@id='2013']");
            // Data types read 2013, 302013 and 352013 in turn. Only the base page warns when
            // missing.
            if (page != null)
            {
                foreach (XmlNode textNode in page.ChildNodes)
                {
                    if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                    {
                        _scriptDataTypes[textNode.Attributes["id"].Value] = removeXMLrefsFromString(textNode.InnerText);
                    }
                }
            }
            else
            {
                _warnings.Add("Could not load from page 2013 (datatypes) of file " + languageFileName + ".xml");
            }
            page = _languageXml.DocumentElement.SelectSingleNode("//page[@id='302013']");
            if (page != null)
            {
                foreach (XmlNode textNode in page.ChildNodes)
                {
                    if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                    {
                        _scriptDataTypes[textNode.Attributes["id"].Value] = removeXMLrefsFromString(textNode.InnerText);
                    }
                }
            }
            page = _languageXml.DocumentElement.SelectSingleNode("//page[@id='352013']");
            if (page != null)
            {
                foreach (XmlNode textNode in page.ChildNodes)
                {
                    if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                    {
                        _scriptDataTypes[textNode.Attributes["id"].Value] = removeXMLrefsFromString(textNode.InnerText);
                    }
                }
            }

            // race names - used for station div names
            page = _languageXml.DocumentElement.SelectSingleNode("//page[@id='1266']");
            if (page != null)
            {
                foreach (XmlNode textNode in page.ChildNodes)
                {
                    if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                    {
                        // Race names are stored with parenthesised notes stripped. The conflict
                        // entry uses removeBrackets, which strips only the first group.
                        _raceNames[textNode.Attributes["id"].Value] = stripXmlComment(removeXMLrefsFromString(textNode.InnerText));
                        _conflicts.AddItem(_languagePrefix + "0001", "1266 - Race Names", textNode.Attributes["id"].Value, removeBrackets(removeXMLrefsFromString(textNode.InnerText)));
                    }
                }
            }
            else
            {
                _warnings.Add("Could not load from page 1266 (race names) of file " + languageFileName + ".xml");
            }
            // Page 35 text 809 supplies race key "10". Any earlier value for key 10 is replaced
            // here, and the 301266 and 351266 overlays that follow can replace it again.
            page = _languageXml.DocumentElement.SelectSingleNode("//page[@id='35']");
            if (page != null)
            {
                foreach (XmlNode textNode in page.ChildNodes)
                {
                    if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                    {
                        // This pass takes only text 809 from page 35. The same page is read again
                        // below for three relation texts.
                        if (textNode.Attributes["id"].Value == "809")
                        {
                            _raceNames["10"] = removeXMLrefsFromString(textNode.InnerText);
                        }
                    }
                }
            }
            // Overlay 301266 replaces base race names with the same id. As on the base page, the
            // stored name has every bracketed group stripped.
            page = _languageXml.DocumentElement.SelectSingleNode("//page[@id='301266']");
            if (page != null)
            {
                foreach (XmlNode textNode in page.ChildNodes)
                {
                    if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                    {
                        _raceNames[textNode.Attributes["id"].Value] = stripXmlComment(removeXMLrefsFromString(textNode.InnerText));
                        _conflicts.AddItem(_languagePrefix + "0001", "1266 - Race Names", textNode.Attributes["id"].Value, removeBrackets(removeXMLrefsFromString(textNode.InnerText)));
                    }
                }
            }
            page = _languageXml.DocumentElement.SelectSingleNode("//page[@id='351266']");
            if (page != null)
            {
                foreach (XmlNode textNode in page.ChildNodes)
                {
                    if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                    {
                        _raceNames[textNode.Attributes["id"].Value] = stripXmlComment(removeXMLrefsFromString(textNode.InnerText));
                        _conflicts.AddItem(_languagePrefix + "0001", "1266 - Race Names", textNode.Attributes["id"].Value, removeBrackets(removeXMLrefsFromString(textNode.InnerText)));
                    }
                }
            }

            // relations
            page = _languageXml.DocumentElement.SelectSingleNode("//page[@id='35']");
            // Page 35 is selected a second time. Three fixed text ids map to the relation keys
            // "1", "-1" and "0", and every other text on the page is ignored.
            if (page != null)
            {
                foreach (XmlNode textNode in page.ChildNodes)
                {
                    if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                    {
                        if (textNode.Attributes["id"].Value == "1102422")
                        {
                            _relations["1"] = removeXMLrefsFromString(textNode.InnerText);
                        }
                        if (textNode.Attributes["id"].Value == "1102423")
                        {
                            _relations["-1"] = removeXMLrefsFromString(textNode.InnerText);
                        }
                        if (textNode.Attributes["id"].Value == "1102424")
                        {
                            _relations["0"] = removeXMLrefsFromString(textNode.InnerText);
                        }
                    }
                }
            }
            else
            {
                // A missing page 35 is reported only here. The race-name pass above skips it
                // silently.
                _warnings.Add("Could not load from page 35 (relations) of file " + languageFileName + ".xml");
            }

            // station serials
            page = _languageXml.DocumentElement.SelectSingleNode("//page[@id='12']");
            if (page != null)
            {
                foreach (XmlNode textNode in page.ChildNodes)
                {
                    if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                    {
                        // The stored key is the text id minus 100, so id 105 is stored under "5".
                        // Only results below 100 are kept, which means ids up to 199 (and any
                        // below 100, as negative keys) are stored.
                        int x = int.Parse(textNode.Attributes["id"].Value) - 100;
                        if (x < 100) // any more than 100 and we can assume it's a station name
                        {
                            _stationSerials[x.ToString()] = removeXMLrefsFromString(textNode.InnerText);
                        }
                    }
                }
            }
            else
            {
                _warnings.Add("Could not load from page 12 (station serials) of file " + languageFileName + ".xml");
            }

            // transport class sizes
            page = _languageXml.DocumentElement.SelectSingleNode("//page[@id='1999']");
            if (page != null)
            {
                foreach (XmlNode textNode in page.ChildNodes)
                {
                    if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                    {
                        // Ids are parsed as integers before the range test. A non-numeric id on
                        // page 1999 throws and stops initialisation.
                        int x = int.Parse(textNode.Attributes["id"].Value);
                        // Only ids 0 to 5 are kept. Id 0 always gets the fixed name "Tiny"
                        // whatever the page says.
                        if (x <= 5) // any more than 5 and we can assume it's a station name
                        {
                            if (x == 0)
                            {
                                // The fixed text goes through reference expansion, which leaves it
                                // unchanged because it contains no braces.
                                _transportClasses[textNode.Attributes["id"].Value] = removeXMLrefsFromString("Tiny");
                            }
                            else
                            {
                                _transportClasses[textNode.Attributes["id"].Value] = removeXMLrefsFromString(textNode.InnerText);
                            }
                        }
                    }
                }
            }
            else
            {
                _warnings.Add("Could not load from page 1999 (ware sizes) of file " + languageFileName + ".xml");
            }

            // sector names
            page = _languageXml.DocumentElement.SelectSingleNode("//page[@id='7']");
            if (page != null)
            {
                foreach (XmlNode textNode in page.ChildNodes)
                {
                    if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                    {
                        string s = textNode.Attributes["id"].Value;
                        // The base page accepts only ids exactly seven characters long. The
                        // overlays below accept seven or more and ignore any characters after the
                        // seventh.
                        if (s.Length == 7)
                        {
                            string sx = s.Substring(3, 2);
                            string sy = s.Substring(5, 2);
                            int x = int.Parse(sx) - 1;
                            int y = int.Parse(sy) - 1;
                            y = y << 16;
                            int id = x + y;
                            // Example: id "1020305" gives sx "03" and sy "05", so x = 2 and y = 4.
                            // Shifting y left by 16 gives 262144, so the key is "262146". y sits
                            // in the upper bits and x, at most 98 from two digits, in the lower
                            // 16.
                            _sectorNames[id.ToString()] = removeXMLrefsFromString(textNode.InnerText);
                            // The conflict checker receives the original seven-character id, not
                            // the computed key.
                            _conflicts.AddItem(_languagePrefix + "0001", "7 - Sector Names", textNode.Attributes["id"].Value, removeBrackets(removeXMLrefsFromString(textNode.InnerText)));
                       }
                    }
                }
            }
            else
            {
                _warnings.Add("Could not load from page 7 (sector names) of file " + languageFileName + ".xml");
            }

            // sector names - extended names page
            page = _languageXml.DocumentElement.SelectSingleNode("//page[@id='300007']");
            // Overlay 300007 writes to the same computed keys, so it replaces page 7 names for the
            // same digits.
            if (page != null)
            {
                foreach (XmlNode textNode in page.ChildNodes)
                {
                    if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                    {
                        string s = textNode.Attributes["id"].Value;
                        if (s.Length >= 7)
                        {
                            string sx = s.Substring(3, 2);
                            string sy = s.Substring(5, 2);
                            int x = int.Parse(sx) - 1;
                            int y = int.Parse(sy) - 1;
                            y = y << 16;
                            int id = x + y;
                            _sectorNames[id.ToString()] = removeXMLrefsFromString(textNode.InnerText);
                            _conflicts.AddItem(_languagePrefix + "0001", "7 - Sector Names", textNode.Attributes["id"].Value, removeBrackets(removeXMLrefsFromString(textNode.InnerText)));
                        }
                    }
                }
            }
            else if (_gameID >= GameMode.X3)
            {
                _warnings.Add("Could not load from page 300007 (extended sector names) of file " + languageFileName + ".xml");
            }
            // Overlay 350007 runs last among the main file's sector pages, so its names are final
            // unless a page file replaces them.
            page = _languageXml.DocumentElement.SelectSingleNode("//page[@id='350007']");
            if (page != null)
            {
                foreach (XmlNode textNode in page.ChildNodes)
                {
                    if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                    {
                        string s = textNode.Attributes["id"].Value;
                        if (s.Length >= 7)
                        {
                            string sx = s.Substring(3, 2);
                            string sy = s.Substring(5, 2);
                            int x = int.Parse(sx) - 1;
                            int y = int.Parse(sy) - 1;
                            y = y << 16;
                            int id = x + y;
                            // Only this overlay strips parenthesised notes from sector names
                            // before storing them.
                            _sectorNames[id.ToString()] = removeXMLrefsFromString(stripXmlComment(textNode.InnerText));
                            // The conflict entry is built from the unstripped text. It can differ
                            // from the stored name when the text has more than one bracketed
                            // group.
                            _conflicts.AddItem(_languagePrefix + "0001", "7 - Sector Names", textNode.Attributes["id"].Value, removeBrackets(removeXMLrefsFromString(textNode.InnerText)));
                        }
                    }
                }
            }
            else if (_gameID >= GameMode.X3TC)
            {
                _warnings.Add("Could not load from page 350007 (extended sector names) of file " + languageFileName + ".xml");
            }

            // load all the other pages
            int fileNameNode = XVFS.XFS_FindFirstFile("t\\*");
            // The scan takes every archive entry that the "t\\*" find matches. A skip branch
            // advances the find before continue but does not store the result, so fileNameNode
            // keeps its previous value. After a skip, the loop therefore stops only through the
            // null-name check. The normal path stores the result at the bottom of the loop.
            while (fileNameNode != 0)
            {
                // work only on page files (*.xml where *=digits)
                string fileName = XVFS.XFS_FileName();
                string realFileName = XVFS.XFS_RealFileName();
                try
                {
                    // A null name ends the scan. The find is still ended after the loop.
                    if (fileName == null) { break; }
                    // The extension test ignores case, so ".XML" and ".PCK" pass as well.
                    if (!realFileName.ToLower().EndsWith(".pck") && !realFileName.ToLower().EndsWith(".xml"))
                    {
                        XVFS.XFS_FindNextFile();
                        continue;
                    }
                    // Conversation files are left out. The next test compares the main language
                    // file name in full.
                    if (fileName.StartsWith("conversations"))
                    {
                        XVFS.XFS_FindNextFile();
                        continue;
                    }
                    // The main language file is skipped because it was already loaded above.
                    // Without this test its pages would be read a second time as a page file.
                    if (fileName == _languagePrefix + "0001")
                    {
                        XVFS.XFS_FindNextFile();
                        continue;
                    }
                    // Names starting with "0001" are skipped. With prefix "44" this covers the
                    // X3TC-style main file name "0001-L044".
                    if (fileName.StartsWith("0001"))
                    {
                        XVFS.XFS_FindNextFile();
                        continue;
                    }
                    // For X2 and X3, only files whose name starts with the language prefix are
                    // kept. Substring(0, 2) throws on names shorter than two characters, and the
                    // outer catch turns that into a warning.
                    if (_gameID != GameMode.X3TC && _gameID != GameMode.X3AP
                            && fileName.Substring(0, 2) != _languagePrefix)
                    {
                        XVFS.XFS_FindNextFile();
                        continue;
                    }
                    // remove these file types - we only need to load language prefix for 44 and all other stuff load all file types
                    if (_gameID == GameMode.X3TC || _gameID == GameMode.X3AP)
                    {
                        // For X3TC and X3AP, a name longer than four characters is kept only if it
                        // ends with the prefix. With prefix "44", "7001-L044" is kept and
                        // "7001-L049" is skipped.
                        if (!fileName.EndsWith(_languagePrefix) && fileName.Length > 4)
                        {
                            XVFS.XFS_FindNextFile();
                            continue;
                        }
                        // A four-character name such as "7001" is kept only when the prefix is
                        // "44". With any other prefix it is skipped.
                        if (!fileName.EndsWith(_languagePrefix) && fileName.Length == 4 && _languagePrefix != "44")
                        {
                            XVFS.XFS_FindNextFile();
                            continue;
                        }
                    }
                    // For X2 and X3, a name with any other character than a digit is skipped.
                    bool skip = false;
                    // For X3TC and X3AP neither digit test inside the loop runs, so any name that
                    // passed the earlier filters is accepted.
                    for (int i = 0; i < fileName.Length && !skip; i++)
                    {
                        char c = fileName[i];
                        
                        if (_gameID != GameMode.X3TC && _gameID != GameMode.X3AP)
                        {
                            if (c < '0' || c > '9')
                            {
                                skip = true;
                                continue;
                            }
                        }

                        if (_gameID != GameMode.X3TC && _gameID != GameMode.X3AP)
                        {
                            // ignore files that contain these characters
                            if (c < '0' || c > '9')
                            {
                                switch (c)
                                {
                                    case '-':
                                    case 'L': continue;
                                    default: skip = true; break;
                                }
                            }
                        }

                    }
                    if (skip)
                    {
                        XVFS.XFS_FindNextFile();
                        continue;
                    }

                    try
                    {
                        // A read that throws skips only this file, with a warning and a log entry,
                        // and the scan continues with the next entry.
                        xml = readCurrentFile();
                    }
                    catch (Exception e)
                    {
                        _warnings.Add("Found but could not read from xml file " + realFileName + ": " + e.Message);
                        Logger.LogError(e, "Could not read from xml file: " + fileName + " (aka " + realFileName + ")");
                        XVFS.XFS_FindNextFile();
                        continue;
                    }

                    // sr and reader are reassigned here but never read again. The parse below uses
                    // doc.LoadXml.
                    sr = new StringReader(xml);
                    reader = new XmlTextReader(sr);

                    XmlDocument doc = new XmlDocument();
                    // As for the main file, external resolving is turned off for each page file
                    // before it is parsed.
                    doc.XmlResolver = null;
                    try
                    {
                        // A parse error is caught here with a warning, so one broken page file
                        // does not stop the other files from loading.
                        doc.LoadXml(xml);
                    }
                    catch (Exception e)
                    {
                        _warnings.Add("Error while reading xml file " + realFileName + " - loading aborted. " + e.Message);
                        Logger.LogError(e, "Could not read from xml file: " + fileName + " (aka " + realFileName + ")");
                        XVFS.XFS_FindNextFile();
                        continue;
                    }

                    // A parsed document with no child nodes counts as a failed load. It is skipped
                    // with a warning.
                    if (doc.ChildNodes.Count == 0)
                    {
                        doc = null; // close the file if it fails to load
                        _warnings.Add("Error while reading xml file " + realFileName + " - loading aborted. File not loaded or is empty.");
                        XVFS.XFS_FindNextFile();
                        continue;
                    }

                    // A page 7 entry here goes through the same id-to-key arithmetic as in the
                    // main file, with no length check. A short or non-numeric id throws inside the
                    // try, so only that sector is skipped with a warning.
                    page = doc.DocumentElement.SelectSingleNode("//page[@id='7']");
                    if (page != null)
                    {
                        foreach (XmlNode textNode in page.ChildNodes)
                        {
                            if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                            {
                                string s = "";
                                try
                                {
                                    s = textNode.Attributes["id"].Value;
                                    string sx = s.Substring(3, 2);
                                    string sy = s.Substring(5, 2);
                                    int x = int.Parse(sx) - 1;
                                    int y = int.Parse(sy) - 1;
                                    y = y << 16;
                                    int id = x + y;
                                    _sectorNames[id.ToString()] = removeXMLrefsFromString(textNode.InnerText);
                                    // Page-file entries are labelled with the archive's current
                                    // file name, so the checker can tell which file supplied each
                                    // value.
                                    _conflicts.AddItem(XVFS.XFS_FileName(), "7 - Sector Names", textNode.Attributes["id"].Value, removeBrackets(removeXMLrefsFromString(textNode.InnerText)));
                                }
                                catch (Exception e)
                                {
                                    // Only the bad sector entry is skipped. The rest of page 7 and
                                    // the other pages of this file are still read.
                                    _warnings.Add("Error while reading sector names from " + realFileName + " - skipped sector with ID " + s + ". Sector ID should be in format 102yyxx.");
                                    Logger.LogError(e, "Error while loading sectors from " + realFileName);
                                }
                            }
                        }
                    }

                    page = doc.DocumentElement.SelectSingleNode("//page[@id='17']");
                    // Page files read the same object-name pages as the main file except the dummy
                    // item pages 302017 and 352017. They use no special reference page for 380017
                    // and no per-entry try.
                    if (page != null)
                    {
                        foreach (XmlNode textNode in page.ChildNodes)
                        {
                            if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                            {
                                // int.Parse throws on a non-numeric id. That aborts the rest of
                                // this file through the outer catch, but not the scan.
                                int id = int.Parse(textNode.Attributes["id"].Value);
                                string p = textNode.Attributes["id"].Value;
                                // An overwrite of an existing object name adds a warning unless
                                // the existing name starts with "SS_WARE". Either way the new name
                                // replaces it.
                                if (_objectNames.KeyExists(p) && !_objectNames[p].StartsWith("SS_WARE"))
                                {
                                    // the comparison on SS_WARE is a kludge because sometimes the open
                                    // source github versions of pages (which load last) don't have the
                                    // station module names
                                    _warnings.Add("Ware with ID '" + p + "' already exists as " + _objectNames[p] + ". It will be replaced with: "
                          + removeBrackets(removeXMLrefsFromString(textNode.InnerText)) + " from " + XVFS.XFS_FileName() + ".xml");
                                }
                                // Example: if id "1234" already holds "Old" and a page file gives
                                // "New", the warning names both and "New" is stored. If the stored
                                // name starts with "SS_WARE", it is replaced without a warning.
                                _objectNames[textNode.Attributes["id"].Value] = removeBrackets(removeXMLrefsFromString(textNode.InnerText));
                                _conflicts.AddItem(XVFS.XFS_FileName(), "17 - Object names", textNode.Attributes["id"].Value, removeBrackets(removeXMLrefsFromString(textNode.InnerText)));
                            }
                        }
                    }

                    // Overlay 300017 of a page file is handled like its page 17, including the
                    // overwrite warning.
                    page = doc.DocumentElement.SelectSingleNode("//page[@id='300017']");
                    if (page != null)
                    {
                        foreach (XmlNode textNode in page.ChildNodes)
                        {
                            if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                            {
                                int id = int.Parse(textNode.Attributes["id"].Value);
                                string p = textNode.Attributes["id"].Value;
                                if (_objectNames.KeyExists(p) && !_objectNames[p].StartsWith("SS_WARE"))
                                {
                                    // the comparison on SS_WARE is a kludge because sometimes the open
                                    // source github versions of pages (which load last) don't have the
                                    // station module names
                                    _warnings.Add("Ware with ID '" + p + "' already exists as " + _objectNames[p] + ". It will be replaced with: "
                          + removeBrackets(removeXMLrefsFromString(textNode.InnerText)) + " from " + XVFS.XFS_FileName() + ".xml");
                                }
                                _objectNames[textNode.Attributes["id"].Value] = removeBrackets(removeXMLrefsFromString(textNode.InnerText));
                                _conflicts.AddItem(XVFS.XFS_FileName(), "17 - Object names", textNode.Attributes["id"].Value, removeBrackets(removeXMLrefsFromString(textNode.InnerText)));
                            }
                        }
                    }

                    page = doc.DocumentElement.SelectSingleNode("//page[@id='350017']");
                    if (page != null)
                    {
                        foreach (XmlNode textNode in page.ChildNodes)
                        {
                            if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                            {
                                int id = int.Parse(textNode.Attributes["id"].Value);
                                string p = textNode.Attributes["id"].Value;
                                if (_objectNames.KeyExists(p) && !_objectNames[p].StartsWith("SS_WARE"))
                                {
                                    // the comparison on SS_WARE is a kludge because sometimes the open
                                    // source github versions of pages (which load last) don't have the
                                    // station module names
                                    _warnings.Add("Ware with ID '" + p + "' already exists as " + _objectNames[p] + ". It will be replaced with: "
                          + removeBrackets(removeXMLrefsFromString(textNode.InnerText)) + " from " + XVFS.XFS_FileName() + ".xml");
                                }
                                _objectNames[textNode.Attributes["id"].Value] = removeBrackets(removeXMLrefsFromString(textNode.InnerText));
                                _conflicts.AddItem(XVFS.XFS_FileName(), "17 - Object names", textNode.Attributes["id"].Value, removeBrackets(removeXMLrefsFromString(textNode.InnerText)));
                            }
                        }
                    }

                    // Page 380017 in a page file has no per-entry try. A non-numeric id ends
                    // loading of this file through the outer catch.
                    page = doc.DocumentElement.SelectSingleNode("//page[@id='380017']");
                    if (page != null)
                    {
                        foreach (XmlNode textNode in page.ChildNodes)
                        {
                            if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                            {
                                int id = int.Parse(textNode.Attributes["id"].Value);
                                string p = textNode.Attributes["id"].Value;
                                if (_objectNames.KeyExists(p) && !_objectNames[p].StartsWith("SS_WARE"))
                                {
                                    // the comparison on SS_WARE is a kludge because sometimes the open
                                    // source github versions of pages (which load last) don't have the
                                    // station module names
                                    _warnings.Add("Ware with ID '" + p + "' already exists as " + _objectNames[p] + ". It will be replaced with: "
                          + removeBrackets(removeXMLrefsFromString(textNode.InnerText)) + " from " + XVFS.XFS_FileName() + ".xml");
                                }
                                _objectNames[textNode.Attributes["id"].Value] = removeBrackets(removeXMLrefsFromString(textNode.InnerText));
                                _conflicts.AddItem(XVFS.XFS_FileName(), "17 - Object names", textNode.Attributes["id"].Value, removeBrackets(removeXMLrefsFromString(textNode.InnerText)));
                            }
                        }
                    }

                    // Commands from page files go to the user command tables. They never reach
                    // _scriptObjectCommands or the category arrays.
                    page = doc.DocumentElement.SelectSingleNode("//page[@id='2008']");
                    if (page != null)
                    {
                        foreach (XmlNode textNode in page.ChildNodes)
                        {
                            if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                            {
                                string id = textNode.Attributes["id"].Value;
                                string val = removeXMLrefsFromString(textNode.InnerText);
                                // These user commands are kept separately from
                                // _scriptObjectCommands. Clashes are collected rather than
                                // replacing the first value. _userCommandIDs maps name to id, and
                                // the last file loaded wins.
                                if (_userCommands.ContainsKey(id))
                                {
                                    (_userCommands[id] as ArrayList).Add(fileName + ":" + val);
                                    // Example: id "6000" first seen with "Alpha" starts a list
                                    // holding just "Alpha". A later entry using "6000" for "Beta"
                                    // in a file named "7001" extends the list with "7001:Beta" and
                                    // adds a warning.
                                    _warnings.Add("Conflict in file " + fileName + ": command with ID " + id + " (" + val + ") already exists");
                                }
                                else
                                {
                                    ArrayList temp = new ArrayList();
                                    temp.Add(val);
                                    _userCommands[id] = temp;
                                }
                                // The reverse map is written for every entry, clashes included. A
                                // name maps to whichever id came last, even though the id table
                                // keeps the first name at index 0.
                                _userCommandIDs[val] = id;
                                _conflicts.AddItem(XVFS.XFS_FileName(), "2008 - Commands", textNode.Attributes["id"].Value, removeBrackets(removeXMLrefsFromString(textNode.InnerText)));
                            }
                        }
                    }
                    // Overlay 302008 shares the same tables. The same id on 2008 and 302008 of one
                    // file is therefore reported as a clash too.
                    page = doc.DocumentElement.SelectSingleNode("//page[@id='302008']");
                    if (page != null)
                    {
                        foreach (XmlNode textNode in page.ChildNodes)
                        {
                            if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                            {
                                string id = textNode.Attributes["id"].Value;
                                string val = removeXMLrefsFromString(textNode.InnerText);
                                if (_userCommands.ContainsKey(id))
                                {
                                    (_userCommands[id] as ArrayList).Add(fileName + ":" + val);
                                    _warnings.Add("Conflict in file " + fileName + ": command with ID " + id + " (" + val + ") already exists");
                                }
                                else
                                {
                                    ArrayList temp = new ArrayList();
                                    temp.Add(val);
                                    _userCommands[id] = temp;
                                }
                                _userCommandIDs[val] = id;
                                _conflicts.AddItem(XVFS.XFS_FileName(), "2008 - Commands", textNode.Attributes["id"].Value, removeBrackets(removeXMLrefsFromString(textNode.InnerText)));
                            }
                        }
                    }
                    page = doc.DocumentElement.SelectSingleNode("//page[@id='352008']");
                    if (page != null)
                    {
                        foreach (XmlNode textNode in page.ChildNodes)
                        {
                            if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                            {
                                string id = textNode.Attributes["id"].Value;
                                string val = removeXMLrefsFromString(textNode.InnerText);
                                if (_userCommands.ContainsKey(id))
                                {
                                    (_userCommands[id] as ArrayList).Add(fileName + ":" + val);
                                    _warnings.Add("Conflict in file " + fileName + ": command with ID " + id + " (" + val + ") already exists");
                                }
                                else
                                {
                                    ArrayList temp = new ArrayList();
                                    temp.Add(val);
                                    _userCommands[id] = temp;
                                }
                                _userCommandIDs[val] = id;
                                _conflicts.AddItem(XVFS.XFS_FileName(), "2008 - Commands", textNode.Attributes["id"].Value, removeBrackets(removeXMLrefsFromString(textNode.InnerText)));
                            }
                        }
                    }
                    page = doc.DocumentElement.SelectSingleNode("//page[@id='382008']");
                    if (page != null)
                    {
                        foreach (XmlNode textNode in page.ChildNodes)
                        {
                            if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                            {
                                string id = textNode.Attributes["id"].Value;
                                string val = removeXMLrefsFromString(textNode.InnerText);
                                if (_userCommands.ContainsKey(id))
                                {
                                    (_userCommands[id] as ArrayList).Add(fileName + ":" + val);
                                    _warnings.Add("Conflict in file " + fileName + ": command with ID " + id + " (" + val + ") already exists");
                                }
                                else
                                {
                                    ArrayList temp = new ArrayList();
                                    temp.Add(val);
                                    _userCommands[id] = temp;
                                }
                                _userCommandIDs[val] = id;
                                _conflicts.AddItem(XVFS.XFS_FileName(), "2008 - Commands", textNode.Attributes["id"].Value, removeBrackets(removeXMLrefsFromString(textNode.InnerText)));
                            }
                        }
                    }

                    // wing commands
                    page = doc.DocumentElement.SelectSingleNode("//page[@id='2028']");
                    // In page files the wing command base page 2028 is read as well as its
                    // overlays. All of them are registered with the conflict checker under "2008 -
                    // Commands".
                    if (page != null)
                    {
                        // Wing commands from page files go to _userWingCommands, with the same
                        // first-name-then-clashes layout as the user commands.
                        foreach (XmlNode textNode in page.ChildNodes)
                        {
                            if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                            {
                                string id = textNode.Attributes["id"].Value;
                                string val = removeXMLrefsFromString(textNode.InnerText);
                                if (_userWingCommands.ContainsKey(id))
                                {
                                    (_userWingCommands[id] as ArrayList).Add(fileName + ":" + val);
                                    _warnings.Add("Conflict in file " + fileName + ": command with ID " + id + " (" + val + ") already exists");
                                }
                                else
                                {
                                    ArrayList temp = new ArrayList();
                                    temp.Add(val);
                                    _userWingCommands[id] = temp;
                                }
                                _userWingCommandIDs[val] = id;
                                _conflicts.AddItem(XVFS.XFS_FileName(), "2008 - Commands", textNode.Attributes["id"].Value, removeBrackets(removeXMLrefsFromString(textNode.InnerText)));
                            }
                        }
                    }
                    page = doc.DocumentElement.SelectSingleNode("//page[@id='302028']");
                    if (page != null)
                    {
                        foreach (XmlNode textNode in page.ChildNodes)
                        {
                            if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                            {
                                string id = textNode.Attributes["id"].Value;
                                string val = removeXMLrefsFromString(textNode.InnerText);
                                if (_userWingCommands.ContainsKey(id))
                                {
                                    (_userWingCommands[id] as ArrayList).Add(fileName + ":" + val);
                                    _warnings.Add("Conflict in file " + fileName + ": command with ID " + id + " (" + val + ") already exists");
                                }
                                else
                                {
                                    ArrayList temp = new ArrayList();
                                    temp.Add(val);
                                    _userWingCommands[id] = temp;
                                }
                                _userWingCommandIDs[val] = id;
                                _conflicts.AddItem(XVFS.XFS_FileName(), "2008 - Commands", textNode.Attributes["id"].Value, removeBrackets(removeXMLrefsFromString(textNode.InnerText)));
                            }
                        }
                    }
                    page = doc.DocumentElement.SelectSingleNode("//page[@id='352028']");
                    if (page != null)
                    {
                        foreach (XmlNode textNode in page.ChildNodes)
                        {
                            if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                            {
                                string id = textNode.Attributes["id"].Value;
                                string val = removeXMLrefsFromString(textNode.InnerText);
                                if (_userWingCommands.ContainsKey(id))
                                {
                                    (_userWingCommands[id] as ArrayList).Add(fileName + ":" + val);
                                    _warnings.Add("Conflict in file " + fileName + ": command with ID " + id + " (" + val + ") already exists");
                                }
                                else
                                {
                                    ArrayList temp = new ArrayList();
                                    temp.Add(val);
                                    _userWingCommands[id] = temp;
                                }
                                _userWingCommandIDs[val] = id;
                                _conflicts.AddItem(XVFS.XFS_FileName(), "2008 - Commands", textNode.Attributes["id"].Value, removeBrackets(removeXMLrefsFromString(textNode.InnerText)));
                            }
                        }
                    }
                    page = doc.DocumentElement.SelectSingleNode("//page[@id='382028']");
                    if (page != null)
                    {
                        foreach (XmlNode textNode in page.ChildNodes)
                        {
                            if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                            {
                                string id = textNode.Attributes["id"].Value;
                                string val = removeXMLrefsFromString(textNode.InnerText);
                                if (_userWingCommands.ContainsKey(id))
                                {
                                    (_userWingCommands[id] as ArrayList).Add(fileName + ":" + val);
                                    _warnings.Add("Conflict in file " + fileName + ": command with ID " + id + " (" + val + ") already exists");
                                }
                                else
                                {
                                    ArrayList temp = new ArrayList();
                                    temp.Add(val);
                                    _userWingCommands[id] = temp;
                                }
                                _userWingCommandIDs[val] = id;
                                _conflicts.AddItem(XVFS.XFS_FileName(), "2008 - Commands", textNode.Attributes["id"].Value, removeBrackets(removeXMLrefsFromString(textNode.InnerText)));
                            }
                        }
                    }

                    // object commands long form
                    page = doc.DocumentElement.SelectSingleNode("//page[@id='2010']");
                    // Long names from page files get one list per id but no name-to-id map.
                    if (page != null)
                    {
                        foreach (XmlNode textNode in page.ChildNodes)
                        {
                            if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                            {
                                string id = textNode.Attributes["id"].Value;
                                string val = removeXMLrefsFromString(textNode.InnerText);
                                // Clash warnings here name the long-name table, so they can be
                                // told apart from command clashes.
                                if (_userCommandLongNames.ContainsKey(id))
                                {
                                    (_userCommandLongNames[id] as ArrayList).Add(fileName + ":" + val);
                                    _warnings.Add("Conflict in file " + fileName + ": long command name with ID " + id + " (" + val + ") already exists");
                                }
                                else
                                {
                                    ArrayList temp = new ArrayList();
                                    temp.Add(val);
                                    _userCommandLongNames[id] = temp;
                                }
                                _conflicts.AddItem(XVFS.XFS_FileName(), "2010 - Long command names", textNode.Attributes["id"].Value, removeBrackets(removeXMLrefsFromString(textNode.InnerText)));
                            }
                        }
                    }
                    page = doc.DocumentElement.SelectSingleNode("//page[@id='302010']");
                    if (page != null)
                    {
                        foreach (XmlNode textNode in page.ChildNodes)
                        {
                            if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                            {
                                string id = textNode.Attributes["id"].Value;
                                string val = removeXMLrefsFromString(textNode.InnerText);
                                if (_userCommandLongNames.ContainsKey(id))
                                {
                                    (_userCommandLongNames[id] as ArrayList).Add(fileName + ":" + val);
                                    _warnings.Add("Conflict in file " + fileName + ": long command name with ID " + id + " (" + val + ") already exists");
                                }
                                else
                                {
                                    ArrayList temp = new ArrayList();
                                    temp.Add(val);
                                    _userCommandLongNames[id] = temp;
                                }
                                _conflicts.AddItem(XVFS.XFS_FileName(), "2010 - Long command names", textNode.Attributes["id"].Value, removeBrackets(removeXMLrefsFromString(textNode.InnerText)));
                            }
                        }
                    }
                    page = doc.DocumentElement.SelectSingleNode("//page[@id='352010']");
                    if (page != null)
                    {
                        foreach (XmlNode textNode in page.ChildNodes)
                        {
                            if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                            {
                                string id = textNode.Attributes["id"].Value;
                                string val = removeXMLrefsFromString(textNode.InnerText);
                                if (_userCommandLongNames.ContainsKey(id))
                                {
                                    (_userCommandLongNames[id] as ArrayList).Add(fileName + ":" + val);
                                    _warnings.Add("Conflict in file " + fileName + ": long command name with ID " + id + " (" + val + ") already exists");
                                }
                                else
                                {
                                    ArrayList temp = new ArrayList();
                                    temp.Add(val);
                                    _userCommandLongNames[id] = temp;
                                }
                                _conflicts.AddItem(XVFS.XFS_FileName(), "2010 - Long command names", textNode.Attributes["id"].Value, removeBrackets(removeXMLrefsFromString(textNode.InnerText)));
                            }
                        }
                    }
                    page = doc.DocumentElement.SelectSingleNode("//page[@id='382010']");
                    if (page != null)
                    {
                        foreach (XmlNode textNode in page.ChildNodes)
                        {
                            if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                            {
                                string id = textNode.Attributes["id"].Value;
                                string val = removeXMLrefsFromString(textNode.InnerText);
                                if (_userCommandLongNames.ContainsKey(id))
                                {
                                    (_userCommandLongNames[id] as ArrayList).Add(fileName + ":" + val);
                                    _warnings.Add("Conflict in file " + fileName + ": long command name with ID " + id + " (" + val + ") already exists");
                                }
                                else
                                {
                                    ArrayList temp = new ArrayList();
                                    temp.Add(val);
                                    _userCommandLongNames[id] = temp;
                                }
                                _conflicts.AddItem(XVFS.XFS_FileName(), "2010 - Long command names", textNode.Attributes["id"].Value, removeBrackets(removeXMLrefsFromString(textNode.InnerText)));
                            }
                        }
                    }

                    // object commands short form
                    page = doc.DocumentElement.SelectSingleNode("//page[@id='2011']");
                    // Short names come from pages 2011, 302011, 352011 and 382011 of page files.
                    // They use the same list layout and also have no name-to-id map.
                    if (page != null)
                    {
                        foreach (XmlNode textNode in page.ChildNodes)
                        {
                            if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                            {
                                string id = textNode.Attributes["id"].Value;
                                string val = removeXMLrefsFromString(textNode.InnerText);
                                if (_userCommandShortNames.ContainsKey(id))
                                {
                                    (_userCommandShortNames[id] as ArrayList).Add(fileName + ":" + val);
                                    _warnings.Add("Conflict in file " + fileName + ": short command name with ID " + id + " (" + val + ") already exists");
                                }
                                else
                                {
                                    ArrayList temp = new ArrayList();
                                    temp.Add(val);
                                    _userCommandShortNames[id] = temp;
                                }
                                _conflicts.AddItem(XVFS.XFS_FileName(), "2011 - Short command names", textNode.Attributes["id"].Value, removeBrackets(removeXMLrefsFromString(textNode.InnerText)));
                            }
                        }
                    }
                    page = doc.DocumentElement.SelectSingleNode("//page[@id='302011']");
                    if (page != null)
                    {
                        foreach (XmlNode textNode in page.ChildNodes)
                        {
                            if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                            {
                                string id = textNode.Attributes["id"].Value;
                                string val = removeXMLrefsFromString(textNode.InnerText);
                                if (_userCommandShortNames.ContainsKey(id))
                                {
                                    (_userCommandShortNames[id] as ArrayList).Add(fileName + ":" + val);
                                    _warnings.Add("Conflict in file " + fileName + ": short command name with ID " + id + " (" + val + ") already exists");
                                }
                                else
                                {
                                    ArrayList temp = new ArrayList();
                                    temp.Add(val);
                                    _userCommandShortNames[id] = temp;
                                }
                                _conflicts.AddItem(XVFS.XFS_FileName(), "2011 - Short command names", textNode.Attributes["id"].Value, removeBrackets(removeXMLrefsFromString(textNode.InnerText)));
                            }
                        }
                    }
                    page = doc.DocumentElement.SelectSingleNode("//page[@id='352011']");
                    if (page != null)
                    {
                        foreach (XmlNode textNode in page.ChildNodes)
                        {
                            if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                            {
                                string id = textNode.Attributes["id"].Value;
                                string val = removeXMLrefsFromString(textNode.InnerText);
                                if (_userCommandShortNames.ContainsKey(id))
                                {
                                    (_userCommandShortNames[id] as ArrayList).Add(fileName + ":" + val);
                                    _warnings.Add("Conflict in file " + fileName + ": short command name with ID " + id + " (" + val + ") already exists");
                                }
                                else
                                {
                                    ArrayList temp = new ArrayList();
                                    temp.Add(val);
                                    _userCommandShortNames[id] = temp;
                                }
                                _conflicts.AddItem(XVFS.XFS_FileName(), "2011 - Short command names", textNode.Attributes["id"].Value, removeBrackets(removeXMLrefsFromString(textNode.InnerText)));
                            }
                        }
                    }
                    page = doc.DocumentElement.SelectSingleNode("//page[@id='382011']");
                    if (page != null)
                    {
                        foreach (XmlNode textNode in page.ChildNodes)
                        {
                            if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                            {
                                string id = textNode.Attributes["id"].Value;
                                string val = removeXMLrefsFromString(textNode.InnerText);
                                if (_userCommandShortNames.ContainsKey(id))
                                {
                                    (_userCommandShortNames[id] as ArrayList).Add(fileName + ":" + val);
                                    _warnings.Add("Conflict in file " + fileName + ": short command name with ID " + id + " (" + val + ") already exists");
                                }
                                else
                                {
                                    ArrayList temp = new ArrayList();
                                    temp.Add(val);
                                    _userCommandShortNames[id] = temp;
                                }
                                _conflicts.AddItem(XVFS.XFS_FileName(), "2011 - Short command names", textNode.Attributes["id"].Value, removeBrackets(removeXMLrefsFromString(textNode.InnerText)));
                            }
                        }
                    }

                    // wing commands long form
                    page = doc.DocumentElement.SelectSingleNode("//page[@id='352030']");
                    // Page-file long wing command names come from page 352030 only.
                    if (page != null)
                    {
                        foreach (XmlNode textNode in page.ChildNodes)
                        {
                            if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                            {
                                string id = textNode.Attributes["id"].Value;
                                string val = removeXMLrefsFromString(textNode.InnerText);
                                if (_userWingCommandLongNames.ContainsKey(id))
                                {
                                    (_userWingCommandLongNames[id] as ArrayList).Add(fileName + ":" + val);
                                    _warnings.Add("Conflict in file " + fileName + ": long wing command name with ID " + id + " (" + val + ") already exists");
                                }
                                else
                                {
                                    ArrayList temp = new ArrayList();
                                    temp.Add(val);
                                    _userWingCommandLongNames[id] = temp;
                                }
                                _conflicts.AddItem(XVFS.XFS_FileName(), "2030 - Long wing command names", textNode.Attributes["id"].Value, removeBrackets(removeXMLrefsFromString(textNode.InnerText)));
                            }
                        }
                    }

                    // wing commands short form
                    page = doc.DocumentElement.SelectSingleNode("//page[@id='352031']");
                    // Page-file short wing command names come from page 352031 only.
                    if (page != null)
                    {
                        foreach (XmlNode textNode in page.ChildNodes)
                        {
                            if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                            {
                                string id = textNode.Attributes["id"].Value;
                                string val = removeXMLrefsFromString(textNode.InnerText);
                                if (_userWingCommandShortNames.ContainsKey(id))
                                {
                                    (_userWingCommandShortNames[id] as ArrayList).Add(fileName + ":" + val);
                                    _warnings.Add("Conflict in file " + fileName + ": short wing command name with ID " + id + " (" + val + ") already exists");
                                }
                                else
                                {
                                    ArrayList temp = new ArrayList();
                                    temp.Add(val);
                                    _userWingCommandShortNames[id] = temp;
                                }
                                _conflicts.AddItem(XVFS.XFS_FileName(), "2031 - Short wing command names", textNode.Attributes["id"].Value, removeBrackets(removeXMLrefsFromString(textNode.InnerText)));
                            }
                        }
                    }

                    // race names - used for station div names
                    page = doc.DocumentElement.SelectSingleNode("//page[@id='1266']");
                    // Race names from page files replace main-file race names with the same id,
                    // including the key "10" set from page 35.
                    if (page != null)
                    {
                        foreach (XmlNode textNode in page.ChildNodes)
                        {
                            if (textNode.Attributes != null && textNode.Attributes["id"] != null)
                            {
                                // Unlike the main file, race names from page files keep their
                                // parenthesised notes, and they replace the main-file entries.
                                _raceNames[textNode.Attributes["id"].Value] = removeXMLrefsFromString(textNode.InnerText);
                                _conflicts.AddItem(XVFS.XFS_FileName(), "1266 - Race Names", textNode.Attributes["id"].Value, removeBrackets(removeXMLrefsFromString(textNode.InnerText)));
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // it's no problem, so we log and keep going
                    _warnings.Add("Error while loading " + realFileName + " - loading aborted. " + e.Message);
                    // Any exception in this file's try lands here. The rest of the file is
                    // abandoned with a warning, entries already added from it stay in the tables,
                    // and the scan moves on to the next entry.
                    Logger.LogError(e, "Error while loading " + realFileName);
                }

                // Only this assignment updates the loop variable. Reaching it moves to the next
                // entry, and a zero result ends the loop.
                fileNameNode = XVFS.XFS_FindNextFile();
            }

            // restore XVFS to correct state
            XVFS.XFS_EndFind();
        }

        /// <summary>
        /// The ware and object names must already be loaded, because each type entry resolves its
        /// name through _objectNames and _raceNames. The maintype numbers passed here become the
        /// first part of every key, for example "7:12" for the thirteenth ship. A missing type file
        /// throws and stops initialisation.
        /// </summary>
        private void loadTypesFiles()
        {
            // Returns at once if the archives are not open.
            if (!_fileSystemLoaded) { return; }

            // load wares
            loadTypeFile(_wares, _wareNames, "TWareT", "16");
            // Each ware file has its own maintype, from 16 for TWareT down to 8 for TLaser. The
            // subtype restarts at 0 in every file, so "16:0" and "15:0" are separate entries of
            // the same _wares table.
            loadTypeFile(_wares, _wareNames, "TWareM", "15");
            loadTypeFile(_wares, _wareNames, "TWareF", "14");
            loadTypeFile(_wares, _wareNames, "TWareB", "13");
            loadTypeFile(_wares, _wareNames, "TWareN", "12");
            loadTypeFile(_wares, _wareNames, "TWareE", "11");
            // Main type 10 comes from TMissiles for X3 and later, from TRockets for X2, and from
            // nothing for any other mode.
            if (_gameID >= GameMode.X3)
            {
                loadTypeFile(_wares, _wareNames, "TMissiles", "10");
            }
            else if (_gameID == GameMode.X2)
            {
                loadTypeFile(_wares, _wareNames, "TRockets", "10");
            }
            // Keys cannot collide across these calls, because each call uses a different maintype.
            // The order decides only which file's failure is reported first.
            loadTypeFile(_wares, _wareNames, "TShields", "9");
            loadTypeFile(_wares, _wareNames, "TLaser", "8");

            // load ships
            loadTypeFile(_ships, _shipNames, "TShips", "7");

            // load stations
            loadTypeFile(_stations, _stationNames, "TFactories", "6");
            // TDocks and TFactories share _stations under maintypes 5 and 6.
            loadTypeFile(_stations, _stationNames, "TDocks", "5");

            // sort arrays
            for (int i = 0; i < _wares.Count; i++)
            {
                // These loops run after every type file has loaded, so each list covers every
                // entry of its table.
                string s = _wares.NameAt(i).Replace(":", "_");
                _wareNames.Add(s);
            }
            for (int i = 0; i < _ships.Count; i++)
            {
                string s = _ships.NameAt(i).Replace(":", "_");
                _shipNames.Add(s);
            }
            for (int i = 0; i < _stations.Count; i++)
            {
                string s = _stations.NameAt(i).Replace(":", "_");
                _stationNames.Add(s);
            }
            // The lists are sorted in place with the default string comparer, so their order is
            // alphabetical and unrelated to the keys.
            _wareNames.Sort();
            _shipNames.Sort();
            _stationNames.Sort();
        }

        /// <summary>
        /// Parses a semicolon-separated type file into store. The key is "maintype:subtype", where
        /// subtype counts only the lines that were accepted. The name reference is in field 6.
        /// Reading stops at the first empty line or at end of text. The names argument is not used
        /// here.
        /// </summary>
        private void loadTypeFile(DoubleDictionary store, ArrayList names, string fileName, string maintype)
        {
            string xml = "";

            // Example: for "TShips" the name is "types\\TShips", and for X3AP it is
            // "addon\\types\\TShips".
            string typeFileName = "types\\" + fileName;
            // Only X3AP reads its type files from the addon folder. Later modes use types\
            // directly.
            if (_gameID == GameMode.X3AP)
            {
                typeFileName = "addon\\" + typeFileName;
            }
            
            // Only a return of 1 counts as found. The find stays open while readCurrentFile reads
            // the file it selected.
            if (XVFS.XFS_FindFirstFile(typeFileName) == 1)
            {
                try
                {
                    // had some issues with no/incorrect xml declaration in some types files
                    // in some language versions
                    try
                    {
                        xml = readCurrentFile();
                    }
                    catch (Exception e)
                    {
                        Logger.LogError(e, "Could not read from types file: " + fileName);
                        _warnings.Add("Could not read from types file " + fileName + ": " + e.Message);
                        // The return runs inside the try, so the finally below still ends the find
                        // before the method leaves.
                        return;
                    }
                }
                finally
                {
                    // The find is ended whether or not the read succeeded. If the read fails, the
                    // method returns without adding any entries and keeps only the warning.
                    XVFS.XFS_EndFind();
                }
            }
            else
            {
                // A missing type file throws, which stops initialisation.
                throw new XSE_FileNotFoundException("Could not find Type file " + fileName + " - please ensure the settings are correct.");
            }

            StringReader sr = new StringReader(xml);
            // The text is read one line at a time, and the fields are separated by ';'.
            string line = sr.ReadLine();

            char[] split = { ';' };
            int i = 0;
            while (line != null && line.Length > 0)
            {
                // check the line is not a comment
                string[] data = line.Split(split);
                // A line counts only if it has at least 7 fields and does not start with "//".
                // Rejected lines do not advance the subtype counter, so the counter matches the
                // position among data lines only.
                if (data.Length > 6 && line.Length >= 2 && line.Substring(0, 2) != "//")
                {
                    // subtype element
                    string subtype = i.ToString();
                    // get object names
                    string nameRef = data[6];
                    // Field 6 is a text id looked up in _objectNames. Those names already had
                    // references expanded and their first bracketed group removed when the
                    // language pages were loaded.
                    string name = _objectNames[nameRef];
                    // An entry whose name reference has no object name is skipped, but the subtype
                    // counter still advances, so the next entry's number is not shifted.
                    if (name != null)
                    {
                        // Surrounding whitespace is trimmed before any extra parts are added.
                        name = name.Trim();

                        // Ship names get extra parts: a second name from field 50 and a race
                        // prefix from field 45.
                        if (maintype == "7")
                        {
                            // in X:I it's a name ref here, not the station serial:
                            // get name of station, could be "Xenon F Denialism Point" or "55 Xenon F Denialism Point"
                            // in 2.09 it needs + 10000 to get the right value for this purpose (verified)
                            int i2 = int.Parse(data[50]) + 10000;
                            if (i2 > 10000)
                            {
                                string i3 = i2.ToString();
                                // this will return the non-weird version of the description
                                string hackName = _objectNames.GetName(i3);
                                if (hackName != null &&  hackName[0] == '{')
                                {
                                    // A second name that is itself a reference such as "{17,1234}"
                                    // is followed once, by its id alone, through
                                    // stripXmlReference.
                                    hackName = _objectNames.GetName(stripXmlReference(hackName));
                                }
                                // A null second name adds only a space, which the Trim below
                                // removes.
                                name += " " + hackName;
                            }
                            // get race names from races file
                            string race = data[45];
                            // override the produce Xenon F value in race names file
                            string raceName = _raceNames.GetName(race);
                            // The race name is prefixed only for race ids below 20, and only when
                            // the name does not already start with it.
                            if (raceName != null && int.Parse(race) < 20 && !name.StartsWith(_raceNames.GetName(race)))
                            {
                                // Example: with race name "R" and ship name "Fighter", the result
                                // is "R Fighter". A ship already named "R Fighter" is left alone.
                                // Field 45 must parse as an integer whenever a race name is found.
                                name = _raceNames.GetName(race) + " " + name;
                            }
                            // Trimming here removes the leading space left when no race prefix was
                            // added and the trailing space from a null second name.
                            name = name.Trim();

                            // hack for X:I Spacefly swarm ships
                            if (name == "Spaceflies")
                            {
                                name = "Spacefly";
                            }
                            if (name == "Fighter drone")
                            {
                                name = "Fighter drone ship";
                            }
                        }
                        else if (maintype == "6" || maintype == "5")
                        {
                            // extract the {xxx,xxxx} part to get the se/div name
                            // in 2.09 this is the second {xxx,xxx} string, the first
                            // is for the owner
                            if (name[0] == '{')
                            {
                                // Example: "{17,100} {12,105}" has its second '{' at index 9. It
                                // splits into owner "{17,100}" and serial "{12,105}", and ids
                                // "100" and "105" are both looked up in _objectNames. The one
                                // character before the second '{' is dropped.
                                int index1 = name.IndexOf("{", 1);
                                string owner = name.Substring(0, index1 - 1);
                                string serial = name.Substring(index1, name.Length - index1);
                                string ownerName = _objectNames.GetName(stripXmlReference(owner));
                                string serialName = _objectNames.GetName(stripXmlReference(serial));
                                name = ownerName + " " + serialName;
                            }

                            // add size class
                            string volume = data[17];
                            // Field 17 picks the size suffix. "2" adds " M", "5" adds " L" and
                            // "10" adds " XL". Any other integer above 10, such as "20", adds "
                            // XXL". Anything else, including "1" or non-numeric text, adds
                            // nothing.
                            if (volume == "2")
                            {
                                name += " M";
                            }
                            else if (volume == "5")
                            {
                                name += " L";
                            }
                            else if (volume == "10")
                            {
                                name += " XL";
                            }
                            else
                            {
                                int i2 = 0;
                                if (int.TryParse(volume, out i2) && i2 > 10)
                                {
                                    name += " XXL";
                                }
                                    
                            }
                            
                            // A station's race comes from field 13, not field 45 as for ships. It
                            // is prefixed without checking whether the name already starts with
                            // it.
                            string race = data[13];
                            // An unknown race, where GetName returns null, adds only a leading
                            // space, and Trim removes it.
                            name = _raceNames.GetName(race) + " " + name;
                            name = name.Trim();
                            // hardcoded hack to remove Player HQ in X:R language files (it was like this in original)
                            if (name == "Player Headquarters")
                            {
                                name = "Old Headquarters";
                            }
                            // hardcoded hack to replace Yaki HQ with Player HQ (it was like this in original)
                            if (name == "Yaki Headquarters")
                            {
                                name = "Player Headquarters";
                            }
                        }
                        // Commas are replaced so that the stored names cannot break
                        // comma-separated output.
                        name = name.Replace(",", "_");
                        // Every bracketed group is removed from the final name, so "Cargo (x)"
                        // becomes "Cargo " with the space kept. A bracketed part inside an added
                        // race or second name is removed as well.
                        name = stripXmlComment(name);
                        // Example: the thirteenth accepted line of TShips is stored under "7:12".
                        string key = maintype + ":" + subtype;
                        // A key written earlier is replaced. Within one file keys never repeat,
                        // because the counter only grows.
                        store[key] = name;
                    }
                    i++;
                    line = sr.ReadLine();
                }
                else
                {
                    // A rejected line is skipped without changing the subtype counter.
                    line = sr.ReadLine();
                }
            }
        }

        #endregion

        /// <summary>
        /// Removes every "(...)" group in turn, working from the first '(' to the first ')'. If a
        /// '(' remains with no ')' anywhere, the loop stops and leaves the rest of the text
        /// unchanged. Any exception is logged, and the text is returned as far as it was stripped.
        /// </summary>
        private string stripXmlComment(string text)
        {
            string orig = text;
            try
            {
                // Example: "a (b) c (d)" loses "(b)" in the first pass and "(d)" in the second,
                // giving "a  c " with both spaces kept.
                while (text.IndexOf('(') >= 0)
                {
                    int j = text.IndexOf('(');
                    int k = text.IndexOf(')') + 1;
                    if (k <= 0) { break; }
                    text = text.Remove(j, k - j);
                }
            }
            catch (Exception e)
            {
                Logger.LogError(e, "Error while stripping " + _gameID + " XML (comment): " + orig);
            }
            return text;
        }
        /// <summary>
        /// Returns the id part of "{page,id}", meaning the text between the first ',' and the first
        /// '}'. For example "{17,1234}" gives "1234". Input without a ',' before a '}' gives the
        /// wrong slice or throws.
        /// </summary>
        private string stripXmlReference(string reference)
        {
            int j = reference.IndexOf(",") + 1;
            int k = reference.IndexOf("}") - j;
            // Nothing is trimmed, so "{17, 1234}" gives " 1234" with its leading space.
            string rid = reference.Substring(j, k);
            return rid;
        }

        /// <summary>
        /// Removes only the first "(...)" group. A '(' with no later ')' makes Remove throw. It
        /// also removes every backslash followed by three digits and one word character.
        /// </summary>
        private string removeBrackets(string name)
        {
            // remove XML comment
            int x = name.IndexOf("(");
            // Example: "Mk (x) II" becomes "Mk  II", with both spaces kept.
            if (x >= 0)
            {
                int y = name.IndexOf(")");
                name = name.Remove(x, y - x + 1);
            }
            // remove game backwards slashes: "type \252" etc
            if (name.Contains("\\"))
            {
                // Example: "Name\123a rest" becomes "Name rest", because the backslash, the digits
                // 123 and the letter a are removed together. A backslash not followed by three
                // digits and a word character is kept.
                Regex extra = new Regex(@"\\\d\d\d\w");
                name = extra.Replace(name, "");
            }
            return name;
        }

        #region Load Command Help

        /// <summary>
        /// Reads the command parameter file for the current game from the working directory, not
        /// from the archives. For each command it stores every child's text in _commandParams
        /// (child 0 is the formal code). It then builds a lookup key from the code by dropping each
        /// '%' together with the character after it, plus spaces, tabs and commas. For example "%1
        /// = %2 + %3" gives "=+". _scriptCommands must already be filled.
        /// </summary>
        private void loadCommandParams()
        {
            Regex chars = new Regex(@"(?:\A|\s|=)(?:%\d)|([+^!*/&\|=\[\][A-Za-z]->]+)", RegexOptions.Multiline | RegexOptions.Compiled | RegexOptions.IgnorePatternWhitespace);
            _commandParamsXml = new XmlDocument();
            _commandParamsXml.XmlResolver = null;
            string file = "";
            // A GameMode with no case here leaves file empty, and the load below throws.
            switch (_gameID)
            {
                case GameMode.X2: file = "X2CommandParameters.xml"; break;
                case GameMode.X3: file = "X3CommandParameters.xml"; break;
                case GameMode.X3TC: file = "X3TCCommandParameters.xml"; break;
                case GameMode.X3AP: file = "X3APCommandParameters.xml"; break;
            }
            XmlTextReader reader = new XmlTextReader(file);
            // A relative name is resolved against the current working directory. A missing or
            // malformed file throws out of initialise.
            _commandParamsXml.Load(file);
            XmlNode nodelist = _commandParamsXml.DocumentElement;
            // Each child of the root element is treated as one command and must have an id
            // attribute.
            foreach (XmlNode node in nodelist.ChildNodes)
            {
                // get command ID
                string cmd = node.Attributes["id"].Value;

                // get number of params
                int count = node.ChildNodes.Count;

                // get command name
                string cmdname = _scriptCommands[cmd];

                // get formal language code description
                string cmdcode = node.ChildNodes[0].InnerText;
                
                // get params
                string[] cmdparams = new string[count];
                // count covers every child node, so index 0 holds the formal code and the other
                // children follow in document order.
                for (int i = 0; i < count; i++)
                {
                    string s = node.ChildNodes[i].InnerText;
                    cmdparams[i] = s;
                }

                // add to hashtable
                _commandParams[cmd] = cmdparams;

                // add command name to string dictionary
                StringBuilder sb = new StringBuilder();
                // Example: "set %1 to %2" gives "setto". Letters are appended, spaces are dropped,
                // and each '%' skips itself and the digit after it. A '%' as the last character
                // moves the index past the end, which ends the loop.
                for (int i = 0; i < cmdcode.Length; i++)
                {
                    char c = cmdcode[i];
                    if (c == '%')
                    {
                        i++;
                    }
                    else if (!(c == ' ' || c == '\t' || c == ','))
                    {
                        sb.Append(c);
                    }
                }

                // A code made only of parameters, spaces, tabs and commas reduces to an empty key.
                // It is not added to _commandKeys, though its parameters were already stored
                // above.
                if (sb.Length > 0)
                {
                    // Two commands reducing to the same key abort initialisation. The one
                    // exception is 1185, and for that id the key keeps pointing at the command
                    // loaded first.
                    if (_commandKeys.ContainsKey(sb.ToString()))
                    {
                        // missile uses the same command name! (including numbers)
                        if (cmd != "1185")
                        {
                            // The exception leaves initialise before _initialised is set, so no
                            // further loading happens.
                            throw new Exception("Duplicate command key found: " + sb.ToString() + "! Cannot have two commands with the same name.");
                        }
                    }
                    else
                    {
                        string a = sb.ToString();
                        // The first command with a given key keeps it, because entries are added
                        // only for new keys.
                        _commandKeys[a] = cmd.ToString();
                    }
                }

            }
            reader.Close();
        }

        #endregion

        
        /// <summary>
        /// Removed xml refs from loaded xmls where resolving them
        /// was impossible (bad pcks, etc).
        /// </summary>
        public string removeXMLrefsFromString(string text, int currentPage=0)
        {
            // text must not be null. The loop always works on the first '{' and the first '}', so
            // a resolved text that contains another reference is expanded on the next pass.
            int openbracket = text.IndexOf("{");
            int closebracket = text.IndexOf("}");
            while (openbracket != -1 && closebracket > openbracket)
            {
                // Example: "A {17,5} B" takes out "{17,5}". If no page and no object name match,
                // the text becomes "A 17,5 B".
                string xmlref = text.Substring(openbracket, closebracket - openbracket + 1);
                string u = resolveXMLReference(xmlref, currentPage);
                // Replace changes every occurrence of the same reference at once, so a reference
                // repeated in the text is resolved only once.
                string s = text.Replace(xmlref, u);
                if (text == s)
                {
                    // prevent infinite loop
                    break;
                }
                else
                {
                    text = s;
                }
                openbracket = text.IndexOf("{");
                // If the first '}' comes before the first '{', the condition fails and the rest of
                // the text is returned as it is.
                closebracket = text.IndexOf("}");
            }

            return text;
        }

        /// <summary>
        /// Drops everything before the first '&lt;', so leading bytes such as a byte order mark are
        /// removed before parsing. It then removes the characters 0x00 and 0x03. The
        /// i-- makes the next pass recheck the position that just shifted left. An empty string
        /// throws on xml[0]; the exception is logged and the input is returned unchanged.
        /// </summary>
        public static string CleanXML(string xml)
        {
            try
            {
                // remove anything before the "<"
                if (xml[0] != '<' && xml.IndexOf("<") >= 0)
                {
                    // Example: text that begins with a byte order mark and then "<?xml" keeps only
                    // the part from '<' on. Text with no '<' at all is left as it is.
                    xml = xml.Substring(xml.IndexOf("<"));
                }

                // remove any stray 0x00 and 0x03 bytes
                for (int i = 0; i < xml.Length; i++)
                {
                    int b = xml[i];
                    if (b == 0x00)
                    {
                        // Example: two zero characters in a row between "a" and "b" are both
                        // removed, giving "ab".
                        xml = xml.Remove(i--, 1);
                    }
                    else if (b == 0x03)
                    {
                        xml = xml.Remove(i--, 1);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogError(e, "Error while cleaning XML string");
            }
            return xml;
        }

        /// <summary>
        /// Looks up "{page,id}" in this order: page + 350000, then page + 300000, then the page
        /// itself, then _objectNames by id alone. For example "{17,5}" tries pages 350017, 300017
        /// and 17. An empty page part uses currentPage for the first two lookups. _languageXml must
        /// already be loaded. If nothing matches, the reference comes back without its braces.
        /// </summary>
        public string resolveXMLReference(string xmlref, int currentPage)
        {
            // chop braces
            if (xmlref[0] == '{' && xmlref[xmlref.Length - 1] == '}')
            {
                // Only strings that both start with '{' and end with '}' are resolved. Anything
                // else is returned unchanged.
                xmlref = xmlref.Substring(1, xmlref.Length - 2);

                // split
                string[] pageref = xmlref.Split(','); // 0 is page, 1 is reference

                // The page part is trimmed and parsed as an integer, so a non-numeric page throws.
                // A reference with no comma throws when the id part is read below.
                string page = pageref[0].Trim();
                int newpage = currentPage;
                if (page != "")
                {
                    newpage = int.Parse(page);
                } // else (if "") use the current page

                // This rewrite affects only the plain-page lookup. The offset lookups use newpage,
                // which is still 2017.
                if (page == "2017") page = "302017";

                // The id part is trimmed before comparison, while the children's id attributes are
                // compared as written.
                string xmlpage = pageref[1].Trim();
                string innertext = "";

                // first try {350ppp, xxx} 
                int newnewpage = newpage + 350000; // convert to appropriate number
                string newpagestr = newnewpage.ToString();
                XmlNode n = _languageXml.DocumentElement.SelectSingleNode("//page[@id='" + newpagestr + "']");
                if (n != null)
                {
                    foreach (XmlNode textNode in n.ChildNodes)
                    {
                        // A child with attributes but no id attribute throws here.
                        if (textNode.Attributes != null)
                        {
                            string x = textNode.Attributes["id"].Value;
                            if (x == xmlpage)
                            {
                                // The raw InnerText is returned without further expansion. The
                                // caller's loop in removeXMLrefsFromString expands any reference
                                // it contains.
                                innertext = textNode.InnerText;
                                // success
                                return innertext;
                            }
                        }
                    }
                }

                // try {300ppp, xxx} instead
                newnewpage = newpage + 300000;
                newpagestr = newnewpage.ToString();
                n = _languageXml.DocumentElement.SelectSingleNode("//page[@id='" + newpagestr + "']");
                if (n != null)
                {
                    foreach (XmlNode textNode in n.ChildNodes)
                    {
                        if (textNode.Attributes != null)
                        {
                            string x = textNode.Attributes["id"].Value;
                            if (x == xmlpage)
                            {
                                innertext = textNode.InnerText;
                                // success
                                return innertext;
                            }
                        }
                    }
                }

                // now try {ppp, xxx} as the second/last try
                n = _languageXml.DocumentElement.SelectSingleNode("//page[@id='" + page + "']");
                // The plain page is tried last among the pages, so overlay text is chosen over
                // base text for the same id.
                if (n != null)
                {
                    foreach (XmlNode textNode in n.ChildNodes)
                    {
                        if (textNode.Attributes != null)
                        {
                            string x = textNode.Attributes["id"].Value;
                            if (x == xmlpage)
                            {
                                innertext = textNode.InnerText;
                                // success
                                return innertext;
                            }
                        }
                    }
                }

                // now try to find it in universal names for the ultimate failsafe
                if (_objectNames.KeyExists(xmlpage))
                {
                    // success
                    return _objectNames[xmlpage];
                }
            }
            // Example: an unmatched "{99,1}" comes back as "99,1". A string without surrounding
            // braces comes back unchanged.
            return xmlref;
        }
        
        /// <summary>
        /// Get the waretype string from its name using the wares, ships and stations dictionaries
        /// </summary>
        public string getWareTypeFromName(string name)
        {
            // The tables are tried in the order wares, ships, stations. A name present in more
            // than one of them returns its wares key.
            if (_wares.NameExists(name))
            {
                // The key has the form "maintype:subtype", for example "7:12".
                return _wares.GetKey(name);
            }
            if (_ships.NameExists(name))
            {
                return _ships.GetKey(name);
            }
            if (_stations.NameExists(name))
            {
                return _stations.GetKey(name);
            }
            throw new Exception("Cannot find " + name + " in ware/ship/station database - please check!");
        }

        /// <summary>
        /// Get the name from the waretype using the wares, ships and stations dictionaries
        /// </summary>
        /// <returns>The name of the ware</returns>
        public string getNameFromWareType(string waretype)
        {
            // Example: "9:3" has maintype 9 and is looked up in _wares, while "6:0" goes to
            // _stations.
            string[] t = waretype.Split(':');
            int type = int.Parse(t[0]);
            switch (type)
            {
                case 16:
                case 15:
                case 14:
                case 13:
                case 12:
                case 11:
                case 10:
                case 9:
                case 8:
                    return _wares[waretype];
                case 7:
                    return _ships[waretype];
                case 5:
                case 6:
                    return _stations[waretype];
                // Maintypes outside 5 to 16 throw.
                default: throw new Exception("Ware with maintype " + t[0] + " and subtype " + t[1] + " not recognised!");
            }
        }

        #region Properties

        /// <summary>
        /// Stays true once the archives have opened, even if a later load step throws.
        /// </summary>
        public bool FileSystemLoaded
        {
            get { return _fileSystemLoaded; }
        }
        /// <summary>
        /// True only after every load step in initialise has finished.
        /// </summary>
        public bool Initialised
        {
            get { return _initialised; }
        }
        public string PathToX3
        {
            get { return _x3path; }
        }

        /// <summary>
        /// The table itself is returned, so changes made by callers affect later
        /// resolveXMLReference fallbacks and type name lookups.
        /// </summary>
        public DoubleDictionary ObjectNames
        {
            get { return _objectNames; }
        }
        public DoubleDictionary RaceNames
        {
            get { return _raceNames; }
        }
        /// <summary>
        /// ParamTypes and ScriptRefTypes return the same dictionary.
        /// </summary>
        public DoubleDictionary ParamTypes
        {
            get { return _scriptTypes; }
        }
        public DoubleDictionary Operators
        {
            get { return _scriptOperators; }
        }
        public DoubleDictionary Constants
        {
            get { return _scriptConstants; }
        }
        /// <summary>
        /// Holds the command names from page 2003 and its overlays, keyed by command id text.
        /// </summary>
        public DoubleDictionary ScriptCommands
        {
            get { return _scriptCommands; }
        }
        public DoubleDictionary HiddenCommands
        {
            get { return _scriptHiddenCommands; }
        }
        public DoubleDictionary MenuNames
        {
            get { return _scriptMenuNames; }
        }
        /// <summary>
        /// Names for the listed ids carry the " (object class)" suffix added while loading.
        /// </summary>
        public DoubleDictionary ObjectClasses
        {
            get { return _scriptObjectClasses; }
        }
        public DoubleDictionary Returns
        {
            get { return _scriptReturns; }
        }
        /// <summary>
        /// Holds main-file commands only. Commands from page files are in UserCommands.
        /// </summary>
        public DoubleDictionary ObjectCommands
        {
            get { return _scriptObjectCommands; }
        }
        /// <summary>
        /// Holds main-file wing commands only. Wing commands from page files are in
        /// UserWingCommands.
        /// </summary>
        public DoubleDictionary WingCommands
        {
            get { return _scriptWingCommands; }
        }
        public DoubleDictionary FlightReturns
        {
            get { return _scriptFltRet; }
        }
        public DoubleDictionary ObjectCommandsLong
        {
            get { return _scriptObjectCommandsLong; }
        }
        public DoubleDictionary ObjectCommandsShort
        {
            get { return _scriptObjectCommandsShort; }
        }
        public DoubleDictionary WingCommandsLong
        {
            get { return _scriptWingCommandsLong; }
        }
        public DoubleDictionary WingCommandsShort
        {
            get { return _scriptWingCommandsShort; }
        }
        public DoubleDictionary ScriptDefines
        {
            get { return _scriptDefines; }
        }
        public DoubleDictionary ScriptDataTypes
        {
            get { return _scriptDataTypes; }
        }
        public DoubleDictionary ScriptRefTypes
        {
            get { return _scriptTypes; }
        }
        /// <summary>
        /// Keys have maintypes 8 to 16.
        /// </summary>
        public DoubleDictionary Wares
        {
            get { return _wares; }
        }
        public DoubleDictionary Ships
        {
            get { return _ships; }
        }
        public DoubleDictionary Stations
        {
            get { return _stations; }
        }
        /// <summary>
        /// Keys are the text id minus 100.
        /// </summary>
        public DoubleDictionary StationSerials
        {
            get { return _stationSerials; }
        }
        public DoubleDictionary Relations
        {
            get { return _relations; }
        }
        public DoubleDictionary TransportClasses
        {
            get { return _transportClasses; }
        }

        /// <summary>
        /// Keys are the computed sector integers, not the text ids.
        /// </summary>
        public DoubleDictionary SectorNames
        {
            get { return _sectorNames; }
        }

        /// <summary>
        /// Keys are the codes reduced by loadCommandParams, and values are command ids.
        /// </summary>
        public StringDictionary CommandKeys
        {
            get { return _commandKeys; }
        }
        /// <summary>
        /// Values are string arrays whose index 0 is the formal code.
        /// </summary>
        public Hashtable CommandParams
        {
            get { return _commandParams; }
        }

        /// <summary>
        /// Warnings collected during every load step. Nothing here clears them.
        /// </summary>
        public ArrayList Warnings
        {
            get { return _warnings; }
        }

        // user defined commands
        public Hashtable UserCommands
        {
            // Values are ArrayLists holding the first name, then one "file:name" element per
            // clash.
            get { return _userCommands; }
        }
        /// <summary>
        /// The last file scanned decides the id for a repeated name.
        /// </summary>
        public StringDictionary UserCommandIDs
        {
            get { return _userCommandIDs; }
        }
        public Hashtable UserWingCommands
        {
            get { return _userWingCommands; }
        }
        public StringDictionary UserWingCommandIDs
        {
            get { return _userWingCommandIDs; }
        }

        // general lists
        public ArrayList WareNames
        {
            // Sorted, with ':' replaced by '_' in each entry.
            get { return _wareNames; }
        }
        public ArrayList ShipNames
        {
            get { return _shipNames; }
        }
        public ArrayList StationNames
        {
            get { return _stationNames; }
        }

        /// <summary>
        /// Ids 1000 to 1099 from page 2008 and its main-file overlays, keyed by id text.
        /// </summary>
        public StringDictionary Signals
        {
            get { return _signalsDict; }
        }

        /// <summary>
        /// Holds every entry the loaders registered, from the main file and from the page files.
        /// </summary>
        public ConflictChecker Conflicts
        {
            get { return _conflicts; }
        }
        
        /// <summary>
        /// The mode passed to initialise. Before that call it is the enum's default value.
        /// </summary>
        public GameMode GameMode
        {
            get { return _gameID; }
        }
        #endregion
    }
}
