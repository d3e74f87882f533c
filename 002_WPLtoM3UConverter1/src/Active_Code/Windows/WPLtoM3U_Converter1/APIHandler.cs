/*
 * Wraps the Windows MCI string interface from winmm.dll so the player can open, play, pause, seek,
 * mute and query one audio file at a time. Every command names the single alias MediaFile, so
 * openFile must succeed before the other calls act on anything. closeFile must release that alias
 * before another file is opened. Each method returns the raw MCI result code, where 0 means
 * success, and showError turns a non-zero code into a message box holding the MCI error text. The
 * two status queries return their code and value as strings instead of throwing on a failed query.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace CSMP_Library
{
    public class APIHandler
    {
        /// <summary>
        /// Holds the text of the most recent MCI command. Each method overwrites it just before
        /// sending, so it carries nothing from one call to the next.
        /// </summary>
        private static string command = null;

        /// <summary>
        /// Returns 0 on success and writes any text reply into buffer, up to bufferSize characters.
        /// Callers pass null and 0 when they need no reply.
        /// </summary>
        [DllImport("winmm.dll")]
        public static extern int mciSendString(string command, StringBuilder buffer, int bufferSize, IntPtr hwndCallback);

        [DllImport("winmm.dll")]
        public static extern int mciGetErrorString(int errCode, StringBuilder buffer, int buflen);


        /// <summary>
        /// lParam is marshalled as an ANSI string pointer.
        /// </summary>
        [DllImport("user32")]
        public static extern IntPtr SendMessage(IntPtr hWnd, int Msg,
           IntPtr wParam, [MarshalAs(UnmanagedType.LPStr)] string lParam);

        [DllImport("user32")]
        public static extern int RegisterWindowMessage(string message);
        /// <summary>
        /// Registered once, when the class is initialised. Any process registering the same string
        /// gets the same message id, so two processes can use it to signal each other.
        /// </summary>
        public static readonly int WM_SHOWME = RegisterWindowMessage("WM_SHOWME");

        /// <summary>
        /// The file argument is not part of the command; this plays whatever is open under the
        /// alias. param 1 rewinds first. The volume is applied after play, and the returned code is
        /// the one from changeVolume, which replaces the play result.
        /// </summary>
        public static int playFile(string file, int volume, int param = 0)
        {
            if (param == 1)
            {
                command = "seek MediaFile to start";
                mciSendString(command, null, 0, IntPtr.Zero);
            }

            command = "play MediaFile";
            int retVal = mciSendString(command, null, 0, IntPtr.Zero);

            retVal = changeVolume(volume);

            return retVal;
        }

        public static int pauseFile()
        {
            command = "pause MediaFile";
            int retVal = mciSendString(command, null, 0, IntPtr.Zero);
            return retVal;
        }

        public static int stopFile()
        {
            // Sends the same pause command as pauseFile, so the position stays where it was.
            command = "pause MediaFile";
            int retVal = mciSendString(command, null, 0, IntPtr.Zero);
            return retVal;
        }

        public static int closeFile()
        {
            command = "close MediaFile";
            int retVal = mciSendString(command, null, 0, IntPtr.Zero);
            return retVal;
        }

        /// <summary>
        /// The value is in milliseconds, because openFile sets the time format to milliseconds.
        /// </summary>
        public static int seekFile(uint value)
        {
            command = "seek MediaFile to " + value;
            int retVal = mciSendString(command, null, 0, IntPtr.Zero);
            return retVal;
        }

        public static int muteFile()
        {
            command = "setaudio MediaFile off";
            int retVal = mciSendString(command, null, 0, IntPtr.Zero);
            return retVal;
        }

        /// <summary>
        /// Turns audio back on, then reapplies prevVolume. The returned code is the one from the
        /// volume command.
        /// </summary>
        public static int unmuteFile(int prevVolume)
        {
            command = "setaudio MediaFile on";
            int retVal = mciSendString(command, null, 0, IntPtr.Zero);
            retVal = changeVolume(prevVolume);
            return retVal;
        }

        /// <summary>
        /// Returns three codes, in order: open, time format and seek-exactly. Callers check only
        /// index 0. The quotes around the path let it contain spaces.
        /// </summary>
        public static int[] openFile(string file)
        {
            int[] retVals = new int[3];
            command = "open \"" + file + "\" alias MediaFile";
            retVals[0] = mciSendString(command, null, 0, IntPtr.Zero);

            command = "set MediaFile time format milliseconds";
            retVals[1] = mciSendString(command, null, 0, IntPtr.Zero);

            command = "set MediaFile seek exactly on";
            retVals[2] = mciSendString(command, null, 0, IntPtr.Zero);

            return retVals;
        }

        /// <summary>
        /// vol goes into the command unchanged. In player, changevol only passes values from 0 to
        /// 1000.
        /// </summary>
        public static int changeVolume(int vol)
        {
            command = "setaudio MediaFile volume to " + vol;
            int retVal = mciSendString(command, null, 0, IntPtr.Zero);
            return retVal;
        }

        /// <summary>
        /// Returns {result code, length in ms} as strings. Length stays "0" when the query fails.
        /// Convert.ToUInt64 throws if the reply is not numeric.
        /// </summary>
        public static String[] calcLen()
        {
            String[] returnArr = new String[2];
            int retVal;//0 if success
            UInt64 length = 0;
            StringBuilder statusText = new StringBuilder(128);

            command = "status MediaFile length";
            retVal = mciSendString(command, statusText, statusText.Capacity, IntPtr.Zero);

            returnArr[0] = retVal.ToString();
            if (retVal == 0)
                length = Convert.ToUInt64(statusText.ToString());
            returnArr[1] = length.ToString();
            return returnArr;
        }

        /// <summary>
        /// Same pattern as calcLen, but returns the current position in ms.
        /// </summary>
        public static String[] getCurPos()
        {
            String[] returnArr = new String[2];
            int retVal;//0 if success
            UInt64 position = 0;
            StringBuilder statusText = new StringBuilder(128);

            command = "status MediaFile position";
            retVal = mciSendString(command, statusText, statusText.Capacity, IntPtr.Zero);

            returnArr[0] = retVal.ToString();
            if (retVal == 0)
                position = Convert.ToUInt64(statusText.ToString());
            returnArr[1] = position.ToString();
            return returnArr;
        }

        /// <summary>
        /// MCI writes the error text for the code into a buffer of 256 characters.
        /// </summary>
        public static void showError(int errorCode)
        {
            String stringError;
            StringBuilder errorMessage = new StringBuilder(256);
            mciGetErrorString(errorCode, errorMessage, errorMessage.Capacity);
            stringError = errorMessage.ToString();
            MessageBox.Show("Error Code: " + errorCode + "\n" + stringError, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
