/*
 * Runs a three-step guided overlay over an owner form and reports whether the user picked the
 * final "don't show again" button. Show copies the owner's bounds and turns the screen rectangles
 * it is given into offsets from the owner's top-left corner, then runs the overlay as a modal
 * dialog. Each redraw dims the whole surface with a translucent brush, leaves the current step's
 * tip rectangle undimmed, and draws an arrow, a bordered text panel and buttons. Drawing also
 * stores the button rectangles that the mouse handlers test against, so hit-testing depends on a
 * prior draw of the same step.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Linq;
using System.Windows.Forms;

namespace Zenvitor.WatermarkRemover
{
    /// <summary>
    /// Modal overlay whose state is the step counter and the button rectangles recorded by the last
    /// draw.
    /// </summary>
    public class ImageTipForm : DirectDrawForm
    {
        /// <summary>
        /// These bounds are relative to the owner's top-left corner, because Show subtracts the
        /// owner's position from each one.
        /// </summary>
        private Rectangle contentBounds;
        private Rectangle tip1Bounds;
        private Rectangle tip2Bounds;
        private Rectangle tip3Bounds;
        /// <summary>
        /// Button rectangles stay Rectangle.Empty until their step has been drawn, so Contains
        /// returns false before then and the cursor stays Default.
        /// </summary>
        private Rectangle button1Rect;
        private Rectangle button2Rect;
        private Rectangle button3Rect;
        private Rectangle button4Rect;
        /// <summary>
        /// Values 0 to 2 select which tip is drawn. Reaching 3 ends the dialog through
        /// DialogResult.
        /// </summary>
        private int step;
        private IContainer components;

        /// <summary>
        /// Returns false without showing anything when there is no visible, non-minimized owner.
        /// Otherwise it returns true only if the dialog ended with OK, which only a step-2 click
        /// inside button4Rect produces.
        /// </summary>
        public static bool Show(Form owner, Rectangle contentBounds, Rectangle tip1Bounds, Rectangle tip2Bounds, Rectangle tip3Bounds)
        {
            if (owner == null || owner.WindowState == FormWindowState.Minimized || !owner.Visible)
            {
                return false;
            }

            var ownerRect = owner.Bounds;
            // The object initializer runs after the constructor, so setting Bounds replaces the
            // designer ClientSize. Manual StartPosition keeps that position. Example: an owner at
            // (300,200) and a tip at (350,260) give a tip offset of (50,60).
            using (var form = new ImageTipForm
            {
                Owner = owner,
                Bounds = ownerRect,
                contentBounds = new Rectangle(contentBounds.Left - ownerRect.Left, contentBounds.Top - ownerRect.Top, contentBounds.Width, contentBounds.Height),
                tip1Bounds = new Rectangle(tip1Bounds.Left - ownerRect.Left, tip1Bounds.Top - ownerRect.Top, tip1Bounds.Width, tip1Bounds.Height),
                tip2Bounds = new Rectangle(tip2Bounds.Left - ownerRect.Left, tip2Bounds.Top - ownerRect.Top, tip2Bounds.Width, tip2Bounds.Height),
                tip3Bounds = new Rectangle(tip3Bounds.Left - ownerRect.Left, tip3Bounds.Top - ownerRect.Top, tip3Bounds.Width, tip3Bounds.Height)
            })
                return form.ShowDialog() == DialogResult.OK;
        }

        /// <summary>
        /// An alpha of 128 over black gives the half-transparent dim layer.
        /// </summary>
        private readonly Brush backBrush = new SolidBrush(Color.FromArgb(128, Color.Black));
        /// <summary>
        /// The same format is passed to MeasureString and DrawString, so the measured sizes match
        /// how the text is laid out: flush left and vertically centered.
        /// </summary>
        private readonly StringFormat textFormat = new StringFormat();
        private readonly Pen borderPen = new Pen(Color.White, 2);
        private readonly Brush buttonBackBrush = new SolidBrush(Color.FromArgb(0, 156, 255));

        private ImageTipForm()
        {
            InitializeComponent();
            this.textFormat.Alignment = StringAlignment.Near;
            this.textFormat.LineAlignment = StringAlignment.Center;
            this.borderPen.DashStyle = DashStyle.Dash;
        }

        /// <summary>
        /// Any click advances the step, wherever it lands. The buttons only change the cursor in
        /// steps 0 and 1.
        /// </summary>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            step++;
            // Steps 1 and 2 need a redraw to show the next tip and to record that step's button
            // rectangles.
            if (step < 3)
            {
                this.Cursor = Cursors.Default;
                UpdateWindowShow();
                return;
            }
            // Setting DialogResult on a modal form closes it. A step-2 click on "got it"
            // (button3Rect) or on empty space gives Cancel, the same as any other click outside
            // button4Rect.
            DialogResult = button4Rect.Contains(e.Location) ? DialogResult.OK : DialogResult.Cancel;
        }
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (step == 0)
            {
                this.Cursor = button1Rect.Contains(e.Location) ? Cursors.Hand : Cursors.Default;
            }
            else if (step == 1)
            {
                this.Cursor = button2Rect.Contains(e.Location) ? Cursors.Hand : Cursors.Default;
            }
            else if (step == 2)
            {
                this.Cursor = button3Rect.Contains(e.Location) || button4Rect.Contains(e.Location) ? Cursors.Hand : Cursors.Default;
            }
        }

        /// <summary>
        /// After ExcludeClip, the dim fill and everything DrawStepN paints skip the current tip
        /// rectangle, so the highlighted area shows through unchanged. At step 3 the buffer is only
        /// cleared.
        /// </summary>
        protected override void DrawOnBitmapBuffer(Bitmap bitmap)
        {
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.Clear(Color.Transparent);
                g.TextRenderingHint = TextRenderingHint.AntiAlias;
                if (step == 0)
                {
                    g.ExcludeClip(tip1Bounds);
                    g.FillRectangle(backBrush, ClientRectangle);
                    DrawStep0(g);
                }
                else if (step == 1)
                {
                    g.ExcludeClip(tip2Bounds);
                    g.FillRectangle(backBrush, ClientRectangle);
                    DrawStep1(g);
                }
                else if (step == 2)
                {
                    g.ExcludeClip(tip3Bounds);
                    g.FillRectangle(backBrush, ClientRectangle);
                    DrawStep2(g);
                }
            }
        }

        private void DrawStep0(Graphics graphics)
        {
            // The 12x60 arrow is centered horizontally on the tip and starts 8 scaled units below
            // it.
            var imageSize = DpiHelper.GetScaledSize(12, 60);
            var imageLeft = tip1Bounds.Left + (tip1Bounds.Width - imageSize.Width) / 2;
            var imageTop = tip1Bounds.Bottom + DpiHelper.GetScaledValue(8, ScaleXY.Y);
            graphics.DrawImage(ResMgr.Table.ImageTipArrow, imageLeft, imageTop, imageSize.Width, imageSize.Height);

            string text1 = LangEx.Get("ImageTip1");
            // Text wraps at 184 scaled units, and the panel is 24 wider than the measured text.
            int text1ClientWidth = DpiHelper.GetScaledValue(184, ScaleXY.X);
            var text1Size = graphics.MeasureString(text1, Fonts.Font16, text1ClientWidth, textFormat).ToSize();

            string buttonText = LangEx.Get("GotIt");
            var buttonTextSize = graphics.MeasureString(buttonText, Fonts.Font12, 1000, textFormat).ToSize();
            // Button padding is 16 on each side horizontally and 4 above and below.
            buttonTextSize.Width += DpiHelper.GetScaledValue(16, ScaleXY.X) * 2;
            buttonTextSize.Height += DpiHelper.GetScaledValue(4, ScaleXY.Y) * 2;

            int width = text1Size.Width + DpiHelper.GetScaledValue(24, ScaleXY.X);
            // Panel height is text + 24 + 20 + button + 20. If each scaled value equals its input,
            // text 40 and button 28 give 132. The 88-high text rect centers the text 24 from the
            // top. The button then spans 84 to 112, which leaves 20 below it.
            int height = text1Size.Height + DpiHelper.GetScaledValue(24, ScaleXY.Y) + DpiHelper.GetScaledValue(20, ScaleXY.Y) + buttonTextSize.Height + DpiHelper.GetScaledValue(20, ScaleXY.Y);
            // The panel is centered under the tip, and its top sits 4 below the arrow's end.
            int left = tip1Bounds.Left + (tip1Bounds.Width - width) / 2;
            int top = imageTop + imageSize.Height + DpiHelper.GetScaledValue(4, ScaleXY.Y);
            graphics.DrawRectangle(borderPen, left, top, width, height);

            Rectangle text1Rect = new Rectangle(left, top, width, text1Size.Height + DpiHelper.GetScaledValue(24, ScaleXY.Y) * 2);
            graphics.DrawString(text1, Fonts.Font16, Brushes.White, text1Rect, textFormat);

            int buttonLeft = left + (width - buttonTextSize.Width) / 2;
            int buttonTop = text1Rect.Bottom - DpiHelper.GetScaledValue(4, ScaleXY.Y);
            button1Rect = new Rectangle(buttonLeft, buttonTop, buttonTextSize.Width, buttonTextSize.Height);

            graphics.FillRectangle(buttonBackBrush, this.button1Rect);
            graphics.DrawString(buttonText, Fonts.Font12, Brushes.White, button1Rect, StrFormat.BothCentered);
        }
        private void DrawStep1(Graphics graphics)
        {
            var imageSize = DpiHelper.GetScaledSize(48, 48);
            // The arrow's right edge lands on the tip's horizontal center, and its bottom sits on
            // the content bottom.
            var imageLeft = tip2Bounds.Left + tip2Bounds.Width / 2 - imageSize.Width;
            var imageTop = contentBounds.Bottom - imageSize.Height;
            graphics.DrawImage(ResMgr.Table.ImageTipArrow2, imageLeft, imageTop, imageSize.Width, imageSize.Height);

            string text2 = LangEx.Get("ImageTip2");
            int text2ClientWidth = DpiHelper.GetScaledValue(184, ScaleXY.X);
            var text2Size = graphics.MeasureString(text2, Fonts.Font16, text2ClientWidth, textFormat).ToSize();

            string buttonText = LangEx.Get("GotIt");
            var buttonTextSize = graphics.MeasureString(buttonText, Fonts.Font12, 1000, textFormat).ToSize();
            buttonTextSize.Width += DpiHelper.GetScaledValue(16, ScaleXY.X) * 2;
            buttonTextSize.Height += DpiHelper.GetScaledValue(4, ScaleXY.Y) * 2;

            int width = text2Size.Width + DpiHelper.GetScaledValue(24, ScaleXY.X);
            int height = text2Size.Height + DpiHelper.GetScaledValue(24, ScaleXY.Y) + DpiHelper.GetScaledValue(20, ScaleXY.Y) + buttonTextSize.Height + DpiHelper.GetScaledValue(20, ScaleXY.Y);
            // The panel extends mostly to the left of the arrow. With width 200, it starts 180
            // left of imageLeft. It also sits entirely above the arrow with a 4-unit gap.
            int left = imageLeft - width * 9 / 10;
            int top = imageTop - DpiHelper.GetScaledValue(4, ScaleXY.Y) - height;
            graphics.DrawRectangle(borderPen, left, top, width, height);

            Rectangle text2Rect = new Rectangle(left, top, width, text2Size.Height + DpiHelper.GetScaledValue(24, ScaleXY.Y) * 2);
            graphics.DrawString(text2, Fonts.Font16, Brushes.White, text2Rect, textFormat);

            int buttonLeft = left + (width - buttonTextSize.Width) / 2;
            int buttonTop = text2Rect.Bottom - DpiHelper.GetScaledValue(4, ScaleXY.Y);
            button2Rect = new Rectangle(buttonLeft, buttonTop, buttonTextSize.Width, buttonTextSize.Height);

            graphics.FillRectangle(buttonBackBrush, this.button2Rect);
            graphics.DrawString(buttonText, Fonts.Font12, Brushes.White, button2Rect, StrFormat.BothCentered);
        }
        private void DrawStep2(Graphics graphics)
        {
            var imageSize = DpiHelper.GetScaledSize(12, 60);
            var imageLeft = tip3Bounds.Left + (tip3Bounds.Width - imageSize.Width) / 2;
            var imageTop = tip3Bounds.Bottom + DpiHelper.GetScaledValue(8, ScaleXY.Y);
            graphics.DrawImage(ResMgr.Table.ImageTipArrow, imageLeft, imageTop, imageSize.Width, imageSize.Height);

            string dontShowAgain = LangEx.Get("DontShowAgain");
            var dontShowAgainSize = graphics.MeasureString(dontShowAgain, Fonts.Font12, 1000, textFormat).ToSize();
            dontShowAgainSize.Width += DpiHelper.GetScaledValue(16, ScaleXY.X) * 2;
            dontShowAgainSize.Height += DpiHelper.GetScaledValue(4, ScaleXY.Y) * 2;

            string gotIt = LangEx.Get("GotIt");
            var gotItSize = graphics.MeasureString(gotIt, Fonts.Font12, 1000, textFormat).ToSize();
            gotItSize.Width += DpiHelper.GetScaledValue(16, ScaleXY.X) * 2;
            gotItSize.Height += DpiHelper.GetScaledValue(4, ScaleXY.Y) * 2;

            // Both buttons take the larger width and height of the two labels, so they are
            // identical in size.
            var buttonTextSize = new Size(Math.Max(dontShowAgainSize.Width, gotItSize.Width), Math.Max(dontShowAgainSize.Height, gotItSize.Height));

            string text3 = LangEx.Get("ImageTip3");
            // Wrap width is both buttons plus one 24 gap. Panel width adds 24 at each outer edge.
            // Example: label widths 110 and 70 become 110 each, giving a wrap width of 244 and a
            // panel width of 292.
            int text3ClientWidth = buttonTextSize.Width * 2 + DpiHelper.GetScaledValue(24, ScaleXY.X);
            var text3Size = graphics.MeasureString(text3, Fonts.Font16, text3ClientWidth, textFormat).ToSize();

            int width = buttonTextSize.Width * 2 + DpiHelper.GetScaledValue(24, ScaleXY.X) * 3;
            int height = text3Size.Height + DpiHelper.GetScaledValue(24, ScaleXY.Y) + DpiHelper.GetScaledValue(20, ScaleXY.Y) + buttonTextSize.Height + DpiHelper.GetScaledValue(20, ScaleXY.Y);
            // This panel is pinned 24 from the left edge rather than centered on tip3. Only its
            // vertical position follows the arrow.
            int left = DpiHelper.GetScaledValue(24, ScaleXY.X);
            int top = imageTop + imageSize.Height + DpiHelper.GetScaledValue(4, ScaleXY.Y);
            graphics.DrawRectangle(borderPen, left, top, width, height);

            Rectangle text3Rect = new Rectangle(left, top, width, text3Size.Height + DpiHelper.GetScaledValue(24, ScaleXY.Y) * 2);
            graphics.DrawString(text3, Fonts.Font16, Brushes.White, text3Rect, textFormat);

            // "Don't show again" (button4Rect) goes on the left, and "got it" (button3Rect)
            // follows 24 to its right. Only the left one yields OK.
            int buttonLeft = left + DpiHelper.GetScaledValue(24, ScaleXY.X);
            int buttonTop = text3Rect.Bottom - DpiHelper.GetScaledValue(4, ScaleXY.Y);
            button4Rect = new Rectangle(buttonLeft, buttonTop, buttonTextSize.Width, buttonTextSize.Height);
            graphics.FillRectangle(buttonBackBrush, this.button4Rect);
            graphics.DrawString(dontShowAgain, Fonts.Font12, Brushes.White, button4Rect, StrFormat.BothCentered);

            this.button3Rect = new Rectangle(button4Rect.Right + DpiHelper.GetScaledValue(24, ScaleXY.X), buttonTop, buttonTextSize.Width, buttonTextSize.Height);
            graphics.FillRectangle(buttonBackBrush, this.button3Rect);
            graphics.DrawString(gotIt, Fonts.Font12, Brushes.White, button3Rect, StrFormat.BothCentered);
        }

        /// <summary>
        /// The GDI objects created in field initializers are released only on explicit disposal,
        /// which the using block in Show triggers.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing)
            {
                backBrush.Dispose();
                textFormat.Dispose();
                borderPen.Dispose();
                buttonBackBrush.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ImageTipForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(284, 261);
            this.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.Name = "ImageTipForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "ImageTipForm";
            this.ResumeLayout(false);
        }
    }
}
