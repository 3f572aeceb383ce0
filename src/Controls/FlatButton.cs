/*
 * Paints a bordered button with centred text itself, taking its back, text and border colours from
 * two mouse flags that the mouse overrides set and clear. Each change invalidates the control so
 * that OnPaint redraws in the new state. A pressed left button outranks hover, which outranks
 * normal, and UpdateWidth grows the control to fit its text.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Zenvitor.WatermarkRemover.Controls
{
    /// <summary>
    /// A flat button with a border and centred text, coloured by mouse state (normal, hover, down).
    /// </summary>
    public class FlatButton : UserControl
    {
        /// <summary>
        /// Horizontal margin on each side of the text, scaled once for the screen's DPI; at 144
        /// DPI, 16 becomes 24.
        /// </summary>
        static readonly int padding = DpiHelper.GetScaledValue(16, ScaleXY.X);

        public FlatButton()
        {
            // With UserPaint and double buffering, OnPaint draws every pixel off-screen, so the
            // colour changes do not flicker.
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint, true);
        }

        public Color NormalBackColor { get; set; } = Color.White;
        public Color HoverBackColor { get; set; } = Color.White;
        public Color DownBackColor { get; set; } = Color.White;
        public Color NormalForeColor { get; set; } = Color.Black;
        public Color HoverForeColor { get; set; } = Color.Black;
        public Color DownForeColor { get; set; } = Color.Black;
        public Color NormalBorderColor { get; set; } = Color.Gray;
        public Color HoverBorderColor { get; set; } = Color.Gray;
        public Color DownBorderColor { get; set; } = Color.Gray;

        private string titleText = "";
        public string TitleText
        {
            get { return titleText; }
            set { titleText = value ?? ""; Invalidate(); }
        }

        private bool mouseIsOn, mouseIsDown;

        /// <summary>Widens the button to its text, never below its current width.</summary>
        public void UpdateWidth()
        {
            using (Graphics g = CreateGraphics())
            {
                // Example at 96 DPI: text 50 pixels wide needs 50 + 32 = 82, so a 100-wide button
                // stays 100 and a 60-wide one becomes 82.
                Width = Math.Max(Width, (int)g.MeasureString(TitleText, Font).Width + 2 * padding);
            }
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Color back = mouseIsDown ? DownBackColor : mouseIsOn ? HoverBackColor : NormalBackColor;
            Color fore = mouseIsDown ? DownForeColor : mouseIsOn ? HoverForeColor : NormalForeColor;
            Color border = mouseIsDown ? DownBorderColor : mouseIsOn ? HoverBorderColor : NormalBorderColor;
            e.Graphics.Clear(back);
            using (var pen = new Pen(border))
            {
                e.Graphics.DrawRectangle(pen, 0, 0, Width - 1, Height - 1);
            }
            // When disabled, the text keeps its state colour but is drawn at alpha 128 of 255.
            using (var brush = new SolidBrush(Enabled ? fore : Color.FromArgb(128, fore)))
            {
                e.Graphics.DrawString(TitleText, Font, brush, ClientRectangle, StrFormat.BothCentered);
            }
        }

        protected override void OnMouseEnter(EventArgs e) { mouseIsOn = true; Invalidate(); base.OnMouseEnter(e); }

        /// <summary>
        /// Leaving also drops the pressed state, so a press dragged off the button does not keep
        /// the down colours.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e) { mouseIsOn = mouseIsDown = false; Invalidate(); base.OnMouseLeave(e); }

        /// <summary>
        /// Only the left button counts as pressed; a press with any other button clears the flag.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e) { mouseIsDown = e.Button == MouseButtons.Left; Invalidate(); base.OnMouseDown(e); }

        protected override void OnMouseUp(MouseEventArgs e) { mouseIsDown = false; Invalidate(); base.OnMouseUp(e); }
    }
}
