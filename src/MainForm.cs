/*
 * Builds the main window around one VideoAddMarkView and a start/stop button. The button's caption
 * follows both the language and the view's converting state, and it is enabled only while the view
 * reports ConvertValid. Ctrl+Z and Ctrl+Y go to the view's undo and redo unless a text box has
 * focus. The window handle is stored in AppConfig while the window exists, and a WM_COPYDATA
 * carrying SHOW_MAIN_WINDOW restores and activates the window.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Zenvitor.WinAPI;

namespace Zenvitor.WatermarkRemover
{
    /// <summary>
    /// The main window: the video watermark screen with a start/stop button under it. It records
    /// its handle so that a second start can find it, and shows itself on "SHOW_MAIN_WINDOW".
    /// </summary>
    class MainForm : Form
    {
        private static MainForm instance;
        /// <summary>
        /// Created on first use and reused after that.
        /// </summary>
        public static Form Instance => instance ?? (instance = new MainForm());

        private readonly Button btnConvert = new Button();
        private readonly VideoAddMarkView view = new VideoAddMarkView { Dock = DockStyle.Fill };

        public MainForm()
        {
            Text = App.Name;
            Icon = ResMgr.Table.AppIcon;
            ClientSize = DpiHelper.GetScaledSize(1000, 680);
            StartPosition = FormStartPosition.CenterScreen;
            KeyPreview = true;

            btnConvert.Size = DpiHelper.GetScaledSize(120, 36);
            btnConvert.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            // Placed bottom-right with a 12 by 8 pixel margin; the anchor keeps that margin when
            // the window is resized.
            btnConvert.Location = new Point(ClientSize.Width - btnConvert.Width - 12, ClientSize.Height - btnConvert.Height - 8);
            btnConvert.Click += OnConvertClicked;
            btnConvert.Enabled = false;
            // Added before the fill-docked view, so it sits above the view in z-order and stays
            // visible.
            Controls.Add(btnConvert);
            Controls.Add(view);

            view.ConvertValidChanged += () => btnConvert.Enabled = view.ConvertValid;
            // The caption depends on IsConverting, so the language handler also serves as the
            // handler for the converting state.
            view.IsConvertingChanged += OnLanguageChanged;

            OnLanguageChanged();
            LanguageHelper.LanguageChanged += OnLanguageChanged;
        }

        private void OnLanguageChanged()
        {
            btnConvert.Text = LangEx.Get(view.IsConverting ? "Stop" : "Start");
        }

        private void OnConvertClicked(object sender, EventArgs e)
        {
            if (view.IsConverting) view.StopConvert();
            else view.StartConvert();
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Text boxes keep their own Ctrl+Z and Ctrl+Y, so these keys reach them instead of the
            // view.
            if (FromHandle(msg.HWnd) is TextBoxBase) return base.ProcessCmdKey(ref msg, keyData);
            if (keyData == (Keys.Control | Keys.Z)) view.Undo();
            else if (keyData == (Keys.Control | Keys.Y)) view.Redo();
            else return base.ProcessCmdKey(ref msg, keyData);
            // Returning true marks the key as handled, so it goes no further.
            return true;
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            view.UploadBehaviorData();
            base.OnFormClosing(e);
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            AppConfig.SetMainWindowHandle(Handle.ToInt32());
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Zero clears the stored handle, so nothing looks for a closed window.
            AppConfig.SetMainWindowHandle(0);
            base.OnFormClosed(e);
        }

        [StructLayout(LayoutKind.Sequential)]
        struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            public IntPtr lpData;
        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == Win32.WM_COPYDATA)
            {
                var data = (COPYDATASTRUCT)Marshal.PtrToStructure(m.LParam, typeof(COPYDATASTRUCT));
                // cbData counts bytes, so it is halved to get UTF-16 characters; trailing nulls
                // are trimmed before comparing.
                if (Marshal.PtrToStringUni(data.lpData, data.cbData / 2).TrimEnd('\0') == "SHOW_MAIN_WINDOW")
                {
                    if (WindowState == FormWindowState.Minimized) WindowState = FormWindowState.Normal;
                    Show();
                    Activate();
                }
                // Every WM_COPYDATA is consumed here, whatever its text, and never reaches
                // base.WndProc.
                return;
            }
            base.WndProc(ref m);
        }
    }
}
