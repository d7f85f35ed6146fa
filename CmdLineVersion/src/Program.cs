using System;
using System.IO;
using System.Collections;
using X3_Script_Editor;
using System.Reflection;
using System.Linq;

namespace CmdLineVersion
{
    class Program
    {
        /// <summary>
        /// Set from the running assembly's folder and handed to Logger before any game data is
        /// loaded.
        /// </summary>
        static string exeDir;


        /// <summary>
        /// args[0] is the game directory and args[1] the input file or pattern. Every later
        /// argument is an option or the output file, in any order. With fewer than two arguments,
        /// only the usage text is printed.
        /// </summary>
        static void Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("EXSCRIPTOR V1.2.43");
                Console.WriteLine("------------------\n");
                Console.WriteLine("Usage:\n");
                Console.WriteLine("\tExscriptCmd <game dir> <input file> [<output file>] [options]\n");
                Console.WriteLine("Options:\n");
                Console.WriteLine("   game=<X2|X3|X3TC|X3AP>  - Choose game (default assumes X3AP)");
                Console.WriteLine("   mod=<path of Cat/Dat>   - Use a mod .cat/.dat file");
                Console.WriteLine("\nNotes:\n");
                Console.WriteLine("- If input file is a text file, it will compile it to XML. If input is .XML\n  or .PCK, it will decompile it to text");
                Console.WriteLine("- If no output file is given, input file name is used with .xml extension");
                Console.WriteLine("- Wildcards can be used in input file name, but then no output file should be\n  used");
                return;
            }

            exeDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            Logger.ExeLocation = exeDir;

            string[] inputFiles = null;
            if (args.Length >= 2)
            {
                // Path.Combine returns the second path unchanged when it is rooted, so an absolute
                // input folder wins; a relative one is resolved against the current directory, as
                // a plain name is.
                String commandDir = Path.Combine(Directory.GetCurrentDirectory(), Path.GetDirectoryName(args[1]));

                // Only the file-name part may hold wildcards, because it is the search pattern;
                // the folder part is used as a plain path.
                String commandFileName = Path.GetFileName(args[1]);
                Console.WriteLine("Using path: "+commandDir+"\\"+commandFileName);

                // A pattern such as "scripts\*.xml" lists the matching files in that folder only,
                // with no subfolders. A pattern that matches nothing leaves the array empty, which
                // ends the run below.
                if (args[1].Contains('*') || args[1].Contains('?'))
                {
                    inputFiles = Directory.GetFiles(commandDir, commandFileName, SearchOption.TopDirectoryOnly);
                }
                else
                {
                    // A plain name is kept as typed and is not checked for existence here; a
                    // missing file fails later, when it is opened.
                    inputFiles = new String[] { args[1]};
                }
            }

            if (inputFiles == null || inputFiles.Length==0)
            {
                Console.Error.WriteLine("No input files provided!");
                return;
            }


            string outputFile = "";
            string modFile = "";
            GameMode game = GameMode.X3_Albion_Prelude;
            if (args.Length >= 3)
            {
                // Options are matched in lower case, so "GAME=X3" works. When an option repeats,
                // the last one wins. "x4" and "x5" are accepted as aliases for TC and AP, and any
                // argument that matches nothing is ignored without a message.
                for (int i = 2; i < args.Length; ++i)
                {
                    string arg = args[i];
                    if (arg.ToLower() == "game=x2") game = GameMode.X2_Threat;
                    else if (arg.ToLower() == "game=x3") game = GameMode.X3_Reunion;
                    else if (arg.ToLower() == "game=x3tc" || arg.ToLower() == "game=x4") game = GameMode.X4_Terran_Conflict;
                    else if (arg.ToLower() == "game=x3ap" || arg.ToLower() == "game=x5") game = GameMode.X3_Albion_Prelude;
                    else if (arg.ToLower().StartsWith("mod="))
                    {
                        // Substring keeps the path's original case, since only the comparison is
                        // lowered.
                        modFile = arg.Substring(4);
                        if (!File.Exists(modFile))
                        {
                            Console.Error.WriteLine("Mod file '" + modFile + "' does not exist & will be ignored.");
                            modFile = "";
                        }
                    }
                    else if (arg.ToLower().EndsWith(".txt") || arg.ToLower().EndsWith(".xml"))
                    {
                        // Any other .txt or .xml argument is taken as the output name. It is
                        // refused when a wildcard produced several inputs, or when its type is the
                        // same as the input's. For example, "a.txt b.txt" is refused, because
                        // compiling yields XML.
                        if (inputFiles.Length > 1)
                            Console.Error.WriteLine("Cannot use an output file with more than one input file. Using default output\ninstead.");
                        else if (arg.ToLower().EndsWith(".txt") && inputFiles[0].ToLower().EndsWith(".txt"))
                            Console.Error.WriteLine("Output file type should be .xml - ignoring output file and using default output\ninstead.");
                        else if (arg.ToLower().EndsWith(".xml") &&
                            (inputFiles[0].ToLower().EndsWith(".xml") ||
                            inputFiles[0].ToLower().EndsWith(".pck")))
                            Console.Error.WriteLine("Output file type should be .txt - ignoring output file and using default output\ninstead.");
                        else outputFile = arg;
                    }
                }
            }

            XData xdata = new XData();

            if (args.Length >= 1)
            {
                // A game directory that does not exist stops the whole run before any file is
                // processed.
                if (Directory.Exists(args[0]))
                {
                    try
                    {
                        Console.WriteLine("Loading X game data...");
                        xdata.initialise(args[0], "44", game, modFile);
                    }
                    catch (Exception e)
                    {
                        Console.Error.WriteLine("Error - Could not initialise X game database: " + e.Message);
                        return;
                    }
                }
                else
                {
                  Console.Error.WriteLine(args[0] + " does not exist!");
                  return;
                }
            }

            // Initialised can be false even without an exception; in that case no input file is
            // touched.
            if (!xdata.Initialised)
            {
                Console.Error.WriteLine("Error - Could not initialise X game database.");
            }
            else
            {
                foreach (string inputFile in inputFiles)
                {
                    // Reset for each file, so one explicit output name applies only to the
                    // single-input case.
                    string fileOutput = outputFile;
                    // The default output drops the last four characters, which assumes a dot plus
                    // three-letter extension. For example, "foo.xml" becomes "foo", and then
                    // ".txt" is added below.
                    if (fileOutput == "") fileOutput = inputFile.Substring(0, inputFile.Length - 4);

                    FileInfo fi = new FileInfo(inputFile);
                    if (fi.Extension.ToLower() == ".xml" || fi.Extension.ToLower() == ".pck")
                    {
                        // An explicit name that already ends in the right extension is kept;
                        // otherwise the extension is appended.
                        if (!fileOutput.ToLower().EndsWith(".txt")) fileOutput += ".txt";
                        Decompile(xdata, inputFile, fileOutput, game);
                    }
                    else if (fi.Extension.ToLower() == ".txt")
                    {
                        if (!fileOutput.ToLower().EndsWith(".xml")) fileOutput += ".xml";
                        Compile(xdata, inputFile, fileOutput, game);
                    }
                    else
                    {
                        Console.Error.WriteLine(inputFile + " is not a valid input file (must be .txt/.xml/.pck).");
                    }
                }
            }
        }

        /// <summary>
        /// Decompile an X script into an easily editable form.  
        /// </summary>
        public static void Decompile(XData xdata, string inputFile, string outputFile, GameMode game)
        {
            ArrayList lines = null;
            Script script = null;

            try
            {
                Console.WriteLine("Decompiling "+inputFile);

                Decompiler decompiler = new Decompiler(xdata);
                script = decompiler.decompile(inputFile, game);

                lines = script.outputToText();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Error while decompiling '" + inputFile + "': " + e.Message);
                return;
            }

            try
            {
                Console.WriteLine("Saving as "+outputFile);
                // StreamWriter overwrites any existing file of that name.
                StreamWriter sw = new StreamWriter(outputFile);

                // Each label is padded to six characters ("NAME: ", "CMD:  ", "VSN:  ") because
                // Compile strips exactly six characters from each header line.
                sw.WriteLine("NAME: " + script.Name);
                sw.WriteLine("CMD:  " + script.Command);
                sw.WriteLine("DESC: " + script.Description);
                sw.WriteLine("VSN:  " + script.ScriptVersion);
                // The count has to come before the argument lines, since Compile reads exactly
                // that many of them.
                sw.WriteLine("ARGS: " + script.Arguments.Count);
                foreach (ScriptArgument a in script.Arguments)
                    sw.WriteLine(a.Name + "|" + a.Type + "|" + a.TypeCode + "|" + a.Description);
                // Compile reads this separator line and discards it without checking its content.
                sw.WriteLine("---END-OF-METADATA---");

                foreach (string s in lines)
                    sw.WriteLine(s);

                sw.Close();

                Console.WriteLine("Decompiled '" + inputFile + "' to '" + outputFile + "' successfully!");
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Error while outputting file '" + outputFile + "': " + e.Message);
            }
        }

        /// <summary>
        /// Compile an X script from an easily editable form.  
        /// </summary>
        public static void Compile(XData xdata, string inputFile, string outputFile, GameMode game)
        {
            ArrayList textLines = new ArrayList();
            string name = "";
            string comment = "";
            string scriptVersion = "";
            string command = "";
            int argNo = 0;
            ArrayList scriptArguments = new ArrayList();

            // Declared outside the try so that the finally block can close the reader whether
            // loading succeeds or fails.
            StreamReader fr = null;
            try
            {
                Console.WriteLine("Loading " + inputFile);

                fr = new StreamReader(inputFile);
                // Drops the six-character label; for example, "NAME: MyScript" gives "MyScript". A
                // missing line makes ReadLine return null, and the exception is reported as a load
                // error.
                name = fr.ReadLine().Substring(6);
                command = fr.ReadLine().Substring(6);
                comment = fr.ReadLine().Substring(6);
                scriptVersion = fr.ReadLine().Substring(6);
                string inLine = fr.ReadLine().Substring(6);
                // A count that is not a number throws here and ends this file's processing.
                argNo = Int32.Parse(inLine);
                for (int no = 0; no < argNo; no++)
                {
                    string line = fr.ReadLine();
                    string[] split = line.Split('|');
                    ScriptArgument sarg = new ScriptArgument(split[0], split[1], split[2], split[3]);
                    scriptArguments.Add(sarg);
                }

                fr.ReadLine();

                string s = fr.ReadLine();
                // Reading stops at end of file; a blank line is compiled as an empty line.
                while (s != null)
                {
                    textLines.Add(s);
                    s = fr.ReadLine();
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Error while loading '" + inputFile + "': " + e.Message);
                return;
            }
            finally
            {
                if (fr != null)
                    fr.Close();
            }

            Script script = null;
            try
            {
                Console.WriteLine("Compiling "+inputFile);

                Compiler comp = new Compiler(xdata);
                // The header values are applied only after parsing, and they overwrite whatever
                // parse put into those properties.
                script = comp.parse(textLines, scriptArguments, inputFile, game);

                script.Command = command;
                script.Name = name;
                script.Description = comment;
                script.ScriptVersion = scriptVersion;

                foreach (Exception e in comp.Exceptions)
                {
                    XSE_ParseException pe = e as XSE_ParseException;
                    Console.Error.WriteLine((pe != null ? "Line " + (pe.LineNumber + 1) + ": " : "") + e.Message);
                }
                // Any collected error stops the XML from being written, even if a Script was
                // returned.
                if (comp.Exceptions.Count > 0)
                {
                    Console.Error.WriteLine("Could not compile '" + inputFile + "'.");
                    return;
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Error while compiling '" + inputFile + "': " + e.Message);
                return;
            }

            try
            {
                Console.WriteLine("Saving as "+outputFile );
                script.outputToXML(outputFile, false);

                Console.WriteLine("Compiled '" + inputFile + "' to '" + outputFile + "' successfully!");
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Error while creating '" + outputFile + "': " + e.Message);
            }
        }
    }
}
