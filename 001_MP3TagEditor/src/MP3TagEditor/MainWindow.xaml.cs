/*
 * Loads one MP3 file's tags into a WPF form, lets the user edit them and their cover pictures, and
 * writes them back. ReadFile fills three groups of boxes: the combined "basic info" view (the _BI
 * boxes), the ID3v1 boxes and the ID3v2 boxes, plus a list of pictures. The Isstarted flag links
 * loading, editing and saving: ReadFile sets it last, the first edit in a basic-info box clears
 * it, and btnsave_Click writes the basic-info boxes only when it is clear. Cover handlers keep
 * each picture frame in its ListBoxItem's Tag, and saving collects those frames. Reset returns the
 * form to its empty state, and every failed load goes through it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Forms;
using System.IO;
using System.Drawing;

using TagLib;
using TagLib.Id3v2;
using TagLib.Mpeg;


namespace Mp3TagEditor
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Path of the loaded file; Reset sets it to null, and btnsave_Click refuses to save while
        /// it is null or empty.
        /// </summary>
        private string filepath = null;
        /// <summary>
        /// True from the end of ReadFile until the first edit in a basic-info box or the next
        /// Reset; while true, btnsave_Click leaves the combined tag alone and writes only the
        /// per-version boxes.
        /// </summary>
        private bool Isstarted = false;
        /// <summary>
        /// When it names an existing folder, the open and save dialogs start there.
        /// </summary>
        private string initialdirectory = null;
        /// <summary>
        /// Set by each cover edit and cleared by Reset.
        /// </summary>
        private bool Isalbumartmodified = false;
        /// <summary>
        /// Picture frame held by the cover Copy button for later pasting; Reset does not clear it,
        /// so a copied cover can be pasted into the next file that is loaded.
        /// </summary>
        private TagLib.Id3v2.AttachmentFrame copypic = null;

        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Disables the cover buttons until a picture is selected, then hooks the basic-info boxes
        /// to _BITextChanged; _BIGenre is not among them, so a genre edit alone does not clear
        /// Isstarted.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            EnableDisableCoverEditButtons();
            this._BItitle.TextChanged += new TextChangedEventHandler(_BITextChanged);
            this._BIalbum.TextChanged += new TextChangedEventHandler(_BITextChanged);
            this._BIalbumartist.TextChanged += new TextChangedEventHandler(_BITextChanged);
            this._BIbpm.TextChanged += new TextChangedEventHandler(_BITextChanged);
            this._BIcomment.TextChanged += new TextChangedEventHandler(_BITextChanged);
            this._BIcomposer.TextChanged += new TextChangedEventHandler(_BITextChanged);
            this._BIdisc.TextChanged += new TextChangedEventHandler(_BITextChanged);
            this._BIotherartists.TextChanged += new TextChangedEventHandler(_BITextChanged);
            this._BIpublisher.TextChanged += new TextChangedEventHandler(_BITextChanged);
            this._BItrack.TextChanged += new TextChangedEventHandler(_BITextChanged);
            this._BIyear.TextChanged += new TextChangedEventHandler(_BITextChanged);
           
        }

        /// <summary>
        /// Runs on every keystroke but acts once per load: the first change after ReadFile ticks
        /// both tag-version boxes and clears Isstarted, which makes btnsave_Click write the
        /// basic-info boxes; ReadFile and Reset change the boxes while the flag is false, so
        /// loading does not trigger it.
        /// </summary>
        private void _BITextChanged(object sender, TextChangedEventArgs e)
        {
            if (Isstarted)
            {
                if (!this._v1included.IsChecked.Value)
                    this._v1included.IsChecked = true;
                if (!this._v2included.IsChecked.Value)
                    this._v2included.IsChecked = true;
                Isstarted = false;
            }
        }

        /// <summary>
        /// Clears the form, then opens the file with TagLib and copies the combined tag, the ID3v1
        /// tag and the ID3v2 tag into their boxes; exceptions are left to the caller, which resets
        /// the form and shows the message.
        /// </summary>
        private void ReadFile(String file)
        {
            // Reset must run first: it clears Isstarted and both include boxes before the boxes
            // are refilled, so the checkbox logic below sees only what is on disk.
            Reset();
            this.filepath = file;
            this._fileInput.Content = file;
            using (TagLib.File f = TagLib.File.Create(file))
            {
                TagLib.Tag t = f.Tag;
                // A numeric field of 0 means the tag has no value, so the box is left empty rather
                // than showing "0"; the same applies to disc, BPM and year.
                this._BItrack.Text = (t.Track == 0) ? null : t.Track.ToString();
                this._BIdisc.Text = (t.Disc == 0) ? null : t.Disc.ToString();
                this._BIbpm.Text = (t.BeatsPerMinute == 0) ? null : t.BeatsPerMinute.ToString();
                this._BItitle.Text = t.Title;
                this._BIalbum.Text = t.Album;
                this._BIalbumartist.Text = Helpers.AsText(t.AlbumArtists);
                this._BIotherartists.Text = Helpers.AsText(t.Artists);
                this._BIyear.Text = (t.Year == 0) ? null : t.Year.ToString();
                string genrefield = Helpers.AsText(t.Genres);
                this._BIGenre.Text = (string.IsNullOrEmpty(genrefield)) ? null : genrefield;
                this._BIcomment.Text = t.Comment;
                this._BIcomposer.Text = Helpers.AsText(t.Composers);
                string trackgain = t.ReplayGainTrackGain.ToString();
                string albumgain = t.ReplayGainAlbumGain.ToString();
                // An absent ReplayGain value prints as "NaN", and 0 is treated the same; for
                // example a gain of -6.5 is shown as "-6.5", while NaN or 0 is shown as "not
                // present".
                trackgain = (trackgain == "NaN" || trackgain == "0") ? "not present" : trackgain;
                albumgain = (albumgain == "NaN" || albumgain == "0") ? "not present" : albumgain;
                this._BIgainInfo.Text = string.Format("Track Gain: {0}\nAlbum Gain: {1}", trackgain, albumgain);
                this._BIformatInfo.Text = Helpers.AsFormatText(f);
                // The include boxes reflect which ID3 versions exist on disk, not the tags TagLib
                // would create; both stay unticked for a file that has neither.
                if ((f.TagTypesOnDisk & TagLib.TagTypes.Id3v1) == TagLib.TagTypes.Id3v1)
                {
                    this._v1included.IsChecked = true;
                }
                if ((f.TagTypesOnDisk & TagLib.TagTypes.Id3v2) == TagLib.TagTypes.Id3v2)
                {
                    this._v2included.IsChecked = true;
                }

                // Filled only when an ID3v1 tag is on disk, because the box was ticked just above
                // only in that case.
                if (this._v1included.IsChecked.Value)
                {
                    TagLib.Tag t1 = f.GetTag(TagTypes.Id3v1);
                    this._v1title.Text = t1.Title;
                    this._v1year.Text = (t1.Year == 0) ? null : t1.Year.ToString();
                    this._v1album.Text = t1.Album;
                    this._v1artist.Text = Helpers.AsText(t1.Artists);
                    this._v1comment.Text = t1.Comment;
                    this._v1genre.Text = Helpers.AsText(t1.Genres);
                    this._v1track.Text = (t1.Track == 0) ? null : t1.Track.ToString();
                }

                if (this._v2included.IsChecked.Value)
                {
                    TagLib.Tag t2 = f.GetTag(TagTypes.Id3v2);
                    // The basic-info publisher box is filled from the ID3v2 tag, so it stays empty
                    // for a file without one.
                    this._BIpublisher.Text = t2.Publisher;
                    this._v2album.Text = t2.Album;
                    this._v2albumartist.Text = Helpers.AsText(t2.AlbumArtists);
                    this._v2artist.Text = Helpers.AsText(t2.Artists);
                    this._v2bpm.Text = (t2.BeatsPerMinute == 0) ? null : t2.BeatsPerMinute.ToString();
                    this._v2comment.Text = t2.Comment;
                    this._v2composer.Text = Helpers.AsText(t2.Composers);
                    this._v2copyright.Text = t2.Copyright;
                    this._v2disc.Text = (t2.Disc == 0) ? null : t2.Disc.ToString();
                    // TENC and TOPE are read as raw ID3v2 text frames, which needs the tag cast to
                    // the ID3v2 Tag type.
                    this._v2encoded.Text = ((TagLib.Id3v2.Tag)t2).GetTextAsString("TENC");
                    this._v2genre.Text = Helpers.AsText(t2.Genres);
                    this._v2orgartist.Text = ((TagLib.Id3v2.Tag)t2).GetTextAsString("TOPE");
                    this._v2publisher.Text = t2.Publisher;
                    this._v2title.Text = t2.Title;
                    this._v2track.Text = (t2.Track == 0) ? null : t2.Track.ToString();
                    string trackgain2 = t2.ReplayGainTrackGain.ToString();
                    string albumgain2 = t2.ReplayGainAlbumGain.ToString();
                    // Unlike the basic-info summary, these boxes stay empty for an absent gain, so
                    // that saving writes nothing for them.
                    trackgain2 = (trackgain2 == "NaN" || trackgain2 == "0") ? null : trackgain2;
                    albumgain2 = (albumgain2 == "NaN" || albumgain2 == "0") ? null : albumgain2;
                    this._v2albumgain.Text = albumgain2;
                    this._v2trackgain.Text = trackgain2;
                    this._v2year.Text = (t2.Year == 0) ? null : t2.Year.ToString();

                }


                // Each picture becomes a list entry labelled with its description and holding the
                // picture object in Tag; the cover handlers and btnsave_Click read it back from
                // there.
                IPicture[] pictures = t.Pictures;
                foreach (IPicture pic in pictures)
                {
                    this._Acovers.Items.Add(new ListBoxItem() { Content = pic.Description, Tag = pic });
                }
                // Selecting the first entry raises _Acovers_SelectionChanged, which shows that
                // picture; any exception from this step is swallowed.
                try
                {
                    this._Acovers.SelectedIndex = 0;
                }
                catch (Exception) { }

            }
            // Set only after every box is filled, so the loading itself never triggers
            // _BITextChanged.
            Isstarted = true;
            // With no argument the cover edit buttons are disabled; the next selection change in
            // the cover list enables them again.
            EnableDisableCoverEditButtons();
        }

        /// <summary>
        /// Handles files dropped from the shell: directories are skipped, and the first
        /// non-directory entry ends the loop, either loaded if its extension is .mp3 in any letter
        /// case or clearing the form if not.
        /// </summary>
        private void _fileInput_Drop(object sender, System.Windows.DragEventArgs e)
        {
            // Returns null when the drop carries no file list, for example dragged text.
            string[] droppedFileList = (string[])e.Data.GetData(System.Windows.DataFormats.FileDrop, false);
            if (droppedFileList == null)
                return;
            foreach (var item in droppedFileList)
            {
                FileAttributes fa = System.IO.File.GetAttributes(item);
                if ((fa & FileAttributes.Directory) != FileAttributes.Directory)
                {
                    if (string.Equals(System.IO.Path.GetExtension(item), ".mp3", StringComparison.OrdinalIgnoreCase))
                    {
                        try
                        {
                            // A file TagLib cannot read leaves the form reset, with a warning
                            // sound and the exception message.
                            ReadFile(item);
                        }
                        catch (Exception ex)
                        {
                            Reset();
                            System.Media.SystemSounds.Exclamation.Play();
                            System.Windows.MessageBox.Show(ex.Message.ToString());
                        }
                        return;
                    }
                    else
                    {
                        Reset();
                        return;
                    }
                }

            }


        }

        /// <summary>
        /// Puts the form back to its empty state: the prompt text, no path, Isstarted false, both
        /// include boxes unticked, every text box cleared, the cover description back to "cover"
        /// and the picture list and preview empty.
        /// </summary>
        private void Reset()
        {
            // Shown in the file button when no file is loaded.
            this._fileInput.Content = "You can drag mp3 files from the windows explorer";
            this.filepath = null;
            this.Isstarted = false;
            this.Isalbumartmodified = false;
            this._BIalbum.Text = null;
            this._BIalbumartist.Text = null;
            this._BIbpm.Text = null;
            this._BIcomment.Text = null;
            this._BIcomposer.Text = null;
            this._BIdisc.Text = null;
            this._BIformatInfo.Text = null;
            this._BIgainInfo.Text = null;
            this._BIGenre.Text = null;
            this._BIotherartists.Text = null;
            this._BIpublisher.Text = null;
            this._BItitle.Text = null;
            this._BItrack.Text = null;
            this._BIyear.Text = null;
            this._v1album.Text = null;
            this._v1artist.Text = null;
            this._v1comment.Text = null;
            this._v1genre.Text = null;
            this._v1included.IsChecked = false;
            this._v1title.Text = null;
            this._v1track.Text = null;
            this._v1year.Text = null;
            this._v2album.Text = null;
            this._v2albumartist.Text = null;
            this._v2albumgain.Text = null;
            this._v2artist.Text = null;
            this._v2bpm.Text = null;
            this._v2comment.Text = null;
            this._v2composer.Text = null;
            this._v2copyright.Text = null;
            this._v2disc.Text = null;
            this._v2encoded.Text = null;
            this._v2genre.Text = null;
            this._v2included.IsChecked = false;
            this._v2orgartist.Text = null;
            this._v2publisher.Text = null;
            this._v2title.Text = null;
            this._v2track.Text = null;
            this._v2trackgain.Text = null;
            this._v2year.Text = null;
            this._Adesc.Text = "cover";
            this._Acovers.Items.Clear();
            this._Apicture.Source = null;
        }

        private void _btncancel_Click(object sender, RoutedEventArgs e)
        {
            Reset();
        }

        /// <summary>
        /// Opens an MP3 with a file dialog, handling failures the same way as a drop.
        /// </summary>
        private void _fileInput_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog open = new OpenFileDialog();
            open.Filter = "Mp3 files(*.mp3)|*.mp3";
            if (!string.IsNullOrEmpty(initialdirectory) && Directory.Exists(initialdirectory))
                open.InitialDirectory = initialdirectory;
            if (open.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string file = open.FileName;
                try
                {
                    ReadFile(file);
                }
                catch (Exception ex)
                {
                    Reset();
                    System.Media.SystemSounds.Exclamation.Play();
                    System.Windows.MessageBox.Show(ex.Message.ToString());
                }
            }
        }

        /// <summary>
        /// Rejects typed input whose last character is not a digit; for example "7" is accepted and
        /// "a" is marked handled so it never reaches the box.
        /// </summary>
        private void _BIyear_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {

            if (!Char.IsDigit(e.Text, e.Text.Length - 1))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Keeps the preview, the description box and the cover buttons in step with the selected
        /// picture; with no selection the buttons are disabled and the preview keeps its last
        /// image.
        /// </summary>
        private void _Acovers_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this._Acovers.SelectedItem != null)
            {
                ListBoxItem item = (ListBoxItem)this._Acovers.SelectedItem;
                IPicture pic = (IPicture)item.Tag;
                this._Apicture.Source = Helpers.ToImage(pic);
                EnableDisableCoverEditButtons(true);
                // Setting the description text raises _Adesc_TextChanged, which writes the same
                // text back to the selected frame.
                this._Adesc.Text = pic.Description;
            }
            else
            {
                EnableDisableCoverEditButtons(false);
            }
        }

        /// <summary>
        /// Copies only the seven fields that both tag versions have, then ticks the ID3v1 box so
        /// btnsave_Click writes the copied values.
        /// </summary>
        private void _v2btncopytov1_Click(object sender, RoutedEventArgs e)
        {

            this._v1album.Text = this._v2album.Text;
            this._v1artist.Text = this._v2artist.Text;
            this._v1comment.Text = this._v2comment.Text;
            this._v1genre.Text = this._v2genre.Text;
            this._v1title.Text = this._v2title.Text;
            this._v1track.Text = this._v2track.Text;
            this._v1year.Text = this._v2year.Text;
            if (!this._v1included.IsChecked.Value)
                this._v1included.IsChecked = true;
        }

        /// <summary>
        /// Same copy in the other direction; the ID3v2-only fields keep their values.
        /// </summary>
        private void _v1btncopytov2_Click(object sender, RoutedEventArgs e)
        {
            this._v2album.Text = this._v1album.Text;
            this._v2artist.Text = this._v1artist.Text;
            this._v2comment.Text = this._v1comment.Text;
            this._v2genre.Text = this._v1genre.Text;
            this._v2title.Text = this._v1title.Text;
            this._v2track.Text = this._v1track.Text;
            this._v2year.Text = this._v1year.Text;
            if (!this._v2included.IsChecked.Value)
                this._v2included.IsChecked = true;
        }

        /// <summary>
        /// Adds a picture from an image file as a new front-cover frame described "cover" and
        /// selects it, which shows it in the preview.
        /// </summary>
        private void _AbtnloadArt_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog open = new OpenFileDialog();
            open.Filter = "Files|*.jpg;*.jpeg;*.png;*.gif;*.bmp;";

            if (open.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string file = open.FileName;
                Isalbumartmodified = true;
                try
                {
                    // Both include boxes are ticked so the file gets tags on save; btnsave_Click
                    // stores the pictures in the ID3v2 tag.
                    this._v1included.IsChecked = true;
                    this._v2included.IsChecked = true;
                    TagLib.Picture pic = new TagLib.Picture(file);
                    TagLib.Id3v2.AttachedPictureFrame art = new TagLib.Id3v2.AttachedPictureFrame(pic);
                    // The MIME type is copied from the decoded picture onto the frame.
                    art.MimeType = pic.MimeType;
                    art.Type = TagLib.PictureType.FrontCover;
                    art.Description = "cover";
                    this._Acovers.Items.Add(new ListBoxItem() { Content = art.Description, Tag = art });
                    // Selecting the last index, the entry just added, raises SelectionChanged and
                    // loads its preview.
                    this._Acovers.SelectedIndex = (this._Acovers.Items.Count - 1);

                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show(ex.Message.ToString());
                }
            }

        }

        /// <summary>
        /// Writes the description box into the selected frame and its list label; an empty box
        /// becomes "cover", so no frame is saved with a blank description.
        /// </summary>
        private void _Adesc_TextChanged(object sender, TextChangedEventArgs e)
        {
            object o = this._Acovers.SelectedItem;
            if (o != null)
            {
                ListBoxItem lbi = (ListBoxItem)o;
                TagLib.Id3v2.AttachmentFrame art = (TagLib.Id3v2.AttachmentFrame)lbi.Tag;
                string desc = (string.IsNullOrEmpty(_Adesc.Text)) ? "cover" : this._Adesc.Text;
                art.Description = desc;
                lbi.Content = desc;
            }
        }

        /// <summary>
        /// Switches all five cover edit buttons together; called with no argument it disables them.
        /// </summary>
        private void EnableDisableCoverEditButtons(bool active = false)
        {
            _Abtnchange.IsEnabled = active;
            _Abtncopy.IsEnabled = active;
            _Abtndelete.IsEnabled = active;
            _Abtnpaste.IsEnabled = active;
            _AbtnsaveAs.IsEnabled = active;
        }

        /// <summary>
        /// Keeps a reference to the selected frame, not a copy, so later edits to that frame show
        /// up in what is pasted.
        /// </summary>
        private void _Abtncopy_Click(object sender, RoutedEventArgs e)
        {
            object o = this._Acovers.SelectedItem;
            if (o != null)
            {
                Isalbumartmodified = true;
                ListBoxItem lbi = (ListBoxItem)o;
                copypic = (TagLib.Id3v2.AttachmentFrame)lbi.Tag;
            }



        }

        /// <summary>
        /// Pastes a clone of the copied frame, so each pasted entry is its own frame and editing it
        /// leaves the original unchanged; nothing is selected afterwards.
        /// </summary>
        private void _ApasteArt_Click(object sender, RoutedEventArgs e)
        {
            if (copypic != null)
            {
                Isalbumartmodified = true;
                TagLib.Id3v2.AttachmentFrame pic = (TagLib.Id3v2.AttachmentFrame)copypic.Clone();
                this._Acovers.Items.Add(new ListBoxItem() { Content = pic.Description, Tag = pic });
            }
        }

        /// <summary>
        /// Replaces the image data of the selected frame in place from an image file, taking the
        /// MIME type from the file extension, so its description and list position stay the same.
        /// </summary>
        private void _Abtnchange_Click(object sender, RoutedEventArgs e)
        {
            if (this._Acovers.SelectedItem != null)
            {
                OpenFileDialog open = new OpenFileDialog();
                open.Filter = "Files|*.jpg;*.jpeg;*.png;*.gif;*.bmp;";

                if (open.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    string file = open.FileName;
                    try
                    {
                        Isalbumartmodified = true;
                        ListBoxItem lbi = (ListBoxItem)this._Acovers.SelectedItem;
                        TagLib.Id3v2.AttachmentFrame art = (TagLib.Id3v2.AttachmentFrame)lbi.Tag;
                        art.Data = ByteVector.FromPath(file);
                        art.MimeType = TagLib.Picture.GetMimeFromExtension(file);
                        // Setting the same index again raises no event, so the selection goes
                        // through -1 and back to force SelectionChanged and redraw the preview
                        // with the new data.
                        int index = this._Acovers.SelectedIndex;
                        this._Acovers.SelectedIndex = -1;
                        this._Acovers.SelectedIndex = index;
                    }
                    catch (Exception ex)
                    {
                        System.Windows.MessageBox.Show(ex.Message.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Decodes the selected frame's bytes with System.Drawing and writes the image to the
        /// chosen path, beeping on success; decoding and write errors are shown as a message.
        /// </summary>
        private void _AbtnsaveAs_Click(object sender, RoutedEventArgs e)
        {
            ListBoxItem lbi = (ListBoxItem)this._Acovers.SelectedItem;
            if (lbi != null)
            {
                TagLib.Id3v2.AttachmentFrame art = (TagLib.Id3v2.AttachmentFrame)lbi.Tag;
                SaveFileDialog save = new SaveFileDialog();
                save.Filter = "Image Cover(*.jpg)|*.jpg";
                if (!string.IsNullOrEmpty(initialdirectory) && Directory.Exists(initialdirectory))
                    save.InitialDirectory = initialdirectory;
                if (save.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    try
                    {
                        string file = save.FileName;
                        using (MemoryStream stream = new MemoryStream(art.Data.Data))
                        {
                            System.Drawing.Image image = System.Drawing.Image.FromStream(stream);
                            image.Save(file);
                            System.Media.SystemSounds.Beep.Play();
                        }
                    }
                    catch (Exception ex)
                    {
                        System.Windows.MessageBox.Show(ex.Message.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Does the same as _ApasteArt_Click: adds a clone of the copied frame as a new entry.
        /// </summary>
        private void _Abtnpaste_Click(object sender, RoutedEventArgs e)
        {
            if (copypic != null)
            {
                Isalbumartmodified = true;
                TagLib.Id3v2.AttachmentFrame pic = (TagLib.Id3v2.AttachmentFrame)copypic.Clone();
                this._Acovers.Items.Add(new ListBoxItem() { Content = pic.Description, Tag = pic });
            }
        }

        /// <summary>
        /// Removes the selected picture from the list, so the next save leaves it out of the file;
        /// the preview is cleared at once.
        /// </summary>
        private void _Abtndelete_Click(object sender, RoutedEventArgs e)
        {
            object o = this._Acovers.SelectedItem;
            if (o != null)
            {
                Isalbumartmodified = true;
                this._Acovers.Items.Remove(o);
                this._Apicture.Source = null;
            }
        }

        /// <summary>
        /// Writes the form back to the loaded file. It checks the path, existence and write access,
        /// drops APE tags and any ID3 version whose box is unticked, rewrites each ticked version
        /// from its own boxes, writes the basic-info boxes when they were edited, replaces the
        /// pictures and saves.
        /// </summary>
        private void btnsave_Click(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(filepath))
            {

                if (System.IO.File.Exists(filepath))
                {
                    using (TagLib.File file = TagLib.File.Create(filepath))
                    {

                        if (!file.Writeable)
                        {
                            System.Windows.MessageBox.Show("File is Readonly");
                            return;
                        }

                        // APE tags are removed whenever present, so after saving only ID3 tags
                        // remain.
                        if ((file.TagTypesOnDisk & TagLib.TagTypes.Ape) == TagLib.TagTypes.Ape)
                        {
                            file.RemoveTags(TagTypes.Ape);
                        }

                        // The unticked versions are removed before the ticked ones are rebuilt;
                        // for example with only ID3v2 ticked the ID3v1 tag is stripped and the
                        // ID3v2 tag is rewritten.
                        if (!this._v1included.IsChecked.Value && !this._v2included.IsChecked.Value)
                        {
                            file.RemoveTags(TagTypes.Id3v1 | TagTypes.Id3v2);
                        }
                        else if (!this._v1included.IsChecked.Value)
                        {
                            file.RemoveTags(TagTypes.Id3v1);
                        }
                        else if (!this._v2included.IsChecked.Value)
                        {
                            file.RemoveTags(TagTypes.Id3v2);
                        }

                        // This is a global TagLib setting; it makes ID3v2 genres be stored as
                        // text, not as numeric genre codes.
                        TagLib.Id3v2.Tag.UseNumericGenres = false;

                        uint trk, dsc, bpm, yr;

                        if (this._v1included.IsChecked.Value)
                        {
                            // Passing true creates the tag if the file has none; Clear then
                            // empties it, so any field left blank in the form is removed instead
                            // of keeping its old value.
                            TagLib.Tag t1 = file.GetTag(TagTypes.Id3v1, true);
                            t1.Clear();
                            t1.Album = this._v1album.Text;
                            t1.Artists = Helpers.AsTextArray(this._v1artist.Text);
                            t1.Comment = this._v1comment.Text;
                            t1.Genres = Helpers.AsTextArray(this._v1genre.Text);
                            t1.Title = this._v1title.Text;
                            // A box that does not parse as an unsigned number writes 0, which
                            // clears the field; for example "2021" stores 2021, while "" or "20x1"
                            // stores 0.
                            if (uint.TryParse(this._v1year.Text, out yr))
                                t1.Year = yr;
                            else
                                t1.Year = 0;
                            if (uint.TryParse(this._v1track.Text, out trk))
                                t1.Track = trk;
                            else
                                t1.Track = 0;

                        }

                        if (this._v2included.IsChecked.Value)
                        {
                            TagLib.Tag t2 = file.GetTag(TagTypes.Id3v2, true);
                            t2.Clear();
                            t2.Album = this._v2album.Text;
                            t2.AlbumArtists = Helpers.AsTextArray(this._v2albumartist.Text);
                            t2.Artists = Helpers.AsTextArray(this._v2artist.Text);
                            t2.Comment = this._v2comment.Text;
                            t2.Composers = Helpers.AsTextArray(this._v2composer.Text);
                            t2.Publisher = this._v2publisher.Text;
                            t2.Title = this._v2title.Text;
                            t2.Copyright = this._v2copyright.Text;
                            t2.Genres = Helpers.AsTextArray(this._v2genre.Text);
                            ((TagLib.Id3v2.Tag)t2).SetTextFrame("TOPE", this._v2orgartist.Text);
                            ((TagLib.Id3v2.Tag)t2).SetTextFrame("TENC", this._v2encoded.Text);
                            double albumgain, trackgain;
                            // Gains are set only when the box parses; otherwise they stay as Clear
                            // left them, which removes the gain from the tag.
                            if (double.TryParse(this._v2albumgain.Text, out albumgain))
                                t2.ReplayGainAlbumGain = albumgain;
                            if (double.TryParse(this._v2trackgain.Text, out trackgain))
                                t2.ReplayGainTrackGain = trackgain;
                            if (uint.TryParse(this._v2track.Text, out trk))
                                t2.Track = trk;
                            else
                                t2.Track = 0;

                            if (uint.TryParse(this._v2disc.Text, out dsc))
                                t2.Disc = dsc;
                            else
                                t2.Disc = 0;
                            if (uint.TryParse(this._v2bpm.Text, out bpm))
                                t2.BeatsPerMinute = bpm;
                            else
                                t2.BeatsPerMinute = 0;
                            if (uint.TryParse(this._v2year.Text, out yr))
                            {
                                t2.Year = yr;
                            }
                            else
                                t2.Year = 0;

                        }
                        // Runs only after a basic-info edit cleared Isstarted. Because it comes
                        // after the per-version blocks and writes through the combined tag, these
                        // values replace the same fields just written from the v1 and v2 boxes.
                        if (!Isstarted)
                        {
                            TagLib.Tag t = file.Tag;
                            if (uint.TryParse(this._BItrack.Text, out trk))
                                t.Track = trk;
                            else
                                t.Track = 0;
                            if (uint.TryParse(this._BIdisc.Text, out dsc))
                                t.Disc = dsc;
                            else
                                t.Disc = 0;
                            if (uint.TryParse(this._BIbpm.Text, out bpm))
                                t.BeatsPerMinute = bpm;
                            else
                                t.BeatsPerMinute = 0;
                            t.Title = this._BItitle.Text;
                            t.Artists = Helpers.AsTextArray(this._BIotherartists.Text);
                            t.Album = this._BIalbum.Text;
                            t.AlbumArtists = Helpers.AsTextArray(this._BIalbumartist.Text);
                            if (uint.TryParse(this._BIyear.Text, out yr))
                                t.Year = yr;
                            else
                                t.Year = 0;
                            t.Genres = Helpers.AsTextArray(this._BIGenre.Text);
                            t.Comment = this._BIcomment.Text;
                            t.Composers = Helpers.AsTextArray(this._BIcomposer.Text);
                            t.Publisher = this._BIpublisher.Text;
                        }
                        // The list contents replace all pictures in the file: a non-empty list
                        // goes into the ID3v2 tag, which is created if missing even when the ID3v2
                        // box is unticked, and an empty list sets the pictures to null.
                        int picturecount = this._Acovers.Items.Count;
                        if (picturecount > 0)
                        {
                            TagLib.IPicture[] pictures = new TagLib.IPicture[picturecount];
                            int index = 0;
                            foreach (object o in this._Acovers.Items)
                            {
                                ListBoxItem lbi = (ListBoxItem)o;
                                // Each entry is cast to the ID3v2 attachment frame type, the type
                                // added by the load, change and paste handlers.
                                pictures[index] = (TagLib.Id3v2.AttachmentFrame)lbi.Tag;
                                index++;
                            }
                            TagLib.Tag t2 = file.GetTag(TagTypes.Id3v2, true);
                            t2.Pictures = pictures;
                        }
                        else
                            file.Tag.Pictures = null;

                        // Save errors are reported without resetting the form, so the user's edits
                        // stay in the boxes.
                        try
                        {
                            file.Save();
                            // Runs only after a successful save, so cached cover files are deleted
                            // only once the new tags are on disk.
                            CleanArtPictureCache();
                            System.Media.SystemSounds.Beep.Play();
                        }
                        catch (Exception ex)
                        {
                            System.Media.SystemSounds.Exclamation.Play();
                            System.Windows.MessageBox.Show(ex.Message.ToString());
                        }

                    }
                }
                else
                    System.Windows.MessageBox.Show("File not exists");
            }
            else
                System.Windows.MessageBox.Show("File not selected!");
        }

       

        /// <summary>
        /// Deletes cover and folder-view files next to the saved MP3, then the .wmdb files in the
        /// current user's Media Player data folder; each deletion has its own try, so one failure
        /// does not stop the rest.
        /// </summary>
        private void CleanArtPictureCache()
        {
            // Relies on filepath being set, which btnsave_Click has already checked.
            string current_folder = System.IO.Path.GetDirectoryName(filepath);
            var albumartSmall = System.IO.Path.Combine(current_folder, "AlbumArtSmall.jpg");
            var folder = System.IO.Path.Combine(current_folder, "Folder.jpg");
            var desktopini = System.IO.Path.Combine(current_folder, "desktop.ini");
            try
            {
                if (System.IO.File.Exists(albumartSmall))
                    System.IO.File.Delete(albumartSmall);
            }
            catch (Exception ex)
            {
                // Failures are only traced and never shown to the user.
                System.Diagnostics.Trace.WriteLine(ex.Message.ToString());
            }
            try
            {
                if (System.IO.File.Exists(folder))
                    System.IO.File.Delete(folder);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.Message.ToString());
            }
            try
            {
                if (System.IO.File.Exists(desktopini))
                    System.IO.File.Delete(desktopini);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.Message.ToString());
            }
            // Builds the per-user Media Player folder under the Users directory on the drive that
            // holds the system directory, using the current user name.
            string systempath = System.IO.Path.GetPathRoot(Environment.SystemDirectory);
            string mediaplayerpath = string.Format(@"{0}Users\{1}\AppData\Local\Microsoft\Media Player", systempath, Environment.UserName);
            if (Directory.Exists(mediaplayerpath))
            {
                // Only files directly in that folder are deleted, not those in subfolders; errors
                // on single files are ignored.
                foreach (var item in Directory.EnumerateFiles(mediaplayerpath, "*.wmdb", SearchOption.TopDirectoryOnly))
                {
                    try { System.IO.File.Delete(item); }
                    catch { }

                }
            }

        }

        /// <summary>
        /// Hands a fixed web address to the shell, which opens it with the default handler.
        /// </summary>
        private void label1_MouseDown(object sender, MouseButtonEventArgs e)
        {
            System.Diagnostics.Process.Start("www.jalletix.example");
        }
    }
}
