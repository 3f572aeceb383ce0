using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Zenvitor.WatermarkRemover.Controls
{
    /// <summary>
    /// The control show watermarker
    /// </summary>
    public class AddMarkerImageShowCtrl : UserControl
    {
        public int Zoom;
        private string imageFile;
        private IContainer components;
        private MarkCtrl markCtrl;
        public string ImageFile
        {
            get
            {
                return imageFile;
            }
            set
            {
                if(imageFile != value)
                {
                    imageFile = value;
                }
            }
        }
        private Image image;
        public Image Image
        {
            get { return image; }
            set
            {
                if (image != value)
                {
                    image = value;
                    UpdateMarkerCtrlBounds(image);
                    Invalidate();//update
                }
            }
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
        /// <summary>
        /// Occurs when a watermark is selected
        /// </summary>
        public event Action<AddMarkerImageShowCtrl, Marker> MarkerSelected = (c, e) => { };
        public event Action<Marker> MarkerChanged = c => { };
        public AddMarkerImageShowCtrl()
        {
            InitializeComponent();
            markCtrl.BackColor = Color.FromArgb(1, 255, 255, 255);           
            markCtrl.MarkerSelected += OnMarkerSelected;
            markCtrl.MarkerChanged += MarkCtrl_MarkerChanged;
        }

        private void MarkCtrl_MarkerChanged(Marker marker)
        {
            MarkerChanged(marker);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            using (var img = ImageHelper.ReadFromFile(ImageFile))
            {
                UpdateMarkerCtrlBounds(img);
            }
        }
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (Visible)
            {
                Image?.Dispose();
                Image = ImageHelper.ReadFromFile(imageFile);
                UpdateMarkerCtrlBounds(Image);
            }
        }
        private void OnMarkerSelected(Marker marker)
        {
            MarkerSelected(this, marker);
        }      
        private void UpdateMarkerCtrlBounds(Image img)
        {
            if (img == null || img.Width == 0 || img.Height == 0 || ClientSize.Width == 0 || ClientSize.Height == 0)
            {
                markCtrl.Visible = false;
                return;
            }
            double rimg = (double)img.Width / img.Height;
            double rself = (double)ClientSize.Width / ClientSize.Height;
            if (rimg > rself)
            {
                int height = (int)(ClientSize.Width / rimg);
                markCtrl.Bounds = new Rectangle(0, (ClientSize.Height - height) / 2, ClientSize.Width, height);
            }
            else
            {
                int width = (int)(ClientSize.Height * rimg);
                markCtrl.Bounds = new Rectangle((ClientSize.Width - width) / 2, 0, width, ClientSize.Height);
            }
            markCtrl.Visible = true;
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.Clear(Color.Black);
            if (Image != null)
            {
                e.Graphics.DrawImage(Image, markCtrl.Bounds);
            }
        }
        /// <summary>
        /// Adds a text watermark with the default text mark properties
        /// </summary>
        public void AddTextMarker()
        {
            TextMarker marker = markCtrl.CreateTextMarker(Image);
            marker.TextTargetSize = Image.Size;
            markCtrl.AddMarker(marker, true);
            markCtrl.SelectMarker(marker);
            markCtrl.Invalidate();
        }
        /// <summary>
        /// Add image as water mark
        /// </summary>
        /// <param name="imagePath">The image path to be added as watermark</param>
        public void AddImageMark(string imagePath)
        {
            ImageMarker marker = markCtrl.CreateImageMarker(imagePath);
            markCtrl.AddMarker(marker, true);
            markCtrl.SelectMarker(marker);
            markCtrl.Invalidate();
        }
        /// <summary>
        /// Add the copy of the mark, it can be text mark or image mark
        /// </summary>
        /// <param name="marker">The target marker to be copied</param>
        public void CopyMark(Marker marker)
        {
            if (marker is ImageMarker)
            {
                ImageMarker im = marker as ImageMarker;
                ImageMarker nm = markCtrl.CreateImageMarker(im.Image);
                nm.SizePercent = im.SizePercent;
                nm.Clone(im);
                float rimg = (float)im.ActualWidth / im.ActualHeight;
                float nh = nm.ActualWidth / rimg / nm.OwnerSize.Height;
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
                TextMarker tm = marker as TextMarker;
                TextMarker nm = markCtrl.CreateTextMarker(Image);
                nm.TextTargetSize = Image.Size;
                nm.Clone(tm);
                markCtrl.AddMarker(nm, true);
            }
            markCtrl.Invalidate();
        }
        /// <summary>
        /// Remove selected marker
        /// </summary>
        public void Remove(Marker marker)
        {
            markCtrl.RemoveMarker(marker, false);
            markCtrl.Invalidate();
        }
        /// <summary>
        /// Text watermark content changed
        /// </summary>
        /// <param name="content">new content</param>
        public void TextMarkContentChanged(string content)
        {
            markCtrl.MarkTextContentChanged(content);
        }
        /// <summary>
        /// Text watermarker color changed
        /// </summary>
        /// <param name="color">The new color</param>
        public void TextMarkColorChanged(Color color)
        {
            markCtrl.MarkTextColorChanged(color);
        }

        /// <summary>
        /// Text watermark size changed
        /// </summary>
        public void TextMarkSizeChanged(int size)
        {
            markCtrl.MarkTextSizeChanged(size);
        }
        /// <summary>
        /// Text watermark bold changed
        /// </summary>
        /// <param name="isBold">if true, the watermark text is bold</param>
        public void TextMarkBoldChanged(bool isBold)
        {
            markCtrl.MarkTextBoldChanged(isBold);
        }

        /// <summary>
        /// Text watermark italic changed
        /// </summary>
        /// <param name="isItalic">if true, the watermark text is italic</param>
        public void TextMarkItalicChanged(bool isItalic)
        {
            markCtrl.MarkTextItalicChanged(isItalic);
        }

        /// <summary>
        /// Text watermarker font changed
        /// </summary>
        public void TextMarkFontFamilyChanged(FontFamily fontFamily)
        {
            markCtrl.MarkTextFontFamilyChanged(fontFamily);
        }

        /// <summary>
        /// The transparency for all watermarkers changed
        /// </summary>
        /// <param name="value">new value</param>
        public void TransparencyChanged(int value)
        {
            markCtrl.TransparencyChanged(value);
        }
        /// <summary>
        /// The angle for all watermarkers changed
        /// </summary>
        /// <param name="value">New value</param>
        public void RotateChanged(int value)
        {
            markCtrl.RotateChanged(value);
        }
        /// <summary>
        /// Tile or one mark display with image watermarker
        /// </summary>
        /// <param name="isTileImage">True: tile image</param>
        public void ImageTileClicked(bool isTileImage)
        {
            markCtrl.ImageTileClicked(isTileImage);
        }

        /// <summary>
        /// Tile or one mark display with text watermarker
        /// </summary>
        /// <param name="isTileText">True: tile image</param>
        public void TextTileClicked(bool isTileText)
        {
            markCtrl.TextTileClicked(isTileText);
        }

        /// <summary>
        /// In the Sudoku state, places the watermark by the Sudoku rules
        /// </summary>
        public void SudokuClicked(bool isSudokuChoose)
        {
            markCtrl.SudokuClicked(isSudokuChoose);
        }
        /// <summary>
        /// In the Sudoku state, moves the watermark to the new location
        /// </summary>
        public void SudokuLocationChanged(Sudoku.Locations locations)
        {
            markCtrl.SudokuLocationChanged(locations);
        }

        /// <summary>
        /// Image watermark size changed
        /// </summary>
        public void ImageSizeChanged(int value)
        {
            markCtrl.ImageSizeChanged(value);
        }
        /// <summary>
        /// Corresponds to Ctrl+Y
        /// </summary>
        public void Redo()
        {
            markCtrl.Redo();
        }
        /// <summary>
        /// Corresponds to Ctrl+Z
        /// </summary>
        public Marker Undo()
        {
            return markCtrl.Undo();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.markCtrl = new MarkCtrl();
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
            // AddMarkerImageShowCtrl
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.markCtrl);
            this.Name = "AddMarkerImageShowCtrl";
            this.ResumeLayout(false);
        }
    }
}
