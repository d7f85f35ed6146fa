using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;

//********************
//***** MAIN CODE ****
//********************
namespace X3_Script_Editor
{
    class X3ScriptEditor
    {

        
       //manual testing of 
       //      saving
       //      compiler
       //      decompiler
       //used prior to front end

        [STAThread]
		
        static void CMain(string[] args)
        {
            // Named CMain, so it is not the C# entry point, which must be called Main; it runs
            // only when other code calls it.
            System.Console.Out.WriteLine("Exscriptor");
            
            //set the x3 install folder and the game version
			XData data = new XData();
			// The folder given here goes into XData only; compileAll lists files from its own
			// literal path.
			data.initialise(@"H:\X3 Reunion", "44", GameMode.X3REUNION, "");
			
			
            //we want to recompile and validate all scripts
            compileAll(data);

        }

        static void compileAll(XData xdata)
        {

            //now create our decompiler
            Decompiler test = new Decompiler(xdata);
            Compiler comp = new Compiler(xdata);


            // GetFiles lists only the folder's top level, not subfolders.
            string[] files = Directory.GetFiles(@"H:\X3 Reunion\Scripts");
            

            // These feed the summary after the loop; "None" means no failure recorded yet, and
            // only the first failing path replaces it.
            int errorcount = 0;
            int filecount = 0;
            string firsterror = "None";

            // Prepare a stream writer for logging the output
            
            StreamWriter errorLog = new StreamWriter("output.txt", false);

            for (int i = 0; i < files.Length; i++)
            {
                string filename = files[i];
                {
                    filecount++;
                    // The extension is the text after the last dot, upper-cased so .xml and .XML
                    // both pass; a path with no dot yields the whole path, which fails the check.
                    string[] parts = filename.Split('.');
                    string test1 = parts[parts.Length - 1];
                    test1 = test1.ToUpper();

                    //check its a script file
                    if (test1 == "XML" || test1 == "PCK")
                    {
                        //decompile file #1
                        try
                        {
                            Script original = test.decompile(filename, GameMode.X3REUNION);
                            ArrayList textRep = original.outputToText();
                            Script used = comp.parse(textRep, original.Arguments, filename, GameMode.X3REUNION);

							//need to copy those variables that arn't used in the compile process (e.g. name, description and such)
							used.Name = original.Name;
							used.ScriptVersion = original.ScriptVersion;
							used.SectorRefs = original.SectorRefs;
							used.GameVersion = original.GameVersion;
							used.Description = original.Description;
							used.Command = original.Command;


							//output the recompiled version for external testing.
							used.outputToXML("Output/" + used.Name + ".xml", true);

                            original.outputToText();
                            // Validation takes the source path and the original's name; a return
                            // of 0 counts as a match, any other value as a mismatch.
                            bool result = test.validate(filename, original.Name) == 0;
                            if (!result)
                            {
                                System.Console.Out.WriteLine("Results do not match!");

                                errorcount++;

                                //write that its different to the output log file
                                System.Console.Out.WriteLine(i.ToString() + ": " + filename + "\n");
                                if (firsterror == "None")
                                    firsterror = filename;
                                errorLog.WriteLine("Validation failed for #" + i.ToString() + ": " + filename + "\n");
                            }


                        }
                        catch (XSE_FileReadErrorException e)
                        {
                            //Output filename and message to the console
                            System.Console.Out.WriteLine("Error loading #" + i.ToString() + ": " + filename);
                            System.Console.Out.WriteLine(e.Message + "\n");
                            //and to the error log
                            errorLog.WriteLine("Error loading #" + i.ToString() + ": " + filename);
                            errorLog.WriteLine(e.Message + "\n");
                        }
                        catch (System.Exception ex)
                        {
                            //Output filename and message to the console
                            System.Console.Out.WriteLine("Error loading #" + i.ToString() + ": " + filename);
                            System.Console.Out.WriteLine(ex.Message + "\n");
                            //and to the error log
                            errorLog.WriteLine("Error loading #" + i.ToString() + ": " + filename);
                            errorLog.WriteLine(ex.Message + "\n");
                        }

                    }

                }
            }

            System.Console.Out.WriteLine(errorcount.ToString() + " mismatched results detected (out of " + filecount.ToString() + ")");
            if (firsterror != "None")
                System.Console.Out.WriteLine("First failure: " + firsterror);

            // Closing flushes the log before the pause, so output.txt is complete while the
            // console waits for Enter.
            errorLog.Close();
            System.Console.In.ReadLine();
        }




		static void compileAllToText(XData xdata)
		{

			//now create our decompiler
			Decompiler test = new Decompiler(xdata);
			Compiler comp = new Compiler(xdata);


			string[] files = Directory.GetFiles(@"H:\X3\Scripts");

			int errorcount = 0;
			int filecount = 0;
			string firsterror = "None";

			for (int i = 0; i < files.Length; i++)
			{
				// Eight positions in the files array are skipped by index, so which files are left
				// out depends on the order GetFiles returns; skipped files are not counted.
				if (!((i == 896) || (i == 901) || (i == 1050) ||
					(i == 1080) || (i == 1115) || (i == 1116) ||
					(i == 1162) || (i == 1212)))
				{
					string filename = files[i];
					{
						filecount++;
						string[] parts = filename.Split('.');
						string test1 = parts[parts.Length - 1];
						test1 = test1.ToUpper();

						//check its a script file
						if (test1 == "XML" || test1 == "PCK")
						{
							System.Console.Out.WriteLine(i.ToString() + ": " + filename);


							try
							{
								Script original = test.decompile(filename, GameMode.X3AP);
								ArrayList textRep = original.outputToText();

								foreach (string line in textRep)
								{
									System.Console.Out.WriteLine(line);
								}

								System.Console.Out.WriteLine("^ ^ ^ ^ ^ ^ ^ ^ ^ ^ ^ ^ ^ ^ ^ ^ ^ ^ ^ ^ ^ ^ ^ ^ ^ ^ ^ ^ ^ ^");

								Script used = comp.parse(textRep, original.Arguments, filename, GameMode.X3REUNION);
								ArrayList recompText = used.outputToText();
								foreach (string line in recompText)
								{
									System.Console.Out.WriteLine(line);
								}
								// Lists of different length never match; otherwise every pair must
								// be equal. Example: 10 source lines against 9 identical
								// recompiled lines gives false from the count alone.
								bool match = textRep.Count == recompText.Count;
								//check it matches the source
								for (int recomplines = 0; recomplines < textRep.Count && recomplines < recompText.Count; recomplines++)
								{
									//check
									string sourceLine = textRep[recomplines] as string;
									string recompLine = recompText[recomplines] as string;

									match &= (sourceLine == recompLine);
								}

								if (!match)
								{
									System.Console.Out.WriteLine("Does not match!");
									errorcount++;
									if (firsterror == "None")
										firsterror = filename;

									// output.txt is reopened without append on each mismatch, so
									// it holds only the latest one, as alternating source and
									// recompiled lines up to the shorter list's length; the run
									// then waits for Enter before the next file.
									StreamWriter errorOut = new StreamWriter("output.txt", false);
									
									//write the original and recompiled text side by side (if possible)
									for (int recomplines = 0; recomplines < recompText.Count && recomplines < textRep.Count; recomplines++)
									{
										errorOut.WriteLine(textRep[recomplines] as string);
										errorOut.WriteLine(recompText[recomplines] as string);
									}
									errorOut.Close();
									System.Console.In.ReadLine();
								}
								else
								{
									System.Console.Out.WriteLine("Matches!");
								}



							}
							catch (XSE_FileReadErrorException e)
							{
								System.Console.Out.WriteLine(e.Message);
							}
							// The separator prints whether the file matched, mismatched or failed
							// to load.
							System.Console.Out.WriteLine("-------------------------------------------------------");
							System.Console.Out.WriteLine();
						}
					}
				}
			}

			System.Console.Out.WriteLine(errorcount.ToString() + " mismatched results detected (out of " + filecount.ToString() + ")");
			if (firsterror != "None")
				System.Console.Out.WriteLine("First failure: " + firsterror);
			
			System.Console.In.ReadLine();
		}


		static void decompileAll(XData xdata)
		{

            //now create our decompiler
            Decompiler test = new Decompiler(xdata);
            
            StreamWriter errorLog = new StreamWriter("output.txt", false);
            
            
            string[] files = Directory.GetFiles(@"H:\X3\Scripts");
            
            int errorcount = 0;
            int filecount = 0;
            string firsterror = "None";

            foreach (string filename in files)
            {
                filecount++;
                string[] parts = filename.Split('.');
                string test1 = parts[parts.Length - 1];
                test1 = test1.ToUpper();

                //check its a script file
                if (test1 == "XML" || test1 == "PCK")
                {

                    //decompile the file
                    System.Console.Out.WriteLine(filename);
                    errorLog.WriteLine(filename);

                    try
                    {
                        //decompile file #1
                        Script result = test.decompile(filename, GameMode.X3AP);
                        result.outputToXML(true);
                        bool match = test.validate(filename, result.Name) == 0;
                        if (!match)
                        {
                            System.Console.Out.WriteLine("Results do not match!");
                            errorcount++;
                            if (firsterror == "None")
                                firsterror = filename;
                        }

                    }
                    catch (XSE_FileReadErrorException e)
                    {
                        System.Console.Out.WriteLine(e.Message);

                    }
                    System.Console.Out.WriteLine();
                    errorLog.WriteLine("\n---------------------------------------------------------------------------------\n");
                }
            }

            errorLog.Close();
            System.Console.Out.WriteLine(errorcount.ToString() + " mismatched results detected (out of " + filecount.ToString() + ")");
            if (firsterror != "None")
                System.Console.Out.WriteLine("First failure: " + firsterror);

            System.Console.In.ReadLine();
        }
		
    }
}
