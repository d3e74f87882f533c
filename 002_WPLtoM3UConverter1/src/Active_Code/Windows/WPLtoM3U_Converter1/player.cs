/*
 * Keeps the playback state for one open audio file and a playlist, and turns UI actions into
 * APIHandler calls. Each action sends an MCI command and updates fields such as fileStatus, opened
 * and volume. It returns a short tag that tells the UI what happened, and keeps the same tag in
 * ret. On an MCI failure or an exception it shows the error and restarts the application. songList
 * and isPlayed are parallel lists indexed by objPlaying. initialisePlaylist fills them from a
 * single file or through converter. getNextFile and getPrevFile move through them in order, or at
 * random among unplayed songs when shuffled, and reset moves on after a song ends.
 */
using CSMP_Library;

using System.Windows.Forms;
using System.Collections.Generic;
using System;
using System.Threading;
using WPLtoM3U_Converter1;

namespace CSMP_Library
{
    public enum status
    {
        none = 0,
        playing = 1,
        paused = 2,
        stopped = 3
    }

    public class player
    {
        /// <summary>
        /// Checked plays at the stored volume; unchecked scales it down to 3/20 in play.
        /// </summary>
        public CheckBox boostSound = null;

        //public variables 
        public status fileStatus = status.none; //status of music file
        public bool opened = false; //status of song-file openend
        public bool muted = false;  //song muted or not
        public bool shuffled = false;   //uf playlist shuffled
        public string file = null;  //song to be opened
        public string songName = null;  //name of the song playing
        public int runtime = 0; //length of the song playing
        public int curtime = 0; //current time of the song playing
        /// <summary>
        /// Stored on the 0 to 1000 scale. play derives the value actually sent to MCI from it.
        /// </summary>
        public int volume = 500; //volume of audio

        public List<String> songList = null; //list of songs in playlist
        /// <summary>
        /// One entry per songList entry. play sets the entry at objPlaying to true, and shuffle
        /// picks only among entries that are false.
        /// </summary>
        public List<Boolean> isPlayed = null; //song played true : not played false

        public int objPlaying = 0; //the current song index in list of songs in playlist

        //return values to UI
        public string ret = null;




        //public methods
        public player(CheckBox bsound)
        {
            // The box is kept by reference, so play, unmute and changevol read its current state
            // at call time.
            boostSound = bsound;
            songList = new List<string>();
            isPlayed = new List<Boolean>();
        }

        /// <summary>
        /// On success, CalcLength stores runtime, and the method returns "calclength". Every file
        /// shares the MCI alias, so callers such as reset close the previous file before opening
        /// another.
        /// </summary>
        public string open(string file)
        {
            int[] retVals = APIHandler.openFile(file);
            try
            {
                if (retVals[0] == 0)
                {
                    ret = CalcLength();
                    this.file = file;
                    opened = true;
                    songName = getSongName(file);
                }
                else
                {
                    APIHandler.showError(retVals[0]);
                    System.Windows.Forms.Application.Restart();
                }
            }
            catch
            {
                APIHandler.showError(retVals[0]);
                System.Windows.Forms.Application.Restart();
            }

            return ret;
        }

        /// <summary>
        /// Only clears opened and returns "close"; file and the playlist fields are kept, so the
        /// same file can be reopened.
        /// </summary>
        public string _close()
        {
            int retVal = APIHandler.closeFile();
            try
            {
                if (retVal == 0)
                {
                    opened = false;
                    ret = "close";
                }
                else
                {
                    APIHandler.showError(retVal);
                    System.Windows.Forms.Application.Restart();
                }
            }
            catch
            {
                APIHandler.showError(retVal);
                System.Windows.Forms.Application.Restart();
            }
            return ret;
        }

        /// <summary>
        /// runtime is the length in ms. A length above int.MaxValue makes int.Parse throw, which
        /// takes the catch path.
        /// </summary>
        public string CalcLength()
        {

            String[] retVals = APIHandler.calcLen();

            try
            {
                if (int.Parse(retVals[0]) == 0)
                {
                    runtime = int.Parse(retVals[1]);

                    ret = "calclength";
                }
                else
                {

                    APIHandler.showError(int.Parse(retVals[0]));
                    System.Windows.Forms.Application.Restart();

                }
            }
            catch
            {
                APIHandler.showError(int.Parse(retVals[0]));
                System.Windows.Forms.Application.Restart();
            }
            return ret;
        }

        /// <summary>
        /// Returns the text after the last dot, so "a.b.mp3" gives "mp3". With no dot, LastIndexOf
        /// gives -1 and the whole name comes back.
        /// </summary>
        public string getFileExtension(string file)
        {
            string extension = file.Substring(file.LastIndexOf('.') + 1, file.Length - file.LastIndexOf('.') - 1);
            return extension;
        }

        /// <summary>
        /// Matches only all-lowercase or all-uppercase extensions, so "Mp3" returns null, as does
        /// any other extension.
        /// </summary>
        public string checkOpenFile(string file)
        {
            string audioOrPlaylist = null;
            string ext = getFileExtension(file);
            if (ext == "mp3" || ext == "MP3"
                           || ext == "wav" || ext == "WAV"
                           || ext == "ogg" || ext == "OGG")
            {
                audioOrPlaylist = "audio";
            }

            else if (ext == "m3u" || ext == "wpl" || ext == "M3U" || ext == "WPL")
            {
                audioOrPlaylist = "playlist";
            }
            return audioOrPlaylist;
        }

        /// <summary>
        /// Makes a one-song playlist from file and points objPlaying at it.
        /// </summary>
        public void initialisePlaylist()
        {
            songList.Clear();
            songList.Add(file);
            isPlayed.Clear();
            isPlayed.Add(false);
            objPlaying = 0;
        }

        /// <summary>
        /// Only param 1 loads anything. Any other value leaves the lists alone and returns the
        /// previous ret. Only the m3u extension takes the M3U path, and every other extension is
        /// read as WPL.
        /// </summary>
        public string initialisePlaylist(int param)
        {
            if (param == 1)
            {
                string openPlaylist = getFileExtension(file);
                if (openPlaylist == "m3u" || openPlaylist == "M3U")
                {
                    // Resets the shared converter state before loading, because converter collects
                    // WPL entries into these static fields.
                    converter.fileCounter = 0;     //init m3u
                    converter.filelist = new List<string>();
                    songList = converter.openM3U(file);
                    isPlayed.Clear();
                    if (songList != null)
                    {
                        // The first entry becomes the current file and is opened at once. Every
                        // song starts unplayed.
                        file = songList[0];
                        foreach (String temp in songList)
                        {
                            isPlayed.Add(false);

                        }
                        objPlaying = 0;
                        ret = open(file);
                    }
                }
                else
                {
                    converter.fileCounter = 0;     //init wpl
                    converter.filelist = new List<string>();
                    songList = converter.openFile(file);
                    isPlayed.Clear();
                    if (songList != null)
                    {
                        file = songList[0];
                        foreach (String temp in songList)
                        {
                            isPlayed.Add(false);

                        }
                        objPlaying = 0;
                        ret = open(file);
                    }
                }
            }
            return ret;
        }

        //if no shuffle, getnextfile will keep going on to the next song and return it
        //but it shuffle, getnext will return a random song which has not yet played.
        public string getNextFile()
        {
            string ret = null;

            try
            {
                if (shuffled == false)
                {
                    // At the last song the index runs past the end and the lookup throws. The
                    // catch then shows "Playlist Error" and returns null, with objPlaying left one
                    // past the end.
                    objPlaying++;
                    ret = songList[objPlaying];
                }
                else
                {
                    List<int> objList = new List<int>();
                    //using isPlayed, song[i] played or not
                    for (int i = 0; i < isPlayed.Count; i++)
                    {
                        // For example, isPlayed [true,false,true,false] gives candidates [1,3].
                        if (isPlayed[i] == false)
                        {
                            objList.Add(i);
                        }
                    }
                    if (objList.Count != 0)
                    {

                        // A new Random is seeded from the clock on each call.
                        Random rdm = new Random();
                        int next_song_index = rdm.Next(0, objList.Count);

                        objPlaying = objList[next_song_index];
                        ret = songList[objPlaying];
                    }
                    else
                        ret = "allplayed";
                }


            }
            catch
            {
                MessageBox.Show("Playlist Error");
            }
            return ret;
        }

        public string getPrevFile()
        {
            string ret = null;

            try
            {
                if (shuffled == false)
                {
                    // At index 0 this moves to -1, the lookup throws, and null is returned through
                    // the catch.
                    objPlaying--;
                    ret = songList[objPlaying];
                }
                else
                {
                    // In shuffle mode this chooses a random unplayed song, exactly as getNextFile
                    // does.
                    List<int> objList = new List<int>();
                    //using isPlayed, song[i] played or not
                    for (int i = 0; i < isPlayed.Count; i++)
                    {
                        if (isPlayed[i] == false)
                        {
                            objList.Add(i);
                        }
                    }
                    if (objList.Count != 0)
                    {

                        Random rdm = new Random();
                        int next_song_index = rdm.Next(0, objList.Count);

                        objPlaying = objList[next_song_index];
                        ret = songList[objPlaying];
                    }
                    else
                        ret = "allplayed";

                }


            }
            catch
            {
                MessageBox.Show("Playlist Error");
            }
            return ret;
        }


        public string play(int param = 0)
        {
            int retVal;
            int tempVol = volume;
            if (boostSound.Checked == false)
                tempVol = (volume / 20) * 3;
            if (param == 1)
                retVal = APIHandler.playFile(file, tempVol, 1);
            else
                retVal = APIHandler.playFile(file, tempVol, 0);

            try
            {
                if (retVal == 0)
                {
                    fileStatus = status.playing;
                    // Marking the song played removes it from the shuffle candidates.
                    isPlayed[objPlaying] = true;
                    ret = "play";
                }
                else
                {

                    APIHandler.showError(retVal);
                    System.Windows.Forms.Application.Restart();
                }
            }
            catch
            {
                APIHandler.showError(retVal);
                System.Windows.Forms.Application.Restart();
            }

            return ret;
        }

        public string pause()
        {
            int retVal = APIHandler.pauseFile();

            try
            {
                if (retVal == 0)
                {
                    fileStatus = status.paused;
                    songName = getSongName(file);
                    ret = "pause";
                }
                else
                {
                    APIHandler.showError(retVal);
                    System.Windows.Forms.Application.Restart();
                }
            }
            catch
            {
                APIHandler.showError(retVal);
                System.Windows.Forms.Application.Restart();
            }
            return ret;
        }

        /// <summary>
        /// APIHandler.stopFile sends pause, so the status becomes stopped while the position stays
        /// where it was.
        /// </summary>
        public string stop()
        {
            int retVal = APIHandler.stopFile();
            try
            {
                if (retVal == 0)
                {
                    fileStatus = status.stopped;
                    songName = getSongName(file);
                    ret = "stop";
                }
                else
                {
                    APIHandler.showError(retVal);
                    System.Windows.Forms.Application.Restart();
                }
            }
            catch
            {
                APIHandler.showError(retVal);
                System.Windows.Forms.Application.Restart();
            }
            return ret;
        }

        /// <summary>
        /// Returns the ret left over from the previous action, because seek never sets its own tag.
        /// </summary>
        public string seek(uint value)
        {
            int retVal = APIHandler.seekFile(value);
            try
            {
                if (retVal != 0)
                {
                    APIHandler.showError(retVal);
                    System.Windows.Forms.Application.Restart();
                }
            }
            catch
            {
                APIHandler.showError(retVal);
                System.Windows.Forms.Application.Restart();
            }
            return ret;
        }

        public string reset()
        {
            // The branch is taken when shuffling, or when not at the last song in order; the else
            // branch handles the last song in order.
            if (shuffled || objPlaying + 1 != songList.Count)
            {
                // This first call only tests whether every song has played. In order mode it has
                // already advanced objPlaying, which is why the other branch steps back before
                // calling again.
                if (getNextFile() == "allplayed")
                {
                    _close();
                    open(file);
                    fileStatus = status.stopped; //status.stop is set without initialising the song, subsequent efecects on event call.
                    ret = "closeopenreset";
                }
                else
                {
                    // Undoing the advance makes the next getNextFile land on the same next song in
                    // order. In shuffle mode the call draws a fresh random unplayed index.
                    objPlaying--;
                    _close();
                    file = getNextFile();
                    open(file);
                    if (opened)
                    {
                        play();
                        if (fileStatus == status.playing) ret = "closeopenplayreset";
                    }
                }
            }
            else
            {
                _close();
                open(file);
                fileStatus = status.stopped; //status.stop is set without initialising the song, subsequent efecects on event call.
                ret = "closeopenreset";
            }

            return ret;
        }

        /// <summary>
        /// With no file open, only the flags change. ret then becomes "mute1" and, through the
        /// success path, "mute1mute2". With a file open, a successful mute gives "mute2".
        /// </summary>
        public string mute()
        {
            int retVal = 0;
            if (opened)
                retVal = APIHandler.muteFile();
            else
            {
                muted = true;
                volume = 0;
                ret = "mute1";
            }
            try
            {
                if (retVal == 0)
                {
                    muted = true;
                    if (ret == "mute1") ret = "mute1mute2";
                    else ret = "mute2";
                    volume = 0;
                }
                else
                {
                    APIHandler.showError(retVal);
                    System.Windows.Forms.Application.Restart();
                }
            }
            catch
            {
                APIHandler.showError(retVal);
                System.Windows.Forms.Application.Restart();
            }
            return ret;
        }

        public string unmute(int prevVol)
        {
            int retVal = 0;
            if (opened)
                retVal = APIHandler.unmuteFile(prevVol);
            else
            {
                muted = false;
                if (boostSound.Checked)
                {
                    volume = prevVol;
                }
                else
                {
                    // Reverses play's scaling: 75 * 20 / 3 = 500.
                    volume = (prevVol * 20 / 3);
                }
                ret = "unmute1";
            }
            try
            {
                if (retVal == 0)
                {
                    muted = false;
                    if (boostSound.Checked)
                    {
                        volume = prevVol;
                    }
                    else
                    {
                        volume = (prevVol * 20 / 3);
                    }

                    if (ret == "unmute1") ret = "unmute1unmute2";
                    else ret = "unmute2";
                }
                else
                {
                    APIHandler.showError(retVal);
                    System.Windows.Forms.Application.Restart();
                }
            }
            catch
            {
                APIHandler.showError(retVal);
                System.Windows.Forms.Application.Restart();
            }
            return ret;
        }

        public string changevol(int vol)
        {
            int retVal;
            if (vol >= 0 && vol <= 1000 && muted == false)
            {
                retVal = APIHandler.changeVolume(vol);
            }
            else if (vol >= 0 && vol <= 1000 && muted == true)
                retVal = APIHandler.unmuteFile(vol);
            else retVal = 277;
            // With boost off the stored volume is scaled up by 20/3, so vol 75 is stored as 500.
            try
            {
                if (retVal == 0)
                {
                    if (boostSound.Checked)
                    {
                        volume = vol;
                    }
                    else
                    {
                        volume = (vol * 20 / 3);
                    }
                    ret = "changevol";
                }
                else
                {
                    APIHandler.showError(retVal);
                    System.Windows.Forms.Application.Restart();
                }
            }
            catch
            {
                APIHandler.showError(retVal);
                System.Windows.Forms.Application.Restart();
            }
            return ret;
        }

        /// <summary>
        /// Stores the current position in ms in curtime, with the same failure handling as
        /// CalcLength.
        /// </summary>
        public string getPos()
        {

            String[] retVals = APIHandler.getCurPos();

            try
            {
                if (int.Parse(retVals[0]) == 0)
                {
                    curtime = int.Parse(retVals[1]);

                    ret = "getpos";
                }
                else
                {

                    APIHandler.showError(int.Parse(retVals[0]));
                    System.Windows.Forms.Application.Restart();

                }
            }
            catch
            {
                APIHandler.showError(int.Parse(retVals[0]));
                System.Windows.Forms.Application.Restart();
            }
            return ret;
        }

        /// <summary>
        /// Returns the file name without folder or extension. For C:\Music\song.mp3 the reversed
        /// text is "3pm.gnos\cisuM\:C". Copying starts at its first dot and stops at the backslash,
        /// giving ".gnos", which is trimmed to "gnos" and reversed to "song". "a.b.mp3" gives
        /// "a.b". A name with no dot gives an empty string.
        /// </summary>
        public string getSongName(string file)
        {
            string file_temp = file;
            char[] reverse_path;
            char[] temp2 = new char[file_temp.Length];

            string ret;
            int j = 0;
            int k = 0;
            int length;
            bool name_start = false;

            length = file_temp.Length;

            file_temp = converter.ReverseString(file_temp, length);
            reverse_path = file_temp.ToCharArray();

            k = 0;
            for (j = 0; j < length; j++)
            {
                if (reverse_path[j] == '\\') break;
                if (reverse_path[j] == '.')
                {
                    name_start = true;
                    if (!name_start) j++;
                }
                if (name_start)
                {
                    temp2[k] = reverse_path[j];
                    k++;
                }
            }

            ret = new string(temp2);

            ret = converter.stringEditor(ret).TrimStart('.');
            ret = converter.ReverseString(ret);
            return ret;
        }


        /// <summary>
        /// Blocks the calling thread for ms milliseconds.
        /// </summary>
        public void pauseEx(int ms)
        {
            Thread.Sleep(ms);
        }

        public void savePlaylist(string path)
        {
            try
            {
                // Copies songList into converter's static list, because saveFile writes that list
                // out one path per line. Any failure only shows a message box.
                converter.filelist = new List<string>(songList);
                converter.saveFile(path);
            }
            catch
            {
                MessageBox.Show("Unable To Create Playlists", "File Not Created!", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
