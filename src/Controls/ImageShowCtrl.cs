/*
 * Shows an image fitted inside a black background and lays a child selection control (selectCtrl)
 * exactly over the image's on-screen rectangle, so the user can mark regions on top of it. Turning
 * preview on hides that layer and builds a processed image on a background task, either locally
 * through DelogoLib or through AiDelogo, whose progress is drawn as a centered percentage.
 * Undo/redo availability and element changes from selectCtrl are passed on as this control's own
 * events. The image is read from ImageFile only when first needed and stays cached until Free
 * releases it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Threading.Tasks;
using System.Windows.Forms;
using Zenvitor.LibDelogoWrapper;

namespace Zenvitor.WatermarkRemover.Controls
{
    public class ImageShowCtrl : UserControl
    {
        #region fields
        /// <summary>
        /// Set by the first mouse press on the selection layer, so OperationBegin is raised only
        /// once; nothing in this control clears it again.
        /// </summary>
        bool operationBegan;
        /// <summary>
        /// Decides which preview path the background task in OnIsPreviewChanged takes.
        /// </summary>
        bool isAI;
        bool isPreview;
        /// <summary>
        /// Result of the last preview run. It is disposed whenever preview mode changes and is
        /// painted only while isPreview is set.
        /// </summary>
        Image previewImage;
        /// <summary>
        /// Non-null only while AiCreatePreview is running. OnIsPreviewChanged checks it to avoid
        /// starting a second run.
        /// </summary>
        AiDelogo curAI;
        /// <summary>
        /// Cache behind the Image property.
        /// </summary>
        Image image;
        string imageFile;
        string sourceFile;
        bool canRedo;
        bool canUndo;
        /// <summary>
        /// Ranges from 0 to 100. OnPaint draws the overlay only for values strictly between those
        /// bounds, so both 0 and 100 hide it.
        /// </summary>
        int previewProgress;
        #region StaticFields
        /// <summary>
        /// Half-transparent black (alpha 128), shared by all instances, drawn behind the percentage
        /// text.
        /// </summary>
        static Brush previewProgressBackBrush = new SolidBrush(Color.FromArgb(128, Color.Black));
        static Brush previewProgressForeBrush = Brushes.White;
        #endregion

        #endregion fields

        #region events
        /// <summary>
        /// 操作开始
        /// </summary>
        public event Action OperationBegin = delegate { };
        /// <summary>
        /// 撤销/重做变化
        /// </summary>
        public event Action CanRedoChanged = delegate { };
        /// <summary>
        /// 撤销/重做变化
        /// </summary>
        public event Action CanUndoChanged = delegate { };
        /// <summary>
        /// 选区变化
        /// </summary>
        public event Action ElementChanged = delegate { };
        #endregion

        #region public property
        /// <summary>
        /// 当前使用的图片
        /// </summary>
        Image Image
        {
            // The file is read only when the cache is empty. After Free, the next paint or resize
            // reloads it from ImageFile.
            get
            {
                if (image == null)
                {
                    image = ImageHelper.ReadFromFile(imageFile);
                }
                return image;
            }
        }
        /// <summary>
        /// 图片文件
        /// </summary>
        public string ImageFile
        {
            get { return imageFile; }
            // Assigning a new path does not drop an image that is already cached; Free has to run
            // before the new file is read.
            set
            {
                if (imageFile != value)
                {
                    imageFile = value;
                }
            }
        }
        /// <summary>
        /// 源文件
        /// </summary>
        public string SourceFile
        {
            get { return sourceFile; }
            set
            {
                if (sourceFile != value)
                {
                    sourceFile = value;
                }
            }
        }
        /// <summary>
        /// 否可以重做
        /// </summary>
        public bool CanRedo
        {
            get
            {
                return canRedo;
            }
            // The event is raised only on a real change, so repeated notifications from selectCtrl
            // carrying the same value stay silent.
            set
            {
                if (canRedo != value)
                {
                    canRedo = value;
                    CanRedoChanged();
                }
            }
        }
        /// <summary>
        /// 是否可以撤销
        /// </summary>
        public bool CanUndo
        {
            get
            {
                return canUndo;
            }
            set
            {
                if (canUndo != value)
                {
                    canUndo = value;
                    CanUndoChanged();
                }
            }
        }
        /// <summary>
        /// 预览进度
        /// </summary>
        int PreviewProgress
        {
            get
            {
                return previewProgress;
            }
            // Only the progress rectangle is invalidated, so frequent updates during an AI run do
            // not repaint the whole image.
            set
            {
                if (previewProgress != value)
                {
                    previewProgress = value;
                    Invalidate(GetPreviewProgressRect());
                }
            }
        }
        /// <summary>
        /// SelectCtrl_ElementChanged resets this whenever the selection changes. Otherwise it is
        /// only set from outside.
        /// </summary>
        public bool ApplyAllChecked { get; set; }
        #endregion public property

        #region public methods
        /// <summary>
        /// 获取选区蒙版
        /// </summary>
        /// <param name="imageSize">图片大小</param>
        /// <returns></returns>
        public Bitmap GetMaskImage(Size imageSize)
        {
            // The preview passes the source bitmap's pixel size here, so the mask lines up with
            // the image pixel for pixel rather than with the on-screen rectangle.
            return selectCtrl.Export(imageSize);
        }
        /// <summary>
        /// 设置预览
        /// </summary>
        public void SetPreview(bool preview, bool ai)
        {
            // Every call discards the previous preview and may start a new run, even when both
            // flags are unchanged.
            isPreview = preview;
            isAI = ai;
            OnIsPreviewChanged();
            Invalidate();
        }
        /// <summary>
        /// 释放内存
        /// </summary>
        public void Free()
        {
            // Only the cached source image is released. previewImage and the selection elements
            // are left as they are.
            image?.Dispose();
            image = null;
        }
        public void OnRedoClick()
        {
            selectCtrl.Redo();
        }

        public void OnUndoClick()
        {
            selectCtrl.Undo();
        }
        /// <summary>
        /// The argument only acts as a guard: null yields 0, and any other image returns the
        /// selection layer's count whatever image was passed.
        /// </summary>
        public int GetElementCounts(Image image)
        {
            var c = 0;
            if (image != null)
            {
                c = selectCtrl.GetElementCounts();
            }
            return c;
        }
        #endregion

        #region internal method
        internal Drawing.ElementsList GetElements()
        {
            return selectCtrl.GetElements();
        }

        internal void AddElements(Drawing.ElementsList elements)
        {
            foreach (var e in elements)
            {
                // Each element is added as a clone made with selectCtrl, not as the instance taken
                // from the passed list.
                selectCtrl.AddElement(e.Clone(selectCtrl), true);
            }
        }

        internal void ClearAllElements()
        {
            selectCtrl.ClearAllElements();
        }
        #endregion internal method

        #region Ctor
        public ImageShowCtrl()
        {
            InitializeComponent();
            SetStyle(
         ControlStyles.UserPaint
         | ControlStyles.AllPaintingInWmPaint
         | ControlStyles.OptimizedDoubleBuffer
         , true);
            // Nearly transparent white (alpha 1) replaces the designer's gray, so the image this
            // control paints underneath stays visible through the layer.
            selectCtrl.BackColor = Color.FromArgb(1, 255, 255, 255);
            // These handlers copy selectCtrl's undo/redo state into CanUndo and CanRedo, whose
            // setters raise this control's events.
            selectCtrl.CanUndoChanged += OnCanUndoChanged;
            selectCtrl.CanRedoChanged += OnCanRedoChanged;
            selectCtrl.ElementChanged += SelectCtrl_ElementChanged;
        }
        #endregion Ctor

        #region private method

        private void SelectCtrl_ElementChanged()
        {
            ApplyAllChecked = false;
            ElementChanged();
        }

        void OnCanUndoChanged()
        {
            CanUndo = selectCtrl.CanUndo;
        }

        void OnCanRedoChanged()
        {
            CanRedo = selectCtrl.CanRedo;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Any press on the selection layer counts as the start of an operation; the flag turns
            // every later press into a no-op.
            selectCtrl.MouseDown += (c, f) =>
            {
                if (!operationBegan)
                {
                    operationBegan = true;
                    OperationBegin();
                }
            };
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // Reading Image here may load the file. When there is no image, UpdateSelectCtrlBounds
            // hides the layer instead of sizing it.
            UpdateSelectCtrlBounds(Image?.Size);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.Clear(Color.Black);
            // While preview is on but no result exists yet, the original image keeps being drawn.
            var img = isPreview && previewImage != null ? previewImage : Image;
            if (img != null)
            {
                // The image is stretched into selectCtrl's bounds, which UpdateSelectCtrlBounds
                // fits to the image's aspect ratio, so the picture and the selection share one
                // rectangle.
                e.Graphics.DrawImage(img, selectCtrl.Bounds);
            }
            if (isPreview && PreviewProgress > 0 && PreviewProgress < 100)
            {
                var r = GetPreviewProgressRect();
                e.Graphics.FillRectangle(previewProgressBackBrush, r);
                // For example, a progress value of 42 draws "42%" centered in the rectangle.
                e.Graphics.DrawString(PreviewProgress + "%", Fonts.Font24, previewProgressForeBrush, r, StrFormat.BothCentered);
            }
        }

        private void ImageShowCtrl_VisibleChanged(object sender, EventArgs e)
        {
            if (Visible)
            {
                UpdateSelectCtrlBounds(Image?.Size);
            }
        }

        Rectangle GetPreviewProgressRect()
        {
            // Covers the middle quarter of the control. For 800×600 this is x=300, y=225, 200 wide
            // and 150 high.
            return new Rectangle(this.Width * 3 / 8, this.Height * 3 / 8, this.Width / 4, this.Height / 4);
        }

        /// <summary>
        /// 调整选区范围
        /// </summary>
        /// <param name="size"></param>
        private void UpdateSelectCtrlBounds(Size? size)
        {
            // A zero-sized image or client area hides the layer and also avoids dividing by zero
            // below.
            Size sz = image != null ? size.Value : Size.Empty;
            if (sz.Width == 0 || sz.Height == 0 || this.ClientSize.Width == 0 || this.ClientSize.Height == 0)
            {
                selectCtrl.Visible = false;
                return;
            }
            var ratio1 = (double)sz.Width / sz.Height;
            var ratio2 = (double)this.ClientSize.Width / this.ClientSize.Height;
            // A relatively wider image fills the width and is centered vertically; otherwise it
            // fills the height and is centered horizontally. Example: a 1600×900 image in an
            // 800×600 client gives ratio1 ≈ 1.78 > 1.33, so h = 450 and the bounds are (0, 75,
            // 800, 450).
            if (ratio1 > ratio2)
            {
                var h = (int)(this.ClientSize.Width / ratio1);
                selectCtrl.Bounds = new Rectangle(0, (this.ClientSize.Height - h) / 2, this.ClientSize.Width, h);
            }
            else
            {
                var w = (int)(this.ClientSize.Height * ratio1);
                selectCtrl.Bounds = new Rectangle((this.ClientSize.Width - w) / 2, 0, w, this.ClientSize.Height);
            }
            // The selection layer stays hidden during preview, so regions cannot be edited while
            // the result is shown.
            selectCtrl.Visible = !isPreview;
            Invalidate();
        }

        private void OnIsPreviewChanged()
        {
            // The old result is dropped first, so neither leaving nor re-entering preview ever
            // shows a stale image.
            previewImage?.Dispose();
            previewImage = null;
            selectCtrl.Visible = !isPreview;
            if (!isPreview)
            {
                return;
            }
            // If an AI run is already in progress, it keeps going and no second task is started.
            if (curAI != null)
            {
                return;
            }
            // The worker gets its own copy, so painting or Free on the UI thread never shares it.
            var source = Image == null ? null : new Bitmap(Image);
            Task.Factory.StartNew(() =>
            {
                if (source == null)
                {
                    return;
                }
                // The mask is sized to the copied bitmap, not to the control.
                var maskImg = GetMaskImage(source.Size);
                if (maskImg == null)
                {
                    return;
                }
                // The local path works on the copied bitmap. The AI path takes only the mask and
                // reads the image from ImageFile.
                var img = isAI ? AiCreatePreview(maskImg) : LocalCreatePreview(source, maskImg);
                maskImg.Dispose();
                source.Dispose();
                // The result is stored on the UI thread. A null result sets progress to 0 and a
                // real one sets 100, and both values hide the overlay.
                this.SafeInvokeCallback(() =>
                {
                    previewImage = img;
                    PreviewProgress = img == null ? 0 : 100;
                    Invalidate();
                });
            });
        }

        /// <summary>
        /// 本地去除水印预览
        /// </summary>
        /// <param name="sourceImg"></param>
        /// <param name="maskImg"></param>
        /// <returns></returns>
        private Image LocalCreatePreview(Bitmap sourceImg, Bitmap maskImg)
        {
            // The library's error text is not used here.
            return DelogoLib.DelogoImage(sourceImg, maskImg, out string err);
        }

        /// <summary>
        /// AI去除水印预览
        /// </summary>
        /// <param name="maskImg"></param>
        /// <returns></returns>
        private Image AiCreatePreview(Bitmap maskImg)
        {
            // AiDelogo works with file paths, so the mask is first written to a temporary file. An
            // empty path ends the preview with null.
            var maskImgFile = ImageHelper.SaveImageToTempFile(maskImg);
            if (string.IsNullOrEmpty(maskImgFile))
            {
                return null;
            }
            // curAI stays set for the whole run, which lets OnIsPreviewChanged see that a run is
            // active.
            curAI = new AiDelogo(ImageFile, maskImgFile);
            try
            {
                curAI.DelogoProgressChanged += OnAiDelogoDelogoProgressChanged;
                return curAI.StartDelogo();
            }
            finally
            {
                // The handler is detached, curAI cleared and the temporary mask deleted whether
                // StartDelogo returns or throws.
                curAI.DelogoProgressChanged -= OnAiDelogoDelogoProgressChanged;
                curAI = null;
                FileDirectoryHelper.TryDelFile(maskImgFile);
            }
        }

        private void OnAiDelogoDelogoProgressChanged(AiDelogo sender, int progress)
        {
            // Leaving preview mode stops the run at its next progress report.
            if (sender == null)
            {
                return;
            }
            if (!isPreview)
            {
                sender.StopDelogo();
                return;
            }
            // Reports for a file other than the current ImageFile are ignored, so switching images
            // does not show another file's percentage.
            if (sender.SourceFile == ImageFile)
            {
                this.SafeInvokeCallback(() =>
                {
                    // Setting PreviewProgress invalidates part of the control, which is why it
                    // goes through SafeInvokeCallback.
                    PreviewProgress = progress;
                });
            }
        }

        #endregion

        #region 设计器代码
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private System.ComponentModel.IContainer components = null;
        private Zenvitor.WatermarkRemover.Controls.SelectCtrlNew selectCtrl;

        private void InitializeComponent()
        {
            this.selectCtrl = new Zenvitor.WatermarkRemover.Controls.SelectCtrlNew();
            this.SuspendLayout();
            // 
            // selectCtrl
            // 
            this.selectCtrl.BackColor = System.Drawing.Color.Gray;
            this.selectCtrl.DrawMode = Zenvitor.WatermarkRemover.Drawing.DrawingMode.Rect;
            this.selectCtrl.Location = new System.Drawing.Point(0, 0);
            this.selectCtrl.Margin = new System.Windows.Forms.Padding(2);
            this.selectCtrl.Name = "selectCtrl";
            this.selectCtrl.Size = new System.Drawing.Size(55, 46);
            this.selectCtrl.TabIndex = 0;
            // 
            // ImageShowCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.LightGray;
            this.Controls.Add(this.selectCtrl);
            this.DoubleBuffered = true;
            this.Name = "ImageShowCtrl";
            this.VisibleChanged += new System.EventHandler(this.ImageShowCtrl_VisibleChanged);
            this.ResumeLayout(false);

        }

        #endregion 设计器代码

    }
}
