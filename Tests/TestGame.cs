using System;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Text;
using X3_Script_Editor;
using Xunit;

// The game data reader keeps its state in one native library, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Paths of the sample game, game data loading, the command line run in-process, and a
    /// scratch folder per test.
    /// </summary>
    public static class TestGame
    {
        public static readonly string BinDir = AppDomain.CurrentDomain.BaseDirectory;
        public static readonly string GameDir;

        static TestGame()
        {
            // XData reads the command files from the working folder, as the programs do
            Directory.SetCurrentDirectory(BinDir);
            Logger.ExeLocation = Path.GetTempPath();
            string dir = BinDir;
            while (!Directory.Exists(Path.Combine(dir, "stubs", "game")))
                dir = Path.GetDirectoryName(dir);
            GameDir = Path.Combine(dir, "stubs", "game");
        }

        public static XData Load(GameMode game, string mod = "")
        {
            XData data = new XData();
            data.initialise(GameDir, "44", game, mod);
            return data;
        }

        public static string NewFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "x3tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// Runs ExscriptCmd's Main and gives back what it printed, errors included.
        /// </summary>
        public static string RunCommandLine(params string[] args)
        {
            Type program = typeof(CmdLineVersion.Program);
            StringWriter output = new StringWriter();
            TextWriter oldOut = Console.Out, oldError = Console.Error;
            Console.SetOut(output);
            Console.SetError(output);
            try
            {
                program.GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { args });
            }
            finally
            {
                Console.SetOut(oldOut);
                Console.SetError(oldError);
            }
            return output.ToString();
        }

        /// <summary>
        /// Gzips a file and scrambles it the way the game's .pck files are.
        /// </summary>
        public static void WritePck(string source, string pck)
        {
            MemoryStream zipped = new MemoryStream();
            using (GZipStream gz = new GZipStream(zipped, CompressionMode.Compress))
            {
                byte[] plain = File.ReadAllBytes(source);
                gz.Write(plain, 0, plain.Length);
            }
            byte[] body = zipped.ToArray();
            byte key = 0x5A, magic = (byte)(key ^ 0xC8);
            byte[] data = new byte[body.Length + 1];
            data[0] = key;
            for (int i = 0; i < body.Length; i++)
                data[i + 1] = (byte)(body[i] ^ magic);
            File.WriteAllBytes(pck, data);
        }

        /// <summary>
        /// Packs files into a mod's .cat/.dat pair; names are virtual paths such as t\7001-L044.xml.
        /// </summary>
        public static string WriteCatDat(string dir, string name, params string[] namesAndTexts)
        {
            StringBuilder cat = new StringBuilder(name + ".dat\n");
            MemoryStream dat = new MemoryStream();
            for (int i = 0; i < namesAndTexts.Length; i += 2)
            {
                byte[] bytes = Encoding.UTF8.GetBytes(namesAndTexts[i + 1]);
                cat.Append(namesAndTexts[i] + " " + bytes.Length + "\n");
                foreach (byte b in bytes)
                    dat.WriteByte((byte)(b ^ 0x33));
            }
            byte[] catBytes = Encoding.UTF8.GetBytes(cat.ToString());
            for (int i = 0; i < catBytes.Length; i++)
                catBytes[i] ^= (byte)(0xDB + i);
            string catPath = Path.Combine(dir, name + ".cat");
            File.WriteAllBytes(catPath, catBytes);
            File.WriteAllBytes(Path.Combine(dir, name + ".dat"), dat.ToArray());
            return catPath;
        }
    }
}
