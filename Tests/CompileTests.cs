using System.IO;
using System.IO.Compression;
using System.Linq;
using X3_Script_Editor;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Compiling and decompiling through ExscriptCmd, as a user runs it.
    /// </summary>
    public class CompileTests
    {
        /// <summary>
        /// A script that takes two arguments. Demo's 'call script' line names it, so it is compiled
        /// first into the same folder.
        /// </summary>
        const string Helper = @"NAME: helper
CMD:  
DESC: a called script
VSN:  1
ARGS: 2
count|Var/Number|5|how many
target|Var/Sector|10|where to
---END-OF-METADATA---
return $count
";

        const string Demo = @"NAME: demo
CMD:  
DESC: shows every kind of line
VSN:  3
ARGS: 1
limit|Var/Number|5|the upper limit
---END-OF-METADATA---
* a plain comment
$i = 0
$x = ( $limit + 1 ) * 2
while $i < $limit
inc $i =
if $i == 3
continue
else if $i > 7 AND $x != -$limit
break
else
$n = [THIS] -> get true amount of ware {Energy Cells} in cargo bay
end
end
* $y = $i + 1
= [THIS] -> fly to sector {Argon Prime}
$r = random value from zero to 10 - 1
= wait 100 ms
gosub mysub
goto label finish
mysub:
write to player logbook 'in the sub & <back>'
endsub
finish:
$res = [THIS] -> call script 'helper' : count=$i  target={Argon Prime}
= [PLAYERSHIP] -> set command {COMMAND_NONE}
return $res
";

        /// <summary>
        /// Writes the text to dir/name.txt and compiles it for the given "game=..." argument. The
        /// compiled name.xml lands in the same folder. Returns everything the run printed.
        /// </summary>
        static string Compile(string dir, string name, string text, string game)
        {
            string file = Path.Combine(dir, name + ".txt");
            File.WriteAllText(file, text);
            return TestGame.RunCommandLine(TestGame.GameDir, file, game);
        }

        static string Decompile(string file, string output, string game)
        {
            TestGame.RunCommandLine(TestGame.GameDir, file, output, game);
            return File.ReadAllText(output).Replace("\r", "");
        }

        [Fact]
        public void ScriptRoundTripsThroughXmlAndPck()
        {
            string dir = TestGame.NewFolder();
            // Compiling helper.xml first puts it beside demo.txt, where demo's call to 'helper' is
            // resolved. The recompile below arranges the same by copying helper.xml into the
            // "again" folder.
            Compile(dir, "helper", Helper, "game=X3TC");
            // a blank line is compiled too, and comes back holding a space
            string printed = Compile(dir, "demo", Demo.Replace("gosub mysub\n", "gosub mysub\n\n"), "game=X3TC");
            // The success line names both the full input path and the full output path.
            Assert.Contains("Compiled '" + Path.Combine(dir, "demo.txt") + "' to '" + Path.Combine(dir, "demo.xml") + "' successfully!", printed);

            string xml = Path.Combine(dir, "demo.xml");
            Assert.Equal(Demo.Replace("gosub mysub\n", "gosub mysub\n \n"), Decompile(xml, Path.Combine(dir, "back.txt"), "game=X3TC"));

            // compiled again from the decompiled text, the code is the same
            Directory.CreateDirectory(Path.Combine(dir, "again"));
            File.Copy(Path.Combine(dir, "helper.xml"), Path.Combine(dir, "again", "helper.xml"));
            Compile(Path.Combine(dir, "again"), "demo", File.ReadAllText(Path.Combine(dir, "back.txt")), "game=X3TC");
            // validate returns 0 when both files hold the same code. The other codes are shown in
            // ValidateTellsCommentsFromCode.
            Assert.Equal(0, new Decompiler(TestGame.Load(GameMode.X3TC)).validate(xml, Path.Combine(dir, "again", "demo.xml")));

            string pck = Path.Combine(dir, "demo.pck");
            TestGame.WritePck(xml, pck);
            Assert.Equal(Demo.Replace("gosub mysub\n", "gosub mysub\n \n"), Decompile(pck, Path.Combine(dir, "frompck.txt"), "game=X3TC"));
            // the decompiler let go of the .pck, and a longer one reads as a stream, a piece at a time
            string body = string.Concat(Enumerable.Range(0, 400).Select(i => "$v" + i + " = " + i * 7919 + "\n"));
            Compile(dir, "long", "NAME: long\nCMD:  \nDESC: \nVSN:  1\nARGS: 0\n---END-OF-METADATA---\n" + body + "return null\n", "game=X3TC");
            TestGame.WritePck(Path.Combine(dir, "long.xml"), pck);
            // PCKStream undoes the scrambling and GZipStream inflates the result, so the text read
            // must equal long.xml byte for byte.
            using (StreamReader reader = new StreamReader(new GZipStream(new PCKStream(pck, FileMode.Open), CompressionMode.Decompress)))
                Assert.Equal(File.ReadAllText(Path.Combine(dir, "long.xml")), reader.ReadToEnd());
        }

        /// <summary>
        /// Each case compiles a body of forms specific to its game and checks that a given fragment
        /// appears in the compiled XML.
        /// </summary>
        [Theory]
        [InlineData("X2", "$ok = [THIS] -> fly to sector {Red Light}\nskip if not $ok == [TRUE]\nwrite to player logbook [OWNER]\n", "65537")]
        [InlineData("X3", "$n = [THIS] -> get true amount of ware {Argon Buster} in cargo bay\nwhile not $n > 2\ndec $n =\nend\n", "131075")]
        [InlineData("X3AP", "$i = 2\ndo if $i > 1\n= [THIS] -> set command {SIGNAL_ATTACKED}\nif not [PLAYERSHIP] -> fly to sector {Home of Light}\n$i = -$i\nend\n", "do if")]
        public void EachGameRoundTripsItsOwnForms(string game, string body, string expected)
        {
            string dir = TestGame.NewFolder();
            string text = "NAME: forms\nCMD:  \nDESC: \nVSN:  1\nARGS: 0\n---END-OF-METADATA---\n" + body;
            Compile(dir, "forms", text, "game=" + game);
            string xml = Path.Combine(dir, "forms.xml");

            Assert.Contains(expected, File.ReadAllText(xml));
            Assert.Equal(text, Decompile(xml, Path.Combine(dir, "back.txt"), "game=" + game));
        }

        [Fact]
        public void ErrorsAreListedWithTheirLines()
        {
            string dir = TestGame.NewFolder();
            string printed = Compile(dir, "unbalanced", "NAME: unbalanced\nCMD:  \nDESC: \nVSN:  1\nARGS: 0\n---END-OF-METADATA---\n$a = 1\nwiat 100 ms\n", "game=X3TC");
            Assert.Contains("Line 2: Unknown word in expression: wiat", printed);
            Assert.DoesNotContain("successfully", printed);
            Assert.False(File.Exists(Path.Combine(dir, "bad.xml")));

            // block structure is checked once every line has compiled
            printed = Compile(dir, "unbalanced", "NAME: unbalanced\nCMD:  \nDESC: \nVSN:  1\nARGS: 0\n---END-OF-METADATA---\n$a = 1\nend\n", "game=X3TC");
            Assert.Contains("Line 2: Error during jump finalising - 'end' detected with no corresponding while/if.", printed);

            // A bracketed name that is not a known constant is reported with the constant's text
            // as written.
            printed = Compile(dir, "unbalanced", "NAME: unbalanced\nCMD:  \nDESC: \nVSN:  1\nARGS: 0\n---END-OF-METADATA---\n$a = [PLAYER-SHIP] + 1\n", "game=X3TC");
            Assert.Contains("Line 1: Unrecognised constant: [PLAYER-SHIP]", printed);
        }

        [Fact]
        public void ValidateTellsCommentsFromCode()
        {
            // Three compiles of one script into separate folders. b differs from the first only in
            // a comment, c only in code.
            string dir = TestGame.NewFolder();
            string head = "NAME: v\nCMD:  \nDESC: \nVSN:  1\nARGS: 0\n---END-OF-METADATA---\n";
            Directory.CreateDirectory(Path.Combine(dir, "b"));
            Directory.CreateDirectory(Path.Combine(dir, "c"));
            Compile(dir, "v", head + "* one\n$a = 1\n", "game=X3");
            Compile(Path.Combine(dir, "b"), "v", head + "* two\n$a = 1\n", "game=X3");
            Compile(Path.Combine(dir, "c"), "v", head + "* one\n$a = 2\n", "game=X3");
            Decompiler d = new Decompiler(TestGame.Load(GameMode.X3));
            string a = Path.Combine(dir, "v.xml");

            // validate gives 1 when the files differ only in comments, 2 when the code differs,
            // and -1 when the second file does not exist.
            Assert.Equal(1, d.validate(a, Path.Combine(dir, "b", "v.xml")));
            Assert.Equal(2, d.validate(a, Path.Combine(dir, "c", "v.xml")));
            Assert.Equal(-1, d.validate(a, Path.Combine(dir, "none.xml")));
        }

        [Fact]
        public void WildcardsOptionsAndUsage()
        {
            string dir = TestGame.NewFolder();
            // Scripts a and b share everything but their NAME line.
            string head = "CMD:  \nDESC: \nVSN:  1\nARGS: 0\n---END-OF-METADATA---\nreturn null\n";
            File.WriteAllText(Path.Combine(dir, "a.txt"), "NAME: a\n" + head);
            File.WriteAllText(Path.Combine(dir, "b.txt"), "NAME: b\n" + head);

            // a relative pattern is looked for in the current folder
            File.Copy(Path.Combine(TestGame.BinDir, "X3TCCommandParameters.xml"), Path.Combine(dir, "X3TCCommandParameters.xml"));
            // The working folder is changed only around the run, and the finally block restores
            // BinDir. Other tests depend on BinDir because XData reads its command files from the
            // working folder.
            Directory.SetCurrentDirectory(dir);
            try
            {
                TestGame.RunCommandLine(TestGame.GameDir, "*.txt", "game=x4");
            }
            finally
            {
                Directory.SetCurrentDirectory(TestGame.BinDir);
            }
            Assert.True(File.Exists(Path.Combine(dir, "a.xml")) && File.Exists(Path.Combine(dir, "b.xml")));

            // A pattern matching no files gives "No input files provided!".
            Assert.Contains("No input files provided!", TestGame.RunCommandLine(TestGame.GameDir, Path.Combine(dir, "*.pck")));
            // A game folder that does not exist is reported before any compiling.
            Assert.Contains("does not exist!", TestGame.RunCommandLine("/no/game", Path.Combine(dir, "a.txt")));
            // Only the input types the program knows are accepted. A .doc input is refused.
            Assert.Contains("is not a valid input file", TestGame.RunCommandLine(TestGame.GameDir, Path.Combine(dir, "a.doc")));
            // A second argument naming an output for a .txt input must end in .xml.
            Assert.Contains("Output file type should be .xml", TestGame.RunCommandLine(TestGame.GameDir, Path.Combine(dir, "a.txt"), "out.txt"));
            // With only the game folder and no input, the usage text is printed.
            Assert.Contains("Usage:", TestGame.RunCommandLine(TestGame.GameDir));
        }
    }
}
