/*
 * Checks the Helpers conversions between string arrays and semicolon-joined text, and the
 * multi-line audio description built from a TagLib file.
 */
using Mp3TagEditor;
using Xunit;

namespace Tests
{
    public class TagEditorTests
    {
        [Fact]
        public void AsTextJoinsWithSemicolonsAndAsTextArraySplitsDroppingEmptyEntries()
        {
            Assert.Equal("Ann;;Bob", Helpers.AsText(new[] { "Ann", "", "Bob" }));
            Assert.Equal(new[] { "Ann", "Bob" }, Helpers.AsTextArray(";Ann;;Bob;"));
            // AsText keeps empty entries as adjacent semicolons and turns an empty array into an
            // empty string, but AsTextArray turns empty or null input into null.
            Assert.Equal("", Helpers.AsText(new string[0]));
            Assert.Null(Helpers.AsText(null));
            Assert.Null(Helpers.AsTextArray(""));
            Assert.Null(Helpers.AsTextArray(null));
        }

        [Fact]
        public void AsFormatTextDescribesTheMp3sAudio()
        {
            using (TagLib.File file = TagLib.File.Create(TestData.Path("three.mp3")))
            {
                Assert.Equal("Length: 2 sec\nMPEG Version 2.5 Audio, Layer 3\n8 kbps,72 frames, \n8000 Hz, SingleChannel,"
                    + "\nCopyrighted: No, Original: Yes, Protected: No, Padded: No", Helpers.AsFormatText(file));
            }
        }
    }
}
