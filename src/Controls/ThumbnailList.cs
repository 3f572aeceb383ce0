/*
 * Shows a horizontal strip of file thumbnails with left and right scroll buttons, plus an add
 * panel that appears only while the strip is empty. Files are kept in list in insertion order,
 * each paired with a ThumbnailsCtrl that is also a child of panelThumbList. ShowingIndex names the
 * first visible entry, and UpdateThumbnailListLayout hides earlier entries and lays out the rest
 * from left to right. Images come from GetFileThumbnailCallback; a thumbnail's Click selects it
 * and its Close removes it, and the host learns of changes through the control's events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Zenvitor.WatermarkRemover.Controls
{
    public class ThumbnailList : UserControl
    {
        /// <summary>
        /// Called with the path and ThumbnailsCtrl.ImageSize. A null callback or a null image means
        /// the file is not added.
        /// </summary>
        public Func<string, Size, Image> GetFileThumbnailCallback;
        /// <summary>
        /// Keys are unique, because AddFile rejects a path already present by exact string
        /// comparison.
        /// </summary>
        List<KeyValuePair<string, ThumbnailsCtrl>> list = new List<KeyValuePair<string, ThumbnailsCtrl>>();
        ThumbnailsCtrl selectedThumbnailCtrl;
        /// <summary>
        /// Index into list of the first thumbnail shown; earlier entries are hidden.
        /// </summary>
        int showingIndex = 0;
        /// <summary>
        /// All events start as no-op handlers so they can be raised without null checks. AddingFile
        /// only announces an add-button click; the handler picks the files.
        /// </summary>
        public event Action AddingFile = () => { };
        public event Action SelectedFileChanged = () => { };
        public event Action<string> FileAdded = (c) => { };
        public event Action<string> FileRemoved = (c) => { };

        private IContainer components;
        private ImageButton btnLeft;
        private ImageButton btnRight;
        private Panel panelThumbList;
        private Panel panelAdd;
        private ImageButton imgBtnAdd;
        private Label labAdd;
        private Panel panelLeft;

        public ThumbnailList()
        {
            InitializeComponent();
            LoadVisualStyles();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            UpdateLayout();
            // Subscribed after the first layout so later resizes keep the add label centred.
            SizeChanged += (c, f) => UpdateLayout();
        }

        public int ShowingIndex
        {
            get { return showingIndex; }
            set
            {
                if (showingIndex != value)
                {
                    showingIndex = value;
                    UpdateThumbnailListLayout();
                }
            }
        }

        public string AddingText
        {
            get { return labAdd.Text; }
            // Re-centres the label, since its auto-sized width follows the text.
            set { labAdd.Text = value; UpdateLayout(); }
        }

        /// <summary>
        /// Null when nothing is selected.
        /// </summary>
        public string SelectedFile { get { return selectedThumbnailCtrl?.FilePath; } }

        public int FilesCount { get { return list.Count; } }

        /// <summary>
        /// Rejects, in order, paths with no existing file, duplicates and files the callback
        /// returns no image for. FileAdded fires before layout and selection; update and select let
        /// AddFiles defer both to the last file.
        /// </summary>
        void AddFile(string filePath, bool select, bool update)
        {
            if (!System.IO.File.Exists(filePath))
            {
                return;
            }
            if (list.Any(kvp => kvp.Key == filePath))
            {
                return; //从指定的文件路径中找到已经存在的文件时，不再添加
            }
            Image image = GetFileThumbnailCallback?.Invoke(filePath, ThumbnailsCtrl.ImageSize);
            if (image == null)
            {
                return;
            }
            var ctrl = new ThumbnailsCtrl() { FilePath = filePath };
            ctrl.BackImage = image;
            ctrl.Close += OnThumbnailClose;
            ctrl.Click += OnThumbnailClick;
            list.Add(new KeyValuePair<string, ThumbnailsCtrl>(filePath, ctrl));
            panelThumbList.Controls.Add(ctrl);
            panelAdd.Visible = false;
            FileAdded(filePath);
            if (update)
            {
                UpdateThumbnailListLayout();
            }
            if (select)
            {
                SelectThumbnail(ctrl);
            }
        }

        public void AddFile(string filePath)
        {
            AddFile(filePath, true, true);
        }

        public void AddFiles(string[] files, bool autoSelect = true)
        {
            for (int i = 0; i < files.Length; i++)
            {
                // Only the last file triggers layout and, when autoSelect is set, becomes
                // selected.
                bool isLast = (i == files.Length - 1);
                AddFile(files[i], autoSelect && isLast, isLast);
            }
            // Lays out again so earlier files are placed even when the last file was rejected
            // before reaching AddFile's own layout step.
            UpdateThumbnailListLayout();
        }

        void RemoveFile(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return;
            }
            int index = list.FindIndex(kvp => kvp.Key == filePath);
            if (index < 0)
            {
                return;//没有找到文件，不做后续处理
            }
            var listCtrl = list[index].Value;
            // Picks the next selection. It keeps the current one if another entry is removed, uses
            // null if this was the only entry, and otherwise takes the previous entry, or the
            // second when the first is removed. With [A, B, C] and B selected, removing B selects
            // A; removing a selected A selects B.
            var listCtrlNext = listCtrl != selectedThumbnailCtrl ? selectedThumbnailCtrl : list.Count == 1 ? null :
                                    index > 0 ? list[index - 1].Value : list[1].Value;

            // Removed from list before the layout below, so the layout no longer counts it;
            // FileRemoved is raised before SelectedFileChanged.
            list.RemoveAt(index);
            listCtrl.Close -= OnThumbnailClose;
            listCtrl.Click -= OnThumbnailClick;
            panelThumbList.Controls.Remove(listCtrl);
            listCtrl.Dispose();
            listCtrl.BackImage.Dispose();
            UpdateThumbnailListLayout();
            FileRemoved(filePath);
            SelectThumbnail(listCtrlNext);
            panelAdd.Visible = list.Count == 0;
        }

        public void Clear()
        {
            foreach (var item in list)
            {
                item.Value.Dispose();
                item.Value.BackImage.Dispose();
            }
            list.Clear();
            panelThumbList.Controls.Clear();
            // Raises SelectedFileChanged only if something was selected; no FileRemoved is raised
            // for the cleared files.
            SelectThumbnail(null);
            ShowingIndex = 0;
            panelAdd.Visible = true;
        }

        public void SetResult(string filePath, int code)
        {
            // With no match, Find returns a default pair whose Value is null, so unknown paths are
            // ignored.
            var ctrl = list.Find(item => item.Key == filePath).Value;
            if (ctrl != null)
            {
                // Code 0 shows the localized success text, -1 clears the text, and any other code
                // shows the failure text.
                ctrl.Progress = (code == 0 ? LangEx.Get("Successful") : code == -1 ? "" : LangEx.Get("Failed"));
            }
        }

        public void SetResult(string filePath, string codeStr)
        {
            var ctrl = list.Find(item => item.Key == filePath).Value;
            if (ctrl != null)
            {
                ctrl.Progress = codeStr;
            }
        }

        #region 按钮、布局

        /// <summary>
        /// Places visible thumbnails left to right at a scaled width of 72, with 16 between them
        /// and 8 from the top. Unscaled, they start at x = 0, 88, 176 and so on, each as tall as
        /// the panel.
        /// </summary>
        void UpdateThumbnailListLayout()
        {
            panelThumbList.SuspendLayout();
            int x = 0;
            int y = DpiHelper.GetScaledValue(8, ScaleXY.Y);
            int width = DpiHelper.GetScaledValue(72, ScaleXY.X);
            int widthSpace = DpiHelper.GetScaledValue(16, ScaleXY.X);
            for (int i = 0; i < list.Count; i++)
            {
                var ctrl = list[i].Value;
                if (i < ShowingIndex)//在索引左边，不显示
                {
                    ctrl.Visible = false;
                }
                else
                {
                    ctrl.Visible = true;
                    list[i].Value.Bounds = new Rectangle(x, y, width, panelThumbList.Height);
                    x += width;
                    x += widthSpace;
                }
            }
            btnLeft.Visible = ShowingIndex > 0;
            // The right button shows while the last thumbnail's right edge extends past the panel.
            btnRight.Visible = list.Count > 0 && list.Last().Value.Right > panelThumbList.Width;
            panelThumbList.ResumeLayout();
        }

        private void imgBtnAdd_Click(object sender, EventArgs e)
        {
            AddingFile();
        }

        private void imgBtnLeft_Click(object sender, EventArgs e)
        {
            if (ShowingIndex > 0)
            {
                ShowingIndex--;
            }
        }

        private void imgBtnRight_Click(object sender, EventArgs e)
        {
            if (list.Count > 0)
            {
                // Scrolls only while the last thumbnail still overflows, so scrolling stops once
                // it fits.
                if (list[list.Count - 1].Value.Right > panelThumbList.Width)
                {
                    ShowingIndex++;
                }
            }
        }

        private void panelThumbList_SizeChanged(object sender, EventArgs e)
        {
            UpdateThumbnailListLayout();
        }

        private void OnThumbnailClick(object sender, EventArgs e)
        {
            var tb = sender as ThumbnailsCtrl;
            if (tb != null)
            {
                SelectThumbnail(tb);
            }
        }

        private void OnThumbnailClose(object sender, EventArgs e)
        {
            RemoveFile((sender as ThumbnailsCtrl)?.FilePath);
        }

        void SelectThumbnail(ThumbnailsCtrl tbc)
        {
            foreach (var item in list)
            {
                // Every entry gets its flag set, so passing null clears them all.
                item.Value.IsSelected = item.Value == tbc;
            }
            if (selectedThumbnailCtrl != tbc)
            {
                selectedThumbnailCtrl = tbc;
                SelectedFileChanged();
            }
        }

        void LoadVisualStyles()
        {
            imgBtnAdd.ImageSize = DpiHelper.GetScaledSize(20, 20);
            imgBtnAdd.SetImages(ResMgr.Table.Increase, ResMgr.Table.IncreaseHover, ResMgr.Table.IncreaseDown);
            btnLeft.ImageSize = btnRight.ImageSize = DpiHelper.GetScaledSize(25, 25);
            btnLeft.SetImages(ResMgr.Table.Left, ResMgr.Table.LeftHover, ResMgr.Table.LeftDown);
            btnRight.SetImages(ResMgr.Table.Right, ResMgr.Table.RightHover, ResMgr.Table.RightDown);
        }

        void UpdateLayout()
        {
            // Capping the auto-sized label at the add button's width keeps it no wider than the
            // button; it is then centred in panelAdd.
            labAdd.MaximumSize = new Size(imgBtnAdd.Width, 0);
            labAdd.Left = (panelAdd.Width - labAdd.Width) / 2;
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Both scroll buttons start hidden until UpdateThumbnailListLayout shows them.
        /// panelThumbList fills the space the docked panels and right button leave, and its
        /// SizeChanged reruns the layout.
        /// </summary>
        private void InitializeComponent()
        {
            this.panelThumbList = new System.Windows.Forms.Panel();
            this.panelAdd = new System.Windows.Forms.Panel();
            this.labAdd = new System.Windows.Forms.Label();
            this.imgBtnAdd = new ImageButton();
            this.btnRight = new ImageButton();
            this.btnLeft = new ImageButton();
            this.panelLeft = new System.Windows.Forms.Panel();
            this.panelAdd.SuspendLayout();
            this.panelLeft.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelThumbList
            // 
            this.panelThumbList.BackColor = System.Drawing.Color.Transparent;
            this.panelThumbList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelThumbList.Location = new System.Drawing.Point(146, 0);
            this.panelThumbList.Name = "panelThumbList";
            this.panelThumbList.Size = new System.Drawing.Size(547, 100);
            this.panelThumbList.TabIndex = 3;
            this.panelThumbList.SizeChanged += new System.EventHandler(this.panelThumbList_SizeChanged);
            // 
            // panelAdd
            // 
            this.panelAdd.Controls.Add(this.labAdd);
            this.panelAdd.Controls.Add(this.imgBtnAdd);
            this.panelAdd.Dock = System.Windows.Forms.DockStyle.Left;
            this.panelAdd.Location = new System.Drawing.Point(50, 0);
            this.panelAdd.Name = "panelAdd";
            this.panelAdd.Size = new System.Drawing.Size(96, 100);
            this.panelAdd.TabIndex = 4;
            // 
            // labAdd
            // 
            this.labAdd.AutoEllipsis = true;
            this.labAdd.AutoSize = true;
            this.labAdd.Location = new System.Drawing.Point(6, 68);
            this.labAdd.Name = "labAdd";
            this.labAdd.Size = new System.Drawing.Size(23, 12);
            this.labAdd.TabIndex = 1;
            this.labAdd.Text = "Add";
            // 
            // imgBtnAdd
            // 
            this.imgBtnAdd.BackColor = System.Drawing.Color.FromArgb(246, 246, 246);
            this.imgBtnAdd.ImageDown = null;
            this.imgBtnAdd.ImageHover = null;
            this.imgBtnAdd.ImageNormal = null;
            this.imgBtnAdd.ImageSize = new System.Drawing.Size(17, 17);
            this.imgBtnAdd.IsChecked = false;
            this.imgBtnAdd.Location = new System.Drawing.Point(4, 4);
            this.imgBtnAdd.Name = "imgBtnAdd";
            this.imgBtnAdd.Size = new System.Drawing.Size(88, 60);
            this.imgBtnAdd.TabIndex = 0;
            this.imgBtnAdd.Click += new System.EventHandler(this.imgBtnAdd_Click);
            // 
            // btnRight
            // 
            this.btnRight.BackColor = System.Drawing.Color.Transparent;
            this.btnRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnRight.ImageDown = null;
            this.btnRight.ImageHover = null;
            this.btnRight.ImageNormal = null;
            this.btnRight.IsChecked = false;
            this.btnRight.Location = new System.Drawing.Point(693, 0);
            this.btnRight.Name = "btnRight";
            this.btnRight.Size = new System.Drawing.Size(50, 100);
            this.btnRight.TabIndex = 1;
            this.btnRight.Visible = false;
            this.btnRight.Click += new System.EventHandler(this.imgBtnRight_Click);
            // 
            // btnLeft
            // 
            this.btnLeft.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnLeft.ImageDown = null;
            this.btnLeft.ImageHover = null;
            this.btnLeft.ImageNormal = null;
            this.btnLeft.IsChecked = false;
            this.btnLeft.Location = new System.Drawing.Point(0, 0);
            this.btnLeft.Name = "btnLeft";
            this.btnLeft.Size = new System.Drawing.Size(50, 100);
            this.btnLeft.TabIndex = 0;
            this.btnLeft.Visible = false;
            this.btnLeft.Click += new System.EventHandler(this.imgBtnLeft_Click);
            // 
            // panelLeft
            // 
            this.panelLeft.Controls.Add(this.btnLeft);
            this.panelLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.panelLeft.Location = new System.Drawing.Point(0, 0);
            this.panelLeft.Name = "panelLeft";
            this.panelLeft.Size = new System.Drawing.Size(50, 100);
            this.panelLeft.TabIndex = 4;
            // 
            // ThumbnailList
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.panelThumbList);
            this.Controls.Add(this.panelAdd);
            this.Controls.Add(this.panelLeft);
            this.Controls.Add(this.btnRight);
            this.DoubleBuffered = true;
            this.Name = "ThumbnailList";
            this.Size = new System.Drawing.Size(743, 100);
            this.panelAdd.ResumeLayout(false);
            this.panelAdd.PerformLayout();
            this.panelLeft.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
