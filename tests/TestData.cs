/*
 * Test parallelization is turned off for the assembly because tests share temp playlist files and
 * the static state of the converter and APIHandler.
 */
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The small audio files in data/, and data/playlist.wpl with their absolute paths in it.
    /// </summary>
    static class TestData
    {
        private static readonly string Dir = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "data");

        public static string Path(string name)
        {
            return System.IO.Path.Combine(Dir, name);
        }

        public static string[] Songs = { Path("one.wav"), Path("it's.ogg"), Path("three.mp3") };

        public static string Playlist(string extension)
        {
            string playlist = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "tests-playlist." + extension);
            // The WPL copy gets the DATA_DIR placeholder replaced by the absolute data folder; any
            // other extension gets an M3U-style file with one song path per line.
            if (extension == "wpl")
                File.WriteAllText(playlist, File.ReadAllText(Path("playlist.wpl")).Replace("DATA_DIR", Dir));
            else
                File.WriteAllLines(playlist, Songs);
            return playlist;
        }
    }
}
