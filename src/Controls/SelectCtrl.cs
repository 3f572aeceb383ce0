/*
 * Lets the user draw, move, resize and delete rectangular Selector regions over the control, with
 * positions set as fractions of the control's size. A mouse press picks the topmost selector under
 * the pointer or, on empty space, starts a new one. Mouse moves then update whichever selector is
 * held, measured from the snapshot taken at the press. Releasing the button discards a new
 * selector that is too small and deletes a selector whose button was both pressed and released.
 * State set in OnMouseDown drives OnMouseMove until OnMouseUp clears it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Zenvitor.WatermarkRemover.Controls
{
    public class SelectCtrl : UserControl
    {
        #region private field
        /// <summary>
        /// Selector being drawn by the current drag. It is added to the list as soon as the button
        /// goes down.
        /// </summary>
        Selector creatingSelector;
        /// <summary>
        /// Existing selector hit by the press; it is moved, resized or deleted until the button is
        /// released.
        /// </summary>
        Selector mouseDownSelector;
        Point mouseDownPos;
        /// <summary>
        /// Pixel bounds captured at the press. Offsets are applied to this snapshot instead of
        /// accumulating across move events.
        /// </summary>
        Rectangle mouseDownSelectorActualBounds;
        bool mouseDownMoving;
        bool mouseDownResizing;
        Selector.ResizeDirection mouseDownResizeDirection;
        /// <summary>
        /// Paint order: later entries are drawn on top and hit-tested first.
        /// </summary>
        List<Selector> selectors = new List<Selector>();
        #endregion

        #region private method
        /// <summary>
        /// 获取所以选择区域
        /// </summary>
        public RectangleF[] GetSelectorRects()
        {
            // Returns each selector's Bounds in list order.
            return selectors.Select(s => s.Bounds).ToArray();
        }
        #endregion

        #region Ctor
        public SelectCtrl()
        {
            InitializeComponent();
            SetStyle(
         ControlStyles.UserPaint
         |ControlStyles.SupportsTransparentBackColor
         | ControlStyles.AllPaintingInWmPaint
         | ControlStyles.OptimizedDoubleBuffer
         , true);
        }
        #endregion
        #region protected method
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            foreach (var selector in selectors)
            {
                // Each selector is given the new size as OwnerSize.
                selector.OwnerSize = Size;
            }
            Invalidate();
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            foreach (var selector in selectors)
            {
                selector.Draw(e.Graphics);
            }
        }
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            mouseDownPos = e.Location;
            // The reverse scan finds the topmost selector under the pointer.
            for (int i = selectors.Count - 1; i >= 0; i--)
            {
                if (selectors[i].ActualBounds.Contains(e.Location))
                {
                    mouseDownSelector = selectors[i];
                    break;
                }
            }
            if (mouseDownSelector == null)
            {
                // Once App.MaxSelectorNum is reached, a press on empty space creates nothing. The
                // trial notice appears only when the account is not activated.
                if (selectors.Count < App.MaxSelectorNum)
                {
                    // The press point is stored as fractions. For example, X=94 on a 188 px wide
                    // control gives Left 0.5. The size is set by the following moves.
                    creatingSelector = new Selector() { Left = (float)mouseDownPos.X / Width, Top = (float)mouseDownPos.Y / Height, OwnerSize = Size };
                    selectors.Add(creatingSelector);
                }
                else if (!Account.IsActived)
                {
                    MessageForm.Show(FindForm(), LangEx.Get("TrialLimits5"),
                        App.Name, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, false);
                }
            }
            else
            {
                mouseDownSelectorActualBounds = mouseDownSelector.ActualBounds;
                // A press on the selector's button only arms deletion, with neither move nor
                // resize active. OnMouseUp finishes it if the release is still on the button.
                if (mouseDownSelector.ButtonRect.Contains(e.Location))
                {
                    mouseDownMoving = mouseDownResizing = false;
                    Cursor = CustomCursors.Cross;
                }
                else if (mouseDownSelector.IsPointInGripper(e.Location))
                {
                    mouseDownResizing = true;
                    mouseDownResizeDirection = mouseDownSelector.GetResizeDirection(e.Location);
                    mouseDownMoving = false;
                    Cursor = GetResizeCursor(mouseDownResizeDirection);
                }
                else
                {
                    mouseDownMoving = true;
                    mouseDownResizing = false;
                    Cursor = Cursors.SizeAll;
                }
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            if (creatingSelector != null)
            {
                // A new selector that fails SizeValid is removed, so a plain click leaves nothing
                // behind.
                if (!creatingSelector.SizeValid)
                {
                    selectors.Remove(creatingSelector);
                }
            }
            else if (mouseDownSelector != null)
            {
                // Deletion requires the release to land on the button of the same selector that
                // was pressed.
                if (mouseDownSelector.ButtonRect.Contains(e.Location))
                {
                    selectors.Remove(mouseDownSelector);
                }
            }
            // The moving and resizing flags stay set but are read only while mouseDownSelector is
            // non-null.
            mouseDownSelector = creatingSelector = null;
            Invalidate();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            var offsetX = e.X - mouseDownPos.X;
            var offsetY = e.Y - mouseDownPos.Y;
            if (creatingSelector != null)
            {
                var l = mouseDownPos.X;
                var t = mouseDownPos.Y;
                // Dragging right or down keeps the press point as the edge and caps the size at
                // the client edge. Dragging left or up moves the edge to the pointer, floored at
                // 0, and measures back to the press point. Example: width 200, press at X=150,
                // pointer at X=−20 → Left 0, Width 0.75.
                if (offsetX >= 0)
                {
                    creatingSelector.Left = (float)l / Width;
                    creatingSelector.Width = (float)Math.Max(0, Math.Min(ClientRectangle.Right - l, offsetX)) / Width;
                }
                else
                {
                    creatingSelector.Left = (float)Math.Max(0, Math.Min(mouseDownPos.X, e.X)) / Width;
                    creatingSelector.Width = (float)(mouseDownPos.X - Math.Max(0, e.X)) / Width;
                }
                if (offsetY >= 0)
                {
                    creatingSelector.Top = (float)t / Height;
                    creatingSelector.Height = (float)Math.Max(0, Math.Min(ClientRectangle.Bottom - t, offsetY)) / Height;
                }
                else
                {
                    creatingSelector.Top = (float)Math.Max(0, Math.Min(mouseDownPos.Y, e.Y)) / Height;
                    creatingSelector.Height = (float)(mouseDownPos.Y - Math.Max(0, e.Y)) / Height;
                }
                Invalidate();
            }
            else if (mouseDownSelector != null)
            {
                var w = mouseDownSelector.ActualWidth;
                var h = mouseDownSelector.ActualHeight;
                var r = mouseDownSelectorActualBounds;
                var bounds = ClientRectangle;
                if (mouseDownMoving)
                {
                    // The whole selector stays inside the client area. Example: Width 200, a 50 px
                    // selector at 120, offset +60 → min(150, 180) = 150, so Left becomes 0.75.
                    mouseDownSelector.Left = (float)Math.Max(0, Math.Min(bounds.Right - w, r.Left + offsetX)) / Width;
                    mouseDownSelector.Top = (float)Math.Max(0, Math.Min(bounds.Bottom - h, r.Top + offsetY)) / Height;
                }
                else if (mouseDownResizing)
                {
                    // The dragged corner follows the pointer while the opposite corner stays at
                    // the snapshot, and MinActualSize limits how small the selector can get.
                    var s = Selector.MinActualSize;
                    switch (mouseDownResizeDirection)
                    {
                        case Selector.ResizeDirection.LeftTop:
                            mouseDownSelector.Left = (float)Math.Max(0, Math.Min(r.Right - s.Width, r.Left + offsetX)) / Width;
                            // The width is measured from the snapshot's right edge to ActualLeft
                            // after Left was set, so the right edge stays put.
                            mouseDownSelector.Width = (float)(r.Right - mouseDownSelector.ActualLeft) / Width;
                            mouseDownSelector.Top = (float)Math.Max(0, Math.Min(r.Bottom - s.Height, r.Top + offsetY)) / Height;
                            mouseDownSelector.Height = (float)(r.Bottom - mouseDownSelector.ActualTop) / Height;
                            break;
                        case Selector.ResizeDirection.RightTop:
                            // Right-side resizes only change the width: at least the minimum, at
                            // most up to the client's right edge.
                            mouseDownSelector.Width = (float)Math.Max(Selector.MinActualSize.Width, Math.Min(bounds.Right - r.Left, r.Width + offsetX)) / Width;
                            mouseDownSelector.Top = (float)Math.Max(0, Math.Min(r.Bottom - s.Height, r.Top + offsetY)) / Height;
                            mouseDownSelector.Height = (float)(r.Bottom - mouseDownSelector.ActualTop) / Height;
                            break;
                        case Selector.ResizeDirection.LeftBottom:
                            mouseDownSelector.Left = (float)Math.Max(0, Math.Min(r.Right - s.Width, r.Left + offsetX)) / Width;
                            mouseDownSelector.Width = (float)(r.Right - mouseDownSelector.ActualLeft) / Width;
                            mouseDownSelector.Height = (float)Math.Max(Selector.MinActualSize.Height, Math.Min(bounds.Bottom - r.Top, r.Height + offsetY)) / Height;
                            break;
                        case Selector.ResizeDirection.RightBottom:
                            mouseDownSelector.Width = (float)Math.Max(Selector.MinActualSize.Width, Math.Min(bounds.Right - r.Left, r.Width + offsetX)) / Width;
                            mouseDownSelector.Height = (float)Math.Max(Selector.MinActualSize.Height, Math.Min(bounds.Bottom - r.Top, r.Height + offsetY)) / Height;
                            break;
                        // Any other direction, such as All, leaves the size unchanged.
                        default:
                            break;
                    }
                }
                Invalidate();
            }
            else
            {
                // With nothing held, the cursor shows the resize direction of the topmost selector
                // under the pointer, or a crosshair over empty space.
                Selector ownerSelector = null;
                for (int i = selectors.Count - 1; i >= 0; i--)
                {
                    if (selectors[i].ActualBounds.Contains(e.Location))
                    {
                        ownerSelector = selectors[i];
                        break;
                    }
                }
                if (ownerSelector != null)
                {
                    Cursor = GetResizeCursor(ownerSelector.GetResizeDirection(e.Location));
                }
                else
                {
                    Cursor = CustomCursors.Cross;
                }
            }
        }

        Cursor GetResizeCursor(Selector.ResizeDirection direction)
        {
            // Diagonal corner pairs share a cursor, All shows the move cursor, and anything else
            // shows the crosshair.
            switch (direction)
            {
                case Selector.ResizeDirection.LeftTop:
                case Selector.ResizeDirection.RightBottom:
                    return Cursors.SizeNWSE;
                case Selector.ResizeDirection.RightTop:
                case Selector.ResizeDirection.LeftBottom:
                    return Cursors.SizeNESW;
                case Selector.ResizeDirection.All:
                    return Cursors.SizeAll;
                default:
                    return CustomCursors.Cross;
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

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // SelectCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(120F, 120F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "SelectCtrl";
            this.Size = new System.Drawing.Size(188, 188);
            this.ResumeLayout(false);

        }
        #endregion 设计器代码

    }
}
