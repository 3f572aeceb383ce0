/*
 * Runs the screen that adds watermarks to videos. Videos are picked in a dialog or dropped onto
 * the control, then read on a background task for a first frame and their size. Each one is listed
 * in thumbnailList and gets its own AddMarkerVideoShowCtrl, held in videoShowCtrls under its file
 * path, and only the selected one is visible. The marker panel addMarkBtnsOperCtrl sends every
 * edit to the control that GetShowingCtrl returns, and the apply-all option copies a marker, under
 * a shared Id, to every other video. StartConvert collects the videos that carry a valid marker
 * and passes them to DoConvert on a task, which starts one VideoConverter per file and waits
 * whenever too many are converting. Converter callbacks write results into thumbnailList,
 * recompute IsConverting from the convertors map and show a finish message when the run ends.
 */
using Zenvitor.CommUtilities;
using Zenvitor.WatermarkRemover.Controls;
using Zenvitor.WatermarkRemover.Controls.AddMarker;
using Zenvitor.WatermarkRemover.Properties;
using Zenvitor.WatermarkRemover.WXFFMPEG;
using log4net;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Zenvitor.WatermarkRemover
{
    /// <summary>
    /// Control updates reached from Task.Factory tasks or converter callbacks go through
    /// ControlExtensions.SafeInvokeCallback or SafeBeginInvokeCallback, while the handlers bound in
    /// BindControlEvents and the button handlers run directly.
    /// </summary>
    public class VideoAddMarkView : UserControl
    {
        private ILog log = LogManager.GetLogger(typeof(VideoAddMarkView));
        /// <summary>
        /// First-frame images keyed by source path, filled by ReadVideoFiles on a pool task and
        /// read on the UI side, hence the concurrent map; an entry is disposed when its file is
        /// removed or the list is cleared.
        /// </summary>
        private ConcurrentDictionary<string, Image> videoImgList = new ConcurrentDictionary<string, Image>();
        private IntPtr convertID = IntPtr.Zero;
        private bool isLastConvertItem = false;
        /// <summary>
        /// Number of converters that reached Completed in the current run; StopConvert reads it to
        /// decide whether the finish message should still appear.
        /// </summary>
        private int convertCompleteCount = 0;
        /// <summary>
        /// Set to the number of videos in a run by DoConvert and decremented just before each one
        /// is started, so it reaches 0 once the last video has been handed to InterDoConvert.
        /// </summary>
        private int convertCount = 0;
        /// <summary>
        /// Output path of the most recent completed conversion, opened in its folder when the user
        /// confirms the finish message.
        /// </summary>
        private string lastFinishedFile = string.Empty;
        /// <summary>
        /// Raised by StopConvert and checked by DoConvert before each start, so no further videos
        /// are started once a stop is requested.
        /// </summary>
        private bool convertStopping = false;
        /// <summary>
        /// One VideoConverter per source path for the current run; it is added from the DoConvert
        /// task and scanned by CheckAllConvertFinished, which makes it the only source of truth for
        /// IsConverting.
        /// </summary>
        private ConcurrentDictionary<string, VideoConverter> convertors = new ConcurrentDictionary<string, VideoConverter>();
        /// <summary>
        /// Per-video show controls keyed by full file path; GetShowingCtrl picks the entry matching
        /// selectedFile.
        /// </summary>
        private Dictionary<string, AddMarkerVideoShowCtrl> videoShowCtrls = new Dictionary<string, AddMarkerVideoShowCtrl>();
        private string selectedFile = "";
        private bool isGuideVisible = true;
        private bool isConverting = false;
        private bool convertValid;
        /// <summary>
        /// Initialised with an empty delegate so it can be raised without a null check.
        /// </summary>
        public event Action IsConvertingChanged = () => { };

        public bool IsConverting
        {
            get { return isConverting; }
            // Raises the change notification only when the value really flips, so assigning the
            // same state again from several callbacks causes no extra UI work.
            private set
            {
                if (isConverting != value)
                {
                    isConverting = value;
                    OnIsConvertingChanged();
                }
            }
        }

        public event Action ConvertValidChanged = () => { };
        /// <summary>
        /// Raises ConvertValidChanged only on a real change; several places recompute it (file
        /// add/remove, playback, convert state) and each assignment simply overwrites the previous
        /// result.
        /// </summary>
        public bool ConvertValid
        {
            get
            {
                return convertValid;
            }
            set
            {
                if (convertValid != value)
                {
                    convertValid = value;
                    ConvertValidChanged();
                }
            }
        }

        public bool IsGuideVisible
        {
            get
            {
                return isGuideVisible;
            }

            // The guide shows while no video is loaded, and the marker panel is disabled for that
            // time because it has no control to send edits to.
            set
            {
                if (isGuideVisible != value)
                {
                    isGuideVisible = value;
                    lblDrag.Visible = btnDrag.Visible = IsGuideVisible;
                    addMarkBtnsOperCtrl.Enabled = !IsGuideVisible;
                }
            }
        }

        public VideoAddMarkView()
        {
            // InitializeComponent must run first so every control exists before styles, event
            // bindings and texts are applied to it.
            InitializeComponent();
            LoadVisualStyles();
            BindControlEvents();

            DragDrop += this.OnDragDrop;
            DragEnter += this.OnDragEnter;
            // Called once directly so the texts are set at start-up, then again on every later
            // language switch.
            OnLanguageChanged();
            LanguageHelper.LanguageChanged += this.OnLanguageChanged;
        }

        private void OnIsConvertingChanged()
        {
            // Marshalled because IsConverting is assigned from the DoConvert task and from
            // converter callbacks as well as the UI thread.
            ControlExtensions.SafeInvokeCallback(this, () =>
            {
                var ctrl = GetShowingCtrl();
                if (ctrl != null)
                {
                    ctrl.IsConverting = IsConverting;
                }
                // Marker editing, the video area and the thumbnail strip are all locked while
                // converting so markers and the file set cannot change under a running conversion.
                addMarkBtnsOperCtrl.Enabled = pnlVideo.Enabled = pnlBottom.Enabled = !IsConverting;
                IsConvertingChanged();
                // Stays true throughout a conversion; otherwise it depends only on whether any
                // files are listed.
                ConvertValid = IsConverting || thumbnailList.FilesCount > 0;
            });
        }

        private static readonly Pen borderPen = new Pen(Color.FromArgb(221, 221, 221));

        /// <summary>
        /// Undoes the last step on the shown video. If that step had removed an apply-all marker
        /// that no longer exists here, the same Undo is repeated on every other video that still
        /// holds a marker with that Id, so the copies stay in step. For example, with videos A
        /// (shown), B and C all holding marker Id 7, undoing on A leaves A without Id 7, so B and C
        /// are each undone once.
        /// </summary>
        public void Undo()
        {
            var undoMarker = GetShowingCtrl()?.Undo();
            if (undoMarker != null && undoMarker.IsApplyAllChecked && !GetShowingCtrl().GetMarkers().Contains(undoMarker))
            {
                foreach (var item in videoShowCtrls)
                {
                    var ctrl = item.Value;
                    if (ctrl != GetShowingCtrl() && ctrl.GetMarkers().FirstOrDefault(marker => marker.Id == undoMarker.Id) != null)
                    {
                        ctrl.Undo();
                    }
                }
            }
        }

        public void Redo()
        {
            GetShowingCtrl()?.Redo();
        }

        /// <summary>
        /// Answers with the first visible show control rather than selectedFile, and returns an
        /// empty string when none is visible.
        /// </summary>
        public string GetSelectedFile()
        {
            return videoShowCtrls.Values.FirstOrDefault(ctrl => ctrl.Visible)?.VideoFile ?? "";
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            UpdateLayout();
            // Layout is recomputed on every resize because the drag guide is centred by hand
            // inside pnlVideo.
            this.SizeChanged += (c, f) => UpdateLayout();
        }

        /// <summary>
        /// Selectors are drawn only for the visible video and only while this view itself is shown;
        /// hiding the view hides them for all controls.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            foreach (var item in videoShowCtrls)
            {
                item.Value.ShowSelectors(Visible && item.Value.Visible);
            }
        }

        #region 事件绑定

        private void BindControlEvents()
        {
            // Every marker-panel event below is forwarded to the currently shown video only; when
            // nothing is selected the null-conditional call does nothing.
            thumbnailList.AddingFile += () => InterAddFiles();
            thumbnailList.SelectedFileChanged += this.OnThumbnailListSelectedFileChanged;
            thumbnailList.FileAdded += this.OnThumbnailListFileAdded;
            thumbnailList.FileRemoved += this.OnThumbnailListFileRemoved;
            thumbnailList.GetFileThumbnailCallback = this.OnThumbnailListGetFileThumbnail;
            addMarkBtnsOperCtrl.AddTextMarkClicked += this.OnAddTextMarkClicked;
            addMarkBtnsOperCtrl.TextMarkContentChanged += (content) =>
            {
                GetShowingCtrl()?.TextMarkContentChanged(content);
            };
            addMarkBtnsOperCtrl.TextMarkColorChanged += (color) =>
            {
                GetShowingCtrl()?.TextMarkColorChanged(color);
            };
            addMarkBtnsOperCtrl.TextMarkFontFamilyChanged += (fontFamily) =>
            {
                GetShowingCtrl()?.TextMarkFontFamilyChanged(fontFamily);
            };
            addMarkBtnsOperCtrl.TextMarkItalicChanged += (isItalic) =>
            {
                GetShowingCtrl()?.TextMarkItalicChanged(isItalic);
            };
            addMarkBtnsOperCtrl.TextMarkBoldChanged += (isBold) =>
            {
                GetShowingCtrl()?.TextMarkBoldChanged(isBold);
            };
            addMarkBtnsOperCtrl.TextMarkSizeChanged += (size) =>
            {
                GetShowingCtrl()?.TextMarkSizeChanged(size);
            };
            addMarkBtnsOperCtrl.TextMarkTileClicked += (isTileText) =>
            {
                GetShowingCtrl()?.TileClicked(isTileText);
            };
            addMarkBtnsOperCtrl.TextMarkRotateChanged += (value) =>
            {
                GetShowingCtrl()?.RotateChanged(value);
            };
            addMarkBtnsOperCtrl.TextMarkTransparencyChanged += (value) =>
            {
                GetShowingCtrl()?.TransparencyChanged(value);
            };
            addMarkBtnsOperCtrl.TextMarkSudokuClicked += (isSudokuChoose) =>
            {
                GetShowingCtrl()?.SudokuClicked(isSudokuChoose);
            };
            addMarkBtnsOperCtrl.TextMarkSudokuLocationChanged += (location) =>
            {
                GetShowingCtrl()?.SudokuLocationChanged(location);
            };
            // Checking apply-all gives the selected marker a shared Id if it has none (0 means
            // unassigned, so it takes Marker.IdCounter and advances it). Earlier copies with that
            // Id are then removed from the other videos before fresh copies are made, so checking
            // again does not duplicate them. Unchecking only clears the flag and leaves existing
            // copies in place.
            addMarkBtnsOperCtrl.ApplyAllCheckedChanged += (isChecked) => {

                var marker = GetShowingCtrl().GetSelectedMarker();
                if (marker != null)
                {
                    marker.IsApplyAllChecked = isChecked;
                }
                    
                if (isChecked)
                {
                    BehaviorData.AddCount("click_videoAddMark_applyAll", 1);
                    if (marker != null)
                    {
                        marker.Id = marker.Id != 0 ? marker.Id : Marker.IdCounter++;
                        //clear other Mark
                        ClearAllMark();
                        CopyMarkToAll(marker);
                    }                   
                }
            };
            addMarkBtnsOperCtrl.AddImageMarkClicked += this.OnAddImageMarkClicked;
            addMarkBtnsOperCtrl.ImageMarkTransparencyChanged += (value) =>
            {
                GetShowingCtrl()?.TransparencyChanged(value);
            };
            addMarkBtnsOperCtrl.ImageMarkTileClicked += (isTileImage) =>
            {
                GetShowingCtrl()?.TileClicked(isTileImage);
            };
            addMarkBtnsOperCtrl.ImageMarkSudokuClicked += (isSudokuChoose) =>
            {
                GetShowingCtrl()?.SudokuClicked(isSudokuChoose);
            };
            addMarkBtnsOperCtrl.ImageMarkSudokuLocationChanged += (location) =>
            {
                GetShowingCtrl()?.SudokuLocationChanged(location);
            };
            addMarkBtnsOperCtrl.ImageMarkSizeChanged += (value) =>
            {
                GetShowingCtrl()?.ImageSizeChanged(value);
            };
            addMarkBtnsOperCtrl.ImageMarkRotateChanged += (value) =>
            {
                GetShowingCtrl()?.RotateChanged(value);
            };
        }

        /// <summary>
        /// Reports the number of loaded videos as a bucketed value, then blocks the calling thread
        /// for one second; nothing is sent when no video is loaded.
        /// </summary>
        public void UploadBehaviorData()
        {
            if(videoShowCtrls.Count > 0)
            {
                BehaviorData.AddUse("click_videoAddMark_number", BehaviorData.GetSectionString(videoShowCtrls.Count));
                System.Threading.Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// An empty selection is ignored, leaving the previous video shown.
        /// </summary>
        private void OnThumbnailListSelectedFileChanged()
        {
            var file = thumbnailList.SelectedFile;
            if (string.IsNullOrEmpty(file))
            {
                return;
            }

            // The old video is stopped before selectedFile changes, because GetShowingCtrl
            // resolves the shown control through selectedFile and would otherwise stop the new one
            // instead.
            GetShowingCtrl()?.StopVideoPlayer();
            selectedFile = file;
            foreach (var item in videoShowCtrls)
            {
                var ctrl = item.Value;
                // Exactly the entry whose key equals the selected path becomes visible, and the
                // marker panel is refreshed from that control's selected marker.
                ctrl.Visible = item.Key == selectedFile;
                if (ctrl.Visible)
                {
                    ctrl.ShowSelectors(true);
                    addMarkBtnsOperCtrl.UpdateByMarker(ctrl.GetSelectedMarker());
                }
            }
        }

        private void OnThumbnailListFileAdded(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return;
            }

            // Each video gets its own filled control in pnlVideo, and controls that are not
            // selected are hidden rather than removed.
            var ctrl = new AddMarkerVideoShowCtrl(filePath)
            {
                BackColor = Color.LightGray,
                Dock = DockStyle.Fill
            };
            ctrl.IsVideoPlayingChanged += this.OnVideoShowCtrlIsPlayingChanged;
            ctrl.MarkerSelected += this.OnVideoShowCtrlMarkerSelected;
            ctrl.MarkerChanged += this.OnVideoShowCtrlMarkerChanged;
            pnlVideo.Controls.Add(ctrl);

            // A path that is already present is replaced in the map, so there is at most one entry
            // per path.
            if (videoShowCtrls.ContainsKey(filePath))
            {
                videoShowCtrls.Remove(filePath);
            }
            videoShowCtrls.Add(filePath, ctrl);
            btnAdd.Visible = btnClear.Visible = videoShowCtrls.Count > 0;
            ConvertValid = !IsConverting && videoShowCtrls.Count > 0;
            // The apply-all checkbox is only offered when there are at least two videos to copy
            // to.
            addMarkBtnsOperCtrl.SetCkVisibility(videoShowCtrls.Count > 1);
        }

        private void OnVideoShowCtrlMarkerChanged(Marker marker)
        {
            addMarkBtnsOperCtrl.UpdateByMarker(marker);
        }

        /// <summary>
        /// Unknown or empty paths are ignored. Otherwise the control is torn down, the cached first
        /// frame is disposed, and the guide and button states are recomputed from the remaining
        /// count.
        /// </summary>
        private void OnThumbnailListFileRemoved(string filePath)
        {
            if (string.IsNullOrEmpty(filePath) || !videoShowCtrls.ContainsKey(filePath))
            {
                return;
            }

            var ctrl = videoShowCtrls[filePath];
            ctrl.MarkerSelected -= this.OnVideoShowCtrlMarkerSelected;
            ctrl.ShowSelectors(false);
            ctrl.ClearUp();
            pnlVideo.Controls.Remove(ctrl);
            videoShowCtrls.Remove(filePath);
            btnAdd.Visible = btnClear.Visible = videoShowCtrls.Count > 0;
            IsGuideVisible = videoShowCtrls.Count == 0;
            ConvertValid = !IsConverting && videoShowCtrls.Count > 0;
            Image img;
            videoImgList.TryRemove(filePath, out img);
            img?.Dispose();
            addMarkBtnsOperCtrl.SetCkVisibility(videoShowCtrls.Count > 1);
        }

        /// <summary>
        /// Builds a new Bitmap scaled to the requested size from the cached first frame each time,
        /// so the cached image stays owned by videoImgList. It returns null when no frame is cached
        /// or scaling throws, and a failure is only logged.
        /// </summary>
        private Image OnThumbnailListGetFileThumbnail(string filePath, Size imageSize)
        {
            if (!string.IsNullOrEmpty(filePath) && videoImgList.ContainsKey(filePath))
            {
                Image img = null;
                if (videoImgList.TryGetValue(filePath, out img) && img != null)
                {
                    try
                    {
                        return new Bitmap(img, imageSize);
                    }
                    catch (Exception ex)
                    {
                        log.ErrorFormat("Error in create thumb: {0}, {1}, {2}", filePath, imageSize.ToString(), ex.Message);
                    }
                }
            }
            return null;
        }

        #endregion

        /// <summary>
        /// Returns null when nothing is selected or the selected path has no control, so callers
        /// must handle null.
        /// </summary>
        private AddMarkerVideoShowCtrl GetShowingCtrl()
        {
            if (!string.IsNullOrEmpty(selectedFile) && videoShowCtrls.ContainsKey(selectedFile))
            {
                return videoShowCtrls[selectedFile];
            }
            return null;
        }

        /// <summary>
        /// async void so the image resize can run off the UI thread. The await resumes on the UI
        /// thread, which is why vsc and the panel can be touched afterwards.
        /// </summary>
        private async void OnAddImageMarkClicked()
        {
            AddMarkerVideoShowCtrl vsc= GetShowingCtrl();
            if(vsc == null)
            {               
                return;
            }
            // If adding is refused, or the dialog is cancelled, or the resize returns no path, the
            // panel is reset from the current marker so any button pressed for this action no
            // longer shows as active.
            if (IsAddVaild(vsc))
            {
                
                string imagePath = "";
                using (var fileDlg = new OpenFileDialog
                {
                    Title = LangEx.Get("SelectFiles"),
                    Filter = ImageHelper.GetImageFileFilter()
                })
                {
                    if (fileDlg.ShowDialog(FindForm()) == DialogResult.OK)
                    {
                        imagePath = await Task.Run(() =>
                        {
                            // The chosen image may be replaced by a resized copy sized against
                            // AppConfig.OutputResolution; the returned path is the one that gets
                            // added as the mark.
                            return ImageHelper.ResizeIfNeeded(fileDlg.FileName, AppConfig.OutputResolution);
                        });
                    }
                }
                   
                if(!string.IsNullOrEmpty(imagePath)  )
                {
                    vsc.AddImageMark(imagePath);
                }
                else
                {
                    addMarkBtnsOperCtrl.UpdateByMarker(vsc.GetSelectedMarker());
                }
            }
            else
            {
                addMarkBtnsOperCtrl.UpdateByMarker(vsc.GetSelectedMarker());
                MessageForm.Show(this.FindForm(), LangEx.Get("TrialLimits5"), App.Name, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, false);
            }
        }

        private void OnAddTextMarkClicked()
        {
            AddMarkerVideoShowCtrl vsc = GetShowingCtrl();
            if (vsc == null)
            {
                return;
            }
           
            if (IsAddVaild(vsc))
            {
                vsc.AddTextMarker();
            }
            else
            {
                addMarkBtnsOperCtrl.UpdateByMarker(vsc.GetSelectedMarker());
                MessageForm.Show(this.FindForm(), LangEx.Get("TrialLimits5"), App.Name, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, false);
            }
        }

        /// <summary>
        /// Activated accounts have no limit; otherwise a video may add a marker only while it holds
        /// fewer than App.MaxSelectorNum elements. For example, with a limit of 3, a video holding
        /// 2 elements may add one more, and at 3 the add is refused with the trial message.
        /// </summary>
        private bool IsAddVaild(AddMarkerVideoShowCtrl videoShowCtrl)
        {
            return Account.IsActived || videoShowCtrl.GetElementCounts() < App.MaxSelectorNum;
        }

        /// <summary>
        /// Draws a one-pixel separator along the top edge of the button strip with the shared
        /// borderPen.
        /// </summary>
        private void pnlClear_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.DrawLine(borderPen, 0, 0, pnlClear.Width, 0);
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            InterAddFiles();
        }

        private void btnDrag_Click(object sender, EventArgs e)
        {
            InterAddFiles();
        }

        /// <summary>
        /// Tears down everything in order: converters, cached frames, the thumbnail list, then each
        /// show control, which first hides its selectors and is removed from pnlVideo before it is
        /// cleared up. The marker panel is reset at the end.
        /// </summary>
        private void btnClear_Click(object sender, EventArgs e)
        {
            foreach (var item in convertors)
            {
                item.Value.Dispose();
            }
            convertors.Clear();
            foreach (var img in videoImgList.Values)
            {
                img.Dispose();
            }
            videoImgList.Clear();
            thumbnailList.Clear();
            foreach (var item in videoShowCtrls)
            {
                item.Value?.ShowSelectors(false);
                pnlVideo.Controls.Remove(item.Value);
                item.Value?.ClearUp();
            }
            videoShowCtrls.Clear();
            btnClear.Visible = btnAdd.Visible = false;
            ConvertValid = false;
            IsGuideVisible = true;
            addMarkBtnsOperCtrl.IniMarkBtnsOper();
        }
        /// <summary>
        /// Copies the given marker to every video except the shown one, and does nothing if the
        /// shown video has no markers at all.
        /// </summary>
        private void CopyMarkToAll(Marker marker)
        {
            AddMarkerVideoShowCtrl ctrl = GetShowingCtrl();
            if (ctrl.GetMarkers().Length == 0)
            {
                return;
            }
            foreach (var item in videoShowCtrls)
            {
                if (!item.Value.Equals(ctrl))
                {
                    item.Value.CopyMark(marker);
                }
            }
        }

        /// <summary>
        /// Removes from every other video the marker whose Id matches the shown video's selected
        /// marker, at most one per video because FirstOrDefault stops at the first match.
        /// </summary>
        private void ClearAllMark()
        {
            var showCtrl = GetShowingCtrl();
            foreach (var item in videoShowCtrls)
            {
                if (!item.Value.Equals(showCtrl))
                {
                    var clearMarker = item.Value.GetMarkers().FirstOrDefault(marker => marker.Id == showCtrl.GetSelectedMarker().Id);
                    if (clearMarker != null)
                    {
                        item.Value.Remove(clearMarker);
                    }
                }
            }
        }

        private void InterAddFiles()
        {
            string initDir = string.Empty;
            // The dialog opens in the last used folder only if that folder still exists, and the
            // folder of the chosen file is saved back for next time.
            if (!string.IsNullOrEmpty(AppConfig.VideoViewOpenDir) && Directory.Exists(AppConfig.VideoViewOpenDir))
            {
                initDir = AppConfig.VideoViewOpenDir;
            }

            string[] files = null;
            using (var dlg = new OpenFileDialog()
            {
                ShowHelp = false,
                Multiselect = true,
                InitialDirectory = initDir
            })
            {
                dlg.Title = LangEx.Get("SelectFiles");
                dlg.Filter = VideoFileHelper.GetVideoFileFilter();
                if (dlg.ShowDialog(FindForm()) == DialogResult.OK)
                {
                    files = dlg.FileNames;
                    AppConfig.VideoViewOpenDir = Path.GetDirectoryName(dlg.FileName);
                }
            }

            if (files != null && files.Length > 0)
            {
                // Paths already loaded are dropped, so adding the same video twice does nothing.
                // btnAdd is disabled until ReadVideoFiles finishes on the task.
                var validFiles = files.Where(f => !string.IsNullOrEmpty(f) && !videoShowCtrls.ContainsKey(f)).ToArray();
                if (validFiles.Length > 0)
                {
                    btnAdd.Enabled = false;
                    Task.Factory.StartNew((o) =>
                    {
                        ReadVideoFiles(o as string[]);
                    }, validFiles);
                }
            }
        }

        /// <summary>
        /// Runs on a pool task. For each real video file it extracts the first frame to a temporary
        /// file, loads it into videoImgList, deletes the temporary file and records a resolution
        /// bucket from the larger side. Non-video files are skipped silently.
        /// </summary>
        private void ReadVideoFiles(string[] files)
        {
            List<string> videosToAdd = new List<string>();
            if (files != null && files.Length > 0)
            {
                foreach (var item in files)
                {
                    if (VideoFileHelper.IsVideoFile(item))
                    {
                        videosToAdd.Add(item);
                        string firstImg = null;
                        using (var videoInfo = new VideoInfo(item))
                        {
                            videoInfo.Initialize();
                            firstImg = videoInfo.GetFirstImage();
                            BehaviorData.AddUse("click_videoAddMark_resolution", BehaviorData.GetResolutionString(Math.Max(videoInfo.VideoImageWidth, videoInfo.VideoImageHeight)));
                        }
                        var image = ImageHelper.ReadFromFile(firstImg);
                        if (image != null)
                        {
                            videoImgList.TryAdd(item, image);
                        }
                        // The temporary frame file is deleted even when loading it failed, so no
                        // extracted frame is left behind.
                        FileDirectoryHelper.TryDelFile(firstImg);
                    }
                }
            }

            ControlExtensions.SafeInvokeCallback(this, () =>
            {
                // The list and buttons are updated on the UI thread once all files are read.
                // Whether any video is playing is passed to AddFiles, and btnAdd is re-enabled
                // even if no file was valid.
                thumbnailList.AddFiles(videosToAdd.ToArray(), !videoShowCtrls.Any(vsc => vsc.Value.IsPlaying));
                btnAdd.Enabled = true;
                ConvertValid = IsConverting || thumbnailList.FilesCount > 0;
                IsGuideVisible = thumbnailList.FilesCount == 0;
            });
        }

        private void OnDragDrop(object sender, DragEventArgs e)
        {
            // Only drops accepted as Copy by OnDragEnter are handled. Duplicates are filtered and
            // reading runs on a task, exactly as in InterAddFiles.
            if (e.Effect == DragDropEffects.Copy)
            {
                string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
                if (files != null && files.Length > 0)
                {
                    string[] validFiles = files.Where(f => !string.IsNullOrEmpty(f) && !videoShowCtrls.ContainsKey(f)).ToArray();
                    if (validFiles.Length > 0)
                    {
                        btnAdd.Enabled = false;
                        Task.Factory.StartNew((o) =>
                        {
                            ReadVideoFiles(o as string[]);
                        }, validFiles);
                    }
                }
            }
        }

        private void OnDragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effect = DragDropEffects.Copy;
            }
        }

        /// <summary>
        /// While a video plays, converting is not offered and the thumbnail list is disabled, so
        /// the selection cannot change during playback.
        /// </summary>
        private void OnVideoShowCtrlIsPlayingChanged(AddMarkerVideoShowCtrl sender)
        {
            ConvertValid = !sender.PlayingVideo;
            thumbnailList.Enabled = !sender.PlayingVideo;
        }

        /// <summary>
        /// Panel updates come only from the visible control, so selection events from hidden videos
        /// do not overwrite the panel.
        /// </summary>
        private void OnVideoShowCtrlMarkerSelected(AddMarkerVideoShowCtrl amvsCtrl, Marker marker)
        {
            if (amvsCtrl.Visible)
            {
                addMarkBtnsOperCtrl.UpdateByMarker(marker);
            }
        }

        #region convert

        /// <summary>
        /// Leaves both values at 0 when the path has no control; InterDoConvert treats 0 as an
        /// unknown size and skips that file.
        /// </summary>
        private void GetVideoSize(string file, out int width, out int height)
        {
            width = 0;
            height = 0;
            if (!string.IsNullOrEmpty(file) && videoShowCtrls.ContainsKey(file))
            {
                var vCtrl = videoShowCtrls[file];
                if (vCtrl != null)
                {
                    width = vCtrl.VideoWidth;
                    height = vCtrl.VideoHeight;
                }
            }
        }

        /// <summary>
        /// Only videos with at least one marker whose IsValid is true are collected; the rest are
        /// left out of the run without any message.
        /// </summary>
        private List<VideoConvertData> GetVideoConvertData()
        {
            List<VideoConvertData> list = new List<VideoConvertData>();
            foreach (var item in this.videoShowCtrls)
            {
                var addMarkData = item.Value.GetAddMarkData();
                if (addMarkData != null && addMarkData.Markers.Length > 0)
                {
                    if (addMarkData.Markers.Any(o => o.IsValid))
                    {
                        list.Add(new VideoConvertData()
                        {
                            File = item.Key,
                            Duration = item.Value.GetDuration(),
                            AddMarkData = addMarkData
                        });
                    }
                }
            }

            return list;
        }

        //开始转换
        public void StartConvert()
        {
            // Ignored while a run is active. The data and video sizes are read from the controls
            // here on the UI thread, and only the plain list is passed to the DoConvert task.
            if (IsConverting)
            {
                return;
            }
            convertCount = 0;
            convertCompleteCount = 0;
            var dataList = GetVideoConvertData();
            // With nothing to convert the user gets the tip message and no task is started.
            if (dataList.Count == 0)
            {
                MessageForm.Show(this.FindForm(), LangEx.Get("SetWatermarkRegionTip2"), App.Name, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, false);
                return;
            }
            foreach (var item in dataList)
            {
                int width, height;
                GetVideoSize(item.File, out width, out height);
                item.VideoWidth = width;
                item.VideoHeight = height;
            }

            Task.Factory.StartNew((o) =>
            {
                DoConvert(o as List<VideoConvertData>);
            }, dataList);
        }

        //停止转换
        public void StopConvert()
        {
            // Sets the stop flag so DoConvert starts nothing more, then stops every converter
            // still converting. If at least one video had already completed, the finish message is
            // allowed once all converters settle.
            if (!IsConverting)
            {
                return;
            }
            log.Info("Stop convertng...");
            convertStopping = true;
            foreach (var item in convertors.Values)
            {
                if (item.State == VideoConverter.ConvertState.Coverting)
                {
                    item.StopConvert();

                    if (convertCompleteCount > 0)
                    {
                        isLastConvertItem = true;
                    }
                }
            }
        }

        /// <summary>
        /// Disposes and clears the previous run's converters, resets the run state, then starts the
        /// videos one by one.
        /// </summary>
        private void DoConvert(List<VideoConvertData> dataList)
        {
            foreach (var item in convertors)
            {
                item.Value.Dispose();
            }
            convertors.Clear();
            convertStopping = false;
            lastFinishedFile = string.Empty;
            convertCount = dataList.Count;
            isLastConvertItem = false;
            try
            {
                foreach (var data in dataList)
                {
                    try
                    {
                        //控制并发数量
                        int concurrentMax = Math.Max(1, AppConfig.ConvertConcurrent);
                        if (concurrentMax > 0)
                        {
                            // Polls every 500 ms while the number of converting converters is at
                            // or above the limit. With ConvertConcurrent 2 and three videos, the
                            // third start waits until one of the first two leaves the converting
                            // state; a value of 0 or below still allows one.
                            while (convertors.Count(c => c.Value.State == VideoConverter.ConvertState.Coverting) >= concurrentMax)
                            {
                                //已经达到上限，必须等待已在转换的任务中有转换完成的；
                                Thread.Sleep(500);
                            }
                        }
                        // Checked after the wait, so a stop requested while waiting prevents the
                        // next start.
                        if (convertStopping)
                        {
                            break;
                        }
                        // Decremented before starting, so when the last video is started
                        // convertCount is 0 and the next completion marks the run as finished.
                        convertCount--;
                        InterDoConvert(data);
                    }
                    catch (Exception ex)
                    {
                        // A failure for one video is logged and the loop moves on to the next.
                        log.ErrorFormat("Error in convert image file: {0}, {1}.", ex.Message, data?.File ?? "");
                    }
                }
            }
            finally
            {
                // Recomputed after the loop: if every video was skipped, or all have already
                // stopped, IsConverting ends up false.
                IsConverting = !CheckAllConvertFinished();
            }
        }

        private void InterDoConvert(VideoConvertData data)
        {
            if (!File.Exists(data.File))
            {
                return;
            }
            // A zero width or height means GetVideoSize found no control, so the file is skipped
            // with only a warning.
            int videoWidth = data.VideoWidth, videoHeight = data.VideoHeight;
            if (videoWidth == 0 || videoHeight == 0)
            {
                log.WarnFormat("Video size unknown, will not convert, {0}.", data.File);
                return;
            }

            long endTime = data.Duration;
            if (!Account.IsActived)
            {
                // Without activation only part of each video is converted: 30% of the duration,
                // capped at 60 * 1000. For example, a duration of 100000 gives 30000, while 500000
                // gives 150000, which is capped to 60000.
                endTime = Math.Min((data.Duration * 3 / 10), 60 * 1000);
            }
            string dstFile = FileNameHelper.GetOutputFilePath(data.File, "mp4");
            string dstFileDir = Path.GetDirectoryName(dstFile);

            if (!Directory.Exists(dstFileDir))
            {
                Zenvitor.CommUtilities.Utils.CreateDirectory(dstFileDir, "");
                // The existence check is repeated because the create call's result is not used; if
                // the folder still does not exist the video is marked failed.
                if (!Directory.Exists(dstFileDir))
                {
                    log.ErrorFormat("Failed to create dir: {0}", dstFile);
                    OnVideoConvertFailed(data.File);
                    return;
                }
            }

            var videoConvert = new VideoConverter()
            {
                SrcFile = data.File,
                DstFile = dstFile,
                StartTime = 0L,
                EndTime = endTime,
                VideoWidth = videoWidth,
                VideoHeight = videoHeight,
                AddMarkData = data.AddMarkData
            };
            videoConvert.ConvertTick += this.OnConvertTick;
            videoConvert.ConvertStateChanged += this.OnConvertStateChanged;

            // Registered before StartConvert and before IsConverting is raised, so
            // CheckAllConvertFinished can see this converter as soon as it changes state.
            convertors.TryAdd(data.File, videoConvert);
            IsConverting = true;
            videoConvert.StartConvert();
        }

        /// <summary>
        /// Handles every state change of every converter. It updates that file's result cell, then
        /// recomputes IsConverting across all converters, and when none is converting and the run
        /// is marked as last, shows the finish message.
        /// </summary>
        private void OnConvertStateChanged(VideoConverter converter)
        {
            if (converter == null)
            {
                return;
            }
            var state = converter.State;
            if (state != VideoConverter.ConvertState.Coverting)
            {
                log.InfoFormat("Video convert state: {0}, {1}.", state.ToString(), converter.LastError);
            }

            switch (state)
            {
                case VideoConverter.ConvertState.Errored:
                    {
                        OnVideoConvertFailed(converter.SrcFile);
                    }
                    break;
                case VideoConverter.ConvertState.Completed:
                    {
                        convertCompleteCount++;
                        // Once every video has been started, any completion marks the run as ready
                        // for the finish message; it is shown only after the last converter leaves
                        // the converting state.
                        if (convertCount == 0)
                        {
                            isLastConvertItem = true;
                        }
                        OnVideoConvertFinished(converter.SrcFile);
                        lastFinishedFile = converter.DstFile;
                    }
                    break;
                case VideoConverter.ConvertState.Stopped:
                    {
                        OnVideoConvertStopped(converter.SrcFile);
                    }
                    break;
                default:
                    break;
            }

            IsConverting = !CheckAllConvertFinished();
            if (!IsConverting && isLastConvertItem)
            {
                // Posted with the Begin variant, and choosing OK opens the folder holding the last
                // completed output.
                ControlExtensions.SafeBeginInvokeCallback(this, () =>
                {

                    var result = MessageForm.Show(this.FindForm(), LangEx.Get("ConvertFinished"), LangEx.Get("Finished"), MessageBoxButtons.OK, MessageBoxIcon.None, false);
                    if (result == DialogResult.OK)
                    {
                        FileDirectoryHelper.OpenDirectory("", lastFinishedFile);
                    }
                });
            }
        }

        /// <summary>
        /// True when no converter is in the converting state, including when the map is empty.
        /// </summary>
        private bool CheckAllConvertFinished()
        {
            foreach (var item in convertors.Values)
            {
                if (item.State == VideoConverter.ConvertState.Coverting)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// A completed video gets a finish mark in its thumbnail, a stopped one has its result
        /// cleared, and a failed one gets an error mark.
        /// </summary>
        private void OnVideoConvertFinished(string srcFile)
        {
            ControlExtensions.SafeInvokeCallback(this, () =>
            {
                thumbnailList.SetResult(srcFile, "√");
            });
        }
        private void OnVideoConvertStopped(string srcFile)
        {
            ControlExtensions.SafeInvokeCallback(this, () =>
            {
                thumbnailList.SetResult(srcFile, "");
            });
        }

        private void OnVideoConvertFailed(string srcFile)
        {
            ControlExtensions.SafeInvokeCallback(this, () =>
            {
                thumbnailList.SetResult(srcFile, "!");
            });
        }

        /// <summary>
        /// Shows progress as a percentage with two decimals, for example 1500 of 6000 gives "25.00
        /// %". Ticks with a zero or negative duration are ignored.
        /// </summary>
        private void OnConvertTick(VideoConverter videoConvert, long curTime, long duration)
        {
            if (duration > 0)
            {
                double percent = (double)curTime / duration * 100;
                ControlExtensions.SafeBeginInvokeCallback(this, () =>
                {
                    thumbnailList.SetResult(videoConvert.SrcFile, string.Format("{0:f2} %", percent));
                });
            }
        }

        public event Action<double, double> ProgressSectionChanged = (c, e) => { };
        #endregion

        public void LoadVisualStyles()
        {
            this.Font = Fonts.Font12;

            btnAdd.Font = btnClear.Font = Fonts.Font12;
            // Image sizes are passed through DpiHelper so the icons scale with the display.
            btnAdd.ImageSize = DpiHelper.GetScaledSize(20, 20);
            btnAdd.SetImages(ResMgr.Table.Increase, ResMgr.Table.IncreaseHover, ResMgr.Table.IncreaseDown);
            btnClear.ImageSize = DpiHelper.GetScaledSize(20, 20);
            btnClear.SetImages(ResMgr.Table.Garbage, ResMgr.Table.GarbageHover, ResMgr.Table.GarbageDown);
            btnDrag.ImageSize = DpiHelper.GetScaledSize(47, 43);
            btnDrag.SetImages(ResMgr.Table.Drag,ResMgr.Table.DragHover, ResMgr.Table.DragDown);
        }

        private void UpdateLayout()
        {
            this.SuspendLayout();
            // Panel heights are set in DPI-scaled units here rather than kept from the designer
            // sizes.
            pnlBottom.Height = DpiHelper.GetScaledValue(120, ScaleXY.Y);
            pnlClear.Height = DpiHelper.GetScaledValue(28, ScaleXY.Y);
            if(IsGuideVisible)
            {
                // Centres the drag button in pnlVideo with the label 12 scaled units below it.
                // With the designer sizes 589x438 and a 47x43 button, the button lands at (271,
                // 197).
                btnDrag.Location = new Point((pnlVideo.Width - btnDrag.Width) / 2, (pnlVideo.Height - btnDrag.Height) / 2);
                lblDrag.Location = new Point((pnlVideo.Width - lblDrag.Width) / 2, btnDrag.Bottom + DpiHelper.GetScaledValue(12, ScaleXY.X));
            }
            
            btnClear.Left = btnAdd.Right + DpiHelper.GetScaledValue(4, ScaleXY.X);
            this.ResumeLayout();
        }

        /// <summary>
        /// Each language switch also re-runs layout, because the new label text can change
        /// lblDrag's auto-sized width used for centring.
        /// </summary>
        private void OnLanguageChanged()
        {
            lblDrag.Text = LangEx.Get("MoveAddVideos");
            btnClear.TitleText = LangEx.Get("ClearList");
            btnAdd.TitleText = LangEx.Get("SelectVideo");
            thumbnailList.AddingText = LangEx.Get("SelectVideo");
            UpdateLayout();
        }

        private void btnAdd_Click_1(object sender, EventArgs e)
        {

        }

        #region Windows

        /// <summary>
        /// Container for designer components, disposed in Dispose; the show controls and cached
        /// images are released separately through btnClear_Click and OnThumbnailListFileRemoved.
        /// </summary>
        private IContainer components = null;
        private Zenvitor.WatermarkRemover.Controls.AddMarkBtnsOperCtrl addMarkBtnsOperCtrl;
        private System.Windows.Forms.Panel pnlBottom;
        private System.Windows.Forms.Panel pnlClear;
        private Zenvitor.WatermarkRemover.Controls.ThumbnailList thumbnailList;
        private Zenvitor.WatermarkRemover.Controls.ImageTextButton btnAdd;
        private Zenvitor.WatermarkRemover.Controls.ImageTextButton btnClear;
        private Zenvitor.WatermarkRemover.Controls.ImageButton btnDrag;
        private System.Windows.Forms.Label lblDrag;
        private System.Windows.Forms.Panel pnlVideo;

        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        /// <summary> 
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlBottom = new System.Windows.Forms.Panel();
            this.pnlClear = new System.Windows.Forms.Panel();
            this.lblDrag = new System.Windows.Forms.Label();
            this.pnlVideo = new System.Windows.Forms.Panel();
            this.btnDrag = new Zenvitor.WatermarkRemover.Controls.ImageButton();
            this.thumbnailList = new Zenvitor.WatermarkRemover.Controls.ThumbnailList();
            this.btnClear = new Zenvitor.WatermarkRemover.Controls.ImageTextButton();
            this.btnAdd = new Zenvitor.WatermarkRemover.Controls.ImageTextButton();
            this.addMarkBtnsOperCtrl = new Zenvitor.WatermarkRemover.Controls.AddMarkBtnsOperCtrl();
            this.pnlBottom.SuspendLayout();
            this.pnlClear.SuspendLayout();
            this.pnlVideo.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlBottom
            // 
            this.pnlBottom.BackColor = System.Drawing.Color.White;
            this.pnlBottom.Controls.Add(this.thumbnailList);
            this.pnlBottom.Controls.Add(this.pnlClear);
            this.pnlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlBottom.Location = new System.Drawing.Point(0, 438);
            this.pnlBottom.Margin = new System.Windows.Forms.Padding(2);
            this.pnlBottom.Name = "pnlBottom";
            this.pnlBottom.Size = new System.Drawing.Size(589, 120);
            this.pnlBottom.TabIndex = 5;
            // 
            // pnlClear
            // 
            this.pnlClear.BackColor = System.Drawing.Color.White;
            this.pnlClear.Controls.Add(this.btnClear);
            this.pnlClear.Controls.Add(this.btnAdd);
            this.pnlClear.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlClear.Location = new System.Drawing.Point(0, 0);
            this.pnlClear.Name = "pnlClear";
            this.pnlClear.Size = new System.Drawing.Size(589, 28);
            this.pnlClear.TabIndex = 4;
            this.pnlClear.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlClear_Paint);
            // 
            // lblDrag
            // 
            this.lblDrag.AutoSize = true;
            this.lblDrag.Location = new System.Drawing.Point(236, 220);
            this.lblDrag.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblDrag.Name = "lblDrag";
            this.lblDrag.Size = new System.Drawing.Size(47, 12);
            this.lblDrag.TabIndex = 1;
            this.lblDrag.Text = "labDrag";
            // 
            // pnlVideo
            // 
            this.pnlVideo.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(245)))), ((int)(((byte)(246)))), ((int)(((byte)(250)))));
            this.pnlVideo.Controls.Add(this.lblDrag);
            this.pnlVideo.Controls.Add(this.btnDrag);
            this.pnlVideo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlVideo.Location = new System.Drawing.Point(0, 0);
            this.pnlVideo.Name = "pnlVideo";
            this.pnlVideo.Size = new System.Drawing.Size(589, 438);
            this.pnlVideo.TabIndex = 1;
            // 
            // btnDrag
            // 
            this.btnDrag.ImageDown = null;
            this.btnDrag.ImageHover = null;
            this.btnDrag.ImageNormal = null;
            this.btnDrag.ImageSize = new System.Drawing.Size(30, 30);
            this.btnDrag.IsChecked = false;
            this.btnDrag.Location = new System.Drawing.Point(252, 167);
            this.btnDrag.Name = "btnDrag";
            this.btnDrag.Size = new System.Drawing.Size(47, 43);
            this.btnDrag.TabIndex = 0;
            this.btnDrag.Click += new System.EventHandler(this.btnDrag_Click);
            // 
            // thumbnailList
            // 
            this.thumbnailList.AddingText = "#AddImages#";
            this.thumbnailList.BackColor = System.Drawing.Color.Transparent;
            this.thumbnailList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.thumbnailList.Location = new System.Drawing.Point(0, 28);
            this.thumbnailList.Name = "thumbnailList";
            this.thumbnailList.ShowingIndex = 0;
            this.thumbnailList.Size = new System.Drawing.Size(589, 92);
            this.thumbnailList.TabIndex = 3;
            // 
            // btnClear
            // 
            this.btnClear.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnClear.ImageDown = null;
            this.btnClear.ImageHover = null;
            this.btnClear.ImageNormal = null;
            this.btnClear.IsChecked = false;
            this.btnClear.Location = new System.Drawing.Point(100, 2);
            this.btnClear.Name = "btnClear";
            this.btnClear.Size = new System.Drawing.Size(24, 24);
            this.btnClear.TabIndex = 1;
            this.btnClear.Visible = false;
            this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
            // 
            // btnAdd
            // 
            this.btnAdd.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnAdd.ImageDown = null;
            this.btnAdd.ImageHover = null;
            this.btnAdd.ImageNormal = null;
            this.btnAdd.IsChecked = false;
            this.btnAdd.Location = new System.Drawing.Point(12, 2);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(24, 24);
            this.btnAdd.TabIndex = 0;
            this.btnAdd.Visible = false;
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // addMarkBtnsOperCtrl
            // 
            this.addMarkBtnsOperCtrl.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(245)))), ((int)(((byte)(246)))), ((int)(((byte)(250)))));
            this.addMarkBtnsOperCtrl.Dock = System.Windows.Forms.DockStyle.Right;
            this.addMarkBtnsOperCtrl.Enabled = false;
            this.addMarkBtnsOperCtrl.Location = new System.Drawing.Point(589, 0);
            this.addMarkBtnsOperCtrl.Name = "addMarkBtnsOperCtrl";
            this.addMarkBtnsOperCtrl.Padding = new System.Windows.Forms.Padding(1);
            this.addMarkBtnsOperCtrl.Size = new System.Drawing.Size(280, 558);
            this.addMarkBtnsOperCtrl.TabIndex = 0;
            // 
            // VideoAddMarkView
            // 
            this.AllowDrop = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pnlVideo);
            this.Controls.Add(this.pnlBottom);
            this.Controls.Add(this.addMarkBtnsOperCtrl);
            this.DoubleBuffered = true;
            this.Name = "VideoAddMarkView";
            this.Size = new System.Drawing.Size(869, 558);
            this.pnlBottom.ResumeLayout(false);
            this.pnlClear.ResumeLayout(false);
            this.pnlVideo.ResumeLayout(false);
            this.pnlVideo.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
        #endregion
    }
}
