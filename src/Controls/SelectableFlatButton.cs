/*
 * A flat button that becomes selected when left-clicked and restyles itself: filled blue with
 * white text when selected, white with a grey border otherwise. The Selected event is raised each
 * time it becomes selected. It never clears its own selection; that is left to code that sets
 * IsSelected to false.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Zenvitor.WatermarkRemover.Controls
{
    /// <summary>
    /// Double-clicking the control in the designer wires up Selected.
    /// </summary>
    [DefaultEvent("Selected")]
    public class SelectableFlatButton : FlatButton
    {
        private bool isSelected;
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                // The guard stops restyling and re-raising Selected when the same value is set
                // again.
                if (isSelected != value)
                {
                    isSelected = value;
                    OnIsSelectedChanged();
                }
            }
        }

        /// <summary>
        /// The empty delegate lets Selected be invoked without a null check.
        /// </summary>
        public event Action<object> Selected = delegate { };

        #region Component Designer generated code
        private IContainer components;
        public SelectableFlatButton()
        {
            InitializeComponent();
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Name = "SelectableFlatButton";
            this.ResumeLayout(false);
        }
        #endregion

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The setter restyles only on a change, so the starting unselected palette is applied
            // here at load.
            UpdateStyle();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            // Only the left button selects; other buttons leave the state as it is.
            if (e.Button == MouseButtons.Left)
            {
                IsSelected = true;
            }
        }

        private void OnIsSelectedChanged()
        {
            UpdateStyle();
            if (IsSelected)
            {
                // Raised only on becoming selected, not on being cleared.
                this.Selected(this);
            }
            this.Invalidate();
        }

        private void UpdateStyle()
        {
            if (IsSelected)
            {
                NormalBackColor = Color.FromArgb(0, 156, 255);
                HoverBackColor = Color.FromArgb(0, 156, 234);
                DownBackColor = Color.FromArgb(0, 135, 220);

                NormalForeColor = Color.White;
                HoverForeColor = Color.White;
                DownForeColor = Color.White;

                NormalBorderColor = Color.FromArgb(0, 156, 255);
                HoverBorderColor = Color.FromArgb(0, 156, 234);
                DownBorderColor = Color.FromArgb(0, 135, 220);
            }
            else
            {
                NormalBackColor = Color.White;
                HoverBackColor = Color.White;
                DownBackColor = Color.White;

                NormalForeColor = Color.Black;
                HoverForeColor = Color.Black;
                DownForeColor = Color.Black;

                NormalBorderColor = Color.FromArgb(223, 223, 223);
                // Hover and pressed borders use the blue of the selected palette, so an unselected
                // button gets a blue outline under the mouse.
                HoverBorderColor = Color.FromArgb(0, 156, 234);
                DownBorderColor = Color.FromArgb(0, 135, 220);
            }
        }
    }
}
