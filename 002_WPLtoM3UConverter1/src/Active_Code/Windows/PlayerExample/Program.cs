/*
 * Plays the playlist named by the first argument, printing each song's name, runtime and position,
 * then closes the player and saves the playlist to the path in the second argument.
 */
using System;
using System.Windows.Forms;
using CSMP_Library;

namespace PlayerExample
{
    /// <summary>
    /// Does what the player's window would: opens a playlist, plays each song briefly and saves it as .m3u.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            player songPlayer = new player(new CheckBox());
            // Anything checkOpenFile does not report as "playlist" stops the run before any
            // playback.
            if (songPlayer.checkOpenFile(args[0]) != "playlist")
            {
                Console.WriteLine("Not a playlist: " + args[0]);
                return;
            }
            songPlayer.file = args[0];
            songPlayer.initialisePlaylist(1);
            songPlayer.play();
            string ret;
            do
            {
                songPlayer.pauseEx(300);
                songPlayer.getPos();
                Console.WriteLine("{0}: {1} ms, at {2} ms", songPlayer.songName, songPlayer.runtime, songPlayer.curtime);
                ret = songPlayer.reset();
            } while (ret != "closeopenreset");
            songPlayer._close();
            songPlayer.savePlaylist(args[1]);
            Console.WriteLine("Saved " + args[1]);
        }
    }
}
