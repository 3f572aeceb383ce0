/*
 * Shows a borderless modal message dialog with a custom-drawn title bar, used in place of
 * MessageBox. Every static Show overload funnels into the full overload, which builds a private
 * instance, picks its image and caption, stores the text and button set, shows it modally and
 * disposes it afterwards. Layout runs twice: once from BtnsShow before the form loads, and again
 * in OnLoad after LoadStyle has put the text, captions and images into the controls, because the
 * label's wrapped size only exists once its text is set. Dragging is handled by the mouse
 * overrides and limited to the painted title bar. With autoClose, a background task sets the
 * result to OK after two seconds.
 */
using Zenvitor.WatermarkRemover.Controls;
using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Zenvitor.WatermarkRemover
{
    public class MessageForm : Form
    {
        static readonly Color colorBorder = Color.FromArgb(153, 153, 153);
        static readonly Brush backBrush = new SolidBrush(Color.FromArgb(0, 135, 220));
        /// <summary>
        /// Lower bound for the form height computed in UpdateLayout, so short messages still get
        /// the full designer height.
        /// </summary>
        static readonly int minHeight = DpiHelper.GetScaledValue(198, ScaleXY.Y);
        Size imageSize = DpiHelper.GetScaledSize(29, 29);
        /// <summary>
        /// Default image. ImageHintShow keeps it for icon values its switch does not list, such as
        /// Exclamation/Warning.
        /// </summary>
        Image image = ResMgr.Table.MsgBox_Info;
        string text;
        /// <summary>
        /// Stays App.Name unless Show receives a non-null caption.
        /// </summary>
        string caption = App.Name;
        /// <summary>
        /// Client coordinates of the title-bar press, used as the grab offset while dragging.
        /// </summary>
        Point mousePoint;
        bool mouseIsDown;
        MessageBoxButtons mbtns;
        /// <summary>
        /// Set only for MessageBoxIcon.None. It turns the first button into the "OpenFolder" button
        /// and lets that button resize to its caption.
        /// </summary>
        bool btnFinishIsShow = false;

        private System.ComponentModel.IContainer components = null;
        private Label labText;
        private PictureBox pictCaption;
        private FlatButton fbtn1;
        private FlatButton fbtn2;
        private ImageButton imgBtn;

        /// <summary>
        /// Top strip of the client area, 30 scaled units high. OnPaint fills it and OnMouseDown
        /// hit-tests it, so the painted bar and the drag area always match.
        /// </summary>
        private Rectangle TitleBarRect
        {
            get { return new Rectangle(0, 0, ClientRectangle.Width, DpiHelper.GetScaledValue(30, ScaleXY.Y)); }
        }
        /// <summary>
        /// Every overload without an icon argument ends up passing MessageBoxIcon.None, so it shows
        /// the finish image and the "OpenFolder" first button. A null owner gives CenterScreen
        /// placement.
        /// </summary>
        public static DialogResult Show(string text,bool autoClose = false)
        {
            return Show((IWin32Window)null, text, autoClose);
        }
        public static DialogResult Show(IWin32Window owner, string text, bool autoClose = false)
        {
            return Show(owner, text, null, autoClose);
        }
        public static DialogResult Show(string text, string caption, bool autoClose = false)
        {
            return Show(null, text, caption, MessageBoxButtons.OK, autoClose);
        }
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, bool autoClose = false)
        {
            return Show(null, text, caption, buttons, autoClose);
        }
        public static DialogResult Show(IWin32Window owner, string text, string caption, bool autoClose = false)
        {
            return Show(owner, text, caption, MessageBoxButtons.OK, autoClose);
        }
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, bool autoClose = false)
        {
            return Show(owner, text, caption, buttons, MessageBoxIcon.None, autoClose);
        }
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, bool autoClose = false)
        {
            return Show(null, text, caption, buttons, icon, autoClose);
        }
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, bool autoClose = false)
        {
            MessageForm frm = new MessageForm();
            // Must run before BtnsShow, because the UpdateLayout called there reads
            // btnFinishIsShow.
            frm.ImageHintShow(icon);
            
            frm.caption = caption ?? frm.caption;

            //文本内容
            frm.text = text;
            //显示位置
            frm.StartPosition = owner == null ? FormStartPosition.CenterScreen : FormStartPosition.CenterParent;
            //显示按钮
            frm.BtnsShow(buttons);

            DialogResult dr = DialogResult.OK;
            if (autoClose)
            {
                // Runs off the UI thread, waits 2000 ms, then sets DialogResult through
                // SafeInvokeCallback. On a modal form a non-None DialogResult ends ShowDialog.
                Task.Run(async () =>
                {
                    await Task.Delay(2000);
                    frm.SafeInvokeCallback(() => frm.DialogResult = DialogResult.OK);
                });
                dr = frm.ShowDialog(owner);
            }
            else
            {
                dr = frm.ShowDialog(owner);
            }
            // ShowDialog does not dispose a form when it closes, so the instance is released here
            // once its result has been read.
            frm.Dispose();
            return dr;
        }
        /// <summary>
        /// Private, so instances exist only inside Show.
        /// </summary>
        private MessageForm()
        {
            InitializeComponent();
            // Replaces the designer's fixed 200-pixel limit with a DPI-scaled width. Height 0
            // leaves the height unlimited, so the auto-sized label wraps at this width and grows
            // downward.
            labText.MaximumSize = DpiHelper.GetScaledSize(200, 0);
           
        }

        #region 重写事件
        /// <summary>
        /// LoadStyle must come first, because UpdateLayout centres the icon and label from the
        /// label's size after its text is set.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            LoadStyle();
            UpdateLayout();

        }
        /// <summary>
        /// The form has no system border, so this 1-pixel border and the filled title bar are its
        /// only frame. The caption starts 4 scaled units in from the left and is vertically centred
        /// in the bar.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            ControlPaint.DrawBorder(e.Graphics, ClientRectangle, colorBorder, ButtonBorderStyle.Solid);

            Rectangle barRect = TitleBarRect;
            e.Graphics.FillRectangle(backBrush, barRect);
            barRect.X += DpiHelper.GetScaledValue(4, ScaleXY.X);
            e.Graphics.DrawString(caption, Fonts.Font12Bold, Brushes.White, barRect, StrFormat.VCenteredHLeft);
        }
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            // Presses outside the title bar never start a drag.
            if (TitleBarRect.Contains(e.Location))
            {
                mousePoint.X = e.X;
                mousePoint.Y = e.Y;
                mouseIsDown = true;
            }
        }
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            //拖动
            if (mouseIsDown)
            {
                // Screen cursor position minus the grab offset keeps the grabbed point under the
                // pointer. For example, a press at (50,10) with the cursor later at (650,410) puts
                // the form at (600,400).
                Left = MousePosition.X - mousePoint.X;
                Top = MousePosition.Y - mousePoint.Y;
            }
        }
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            mouseIsDown = false;
        }
        #endregion

        #region 初始信息
        /// <summary>
        /// 按钮显示
        /// </summary>
        private void BtnsShow(MessageBoxButtons mBtns)
        {
            mbtns = mBtns;
            fbtn2.Visible = (mbtns != MessageBoxButtons.OK);
            UpdateLayout();
        }
        /// <summary>
        /// 提示框
        /// </summary>
        private void ImageHintShow(MessageBoxIcon icons)
        {
            // Hand also matches Error and Stop, and Asterisk also matches Information, because
            // these enum names share values.
            switch (icons)
            {
                case MessageBoxIcon.Hand:
                    image = ResMgr.Table.MsgBox_Error;
                    break;
                case MessageBoxIcon.Question:
                    image = ResMgr.Table.MsgBox_Question;
                    break;
                case MessageBoxIcon.None:
                    image = ResMgr.Table.MsgBox_Finish;
                    btnFinishIsShow = true;
                    break;
                case MessageBoxIcon.Asterisk:
                    image = ResMgr.Table.MsgBox_Info;
                    break;
            }
        }
        /// <summary>
        /// 布局
        /// </summary>
        private void UpdateLayout()
        {
            int OffsetX = DpiHelper.GetScaledValue(12, ScaleXY.X);
            int OffsetY = DpiHelper.GetScaledValue(40, ScaleXY.Y);
            int OffsetString = DpiHelper.GetScaledValue(12, ScaleXY.X);

            SuspendLayout();
            //关闭按钮
            imgBtn.Location = new Point(Width - imgBtn.Width, 0);
            //提示框
            pictCaption.Left = (Width - (pictCaption.Width + OffsetString + labText.Width)) / 2;
            //提示标签
            labText.Left = pictCaption.Right + OffsetString;
            labText.Top = labText.Height < pictCaption.Height ? pictCaption.Top + (pictCaption.Height - labText.Height) / 2 : pictCaption.Top;
            //按钮文字内容
            if (btnFinishIsShow)
            {
                // Runs before the buttons are positioned, so the centring below uses the resized
                // width.
                fbtn1.UpdateWidth();
            }
            //按钮定位
            if (!fbtn2.Visible)
                fbtn1.Left = (Width - fbtn1.Width) / 2;
            else
            {
                // Places the two buttons symmetrically about the centre line, with a gap of twice
                // OffsetX between them.
                fbtn1.Left = Width / 2 - OffsetX - fbtn1.Width;
                fbtn2.Left = Width / 2 + OffsetX;
            }
            // The form height is the lower of the icon and label bottoms, plus 40, the button
            // height and a 16 bottom margin, but never below minHeight. With scaled values equal
            // to their inputs: a label bottom of 120 gives 160 + 25 + 16 = 201, which beats 198,
            // and the buttons sit at Top 160.
            int h = Math.Max(pictCaption.Bottom, labText.Bottom) + OffsetY;
            int offset = DpiHelper.GetScaledValue(16, ScaleXY.Y);
            Height = Math.Max(minHeight, h + fbtn1.Height + offset);
            fbtn1.Top = fbtn2.Top = Height - offset - fbtn1.Height;

            ResumeLayout();
        }
        /// <summary>
        /// 初始化样式
        /// </summary>
        private void LoadStyle()
        {
            labText.Font = Fonts.Font12;
            labText.Text = text;
            fbtn1.TitleText = Fbtn1Text;
            fbtn2.TitleText = Fbtn2Text;
            fbtn1.Font = fbtn2.Font = Fonts.Font12;
            pictCaption.Image = image;
            // 44×30 scaled, so the close button matches the 30-unit title bar height.
            imgBtn.ImageSize = DpiHelper.GetScaledSize(44, 30);
            imgBtn.SetImages(ResMgr.Table.CloseForm, ResMgr.Table.CloseFormHover, ResMgr.Table.CloseFormDown);

        }
        /// <summary>
        /// The finish style overrides the button set for the caption only. fBtn1_Click still maps
        /// the result from mbtns, so YesNo with the finish style reads "OpenFolder" but returns
        /// Yes.
        /// </summary>
        private string Fbtn1Text
        {
            get
            {
                if (btnFinishIsShow)
                {
                    return LangEx.Get("OpenFolder");

                }
                else
                {
                    switch (mbtns)
                    {
                        case MessageBoxButtons.YesNo:
                            return LangEx.Get("Yes");
                        case MessageBoxButtons.RetryCancel:
                            return LangEx.Get("Retry");
                        default:
                            return LangEx.Get("OK");
                    }
                }
            }
        }
        /// <summary>
        /// Every button set other than YesNo labels the second button "Cancel".
        /// </summary>
        private string Fbtn2Text
        {
            get
            {
                switch (mbtns)
                {
                    case MessageBoxButtons.YesNo:
                        return LangEx.Get("No");
                    default:
                        return LangEx.Get("Cancel");
                }
            }
        }
        #endregion

        #region 按钮事件
        /// <summary>
        /// Mirrors the caption mapping in Fbtn1Text. Setting DialogResult on the modal form ends
        /// ShowDialog with that value.
        /// </summary>
        private void fBtn1_Click(object sender, EventArgs e)
        {
            switch (mbtns)
            {
                case MessageBoxButtons.YesNo:
                    DialogResult = DialogResult.Yes;
                    break;
                case MessageBoxButtons.RetryCancel:
                    DialogResult = DialogResult.Retry;
                    break;
                default:
                    DialogResult = DialogResult.OK;
                    break;
            }
        }

        private void fBtn2_Click(object sender, EventArgs e)
        {
            switch (mbtns)
            {
                case MessageBoxButtons.YesNo:
                    DialogResult = DialogResult.No;
                    break;
                default:
                    DialogResult = DialogResult.Cancel;
                    break;
            }
        }

        /// <summary>
        /// Clears any preset result before closing through the title-bar close button.
        /// </summary>
        private void imgBtn_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.None;
            Close();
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
        /// Designer layout. Label text, fonts, button captions and most positions are replaced at
        /// run time by LoadStyle and UpdateLayout.
        /// </summary>
        private void InitializeComponent()
        {
            this.labText = new Label();
            this.pictCaption = new PictureBox();
            this.imgBtn = new ImageButton();
            this.fbtn2 = new FlatButton();
            this.fbtn1 = new FlatButton();
            ((System.ComponentModel.ISupportInitialize)(this.pictCaption)).BeginInit();
            this.SuspendLayout();
            // 
            // labText
            // 
            this.labText.AutoSize = true;
            this.labText.Location = new Point(81, 92);
            this.labText.MaximumSize = new Size(200, 0);
            this.labText.Name = "labText";
            this.labText.Padding = new Padding(2, 0, 2, 0);
            this.labText.Size = new Size(81, 12);
            this.labText.TabIndex = 0;
            this.labText.Text = "labelCaption";
            // 
            // pictCaption
            // 
            this.pictCaption.Location = new Point(28, 80);
            this.pictCaption.Name = "pictCaption";
            this.pictCaption.Size = new Size(29, 29);
            this.pictCaption.SizeMode = PictureBoxSizeMode.StretchImage;
            this.pictCaption.TabIndex = 1;
            this.pictCaption.TabStop = false;
            // 
            // imgBtn
            // 
            this.imgBtn.BackColor = Color.Transparent;
            this.imgBtn.ImageDown = null;
            this.imgBtn.ImageHover = null;
            this.imgBtn.ImageNormal = null;
            this.imgBtn.IsChecked = false;
            this.imgBtn.Location = new Point(251, 1);
            this.imgBtn.Name = "imgBtn";
            this.imgBtn.Size = new Size(44, 30);
            this.imgBtn.TabIndex = 5;
            this.imgBtn.Click += new EventHandler(this.imgBtn_Click);
            // 
            // fbtn2
            // 
            this.fbtn2.BackColor = Color.FromArgb(0, 156, 255);
            this.fbtn2.DownBackColor = Color.FromArgb(0, 135, 220);
            this.fbtn2.DownBorderColor = Color.FromArgb(0, 135, 220);
            this.fbtn2.DownForeColor = Color.White;
            this.fbtn2.HoverBackColor = Color.FromArgb(0, 156, 234);
            this.fbtn2.HoverBorderColor = Color.FromArgb(0, 156, 234);
            this.fbtn2.HoverForeColor = Color.White;
            this.fbtn2.Location = new Point(139, 130);
            this.fbtn2.Name = "fbtn2";
            this.fbtn2.NormalBackColor = Color.FromArgb(0, 156, 255);
            this.fbtn2.NormalBorderColor = Color.FromArgb(0, 156, 255);
            this.fbtn2.NormalForeColor = Color.White;
            this.fbtn2.Size = new Size(85, 25);
            this.fbtn2.TabIndex = 3;
            this.fbtn2.TitleText = null;
            this.fbtn2.Click += new EventHandler(this.fBtn2_Click);
            // 
            // fbtn1
            // 
            this.fbtn1.BackColor = Color.FromArgb(0, 156, 255);
            this.fbtn1.DownBackColor = Color.FromArgb(0, 135, 220);
            this.fbtn1.DownBorderColor = Color.FromArgb(0, 135, 220);
            this.fbtn1.DownForeColor = Color.White;
            this.fbtn1.HoverBackColor = Color.FromArgb(0, 156, 234);
            this.fbtn1.HoverBorderColor = Color.FromArgb(0, 156, 234);
            this.fbtn1.HoverForeColor = Color.White;
            this.fbtn1.Location = new Point(12, 130);
            this.fbtn1.Name = "fbtn1";
            this.fbtn1.NormalBackColor = Color.FromArgb(0, 156, 255);
            this.fbtn1.NormalBorderColor = Color.FromArgb(0, 156, 255);
            this.fbtn1.NormalForeColor = Color.White;
            this.fbtn1.Size = new Size(85, 25);
            this.fbtn1.TabIndex = 2;
            this.fbtn1.TitleText = null;
            this.fbtn1.Click += new EventHandler(this.fBtn1_Click);
            // 
            // MessageForm
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.BackColor = Color.White;
            this.ClientSize = new Size(320, 198);
            this.ControlBox = false;
            this.Controls.Add(this.imgBtn);
            this.Controls.Add(this.fbtn2);
            this.Controls.Add(this.fbtn1);
            this.Controls.Add(this.pictCaption);
            this.Controls.Add(this.labText);
            this.DoubleBuffered = true;
            this.FormBorderStyle = FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MessageForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "MessageForm";
            ((System.ComponentModel.ISupportInitialize)(this.pictCaption)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
