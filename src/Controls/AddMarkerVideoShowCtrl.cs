/*
 * Opens one video through VideoInfo to get its pixel size, its duration and a first frame, which
 * is read from a temporary file that is then deleted. The marks' MarkCtrl is fitted to the video's
 * shape in the space above the player bar. This control paints the current frame at exactly those
 * bounds, so the frame sits under the marks. Playing creates a VideoPlayer on first use; its
 * ticks, state changes and copied frames reach the controls through SafeBeginInvokeCallback. Mark
 * edits pass straight to MarkCtrl.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Zenvitor.WatermarkRemover.WXFFMPEG;

namespace Zenvitor.WatermarkRemover.Controls.AddMarker
{
    /// <summary>
    /// The video twin of AddMarkerImageShowCtrl: one video's first frame, letterboxed, with its
    /// marks over it, and a play/pause button and seek bar under it that preview the video with
    /// the marks through VideoPlayer. It starts hidden; the view shows the selected one.
    /// </summary>
    class AddMarkerVideoShowCtrl : UserControl
    {
        private IContainer components;
        private MarkCtrl markCtrl;
        private Panel pnlPlayer;
        private ImageButton btnPlay;
        private PlayerProgressBar progressBar;
        private VideoPlayer player;
        /// <summary>
        /// firstFrame lives until ClearUp. playingFrame is swapped in, with the old one disposed,
        /// only inside UI callbacks, where OnPaint also reads it.
        /// </summary>
        private Image firstFrame;
        private Image playingFrame;
        private long duration;
        private bool isConverting;

        public string VideoFile { get; }

        /// <summary>The video's frame size in pixels; 0 when the video could not be read.</summary>
        public int VideoWidth { get; }
        public int VideoHeight { get; }

        public bool IsPlaying => player?.CurPlayState == VideoPlayer.PlayState.Playing;

        public bool PlayingVideo => IsPlaying;

        /// <summary>Stops the preview and locks the marks while the videos are converted.</summary>
        public bool IsConverting
        {
            get { return isConverting; }
            set
            {
                isConverting = value;
                if (value)
                {
                    StopVideoPlayer();
                }
                markCtrl.Enabled = pnlPlayer.Enabled = !value;
            }
        }

        /// <summary>Raised on the UI thread when the preview starts or stops playing.</summary>
        public event Action<AddMarkerVideoShowCtrl> IsVideoPlayingChanged = c => { };
        public event Action<AddMarkerVideoShowCtrl, Marker> MarkerSelected = (c, e) => { };
        public event Action<Marker> MarkerChanged = c => { };

        public AddMarkerVideoShowCtrl(string videoFile)
        {
            InitializeComponent();
            VideoFile = videoFile;
            // The size, duration and first frame are all taken before VideoInfo is disposed at the
            // end of this block.
            using (var info = new VideoInfo(videoFile))
            {
                info.Initialize();
                VideoWidth = info.VideoImageWidth;
                VideoHeight = info.VideoImageHeight;
                duration = info.Duration;
                string file = info.GetFirstImage();
                firstFrame = ImageHelper.ReadFromFile(file);
                // The first frame is already held in memory, so its temporary file can be removed.
                FileDirectoryHelper.TryDelFile(file);
            }
            Visible = false;
            // An alpha of 1 keeps MarkCtrl almost invisible, so the frame painted by OnPaint
            // behind it still shows.
            markCtrl.BackColor = Color.FromArgb(1, 255, 255, 255);
            markCtrl.MarkerSelected += marker => MarkerSelected(this, marker);
            markCtrl.MarkerChanged += marker => MarkerChanged(marker);
            btnPlay.ImageSize = DpiHelper.GetScaledSize(24, 24);
            UpdatePlayButton();
            progressBar.ProcessScroll += OnProgressBarScroll;
            // This runs last because it needs the size and first frame read above.
            UpdateMarkerCtrlBounds();
        }

        public long GetDuration()
        {
            return duration;
        }

        public AddMarkData GetAddMarkData()
        {
            return new AddMarkData { Markers = markCtrl.Markers };
        }

        public Marker[] GetMarkers()
        {
            return markCtrl.Markers;
        }

        public Marker GetSelectedMarker()
        {
            return markCtrl.SelectedMarker;
        }

        public int GetElementCounts()
        {
            return markCtrl.GetElementCounts();
        }

        public void ShowSelectors(bool show)
        {
            markCtrl.Visible = show;
        }

        #region preview

        private void btnPlay_Click(object sender, EventArgs e)
        {
            // Pausing keeps the player and its position, so the next click resumes rather than
            // restarts.
            if (IsPlaying)
            {
                player.Pause();
                return;
            }
            // The player and its three handlers are created once and reused on later clicks, until
            // ClearUp sets it back to null.
            if (player == null)
            {
                player = new VideoPlayer(VideoFile);
                player.PlayStateChanged += OnPlayStateChanged;
                // Progress is the fraction cur / total. For example, 15000 of 60000 gives 0.25. A
                // total of 0 shows 0 instead of dividing by zero.
                player.PlayTick += (cur, total) => ControlExtensions.SafeBeginInvokeCallback(this, () => progressBar.SetPlayingProgress(total > 0 ? cur / (double)total : 0));
                player.OnVideoData += OnPlayerVideoData;
            }
            player.Start();
        }

        private void OnProgressBarScroll(double value)
        {
            // Before the first play there is no player, so dragging the bar does nothing.
            if (player != null && player.TotalDuration > 0)
            {
                value = Math.Max(0, Math.Min(1, value));
                // The fraction is clamped to 0–1 and scaled by the total. For example, 0.5 of
                // 60000 seeks to 30000.
                player.SeekTo((long)(value * player.TotalDuration));
                progressBar.SetPlayingProgress(value);
            }
        }

        private void OnPlayStateChanged(VideoPlayer.PlayState state)
        {
            ControlExtensions.SafeBeginInvokeCallback(this, () =>
            {
                UpdatePlayButton();
                IsVideoPlayingChanged(this);
            });
        }

        /// <summary>Copies a frame of the playing video (32 bits a pixel, rows of width * 4 bytes) and shows it under the marks.</summary>
        private void OnPlayerVideoData(IntPtr buf, int width, int height)
        {
            if (buf == IntPtr.Zero || width <= 0 || height <= 0)
            {
                return;
            }
            Bitmap frame;
            // This Bitmap only wraps the caller's buffer. The stride is width * 4, so a 1280-wide
            // frame has 5120-byte rows.
            using (var data = new Bitmap(width, height, width * 4, PixelFormat.Format32bppRgb, buf))
            {
                // new Bitmap(data) copies the pixels into memory the bitmap owns, so the frame
                // outlives the buffer once the wrapper is disposed.
                frame = new Bitmap(data);
            }
            ControlExtensions.SafeBeginInvokeCallback(this, () =>
            {
                playingFrame?.Dispose();
                playingFrame = frame;
                // Invalidate(true) also repaints MarkCtrl, so the marks are redrawn over the new
                // frame.
                Invalidate(true);
            });
        }

        private void UpdatePlayButton()
        {
            if (IsPlaying)
            {
                btnPlay.SetImages(ResMgr.Table.PlayerVideoPauseNormal, ResMgr.Table.PlayerVideoPauseHover, ResMgr.Table.PlayerVideoPauseDown);
            }
            else
            {
                btnPlay.SetImages(ResMgr.Table.PlayerVideoPlayNormal, ResMgr.Table.PlayerVideoPlayHover, ResMgr.Table.PlayerVideoPlayDown);
            }
        }

        /// <summary>Stops the preview at the start, showing the first frame again.</summary>
        public void StopVideoPlayer()
        {
            // With no player yet, nothing has played and the first frame is already showing.
            if (player != null)
            {
                player.FakeStop();
                playingFrame?.Dispose();
                // Once playingFrame is null, OnPaint falls back to firstFrame.
                playingFrame = null;
                progressBar.SetPlayingProgress(0);
                Invalidate(true);
            }
        }

        /// <summary>
        /// Frees the player, marks and both frames. Afterwards OnPaint draws only black, and a new
        /// play click builds a new player.
        /// </summary>
        public void ClearUp()
        {
            player?.Dispose();
            player = null;
            markCtrl.Clear();
            playingFrame?.Dispose();
            playingFrame = null;
            firstFrame?.Dispose();
            firstFrame = null;
        }

        #endregion

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            UpdateMarkerCtrlBounds();
        }

        /// <summary>Fits the marks' area to the video's shape in the space above the player bar.</summary>
        private void UpdateMarkerCtrlBounds()
        {
            // When VideoInfo gave 0, the first frame's own size is used. When both are missing,
            // the bounds are left as they are.
            int w = VideoWidth > 0 ? VideoWidth : firstFrame?.Width ?? 0;
            int h = VideoHeight > 0 ? VideoHeight : firstFrame?.Height ?? 0;
            var area = new Rectangle(0, 0, ClientSize.Width, ClientSize.Height - pnlPlayer.Height);
            if (w == 0 || h == 0 || area.Width <= 0 || area.Height <= 0)
            {
                return;
            }
            double rimg = (double)w / h;
            double rself = (double)area.Width / area.Height;
            // A video wider than the area fills its width and is centred vertically. For example,
            // 1920x800 (ratio 2.4) in a 640x360 area gives a height of 266 at y = 47.
            if (rimg > rself)
            {
                int height = (int)(area.Width / rimg);
                markCtrl.Bounds = new Rectangle(0, (area.Height - height) / 2, area.Width, height);
            }
            else
            {
                // A narrower video fills the height and is centred horizontally. For example,
                // 1080x1920 (0.5625) in 640x360 gives a width of 202 at x = 219.
                int width = (int)(area.Height * rimg);
                markCtrl.Bounds = new Rectangle((area.Width - width) / 2, 0, width, area.Height);
            }
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // The black clear forms the letterbox bars around the frame drawn at MarkCtrl's
            // bounds.
            e.Graphics.Clear(Color.Black);
            var frame = playingFrame ?? firstFrame;
            if (frame != null)
            {
                e.Graphics.DrawImage(frame, markCtrl.Bounds);
            }
        }

        #region marks

        /// <summary>
        /// Text marks get the video's pixel size, read once in the constructor.
        /// </summary>
        private Size TextTargetSize => new Size(VideoWidth, VideoHeight);

        public void AddTextMarker()
        {
            TextMarker marker = markCtrl.CreateTextMarker(null);
            marker.TextTargetSize = TextTargetSize;
            markCtrl.AddMarker(marker, true);
            markCtrl.SelectMarker(marker);
            markCtrl.Invalidate();
        }

        public void AddImageMark(string imagePath)
        {
            ImageMarker marker = markCtrl.CreateImageMarker(imagePath);
            markCtrl.AddMarker(marker, true);
            markCtrl.SelectMarker(marker);
            markCtrl.Invalidate();
        }

        /// <summary>Adds a copy of the mark, with its Id, as apply to all does.</summary>
        public void CopyMark(Marker marker)
        {
            if (marker is ImageMarker)
            {
                ImageMarker im = marker as ImageMarker;
                ImageMarker nm = markCtrl.CreateImageMarker(im.Image);
                nm.SizePercent = im.SizePercent;
                nm.Clone(im);
                // The source image's aspect ratio is used to work out the copy's height fraction
                // from its own width. For example, a 200x100 image gives 2, and a width of 300 in
                // a 600-high frame gives 300 / 2 / 600 = 0.25.
                float rimg = (float)im.ActualWidth / im.ActualHeight;
                float nh = nm.ActualWidth / rimg / nm.OwnerSize.Height;
                // Only when the top fraction exceeds the height fraction does the top move by the
                // height lost, in pixels, so the bottom edge stays put. For example, 0.3 shrinking
                // to 0.25 in 600 pixels moves the top down 30 pixels.
                if (nm.Top > nm.Height)
                {
                    float d = (nm.Height - nh) * nm.OwnerSize.Height;
                    nm.Top = (nm.ActualTop + d) / nm.OwnerSize.Height;
                }
                nm.Height = nh;
                markCtrl.AddMarker(nm, true);
            }
            else
            {
                TextMarker nm = markCtrl.CreateTextMarker(null);
                // The target size is set before Clone copies the source mark's settings.
                nm.TextTargetSize = TextTargetSize;
                nm.Clone(marker);
                markCtrl.AddMarker(nm, true);
            }
            markCtrl.Invalidate();
        }

        public void Remove(Marker marker)
        {
            markCtrl.RemoveMarker(marker, false);
            markCtrl.Invalidate();
        }

        public void TextMarkContentChanged(string content)
        {
            markCtrl.MarkTextContentChanged(content);
        }

        public void TextMarkColorChanged(Color color)
        {
            markCtrl.MarkTextColorChanged(color);
        }

        public void TextMarkSizeChanged(int size)
        {
            markCtrl.MarkTextSizeChanged(size);
        }

        public void TextMarkBoldChanged(bool isBold)
        {
            markCtrl.MarkTextBoldChanged(isBold);
        }

        public void TextMarkItalicChanged(bool isItalic)
        {
            markCtrl.MarkTextItalicChanged(isItalic);
        }

        public void TextMarkFontFamilyChanged(FontFamily fontFamily)
        {
            markCtrl.MarkTextFontFamilyChanged(fontFamily);
        }

        public void TransparencyChanged(int value)
        {
            markCtrl.TransparencyChanged(value);
        }

        public void RotateChanged(int value)
        {
            markCtrl.RotateChanged(value);
        }

        /// <summary>Tiles the selected mark or puts it back, whether it is text or an image.</summary>
        public void TileClicked(bool isTile)
        {
            markCtrl.ImageTileClicked(isTile);
            markCtrl.TextTileClicked(isTile);
        }

        public void SudokuClicked(bool isSudokuChoose)
        {
            markCtrl.SudokuClicked(isSudokuChoose);
        }

        public void SudokuLocationChanged(Sudoku.Locations location)
        {
            markCtrl.SudokuLocationChanged(location);
        }

        public void ImageSizeChanged(int value)
        {
            markCtrl.ImageSizeChanged(value);
        }

        public void Redo()
        {
            markCtrl.Redo();
        }

        public Marker Undo()
        {
            return markCtrl.Undo();
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The frames and marks are released by ClearUp, not here.
                player?.Dispose();
                components?.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.markCtrl = new MarkCtrl();
            this.pnlPlayer = new Panel();
            this.btnPlay = new ImageButton();
            this.progressBar = new PlayerProgressBar();
            this.pnlPlayer.SuspendLayout();
            this.SuspendLayout();
            // 
            // markCtrl
            // 
            this.markCtrl.Location = new Point(0, 0);
            this.markCtrl.Name = "markCtrl";
            this.markCtrl.Padding = new Padding(9, 23, 9, 9);
            this.markCtrl.Size = new Size(101, 75);
            this.markCtrl.TabIndex = 0;
            // 
            // btnPlay
            // 
            this.btnPlay.Cursor = Cursors.Hand;
            this.btnPlay.Dock = DockStyle.Left;
            this.btnPlay.Name = "btnPlay";
            this.btnPlay.Size = new Size(40, 40);
            this.btnPlay.TabIndex = 0;
            this.btnPlay.Click += new EventHandler(this.btnPlay_Click);
            // 
            // progressBar
            // 
            this.progressBar.Cursor = Cursors.Hand;
            this.progressBar.Dock = DockStyle.Fill;
            this.progressBar.Name = "progressBar";
            this.progressBar.TabIndex = 1;
            // 
            // pnlPlayer
            // 
            this.pnlPlayer.BackColor = Color.FromArgb(51, 51, 51);
            this.pnlPlayer.Controls.Add(this.progressBar);
            this.pnlPlayer.Controls.Add(this.btnPlay);
            this.pnlPlayer.Dock = DockStyle.Bottom;
            this.pnlPlayer.Name = "pnlPlayer";
            this.pnlPlayer.Size = new Size(640, 40);
            this.pnlPlayer.TabIndex = 1;
            // 
            // AddMarkerVideoShowCtrl
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.markCtrl);
            this.Controls.Add(this.pnlPlayer);
            this.DoubleBuffered = true;
            this.Name = "AddMarkerVideoShowCtrl";
            this.Size = new Size(640, 400);
            this.pnlPlayer.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
