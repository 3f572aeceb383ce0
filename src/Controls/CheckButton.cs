/*
 * Provides an owner-drawn two-state image toggle. Each click flips IsChecked, raises
 * IsCheckedChanged and repaints. When the control is enabled, it draws ImageDown if checked or
 * ImageNormal if not, centred at a fixed DPI-scaled 14 by 14. When disabled, it stretches
 * ImageNormal over the whole client area through the DisableMask attributes. In the designer, a
 * dotted outline marks its bounds.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Zenvitor.WatermarkRemover.Controls
{
    [DefaultEvent("IsCheckedChanged")]
    public partial class CheckButton : UserControl
    {

        private bool isChecked;
        [DefaultValue(false)]
        public bool IsChecked
        {
            get { return isChecked; }
            set
            {
                // Assigning the current value does nothing, which lets owners mirror the state
                // back without raising a second event.
                if (isChecked != value)
                {
                    isChecked = value;
                    // The event is raised before the repaint is queued, so handlers already see
                    // the new value.
                    IsCheckedChanged(this, EventArgs.Empty);
                    this.Invalidate();
                }
            }
        }

        private string checkText = "";
        public string CheckText
        {
            get { return checkText; }
            set
            {
                if (checkText != value)
                {
                    checkText = value;
                    this.Invalidate();
                }
            }
        }

        public Image ImageNormal { get; set; }
        public Image ImageDown { get; set; }

        public void SetImages(Image imgNormal, Image imgDown)
        {
            ImageNormal = imgNormal;
            ImageDown = imgDown;
            this.Invalidate();
        }

        public event EventHandler IsCheckedChanged = (c, e) => { };

        public CheckButton()
        {
            InitializeComponent();
            // User painting with double buffering lets OnPaint draw the image without flicker.
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            this.UpdateStyles();
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            IsChecked = !IsChecked;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            if (Enabled)
            {
                var image = IsChecked ? ImageDown : ImageNormal;
                if (image != null)
                {
                    // The drawn size comes from the static imageSize, not from the control size. A
                    // 34 by 34 control puts the 14 by 14 image at (10, 10) when the scale is 1.
                    var rect = new Rectangle((ClientRectangle.Width - imageSize.Width) / 2,
                        (ClientRectangle.Height - imageSize.Height) / 2, imageSize.Width, imageSize.Height);
                    e.Graphics.DrawImage(image, rect);
                }
            }
            else
            {
                if (ImageNormal != null)
                {
                    // When disabled, the image is stretched to the full client area rather than
                    // kept at the centred imageSize.
                    e.Graphics.DrawImage(ImageNormal, ClientRectangle, 0, 0, ImageNormal.Width,
                        ImageNormal.Height, GraphicsUnit.Pixel, DisableMask.DisabledImgAttr);
                }
            }

            if (DesignMode)
            {
                using (var pen = new Pen(Color.Black))
                {
                    pen.DashStyle = global::System.Drawing.Drawing2D.DashStyle.Dot;
                    e.Graphics.DrawRectangle(pen, ClientRectangle.Left, ClientRectangle.Top, ClientRectangle.Width - 1,
                        ClientRectangle.Height - 1);
                }
            }
        }
        private static Brush txtBrush = new SolidBrush(Color.Black);
        private static readonly Size imageSize = DpiHelper.GetScaledSize(14, 14);
    }
}
