/*
 * Hosts a two-button header (add text mark, add image mark) above two option panels for text and
 * image watermarks, showing at most one panel at a time. It re-raises each panel's setting-change
 * events as its own events, so the host subscribes only here. The all-checked events of both
 * panels feed the single ApplyAllCheckedChanged event. UpdateByMarker syncs the selected button
 * and the visible panel with a marker, while a header click hides the other panel and raises an
 * add event. Button titles depend on IsSelected and are refreshed on every language change through
 * a static subscription that Dispose removes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using static Zenvitor.WatermarkRemover.Sudoku;

namespace Zenvitor.WatermarkRemover.Controls
{
    public class AddMarkBtnsOperCtrl : UserControl
    {
        #region EVENT DEFINE && EVENT HANDLE
        /// <summary>
        /// Each event starts with an empty handler, so it can be invoked directly without a null
        /// check even when nothing has subscribed.
        /// </summary>
        public event Action AddTextMarkClicked = () => { };
        public event Action AddImageMarkClicked = () => { };
        public event Action<int> ImageMarkRotateChanged = c => { };
        public event Action<int> ImageMarkSizeChanged = c => { };
        public event Action<int> ImageMarkTransparencyChanged = c => { };
        public event Action<bool> ImageMarkTileClicked = c => { };
        public event Action<bool> ImageMarkSudokuClicked = c => { };
        public event Action<Locations> ImageMarkSudokuLocationChanged = c => { };
        public event Action<int> TextMarkRotateChanged = c => { };
        public event Action<int> TextMarkTransparencyChanged = c => { };
        public event Action<string> TextMarkContentChanged = c => { };
        public event Action<Color> TextMarkColorChanged = c => { };
        public event Action<int> TextMarkSizeChanged = c => { };
        public event Action<FontFamily> TextMarkFontFamilyChanged = c => { };
        public event Action<bool> TextMarkItalicChanged = c => { };
        public event Action<bool> TextMarkBoldChanged = c => { };
        public event Action<bool> TextMarkTileClicked = c => { };
        public event Action<bool> TextMarkSudokuClicked = c => { };
        public event Action<Locations> TextMarkSudokuLocationChanged = c => { };
        public event Action<bool> ApplyAllCheckedChanged = c => { };
        #endregion

        #region DEFINE
        /// <summary>
        /// Static and shared by every instance; used for the left border in OnPaint and for the
        /// bottom and divider lines in pnlBtns_Paint.
        /// </summary>
        private static readonly Pen borderPen = new Pen(Color.FromArgb(223, 223, 223));

        private IContainer components;
        private Panel pnlBtns;
        private ViewButton viewBtnAddTextMark;
        private ViewButton viewBtnAddImageMark;
        private AddTextMarkOper addTextMarkOperCtrl;
        private AddImageMarkOperCtrl addImageMarkOperCtrl;
        #endregion

        #region CONSTRUCT
        /// <summary>
        /// InitializeComponent must run first because the later steps use the child controls it
        /// creates. OnLanguageChanged runs once here so the titles are set before any language
        /// change happens.
        /// </summary>
        public AddMarkBtnsOperCtrl()
        {
            InitializeComponent();
            LoadVisualStyles();
            BindControlEvents();

            OnLanguageChanged();
            // A static event keeps this instance reachable until Dispose unsubscribes it.
            LanguageHelper.LanguageChanged += OnLanguageChanged;
        }

        /// <summary>
        /// Each handler only forwards its argument to the matching public event. Both panels'
        /// AllCheckedChanged map to ApplyAllCheckedChanged, so a subscriber cannot tell which panel
        /// raised it.
        /// </summary>
        private void BindControlEvents()
        {            
            addTextMarkOperCtrl.AllCheckedChanged += (isChecked) =>
            {
                ApplyAllCheckedChanged(isChecked);
            };

            addTextMarkOperCtrl.MarkTextMarkContentChanged += (content) =>
            {
                TextMarkContentChanged(content);
            };

            addTextMarkOperCtrl.MarkTextMarkColorChanged += color =>
            {
                TextMarkColorChanged(color);
            };

            addTextMarkOperCtrl.MarkTextMarkTextSizeChanged += (size) =>
            {
                TextMarkSizeChanged(size);
            };

            addTextMarkOperCtrl.MarkTextMarkFontFamilyChanged += (family) =>
            {
                TextMarkFontFamilyChanged(family);
            };

            addTextMarkOperCtrl.MarkTextMarkItalicChanged += (isItalic) =>
            {
                TextMarkItalicChanged(isItalic);
            };

            addTextMarkOperCtrl.MarkTextMarkBoldChanged += (isBold) =>
            {
                TextMarkBoldChanged(isBold);
            };

            addTextMarkOperCtrl.SudokuChecked += (isChecked) =>
            {
                TextMarkSudokuClicked(isChecked);
            };

            addTextMarkOperCtrl.SudokuLocationChanged += (location) =>
            {                
                TextMarkSudokuLocationChanged(location);
            };

            addTextMarkOperCtrl.TileChecked += (isTiled) =>
            {
                TextMarkTileClicked(isTiled);
            };

            addTextMarkOperCtrl.TransparencyChanged += (transparency) =>
            {
                TextMarkTransparencyChanged(transparency);
            };

            addTextMarkOperCtrl.RotateChanged += (degree) =>
            {
                TextMarkRotateChanged(degree);
            };

            addImageMarkOperCtrl.AllCheckedChanged += (isChecked) =>
            {
                ApplyAllCheckedChanged(isChecked);
            };

            addImageMarkOperCtrl.SudokuClicked += (isChecked) =>
            {
                ImageMarkSudokuClicked(isChecked);
            };

            addImageMarkOperCtrl.SudokuLocationChanged += (location) =>
            {                
                ImageMarkSudokuLocationChanged(location);
            };

            addImageMarkOperCtrl.RotateChanged += (rotate) =>
            {
                ImageMarkRotateChanged(rotate);
            };

            addImageMarkOperCtrl.ImageSizeChanged += (size) =>
            {
                ImageMarkSizeChanged(size);
            };
                       

            addImageMarkOperCtrl.TransparencyChanged += (transparency) =>
            {
                ImageMarkTransparencyChanged(transparency);
            };

            addImageMarkOperCtrl.TileClicked += (isTiled) =>
            {
                ImageMarkTileClicked(isTiled);
            };
        }
        #endregion

        #region PUBLIC METHODS
        /// <summary>
        /// A null marker hides both panels but leaves the buttons' IsSelected unchanged. Otherwise
        /// the runtime type decides: a TextMarker selects the text side, and any other marker is
        /// handled as an ImageMarker.
        /// </summary>
        public void UpdateByMarker(Marker marker)
        {
            if (marker == null)
            {
                addImageMarkOperCtrl.Visible = addTextMarkOperCtrl.Visible = false;
                return;
            }
            bool isText = marker is TextMarker;
            // The chained assignment gives a button's selection and its panel's visibility the
            // same value, so they cannot disagree.
            viewBtnAddImageMark.IsSelected = addImageMarkOperCtrl.Visible = !isText;
            viewBtnAddTextMark.IsSelected = addTextMarkOperCtrl.Visible = isText;
            if (isText)
            {
                addTextMarkOperCtrl.UpdateShowingProperties(marker as TextMarker);
                return;
            }
            addImageMarkOperCtrl.UpdateShowingProperties(marker as ImageMarker);
        }

        public void SetCkVisibility(bool visibility)
        {
            addTextMarkOperCtrl.SetCkVisibility(visibility);
            addImageMarkOperCtrl.SetCkVisibility(visibility);
        }

        /// <summary>
        /// Clears selection, restores the plain titles and hides both panels; BackColor set by the
        /// click handlers is not reset here.
        /// </summary>
        public void IniMarkBtnsOper()
        {
            viewBtnAddImageMark.IsSelected = false;
            viewBtnAddImageMark.Title = LangEx.Get("AddImageMark");
            viewBtnAddTextMark.IsSelected = false;
            viewBtnAddTextMark.Title = LangEx.Get("AddTextMark");
            addImageMarkOperCtrl.Visible = addTextMarkOperCtrl.Visible = false;
        }
        #endregion

        #region ICONTROL OVERRIDE

        /// <summary>
        /// The panels are docked Fill only at load. The SizeChanged subscription keeps the button
        /// widths proportional after that.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            addTextMarkOperCtrl.Dock = addImageMarkOperCtrl.Dock =DockStyle.Fill;
            UpdateLayout();
            this.SizeChanged += (c, o) =>
            {
                UpdateLayout();
            };
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Draws the left border in the column kept free by the control's 1-pixel padding.
            e.Graphics.DrawLine(borderPen, 0, 0, 0, this.Height);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            // Runs whatever the disposing flag is, so the static language event never keeps a
            // disposed control alive.
            LanguageHelper.LanguageChanged -= OnLanguageChanged;
            base.Dispose(disposing);
        }
        #endregion

        #region EVENT HANDLE
        void pnlBtns_Paint(object sender, PaintEventArgs e)
        {
            // The bottom line sits at Height - 1, inside the 1-pixel bottom padding; the vertical
            // divider is drawn at the text button's right edge.
            e.Graphics.DrawLine(borderPen, 0, pnlBtns.Height - 1, pnlBtns.Width, pnlBtns.Height - 1);
            e.Graphics.DrawLine(borderPen, viewBtnAddTextMark.Right, 0, viewBtnAddTextMark.Right, pnlBtns.Height);
        }
        /// <summary>
        /// Marks the text side visually and switches its title to the add-again text. The text
        /// button's IsSelected is not set here, and OnLanguageChanged chooses titles from
        /// IsSelected, so a later UpdateByMarker call is what sets the selection.
        /// </summary>
        private void viewBtnAddTextMark_Click(object sender, System.EventArgs e)
        {
            viewBtnAddImageMark.IsSelected = addImageMarkOperCtrl.Visible = false;
            viewBtnAddImageMark.BackColor = Color.Transparent;
            viewBtnAddTextMark.BackColor = Color.White;
            viewBtnAddTextMark.Title = LangEx.Get("AddTextMarkAgain");
            AddTextMarkClicked();
        }

        /// <summary>
        /// Mirror of the text handler: hides the text panel, highlights the image button and raises
        /// AddImageMarkClicked.
        /// </summary>
        private void viewBtnAddImageMark_Click(object sender, System.EventArgs e)
        {
            viewBtnAddTextMark.IsSelected = addTextMarkOperCtrl.Visible = false;
            viewBtnAddTextMark.BackColor = Color.Transparent;
            viewBtnAddImageMark.BackColor = Color.White;
            viewBtnAddImageMark.Title = LangEx.Get("AddImageMarkAgain");
            AddImageMarkClicked();
        }
        #endregion

        #region PRIVATE METHODS
        private void LoadVisualStyles()
        {
            // Both buttons use the same 31x24 image size. SetImages takes normal, pressed and
            // hover images in that order.
            viewBtnAddTextMark.ImageSize = new Size(31, 24);
            viewBtnAddTextMark.SetImages(ResMgr.Table.AddTextMark, ResMgr.Table.AddTextMarkDown, ResMgr.Table.AddTextMarkHover);

            viewBtnAddImageMark.ImageSize = new Size(31, 24);
            viewBtnAddImageMark.SetImages(ResMgr.Table.AddImageMark, ResMgr.Table.AddImageMarkDown, ResMgr.Table.AddImageMarkHover);
        }

        private void UpdateLayout()
        {
            // Example: pnlBtns client width 310 gives the left-docked text button 310 / 2 = 155,
            // so its Right is 155. The image button then gets 310 - 155 - 2 = 153, leaving a
            // 2-pixel gap where the divider line is drawn.
            viewBtnAddTextMark.Width = pnlBtns.ClientSize.Width / 2;
            viewBtnAddImageMark.Width = pnlBtns.ClientSize.Width - viewBtnAddTextMark.Right - 2;
        }
        #endregion

        #region UPDATE LANG
        private void OnLanguageChanged()
        {
            // Uses the add-again key only while the button is selected, matching the titles the
            // click handlers set.
            viewBtnAddTextMark.Title = viewBtnAddTextMark.IsSelected ? LangEx.Get("AddTextMarkAgain") : LangEx.Get("AddTextMark");
            viewBtnAddImageMark.Title = viewBtnAddImageMark.IsSelected ? LangEx.Get("AddImageMarkAgain") : LangEx.Get("AddImageMark");
        }
        #endregion

        #region DESIGNER
        /// <summary>
        /// pnlBtns is added last, so it is docked first and takes the top strip before the
        /// Fill-docked panels share the rest. The control's Padding of 1 leaves room for the border
        /// line.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlBtns = new Panel();
            this.addImageMarkOperCtrl = new AddImageMarkOperCtrl();
            this.addTextMarkOperCtrl = new AddTextMarkOper();
            this.viewBtnAddImageMark = new ViewButton();
            this.viewBtnAddTextMark = new ViewButton();
            this.pnlBtns.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlBtns
            // 
            this.pnlBtns.Controls.Add(this.viewBtnAddImageMark);
            this.pnlBtns.Controls.Add(this.viewBtnAddTextMark);
            this.pnlBtns.Dock = DockStyle.Top;
            this.pnlBtns.Location = new Point(1, 1);
            this.pnlBtns.Name = "pnlBtns";
            this.pnlBtns.Padding = new Padding(0, 0, 0, 1);
            this.pnlBtns.Size = new Size(310, 70);
            this.pnlBtns.TabIndex = 0;
            this.pnlBtns.Paint += new PaintEventHandler(this.pnlBtns_Paint);
            // 
            // addImageMarkOperCtrl
            // 
            this.addImageMarkOperCtrl.Location = new Point(224, 115);
            this.addImageMarkOperCtrl.Name = "addImageMarkOperCtrl";
            this.addImageMarkOperCtrl.Size = new Size(88, 398);
            this.addImageMarkOperCtrl.TabIndex = 2;
            this.addImageMarkOperCtrl.Visible = false;
            // 
            // addTextMarkOperCtrl
            // 
            this.addTextMarkOperCtrl.AutoSize = true;
            this.addTextMarkOperCtrl.Location = new Point(4, 104);
            this.addTextMarkOperCtrl.Name = "addTextMarkOperCtrl";
            this.addTextMarkOperCtrl.Size = new Size(175, 492);
            this.addTextMarkOperCtrl.TabIndex = 1;
            this.addTextMarkOperCtrl.Visible = false;
            // 
            // viewBtnAddImageMark
            // 
            this.viewBtnAddImageMark.BackColor = Color.Transparent;
            this.viewBtnAddImageMark.Dock = DockStyle.Right;
            this.viewBtnAddImageMark.ImageHover = null;
            this.viewBtnAddImageMark.ImageNormal = null;
            this.viewBtnAddImageMark.ImageSelected = null;
            this.viewBtnAddImageMark.ImageTextSpacing = 8;
            this.viewBtnAddImageMark.IsSelected = false;
            this.viewBtnAddImageMark.Location = new Point(160, 0);
            this.viewBtnAddImageMark.Margin = new Padding(1, 1, 2, 1);
            this.viewBtnAddImageMark.Name = "viewBtnAddImageMark";
            this.viewBtnAddImageMark.Size = new Size(150, 69);
            this.viewBtnAddImageMark.TabIndex = 1;
            this.viewBtnAddImageMark.Title = "";
            this.viewBtnAddImageMark.Click += new EventHandler(this.viewBtnAddImageMark_Click);
            // 
            // viewBtnAddTextMark
            // 
            this.viewBtnAddTextMark.BackColor = Color.Transparent;
            this.viewBtnAddTextMark.Dock = DockStyle.Left;
            this.viewBtnAddTextMark.ImageHover = null;
            this.viewBtnAddTextMark.ImageNormal = null;
            this.viewBtnAddTextMark.ImageSelected = null;
            this.viewBtnAddTextMark.ImageTextSpacing = 8;
            this.viewBtnAddTextMark.IsSelected = false;
            this.viewBtnAddTextMark.Location = new Point(0, 0);
            this.viewBtnAddTextMark.Name = "viewBtnAddTextMark";
            this.viewBtnAddTextMark.Size = new Size(150, 69);
            this.viewBtnAddTextMark.TabIndex = 0;
            this.viewBtnAddTextMark.Title = "";
            this.viewBtnAddTextMark.Click += new EventHandler(this.viewBtnAddTextMark_Click);
            // 
            // AddMarkBtnsOperCtrl
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.addImageMarkOperCtrl);
            this.Controls.Add(this.addTextMarkOperCtrl);
            this.Controls.Add(this.pnlBtns);
            this.Name = "AddMarkBtnsOperCtrl";
            this.Padding = new Padding(1);
            this.Size = new Size(312, 563);
            this.pnlBtns.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
