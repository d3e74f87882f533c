/*
 * Checks the static converter: a WPL playlist is read into its song paths, saved as M3U with one
 * path per line, and read back unchanged, and WPL entity escapes are undone while relative paths
 * stay as written.
 */
using System.Collections.Generic;
using System.IO;
using WPLtoM3U_Converter1;
using Xunit;

namespace Tests
{
    public class ConverterTests
    {
        [Fact]
        public void WplIsReadIntoItsPathsSavedAsM3uAndReadBack()
        {
            string m3u = Path.Combine(Path.GetTempPath(), "tests-saved.m3u");
            // The converter keeps its counter and list in static fields, so both are reset before
            // reading.
            converter.fileCounter = 0;
            converter.filelist = new List<string>();

            List<string> paths = converter.openFile(TestData.Playlist("wpl"));
            converter.saveFile(m3u);

            Assert.Equal(TestData.Songs, paths);
            Assert.Equal(3, converter.fileCounter);
            Assert.Equal(TestData.Songs, File.ReadAllLines(m3u));
            Assert.Equal(TestData.Songs, converter.openM3U(m3u));
        }

        [Fact]
        public void WplPathsKeepTheirLeadingDotsAndLoseTheirXmlEscapes()
        {
            string wpl = Path.Combine(Path.GetTempPath(), "tests-relative.wpl");
            File.WriteAllLines(wpl, new[] { "<media src=\"..\\Rock &amp; Roll.mp3\"/>", "<media src=\"..\\It&apos;s.mp3\"/>" });
            converter.filelist = new List<string>();

            Assert.Equal(new[] { @"..\Rock & Roll.mp3", @"..\It's.mp3" }, converter.openFile(wpl));
        }
    }
}
