/*
 * Converts between tag data and display forms for a WPF tag editor. Artist arrays round-trip
 * through semicolon-joined text via AsText and AsTextArray. An MPEG file's audio properties become
 * a readable summary, with durations formatted by AsTimeText. Embedded picture bytes pass through
 * GDI+ into a WPF BitmapSource via ToImage and AsBitmapSource, and MimeType picks an image MIME
 * type from a file extension.
 */
using System;
using System.Linq;
using System.Windows;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Mp3TagEditor
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
    }

    public static class Helpers
    {
        /// <summary>
        /// String 배열을 ;(세미콜론)을 구분자로한 텍스트로 변환한다.
        /// </summary>      
        public static string AsText(this string[] artists)
        {
            // A null array yields null and an empty array yields an empty string. For ["A","B"]
            // the loop writes "A", ";", "B", giving "A;B"; no separator follows the last item.
            if( artists == null ) return null;
            var builder = new StringBuilder();
            var size = artists.Count();
            for (int index = 0; index < size; index++)
            {
                builder.Append(artists[index]);
                if( index != size - 1 ) builder.Append( ";" );                
            }            
            return builder.ToString();
        }

        private static string[] sep = new[] { ";" };

        /// <summary>
        /// ';'을 구분자로 텍스트를 String 배열로 변환한다.
        /// </summary>
        public static string[] AsTextArray(this string text)
        {            
            if( string.IsNullOrEmpty(text)) return null;
            // Empty pieces are dropped, so "A;;B;" gives ["A","B"]. Null or empty input returns
            // null rather than an empty array, matching AsText's null handling.
            return text.Split(sep, StringSplitOptions.RemoveEmptyEntries);

        }

        /// <summary>
        /// 파일 정보를 텍스트로 반환한다.
        /// </summary>
        public static string AsFormatText(this TagLib.File file)
        {
            StringBuilder builder = new StringBuilder();
            foreach (TagLib.ICodec iCodec in file.Properties.Codecs)
            {                                
                // The cast assumes each codec is an MPEG audio header; any other codec type throws
                // InvalidCastException. Each codec appends its own block with no separator between
                // blocks.
                var header = (TagLib.Mpeg.AudioHeader)iCodec;
                builder.Append( string.Format( "Length: {0}", AsTimeText( header.Duration) ));         
                builder.Append( string.Format( "\n{0}", header.Description ) );         
                builder.Append( string.Format( "\n{0} kbps,{1} frames, \n{2} Hz, {3}," ,header.AudioBitrate, header.AudioFrameLength, header.AudioSampleRate, header.ChannelMode ) );                
                builder.Append( string.Format( "\nCopyrighted: {0}",header.IsCopyrighted? "Yes" : "No"));               
                builder.Append( string.Format( ", Original: {0}",header.IsOriginal? "Yes" : "No") );               
                builder.Append( string.Format( ", Protected: {0}", header.IsProtected? "Yes" : "No") );                                       
                builder.Append( string.Format( ", Padded: {0}", header.IsPadded? "Yes" : "No") );                                                                               
            }

            return builder.ToString();
            
        }

        private static string AsTimeText(this TimeSpan duration)
        {
            StringBuilder builder = new StringBuilder();
            // Only nonzero parts appear, so 1:02:00 gives "1 hour 2 min " and anything under one
            // second gives an empty string. Days and milliseconds are never shown.
            if ( duration.Hours > 0 )
            {
                builder.Append( string.Format( "{0} hour ", duration.Hours ) );
            }

            if (duration.Minutes > 0)
            {
                builder.Append(string.Format("{0} min ", duration.Minutes));
            }

            if (duration.Seconds > 0)
            {
                builder.Append(string.Format("{0} sec", duration.Seconds));
            }            

            return builder.ToString();
        }

        /// <summary>
        /// Picture 정보를 BitmapSourceImage로 변환해 준다.
        /// </summary>
        public static BitmapSource ToImage( this TagLib.IPicture ipic)
        {
            using( var stream = new MemoryStream( ipic.Data.Data ) )
            {
                Image image = Image.FromStream( stream );
                // The Bitmap is converted while the stream is still open, since a GDI+ image may
                // read from its stream after FromStream returns.
                return AsBitmapSource( (Bitmap) image);
            }        
        }

        [System.Runtime.InteropServices.DllImport("gdi32")]
        private static extern int DeleteObject(IntPtr o);

        /// <summary>
        /// Convert Bitmap To WPF BitmapSource
        /// </summary>
        public static BitmapSource AsBitmapSource( this System.Drawing.Bitmap source)
        {
            // GetHbitmap allocates a GDI handle owned by the caller. The finally block frees it
            // through DeleteObject even when conversion throws.
            IntPtr ip = source.GetHbitmap();
            BitmapSource bitmapSource = null;
            try
            {
                bitmapSource = Imaging.CreateBitmapSourceFromHBitmap(ip, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            }
            finally
            {
                DeleteObject(ip);
            }

            return bitmapSource;
        }

        /// <summary>
        /// 파일에의한 MimeType정보
        /// </summary>
        public static string MimeType( this string file )
        {
            // Matching is case-sensitive and includes the dot, so ".PNG" or ".jpg" falls through
            // to the default.
            switch (Path.GetExtension(file))
            {
                case ".bmp": return "image/bmp";
                case ".png": return "image/png";
                case ".gif": return "image/gif";
                case ".jpeg": return "image/jpeg";
                default: return "image/jpg";
            }
        }

    }
}
