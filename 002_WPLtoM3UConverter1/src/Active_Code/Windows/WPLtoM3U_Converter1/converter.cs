/*
 * Reads playlist files into lists of media paths and writes a list back out one path per line,
 * which is how a WPL playlist is saved as M3U. For WPL, openFile streams the file into
 * processFile. processFile passes each line containing "<media src" to playlistFilelist, which
 * takes the text between the first pair of double quotes, cleans it with stringEditor and appends
 * it to the static filelist. For M3U, processM3U cleans and keeps every line. Callers must set the
 * static filelist and fileCounter before openFile, and fill filelist before saveFile, because
 * writeFile writes out that shared list.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;

namespace WPLtoM3U_Converter1
{
    public class converter
    {
        /// <summary>
        /// Set by playlistFiles, from the third quoted value of a line.
        /// </summary>
        public int noOfFiles;  //storing no of songs in playlist
        public int noOfLines; //to store no of rows : temporary
        /// <summary>
        /// Set by playlistRuntime, in minutes.
        /// </summary>
        public int duration;  //storing duration of playlist
        public string[] fileNameList; //file name list

        //for storing file path :
        public static List<string> filelist;
        /// <summary>
        /// Counts the media lines added by playlistFilelist. Callers reset it to 0 before each
        /// load.
        /// </summary>
        public static int fileCounter;

        /// <summary>
        /// Reverses the first tempNameLength characters in place and returns the same array. Later
        /// characters are left as they are: "abcde" with 3 gives "cbade".
        /// </summary>
        public static char[] ReverseString(char[] tempLine, int tempNameLength)
        {
            char ch;
            for (int i = 0, j = tempNameLength - 1; i < tempNameLength / 2; i++, j--)
            {
                ch = tempLine[j];
                tempLine[j] = tempLine[i];
                tempLine[i] = ch;
            }
            return tempLine;
        }

        /// <summary>
        /// Same partial reversal, done on a copy of the string. tempNameLength must not exceed the
        /// string length.
        /// </summary>
        public static string ReverseString(string tempString, int tempNameLength)
        {
            char ch;
            char[] tempLine = tempString.ToCharArray();
            for (int i = 0, j = tempNameLength - 1; i < tempNameLength / 2; i++, j--)
            {
                ch = tempLine[j];
                tempLine[j] = tempLine[i];
                tempLine[i] = ch;
            }
            tempString = new string(tempLine);
            return tempString;
        }

        /// <summary>
        /// Reverses the whole string, for example "gnos" to "song".
        /// </summary>
        public static string ReverseString(string tempString)
        {
            int tempNameLength = tempString.Length;
            char ch;
            char[] tempLine = tempString.ToCharArray();
            for (int i = 0, j = tempNameLength - 1; i < tempNameLength / 2; i++, j--)
            {
                ch = tempLine[j];
                tempLine[j] = tempLine[i];
                tempLine[i] = ch;
            }
            tempString = new string(tempLine);
            return tempString;
        }

        /// <summary>
        /// Strips NUL padding from both ends and trailing dots. NULs are trimmed before dots so
        /// that a padded "name.\0\0" loses both. HTML entities are decoded only when an '&amp;' is
        /// present, for example "Rock &amp;amp; Roll.mp3" becomes "Rock &amp; Roll.mp3".
        /// </summary>
        public static string stringEditor(string FilePath)
        {
            FilePath = FilePath.TrimEnd('\0');
            FilePath = FilePath.TrimEnd('.');
            FilePath = FilePath.TrimStart('\0');
            if (FilePath.Contains("&"))
            {
                FilePath = System.Net.WebUtility.HtmlDecode(FilePath);
            }
            return FilePath;
        }

        /// <summary>
        /// Collects the characters between the third and fourth double quote. For content="7200"
        /// that is 7200, and 7200 / 3600 * 60 = 120 minutes. The value must fit in the 10-character
        /// buffer.
        /// </summary>
        private void playlistRuntime(String tempLineStore, int tmpStringLength)
        {

            int count = 0, j = 0;
            char[] tempChar = tempLineStore.ToCharArray();
            char[] tempString = new char[10];
            for (int i = 0; i < tmpStringLength; i++)
            {
                //count " :: 3 is to store length
                if (tempChar[i] == '\"') count++;
                if (count == 3 && tempChar[i] != '\"')
                {
                    tempString[j] = tempChar[i];
                    j++;
                }
            }
            string tmpchar = new String(tempString);
            decimal dur = Decimal.Parse(tmpchar) / 3600 * 60;
            duration = (int)dur;
        }

        /// <summary>
        /// Same extraction as playlistRuntime, parsed as an int into noOfFiles.
        /// </summary>
        private void playlistFiles(String tempLineStore, int tmpStringLength)
        {
            int count = 0, j = 0;
            char[] tempChar = tempLineStore.ToCharArray();
            char[] tempString = new char[10];
            for (int i = 0; i < tmpStringLength; i++)
            {
                //count " :: 3 is to store length
                if (tempChar[i] == '\"') count++;
                if (count == 3 && tempChar[i] != '\"')
                {
                    tempString[j] = tempChar[i];
                    j++;
                }
            }
            string tmpchar = new String(tempString);
            noOfFiles = int.Parse(tmpchar);

        }
        /// <summary>
        /// count is 1 only between the first and second quote, so `&lt;media
        /// src="C:\Music\a.mp3"/&gt;` yields C:\Music\a.mp3. The buffer has the length of the whole
        /// line, so stringEditor is needed to strip the unused NUL tail.
        /// </summary>
        private static void playlistFilelist(String tempLineStore, int tmpStringLength)
        {

            int count = 0, j = 0;
            char[] tempChar = tempLineStore.ToCharArray();
            char[] tempString = new char[tmpStringLength];
            string tmpchar;
            for (int i = 0; i < tmpStringLength; i++)
            {
                //1st '\"' to  2nd '\"'
                if (tempChar[i] == '\"') count++;
                if (count == 1 && tempChar[i] != '\"')
                {
                    tempString[j] = tempChar[i];
                    j++;
                }
            }
            tmpchar = new String(tempString);
            tmpchar = stringEditor(tmpchar);

            filelist.Add(tmpchar);

            fileCounter++;
        }

        /// <summary>
        /// Lines without "&lt;media src" are skipped. When the static filelist is set, that same
        /// list object is returned, not a copy.
        /// </summary>
        private static List<string> processFile(StreamReader reader)
        {

            List<String> filelist_local = new List<string>();

            while (!reader.EndOfStream)
            {
                string tempLine = reader.ReadLine();

                int tempNameLength = tempLine.Length;

                if (tempLine.Contains("<media src"))
                {
                    playlistFilelist(tempLine, tempNameLength);
                }
            }
            if (filelist != null)
                filelist_local = filelist;
            return filelist_local;
        }

        /// <summary>
        /// Writes the static filelist, not a list passed in.
        /// </summary>
        public static void writeFile(StreamWriter writer)
        {
            foreach (String songString in filelist)
            {
                writer.WriteLine(songString);
            }
        }

        /// <summary>
        /// The using block disposes the reader once processFile has read to the end.
        /// </summary>
        public static List<string> openFile(string Playlist)
        {
            List<string> files;
            using (StreamReader sr = new System.IO.StreamReader(Playlist))
            {
                files = processFile(sr);
            }

            return files;
        }

        public static List<string> openM3U(string Playlist)
        {
            List<string> files;
            using (StreamReader sr = new System.IO.StreamReader(Playlist))
            {
                files = processM3U(sr);
            }

            return files;
        }

        /// <summary>
        /// Every line is kept after cleaning, including blank lines and any header or comment
        /// lines.
        /// </summary>
        public static List<string> processM3U(StreamReader reader)
        {

            List<String> filelist_local = new List<string>();

            while (!reader.EndOfStream)
            {
                string tempLine = reader.ReadLine();
                tempLine = stringEditor(tempLine);
                filelist_local.Add(tempLine);

            }
            return filelist_local;
        }

        /// <summary>
        /// Creates the file at m3uPlaylist, or overwrites it, and disposes the writer once every
        /// path is written.
        /// </summary>
        public static void saveFile(string m3uPlaylist)
        {
            using (StreamWriter sw = new System.IO.StreamWriter(m3uPlaylist))
            {
                writeFile(sw);
            }
        }
    }
}
