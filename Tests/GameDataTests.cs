/*
 * Loads the sample game's data through XData for each game and checks lookups in both directions
 * for wares, ships, stations and sectors, along with the command tables. Further tests check that
 * a mod catalogue's text overrides the game's. They also check that an XML comment, an extra text
 * entry, non-ASCII letters and an unrelated file in the text folder leave loading intact, and that
 * a missing game folder or types folder stops loading with XSE_FileNotFoundException.
 */
using System.IO;
using System.Linq;
using X3_Script_Editor;
using Xunit;

namespace Tests
{
    public class GameDataTests
    {
        [Theory]
        [InlineData(GameMode.X2, "Wasp Rocket", "skip if not")]
        [InlineData(GameMode.X3, "Mosquito Missile", "skip if not")]
        [InlineData(GameMode.X3TC, "Mosquito Missile", "skip if not")]
        [InlineData(GameMode.X3AP, "Mosquito Missile", "do if")]
        public void EachGameLoadsItsLanguageTypesAndCommands(GameMode game, string missile, string jump8)
        {
            XData data = TestGame.Load(game);

            Assert.True(data.Initialised);
            Assert.Equal("10:0", data.Wares.GetKey(missile));
            Assert.Equal("7:1", data.Ships.GetKey("Argon Discoverer"));
            Assert.Equal("Teladi Trading Station", data.Stations.GetName("5:0"));
            Assert.Equal("65536", data.SectorNames.GetKey("Red Light"));
            Assert.Equal(jump8, data.Returns["8"]);
            Assert.Equal("100", data.CommandKeys["gotolabel"]);
            // the page file found by the scan replaces the language file's text
            Assert.Equal("Spacefly", data.ObjectNames["1030"]);
        }

        [Fact]
        public void ModCatalogueOverridesTheGame()
        {
            string dir = TestGame.NewFolder();
            // Builds a mod catalogue holding one page file, whose entry 1030 on page 17 has its
            // own text.
            string cat = TestGame.WriteCatDat(dir, "mod", @"t\7001-L044.xml",
                "<language id=\"44\"><page id=\"17\"><t id=\"1030\">Mod Fly</t></page></language>");

            XData data = TestGame.Load(GameMode.X3TC, cat);

            Assert.Equal("Mod Fly", data.ObjectNames["1030"]);
            // Loading the mod must raise no warning that mentions it.
            Assert.DoesNotContain(data.Warnings.Cast<string>(), w => w.Contains("mod"));
        }

        [Fact]
        public void StrayPageFilesCommentsAndWideLettersDoNotSpoilTheData()
        {
            string dir = TestGame.NewFolder();
            Directory.CreateDirectory(Path.Combine(dir, "t"));
            Directory.CreateDirectory(Path.Combine(dir, "types"));
            foreach (string file in Directory.GetFiles(Path.Combine(TestGame.GameDir, "types")))
                File.Copy(file, Path.Combine(dir, "types", Path.GetFileName(file)));
            // A copy of the game's main text file with three changes: an XML comment at the start
            // of one page, an extra entry in another, and the missile renamed with non-ASCII
            // letters.
            File.WriteAllText(Path.Combine(dir, "t", "440001.xml"), File.ReadAllText(Path.Combine(TestGame.GameDir, "t", "440001.xml"))
                .Replace("<page id=\"2006\">", "<page id=\"2006\"><!-- object classes -->")
                .Replace("<page id=\"352028\">", "<page id=\"352028\"><t id=\"150\">COMMAND_WING_HOLD</t>")
                .Replace("Mosquito Missile", "Rachetă Țânțar"));
            File.Copy(Path.Combine(TestGame.GameDir, "t", "447001.xml"), Path.Combine(dir, "t", "447001.xml"));
            // an old copy beside the page files, which X3 does not read
            File.WriteAllText(Path.Combine(dir, "t", "44-old.xml"), "<language id=\"44\"><page id=\"17\"><t id=\"1030\">Old Fly</t></page></language>");

            XData data = new XData();
            data.initialise(dir, "44", GameMode.X3, "");

            Assert.True(data.Initialised);
            // The renamed missile is still found under its ware key.
            Assert.Equal("10:0", data.Wares.GetKey("Rachetă Țânțar"));
            Assert.Equal("Spacefly", data.ObjectNames["1030"]);
        }

        [Fact]
        public void MissingGameFolderOrTypesFileStopsLoading()
        {
            // A game folder that does not exist stops loading with XSE_FileNotFoundException.
            Assert.Throws<XSE_FileNotFoundException>(() => new XData().initialise("/no/such/game", "44", GameMode.X3, ""));

            // A folder with the text file but no types folder also stops loading.
            string dir = TestGame.NewFolder();
            Directory.CreateDirectory(Path.Combine(dir, "t"));
            File.Copy(Path.Combine(TestGame.GameDir, "t", "440001.xml"), Path.Combine(dir, "t", "440001.xml"));
            Assert.Throws<XSE_FileNotFoundException>(() => new XData().initialise(dir, "44", GameMode.X3, ""));
        }
    }
}
