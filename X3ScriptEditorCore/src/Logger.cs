/*
 * Writes exception reports to errorlog.txt in the folder named by ExeLocation, which must be set
 * before any of these methods runs. EmptyLog overwrites the file with a header, and LogError
 * appends one block per call; each call opens and closes the file.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.IO;

#endregion

namespace X3_Script_Editor
{
    public class Logger
    {
        public static string ExeLocation;

        public static void EmptyLog()
        {
            StreamWriter logger = new StreamWriter(ExeLocation + "/errorlog.txt", false);
            logger.WriteLine("Error Log");
            logger.WriteLine("---------");
            logger.WriteLine();
            logger.Close();
        }

        public static void LogError(Exception e)
        {
            // Same report, with an empty note after "Exception occurred:".
            LogError(e, "");
        }

        public static void LogError(Exception e, string extra)
        {
            StreamWriter logger = new StreamWriter(ExeLocation + "/errorlog.txt", true);
            logger.WriteLine("Exception occurred: " + extra);
            logger.WriteLine("Message: " + e.Message);
            logger.WriteLine("Stack Trace: " + e.StackTrace);
            logger.WriteLine("Source: " + e.Source);
            logger.WriteLine("Target: " + e.TargetSite + "\n");
            logger.WriteLine("-------------------------------------------");
            logger.WriteLine();
            logger.Close();
        }
    }
}
