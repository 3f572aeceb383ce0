/*
 * Drives the video watermark screen of MainForm end to end. Each test opens the form on its own
 * STA thread and reaches private fields and handlers by reflection. It feeds them drops, clicks,
 * mouse events and keys, then checks thumbnails, markers, undo and converted output. Test videos
 * come from the ffmpeg command line in a shared temp folder. Polling helpers pump the message loop
 * so that background work and timers can finish while the test waits. Conversion tests point
 * AppConfig.OutputDir at a fresh folder and restore it afterwards.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using Zenvitor.CommUtilities;
using Zenvitor.WatermarkRemover.Controls;
using Zenvitor.WatermarkRemover.Controls.AddMarker;

namespace Zenvitor.WatermarkRemover.Tests
{
    /// <summary>The video watermark screen as the main window holds it, driven through its own controls.</summary>
    public class VideoScreenTests
    {
        /// <summary>
        /// Shared by every test and kept between runs. Video and Picture write here, and
        /// ConvertWithMarkOnAll's output folders are made under it.
        /// </summary>
        static readonly string dir = Path.Combine(Path.GetTempPath(), "wr-video-screen-tests");

        /// <summary>A short, small test video made by ffmpeg.</summary>
        static string Video(string name, int width, int height, int seconds = 2)
        {
            string file = Path.Combine(dir, name + ".mp4");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            // When a file of that name exists it is returned as is, whatever width, height or
            // length is asked for.
            if (!File.Exists(file))
            {
                // Needs ffmpeg on the PATH and makes a lavfi test pattern at 10 frames a second.
                // For example, Video("a", 160, 120) gives 2 s, which is 20 frames. Waiting for
                // exit means the file is complete before it is used.
                var p = Process.Start(new ProcessStartInfo("ffmpeg", $"-y -loglevel error -f lavfi -i testsrc=size={width}x{height}:rate=10 -t {seconds} -pix_fmt yuv420p \"{file}\"") { UseShellExecute = false });
                p.WaitForExit();
            }
            return file;
        }

        static string Picture()
        {
            Directory.CreateDirectory(dir);
            string file = Path.Combine(dir, "logo.png");
            using (var bmp = new Bitmap(40, 20))
            {
                // A solid red 40x20 picture. The tiling test relies on red pixels (R = 255) inside
                // each drawn tile.
                using (var g = Graphics.FromImage(bmp)) g.Clear(Color.Red);
                bmp.Save(file);
            }
            return file;
        }

        /// <summary>Shows the main window on an STA thread and runs the body there.</summary>
        static void OnScreen(Action<MainForm, VideoAddMarkView> body)
        {
            // An exception on the worker thread would not reach the test runner. It is kept here
            // and rethrown after Join, with the original exception as the inner one.
            Exception error = null;
            var thread = new Thread(() =>
            {
                var form = new MainForm();
                try
                {
                    // Show and then DoEvents, so that handle creation and the first layout
                    // messages are processed before the body touches the controls.
                    form.Show();
                    Application.DoEvents();
                    body(form, Get<VideoAddMarkView>(form, "view"));
                }
                catch (Exception e)
                {
                    error = e;
                }
                finally
                {
                    // The form is disposed on the thread that created it, whether the body passed
                    // or threw.
                    form.Dispose();
                }
            });
            // Windows Forms controls, drag and drop and message boxes need a single-threaded
            // apartment, and it must be set before Start.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (error != null) throw new Exception(error.Message, error);
        }

        /// <summary>
        /// Polls every 20 ms and pumps messages between checks, so work posted back to the UI
        /// thread can run. After the timeout (20 s by default) the final Assert fails the test
        /// instead of letting it go on.
        /// </summary>
        static void WaitFor(Func<bool> done, int ms = 20000)
        {
            var watch = Stopwatch.StartNew();
            while (!done() && watch.ElapsedMilliseconds < ms)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            Assert.True(done());
        }

        /// <summary>
        /// Walks up the base types, because reflection on a derived type does not return private
        /// fields declared in its base classes. It returns null when no type has the field, so Get
        /// then throws.
        /// </summary>
        static FieldInfo Field(Type type, string name)
        {
            for (; type != null; type = type.BaseType)
            {
                var f = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (f != null) return f;
            }
            return null;
        }

        static T Get<T>(object o, string name) => (T)Field(o.GetType(), name).GetValue(o);

        /// <summary>
        /// Searches each level from the most derived type with DeclaredOnly, so a method declared
        /// lower down wins over one of the same name higher up. Only the name and the parameter
        /// count are matched, not the parameter types. Exceptions thrown by the method arrive
        /// wrapped in TargetInvocationException.
        /// </summary>
        static object Call(object o, string name, params object[] args)
        {
            for (var type = o.GetType(); type != null; type = type.BaseType)
            {
                var m = type.GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args.Length);
                if (m != null) return m.Invoke(o, args);
            }
            throw new MissingMethodException(name);
        }

        /// <summary>
        /// Matches handlers of the (object sender, EventArgs e) shape, passing a null sender.
        /// </summary>
        static void Click(object control, string handler) => Call(control, handler, null, EventArgs.Empty);

        /// <summary>Drops the files on the screen, as the desktop would, and waits until the list has count videos.</summary>
        static void Drop(VideoAddMarkView view, int count, params string[] files)
        {
            // Builds the same file-drop data the desktop would give.
            var data = new DataObject(DataFormats.FileDrop, files);
            // Control.OnDragDrop is protected, so it is invoked by reflection. Invoking a virtual
            // method this way dispatches to the view's own override if it has one.
            typeof(Control).GetMethod("OnDragDrop", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(view, new object[] { new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy) });
            // count is the number of videos the list should hold afterwards, not the number of
            // files dropped. Dropping a, notes.txt and b expects 2, because the test expects the
            // text file to be skipped.
            WaitFor(() => Get<ThumbnailList>(view, "thumbnailList").FilesCount == count);
        }

        static AddMarkerVideoShowCtrl Showing(VideoAddMarkView view) => (AddMarkerVideoShowCtrl)Call(view, "GetShowingCtrl");

        static Dictionary<string, AddMarkerVideoShowCtrl> ShowCtrls(VideoAddMarkView view) => Get<Dictionary<string, AddMarkerVideoShowCtrl>>(view, "videoShowCtrls");

        static AddMarkBtnsOperCtrl Ops(VideoAddMarkView view) => Get<AddMarkBtnsOperCtrl>(view, "addMarkBtnsOperCtrl");

        static AddTextMarkOper TextOps(VideoAddMarkView view) => Get<AddTextMarkOper>(Ops(view), "addTextMarkOperCtrl");

        static AddImageMarkOperCtrl ImageOps(VideoAddMarkView view) => Get<AddImageMarkOperCtrl>(Ops(view), "addImageMarkOperCtrl");

        /// <summary>
        /// Relies on the newly added text mark being the selected one, so the content typed into
        /// the panel lands on it and it is what comes back.
        /// </summary>
        static TextMarker AddText(VideoAddMarkView view, string content)
        {
            Click(Ops(view), "viewBtnAddTextMark_Click");
            Get<TextBox>(TextOps(view), "txtContent").Text = content;
            return (TextMarker)Showing(view).GetSelectedMarker();
        }

        /// <summary>Clicks the mark's close button.</summary>
        static void Delete(AddMarkerVideoShowCtrl ctrl, Marker marker)
        {
            var markCtrl = Get<MarkCtrl>(ctrl, "markCtrl");
            // The mark is selected first, and the click goes to the middle of its ButtonCloseRect.
            // For example, a rect at (100, 10, 16, 16) is clicked at (108, 18).
            markCtrl.SelectMarker(marker);
            var close = marker.ButtonCloseRect;
            Call(markCtrl, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, close.X + close.Width / 2, close.Y + close.Height / 2, 0));
        }

        /// <summary>Hands the key to the main window as if the control had the focus (none: the video).</summary>
        static void Key(MainForm form, Keys keys, Control focused = null) =>
            Call(form, "ProcessCmdKey", Message.Create(focused?.Handle ?? IntPtr.Zero, 0x100, (IntPtr)(keys & Keys.KeyCode), IntPtr.Zero), keys);

        /// <summary>
        /// Reads the converted file from the current output folder. Callers dispose the result with
        /// using.
        /// </summary>
        static WXFFMPEG.VideoInfo Output(string name)
        {
            var info = new WXFFMPEG.VideoInfo(Path.Combine(AppConfig.OutputDir, name));
            info.Initialize();
            return info;
        }

        /// <summary>Closes the next message box that opens and hands back its text.</summary>
        static Func<string> CloseNextMessage()
        {
            string text = null;
            // A Windows Forms timer ticks on the thread that created it. Armed before a click that
            // opens a message box, it fires inside that box's message loop or inside WaitFor's
            // DoEvents.
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                // Closes only the first MessageForm found and then stops the timer. The returned
                // function gives null until a box has been seen.
                var msg = Application.OpenForms.OfType<MessageForm>().FirstOrDefault();
                if (msg != null)
                {
                    text = Get<string>(msg, "text");
                    timer.Stop();
                    msg.Close();
                }
            };
            timer.Start();
            return () => text;
        }

        [Fact]
        public void DroppedVideosShowAsThumbnailsAndCloseAndClearRemoveThem()
        {
            OnScreen((form, view) =>
            {
                // notes.txt is a plain text file that the test expects the drop to leave out.
                string a = Video("a", 160, 120), b = Video("b", 96, 96), notes = Path.Combine(dir, "notes.txt");
                File.WriteAllText(notes, "not a video");
                var button = Get<Button>(form, "btnConvert");
                // Start stays disabled while the list is empty.
                Assert.False(button.Enabled);

                Drop(view, 2, a, notes, b);
                var list = Get<ThumbnailList>(view, "thumbnailList");
                var tiles = Get<List<KeyValuePair<string, ThumbnailsCtrl>>>(list, "list");
                // Tiles follow the drop order, and the last video dropped is the one selected and
                // shown. Its show control reports b's 96x96 size.
                Assert.Equal(new[] { a, b }, tiles.Select(t => t.Key));
                Assert.All(tiles, t => Assert.NotNull(t.Value.BackImage));
                Assert.Equal(b, list.SelectedFile);
                Assert.True(ShowCtrls(view)[b].Visible);
                Assert.False(ShowCtrls(view)[a].Visible);
                Assert.Equal(new Size(96, 96), new Size(ShowCtrls(view)[b].VideoWidth, ShowCtrls(view)[b].VideoHeight));
                Assert.True(button.Enabled);
                Assert.Equal("Start", button.Text);

                // The last file of a drop gives no picture: the others are still laid out.
                string broken = Path.Combine(dir, "broken.mp4");
                File.WriteAllText(broken, "not a video");
                // Going from 2 to 3 files means c is added and broken.mp4 is not. c's tile must
                // still be placed to the right of tile 1.
                Drop(view, 3, Video("c", 64, 64), broken);
                Assert.True(tiles[2].Value.Left > tiles[1].Value.Left);
                // Closing a video that is not shown leaves the shown one.
                Call(tiles[0].Value, "OnClick", EventArgs.Empty);
                Click(tiles[2].Value, "imgBtnClose_Click");
                Assert.Equal(a, list.SelectedFile);

                // Selects b and closes it. The test expects a to become selected again and its
                // show control to be visible.
                Call(tiles[1].Value, "OnClick", EventArgs.Empty);
                Click(tiles[1].Value, "imgBtnClose_Click");
                Assert.Equal(new[] { a }, ShowCtrls(view).Keys);
                Assert.Equal(a, list.SelectedFile);
                Assert.True(ShowCtrls(view)[a].Visible);

                // Clear empties both the list and the show controls, brings back the guide and
                // disables Start.
                Click(view, "btnClear_Click");
                Assert.Equal(0, list.FilesCount);
                Assert.Empty(ShowCtrls(view));
                Assert.True(view.IsGuideVisible);
                Assert.False(button.Enabled);
            });
        }

        [Fact]
        public void TextMarkTakesEachSettingFromItsPanel()
        {
            OnScreen((form, view) =>
            {
                Drop(view, 1, Video("a", 160, 120));
                var marker = AddText(view, "Hello");
                var ops = TextOps(view);
                Assert.True(ops.Visible);
                Assert.Equal("Hello", marker.Content);
                // A new text mark takes the 160x120 size of the video it is placed on.
                Assert.Equal(new Size(160, 120), marker.TextTargetSize);

                var fonts = Get<ComboBox>(ops, "cbFont");
                // Picks the last font, so the check below compares the marker's family with a
                // non-default choice.
                fonts.SelectedIndex = fonts.Items.Count - 1;
                Get<NumericUpDown>(ops, "numSize").Value = 48;
                Get<CheckButton>(ops, "btnBold").IsChecked = true;
                Get<CheckButton>(ops, "btnItalic").IsChecked = true;
                Get<PercentBar>(ops, "rotateBar").PercentValue = 45;
                Get<PercentBar>(ops, "transProgressBar").PercentValue = 60;
                // No apply step is needed: each panel control writes straight into the selected
                // marker.
                Assert.Equal((string)fonts.SelectedItem, marker.TextFontFamily.Name);
                Assert.Equal(48, marker.TextSize);
                Assert.True(marker.IsBold && marker.IsItalic);
                Assert.Equal(45, marker.RotateDegree);
                Assert.Equal(60, marker.Transparency);

                Get<RadioButton>(ops, "rbtnTile").Checked = true;
                Assert.True(marker.IsTileLayout);
                Get<RadioButton>(ops, "rbtnCustom").Checked = true;
                Assert.False(marker.IsTileLayout);

                // A second mark and back: the panel shows each mark's own settings.
                AddText(view, "Other");
                // A second mark starts from the panel's default size of 36. Selecting the first
                // mark again reloads the panel from its own values.
                Assert.Equal(36, (int)Get<NumericUpDown>(ops, "numSize").Value);
                Get<MarkCtrl>(Showing(view), "markCtrl").SelectMarker(marker);
                Assert.Equal("Hello", Get<TextBox>(ops, "txtContent").Text);
                Assert.Equal(48, (int)Get<NumericUpDown>(ops, "numSize").Value);
            });
        }

        [Fact]
        public void ImageMarkTakesSizeRotationOpacityAndLayout()
        {
            OnScreen((form, view) =>
            {
                Drop(view, 1, Video("a", 160, 120));
                Showing(view).AddImageMark(Picture());
                var marker = (ImageMarker)Showing(view).GetSelectedMarker();
                var ops = ImageOps(view);
                Assert.True(ops.Visible);
                // The width at the starting size percent. The assert below expects 200 % to give
                // exactly double this, to 3 decimal places.
                float width = marker.Width;

                Get<PercentBar>(ops, "imageSizeProgressBar").PercentValue = 200;
                Get<PercentBar>(ops, "rotateBar").PercentValue = 90;
                Get<PercentBar>(ops, "transProgressBar").PercentValue = 30;
                Assert.Equal(200, marker.SizePercent);
                Assert.Equal(width * 2, marker.Width, 3);
                Assert.Equal(90, marker.RotateDegree);
                Assert.Equal(30, marker.Transparency);

                Get<RadioButton>(ops, "rbtnTile").Checked = true;
                Assert.True(marker.IsTileLayout);
            });
        }

        [Fact]
        public void MarkGoesToEachOfTheNineCells()
        {
            OnScreen((form, view) =>
            {
                Drop(view, 1, Video("a", 160, 120));
                var marker = AddText(view, "Cell");
                var ops = TextOps(view);
                Get<RadioButton>(ops, "rbtnSudoku").Checked = true;
                Assert.True(marker.IsSudokuChosen);
                var sudoku = Get<Sudoku>(ops, "sudoku");
                for (int cell = 0; cell < 9; cell++)
                {
                    // Cells are counted row by row, so cell 5 is col 2, row 1. The click falls on
                    // the cell centre: for a 90-pixel-wide grid, col 2 gives x = 90 * 5 / 6 = 75.
                    int col = cell % 3, row = cell / 3;
                    Call(sudoku, "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, sudoku.Width * (2 * col + 1) / 6, sudoku.Height * (2 * row + 1) / 6, 0));
                    // The Locations values are expected to follow the same row-by-row order as the
                    // cell index.
                    Assert.Equal((Sudoku.Locations)cell, marker.SudokuLocation);
                    // Positions are fractions of the frame. Column 0 is flush left, column 1
                    // centred and column 2 flush right: with Width 0.2, col 2 gives Left = 2 * 0.8
                    // / 2 = 0.8. Rows work the same way with Height.
                    Assert.Equal(col * (1 - marker.Width) / 2, marker.Left, 2);
                    Assert.Equal(row * (1 - marker.Height) / 2, marker.Top, 2);
                }
            });
        }

        [Fact]
        public void TilingCoversTheFrameForImageAndTextMarks()
        {
            OnScreen((form, view) =>
            {
                Drop(view, 1, Video("a", 160, 120));
                var ctrl = Showing(view);
                ctrl.AddImageMark(Picture());
                var image = ctrl.GetSelectedMarker();
                Get<RadioButton>(ImageOps(view), "rbtnTile").Checked = true;
                var text = AddText(view, "T");
                Get<RadioButton>(TextOps(view), "rbtnTile").Checked = true;
                Assert.True(image.IsTileLayout && text.IsTileLayout);

                // Taken before the export, so the marker count checked at the end reflects both
                // marks.
                var data = ctrl.GetAddMarkData();
                using (var frame = new Bitmap(160, 120))
                {
                    using (var g = Graphics.FromImage(frame)) image.Export(g, frame.Size);
                    // Converts the marker's fractional size to pixels of the 160x120 frame. For
                    // example, Width 0.25 gives w = 40.
                    int w = (int)(image.Width * 160), h = (int)(image.Height * 120);
                    // Red is expected at the centre of the first tile and 3.5 widths across, and
                    // full transparency at 1.75 widths. With w = 40 those are x = 20, 140 and 70.
                    Assert.Equal(255, frame.GetPixel(w / 2, h / 2).R);
                    Assert.Equal(255, frame.GetPixel(w * 3 + w / 2, h / 2).R);
                    Assert.Equal(0, frame.GetPixel(w * 3 / 2 + w / 4, h / 2).A);
                }
                Assert.Equal(2, data.Markers.Length);
            });
        }

        [Fact]
        public void CtrlZAndCtrlYUndoAndRedoAddingAndDeleting()
        {
            OnScreen((form, view) =>
            {
                Drop(view, 1, Video("a", 160, 120));
                var ctrl = Showing(view);
                var marker = AddText(view, "Undo me");
                // No focused handle, so the key is taken as meant for the video: Ctrl+Z removes
                // the added mark, and Ctrl+Y brings back the very same object.
                Key(form, Keys.Control | Keys.Z);
                Assert.Empty(ctrl.GetMarkers());
                Key(form, Keys.Control | Keys.Y);
                Assert.Same(marker, ctrl.GetMarkers().Single());

                // Deleting through the close button is also undoable, and redoing it removes the
                // mark again.
                Delete(ctrl, marker);
                Assert.Empty(ctrl.GetMarkers());
                Key(form, Keys.Control | Keys.Z);
                Assert.Same(marker, ctrl.GetMarkers().Single());
                Key(form, Keys.Control | Keys.Y);
                Assert.Empty(ctrl.GetMarkers());
            });
        }

        [Fact]
        public void CtrlZInTheTextBoxIsLeftToTheBox()
        {
            OnScreen((form, view) =>
            {
                Drop(view, 1, Video("a", 160, 120));
                var marker = AddText(view, "TYPO");
                // With the text box's handle in the message, Ctrl+Z must be left to the box, and
                // the mark must stay.
                Key(form, Keys.Control | Keys.Z, Get<TextBox>(TextOps(view), "txtContent"));
                Assert.Same(marker, Showing(view).GetMarkers().Single());
            });
        }

        [Fact]
        public void ApplyAllCopiesTheCheckedMarkToEveryVideoAndUndoTakesTheCopiesBack()
        {
            OnScreen((form, view) =>
            {
                string a = Video("a", 160, 120), b = Video("b", 96, 96);
                // After this drop b is shown, so marks are added on b, and a is the other video
                // that receives copies.
                Drop(view, 2, a, b);
                var other = ShowCtrls(view)[a];
                var text = AddText(view, "All");
                Get<CheckBox>(TextOps(view), "ckBoxApplyAll").Checked = true;
                // The copy keeps the original's non-zero Id and content, but takes the 160x120
                // size of video a rather than b's 96x96.
                var copy = (TextMarker)other.GetMarkers().Single();
                Assert.NotEqual(0, text.Id);
                Assert.Equal(text.Id, copy.Id);
                Assert.Equal("All", copy.Content);
                Assert.Equal(new Size(160, 120), copy.TextTargetSize);

                Showing(view).AddImageMark(Picture());
                var image = (ImageMarker)Showing(view).GetSelectedMarker();
                Get<PercentBar>(ImageOps(view), "imageSizeProgressBar").PercentValue = 150;
                Get<CheckBox>(ImageOps(view), "ckBoxApplyAll").Checked = true;
                var imageCopy = other.GetMarkers().OfType<ImageMarker>().Single();
                Assert.Equal(image.Id, imageCopy.Id);
                Assert.Equal(150, imageCopy.SizePercent);
                // Image copies share the same Image object instead of holding one each.
                Assert.Same(image.Image, imageCopy.Image);

                // Undoing the add takes the copies away too; undoing a delete brings back only the mark.
                Key(form, Keys.Control | Keys.Z);
                Assert.Single(other.GetMarkers());
                Delete(Showing(view), text);
                Assert.Empty(Showing(view).GetMarkers());
                Key(form, Keys.Control | Keys.Z);
                Assert.Contains(text, Showing(view).GetMarkers());
                Assert.Single(other.GetMarkers());
            });
        }

        [Fact]
        public void TrialAllowsMaxSelectorNumMarksAndThenShowsTheTrialMessage()
        {
            OnScreen((form, view) =>
            {
                // Only meaningful on an account that is not activated.
                Assert.False(Account.IsActived);
                Drop(view, 1, Video("a", 160, 120));
                for (int i = 0; i < App.MaxSelectorNum; i++)
                {
                    AddText(view, "m" + i);
                }
                // Armed before the click, so it can close a message box that keeps the click from
                // returning.
                var message = CloseNextMessage();
                Click(Ops(view), "viewBtnAddTextMark_Click");
                Assert.Equal(LangEx.Get("TrialLimits5"), message());
                // The refused add must leave the count at exactly MaxSelectorNum.
                Assert.Equal(App.MaxSelectorNum, Showing(view).GetElementCounts());
            });
        }

        [Fact]
        public void PreviewPlaysPausesAndSeeks()
        {
            OnScreen((form, view) =>
            {
                // A 10-second video gives playback time to be seen and a seek target well inside
                // it.
                Drop(view, 1, Video("long", 160, 120, 10));
                var ctrl = Showing(view);
                Click(ctrl, "btnPlay_Click");
                var list = Get<ThumbnailList>(view, "thumbnailList");
                // While playing, the thumbnail list and the Start button are disabled, and a frame
                // has been decoded.
                WaitFor(() => ctrl.IsPlaying && Get<Image>(ctrl, "playingFrame") != null && !list.Enabled);
                Assert.False(Get<Button>(form, "btnConvert").Enabled);

                Click(ctrl, "btnPlay_Click");
                WaitFor(() => !ctrl.IsPlaying && list.Enabled);

                var bar = Get<PlayerProgressBar>(ctrl, "progressBar");
                // A press at 80 % of the bar's width seeks to about 8000 ms of the 10 s. The wait
                // accepts 7000 ms or more, and the seek must not start playback.
                Call(bar, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, bar.Width * 8 / 10, bar.Height / 2, 0));
                var player = Get<WXFFMPEG.VideoPlayer>(ctrl, "player");
                WaitFor(() => player.CurPlayTime >= 7000);
                Assert.False(ctrl.IsPlaying);
            });
        }

        /// <summary>Shows the main window with the output folder set to an empty folder of its own.</summary>
        static void OnScreenWithOutputDir(string name, Action<MainForm, VideoAddMarkView> body)
        {
            string outputDir = AppConfig.OutputDir;
            AppConfig.OutputDir = Path.Combine(dir, name);
            // An old folder is deleted so that files from an earlier run cannot satisfy the output
            // checks.
            if (Directory.Exists(AppConfig.OutputDir)) Directory.Delete(AppConfig.OutputDir, true);
            try
            {
                OnScreen(body);
            }
            finally
            {
                // Restored even when the body fails, since OutputDir is global configuration
                // shared with other tests.
                AppConfig.OutputDir = outputDir;
            }
        }

        /// <summary>Drops the videos, puts one text mark on all of them, presses Start and hands back the closing message.</summary>
        static string ConvertWithMarkOnAll(MainForm form, VideoAddMarkView view, params string[] videos)
        {
            // Every file passed in must be a valid video, because the expected count is the number
            // of files.
            Drop(view, videos.Length, videos);
            AddText(view, "Burnt in");
            Get<CheckBox>(TextOps(view), "ckBoxApplyAll").Checked = true;
            var message = CloseNextMessage();
            Get<Button>(form, "btnConvert").PerformClick();
            // Conversion can take a while, so this waits up to 60 s for the closing message.
            WaitFor(() => message() != null, 60000);
            return message();
        }

        [Fact]
        public void StartButtonConvertsTheMarkedVideos()
        {
            OnScreenWithOutputDir("out", (form, view) =>
            {
                Assert.Equal(LangEx.Get("ConvertFinished"), ConvertWithMarkOnAll(form, view, Video("a", 160, 120), Video("long", 64, 48, 210)));
                Assert.Equal("Start", Get<Button>(form, "btnConvert").Text);
                // A trial converts 30 % of each video, at most 60 s.
                using (var info = Output("a.mp4")) Assert.InRange(info.Duration, 500, 700);
                // 30 % of 2 s is 600 ms, checked between 500 and 700. 30 % of 210 s would be 63 s,
                // so the 60 s cap applies: 60000 ms, give or take 100.
                using (var info = Output("long.mp4")) Assert.InRange(info.Duration, 59900, 60100);
            });
        }

        [Fact]
        public void SameNamedVideosConvertIntoTwoFiles()
        {
            OnScreenWithOutputDir("out-same-name", (form, view) =>
            {
                // Two inputs share the name b.mp4. Either one may get the "(1)" suffix, so the
                // sizes are sorted by width before they are compared.
                ConvertWithMarkOnAll(form, view, Video("videos-1/b", 160, 120), Video("videos-2/b", 96, 96));
                var sizes = new[] { "b.mp4", "b(1).mp4" }.Select(f => { using (var info = Output(f)) return new Size(info.VideoImageWidth, info.VideoImageHeight); });
                Assert.Equal(new[] { new Size(96, 96), new Size(160, 120) }, sizes.OrderBy(z => z.Width));
            });
        }

        [Fact]
        public void StopDuringAConversionStopsItAndClearsTheThumbnailsResult()
        {
            OnScreenWithOutputDir("out-stop", (form, view) =>
            {
                // A 100-second 640x360 video keeps the conversion running long enough to see
                // progress and press Stop.
                Drop(view, 1, Video("stop", 640, 360, 100));
                AddText(view, "Stopped");
                var button = Get<Button>(form, "btnConvert");
                button.PerformClick();
                var thumbnail = Get<List<KeyValuePair<string, ThumbnailsCtrl>>>(Get<ThumbnailList>(view, "thumbnailList"), "list")[0].Value;
                WaitFor(() => !string.IsNullOrEmpty(thumbnail.Progress), 60000);
                Assert.Equal("Stop", button.Text);
                button.PerformClick();
                // After Stop, the view must leave the converting state and clear the tile's
                // progress text, and no output file may be left behind.
                WaitFor(() => !view.IsConverting && thumbnail.Progress == "", 60000);
                Assert.False(File.Exists(Path.Combine(AppConfig.OutputDir, "stop.mp4")));
            });
        }
    }
}
