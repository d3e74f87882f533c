/*
 * Drives one player over the three test songs through the static APIHandler. xUnit builds a new
 * PlayerTests for each test: the constructor loads the WPL playlist and opens its first song, and
 * Dispose closes it so the next test opens cleanly. Positions are compared after real sleeps, so
 * the ranges leave slack for timing.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using CSMP_Library;
using Xunit;

namespace Tests
{
    public class PlayerTests : IDisposable
    {
        private readonly player songPlayer = new player(new CheckBox());

        public PlayerTests()
        {
            songPlayer.file = TestData.Playlist("wpl");
            songPlayer.initialisePlaylist(1);
        }

        public void Dispose()
        {
            APIHandler.closeFile();
        }

        /// <summary>
        /// curtime is read only after getPos, which the assertions rely on to bring it up to date.
        /// </summary>
        private int Position()
        {
            songPlayer.getPos();
            return songPlayer.curtime;
        }

        [Theory]
        [InlineData("wpl")]
        [InlineData("m3u")]
        public void InitialisePlaylistOpensTheFirstSongWithItsRuntime(string extension)
        {
            APIHandler.closeFile();
            songPlayer.file = TestData.Playlist(extension);

            Assert.Equal("calclength", songPlayer.initialisePlaylist(1));
            Assert.Equal(TestData.Songs, songPlayer.songList);
            Assert.Equal(TestData.Songs[0], songPlayer.file);
            Assert.True(songPlayer.opened);
            Assert.Equal(1000, songPlayer.runtime);
            // isPlayed holds one flag per song, and opening sets none of them; play sets the
            // current song's flag, as the next test shows.
            Assert.Equal(new[] { false, false, false }, songPlayer.isPlayed);
        }

        [Fact]
        public void PlayPauseAndSeekMoveAndHoldThePosition()
        {
            Assert.Equal("play", songPlayer.play());
            Thread.Sleep(200);
            int played = Position();
            Assert.InRange(played, 150, 999);
            Assert.True(songPlayer.isPlayed[0]);

            Assert.Equal("pause", songPlayer.pause());
            int paused = Position();
            Thread.Sleep(150);
            Assert.Equal(paused, Position());
            Assert.Equal(status.paused, songPlayer.fileStatus);

            songPlayer.seek(900);
            Assert.Equal(900, Position());
            songPlayer.play();
            Thread.Sleep(250);
            // From 900, another 250 would pass 1000, so the position is expected to stop at the
            // runtime instead.
            Assert.Equal(1000, Position());

            songPlayer.play(1);
            Assert.InRange(Position(), 0, 500);
        }

        [Fact]
        public void VolumeIsKeptScaledUnlessBoostSoundIsChecked()
        {
            Assert.Equal("changevol", songPlayer.changevol(600));
            // Unless boostSound is checked, the stored volume is scaled by 20/3: 600 gives 4000
            // and 300 gives 2000; muting stores 0.
            Assert.Equal(4000, songPlayer.volume);
            Assert.Equal("play", songPlayer.play());

            Assert.Equal("mute2", songPlayer.mute());
            Assert.True(songPlayer.muted);
            Assert.Equal(0, songPlayer.volume);
            Assert.Equal("unmute2", songPlayer.unmute(300));
            Assert.False(songPlayer.muted);
            Assert.Equal(2000, songPlayer.volume);

            // boostSound is the CheckBox handed to the constructor; once it is checked, values are
            // stored as given, so 600 stays 600.
            songPlayer.boostSound.Checked = true;
            songPlayer.mute();
            Assert.Equal("changevol", songPlayer.changevol(600));
            Assert.Equal(600, songPlayer.volume);
            Assert.Equal("unmute2", songPlayer.unmute(700));
            Assert.Equal(700, songPlayer.volume);
        }

        [Fact]
        public void NextAndPreviousGoInOrderOrShuffledUntilAllPlayed()
        {
            Assert.Equal(TestData.Songs[1], songPlayer.getNextFile());
            Assert.Equal(TestData.Songs[2], songPlayer.getNextFile());
            Assert.Equal(TestData.Songs[1], songPlayer.getPrevFile());
            Assert.Equal(1, songPlayer.objPlaying);

            songPlayer.shuffled = true;
            // Song 1 is current after the in-order steps, and play marks it played. Shuffled next
            // and previous must then return songs 0 and 2 in some order, each distinct and
            // matching objPlaying. Once all three are played, both report allplayed.
            var played = new HashSet<string> { TestData.Songs[1] };
            songPlayer.play();
            for (int i = 0; i < 2; i++)
            {
                string next = i == 0 ? songPlayer.getNextFile() : songPlayer.getPrevFile();
                Assert.True(played.Add(next));
                Assert.Equal(TestData.Songs[songPlayer.objPlaying], next);
                songPlayer.play();
            }
            Assert.Equal("allplayed", songPlayer.getNextFile());
            Assert.Equal("allplayed", songPlayer.getPrevFile());
        }

        [Fact]
        public void ResetPlaysTheNextSongAndReopensTheLastStopped()
        {
            songPlayer.play();

            Assert.Equal("closeopenplayreset", songPlayer.reset());
            Assert.Equal(TestData.Songs[1], songPlayer.file);
            Assert.Equal(1500, songPlayer.runtime);
            Assert.Equal(status.playing, songPlayer.fileStatus);
            Thread.Sleep(100);
            Assert.InRange(Position(), 50, 1499);

            songPlayer.reset();
            Assert.Equal(TestData.Songs[2], songPlayer.file);
            // At the last song, reset stays on it and reopens it without playing, stopped at
            // position 0.
            Assert.Equal("closeopenreset", songPlayer.reset());
            Assert.Equal(TestData.Songs[2], songPlayer.file);
            Assert.Equal(2, songPlayer.objPlaying);
            Assert.Equal(status.stopped, songPlayer.fileStatus);
            Thread.Sleep(100);
            Assert.Equal(0, Position());

            songPlayer.shuffled = true;
            // Clearing song 1's flag leaves it the only unplayed song, so the shuffled reset must
            // pick and play it; the next reset, with nothing unplayed, reopens it stopped.
            songPlayer.isPlayed[1] = false;
            Assert.Equal("closeopenplayreset", songPlayer.reset());
            Assert.Equal(TestData.Songs[1], songPlayer.file);
            Assert.Equal("closeopenreset", songPlayer.reset());
            Assert.Equal(1, songPlayer.objPlaying);
        }

        [Fact]
        public void LengthAndPositionOfAClosedFileGiveTheErrorCode()
        {
            APIHandler.closeFile();
            // Element 0 of both results is a status string, and with no file open it is something
            // other than "0".
            Assert.NotEqual("0", APIHandler.calcLen()[0]);
            Assert.NotEqual("0", APIHandler.getCurPos()[0]);
        }

        [Fact]
        public void SongNameAndFileKindComeFromThePath()
        {
            Assert.Equal("It's here", songPlayer.getSongName(@"C:\Music\It's here.mp3"));
            // Extensions are matched regardless of case; anything that is neither audio nor
            // playlist gives null.
            Assert.Equal("audio", songPlayer.checkOpenFile("song.OGG"));
            Assert.Equal("playlist", songPlayer.checkOpenFile("list.M3U"));
            Assert.Null(songPlayer.checkOpenFile("notes.txt"));
        }
    }
}
