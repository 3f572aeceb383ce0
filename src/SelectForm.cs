/*
 * Runs an overlay form holding a list of rectangle selectors. Each selector's position and size
 * are stored as fractions of the form's width and height, plus the form size in OwnerSize. A mouse
 * press chooses a mode: draw a new selector, press the delete button, resize from a gripper, press
 * the check mark, or move. Mouse moves update the geometry, clamped to the client area. A release
 * drops invalid new selectors, deletes on the delete button and raises SelectorChanged. Drawing
 * goes into the bitmap buffer supplied by DirectDrawForm, after each change calls
 * UpdateWindowShow. Moves of the owner form are forwarded to UpdateBoundsCallback.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;

namespace Zenvitor.WatermarkRemover
{
    public class SelectForm : DirectDrawForm
    {
        /// <summary>
        /// Returns the Bounds of each selector in list order, which is also drawing order.
        /// </summary>
        public RectangleF[] GetSelectorRects()
        {
            return selectors.Select(s => s.Bounds).ToArray();
        }

        public void ClearAllSelectors()
        {
            selectors.Clear();
            UpdateWindowShow();
        }

        /// <summary>
        /// Expects rectangles in the same fractional units as the selectors. A null array just
        /// clears the list.
        /// </summary>
        public void SetSelectorRects(RectangleF[] rects)
        {
            selectors.Clear();

            if (rects != null)
            {
                selectors.AddRange(rects.Select(r => new Selector
                {
                    Left = r.Left,
                    Top = r.Top,
                    Width = r.Width,
                    Height = r.Height,
                    OwnerSize = Size,
                }).ToArray());
            }

            UpdateWindowShow();
        }

        /// <summary>
        /// Places a selector inset 5% from the top-left corner, covering 20% of the width and
        /// height.
        /// </summary>
        public void AddDefaultSelector()
        {
            selectors.Add(new Selector()
            {
                Left = 0.05f,
                Top = 0.05f,
                Width = 0.2f,
                Height = 0.2f,
                OwnerSize = Size,
            });
            UpdateWindowShow();
        }

        public void AddSelector(RectangleF rectangle)
        {
            selectors.Add(new Selector()
            {
                Left = rectangle.Left,
                Top = rectangle.Top,
                Width = rectangle.Width,
                Height = rectangle.Height,
                OwnerSize = Size,
            });
            UpdateWindowShow();
        }

        // 鼠标按下时横纵坐标系上的点
        private Point mouseDownPos;
        // 鼠标按下时是否处于自动框消除状态
        private bool mouseDownMoving;
        // 鼠标按下时是否处于自动框缩放状态
        private bool mouseDownResizing;
        // 鼠标按下时缩放样式
        private Selector.ResizeDirection mouseDownResizeDirection;
        // 鼠标按下时是否为选框绘制,此时会实时创建新的矩形
        private Selector creatingSelector;
        // 鼠标按下时所处的选择框矩形
        private Selector mouseDownSelector;
        // 鼠标按下时该选框的大小
        private Rectangle mouseDownSelectorActualBounds;
        // 选择框列表
        List<Selector> selectors = new List<Selector>();

        /// <summary>
        /// Invoked whenever the owner form's location changes, so the host can reposition this
        /// overlay.
        /// </summary>
        public Action UpdateBoundsCallback;

        /// <summary>
        /// Invoked without a null check at the end of every mouse release, so it must be assigned
        /// before the user can click.
        /// </summary>
        public Action SelectorChanged;

        private System.ComponentModel.IContainer components = null;

        public SelectForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Detaches from the owner so its LocationChanged handler is removed before this form goes
        /// away.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);

            SetOwner(null);
        }

        /// <summary>
        /// Selectors store fractions, so pushing the new size into each one makes their pixel
        /// bounds follow the form.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            foreach(var s in selectors)
            {
                s.OwnerSize = Size;
            }
            UpdateWindowShow();
        }

        protected override void DrawOnBitmapBuffer(Bitmap bitmap)
        {
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                // 注意：实际会把alpha这个半透明的阴影效果也一起映射过来了
                // 所以实际绘制用半透明的颜色是有问题的，用透明的颜色就可解决
                g.Clear(Color.FromArgb(1, 255, 255, 255));
                // List order is paint order, so later selectors draw on top. The hit tests below
                // therefore search from the end.
                foreach (var s in selectors)
                {
                    s.Draw(g);
                }
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            mouseDownPos = e.Location;
            // Searches from last to first so the topmost drawn selector takes the click.
            // mouseDownSelector is cleared only in OnMouseUp.
            for(int i = selectors.Count - 1; i >= 0; --i)
            {
                if (selectors[i].ActualBounds.Contains(e.Location))
                {
                    mouseDownSelector = selectors[i];
                    break;
                }
            }
            // 创建新增绘制
            if (mouseDownSelector == null)
            {
                // Below the limit, a new selector starts at the press point with zero size, and
                // OnMouseMove grows it. At the limit, a notice is shown instead, with text that
                // depends on Account.IsActived.
                if (selectors.Count < App.MaxSelectorNum)
                {
                    creatingSelector = new Selector()
                    {
                        Left = (float)mouseDownPos.X / Width,
                        Top = (float)mouseDownPos.Y / Height,
                        OwnerSize = Size,
                    };
                    selectors.Add(creatingSelector);
                }
                else
                {
                    if(Account.IsActived)
                        MessageForm.Show(FindForm(), LangEx.Get("TrialLimits4"), App.Name, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    else
                        MessageForm.Show(FindForm(), LangEx.Get("TrialLimits5"), App.Name, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                return;
            }
            // Snapshot of the pixel bounds at press time. Move and resize apply the total drag
            // offset to this snapshot, not step by step, so rounding does not accumulate.
            mouseDownSelectorActualBounds = mouseDownSelector.ActualBounds;
            // 判断是否点击了删除按钮
            if (mouseDownSelector.ButtonRect.Contains(e.Location))
            {
                mouseDownMoving = mouseDownResizing = false;
                Cursor = CustomCursors.Cross;
                return;
            }
            // 判断是否落在了缩放框里面，如果是，就开始缩放
            if (mouseDownSelector.IsPointInGripper(e.Location))
            {
                mouseDownResizing = true;
                // The resize corner is fixed at press time and used for the whole drag.
                mouseDownResizeDirection = mouseDownSelector.GetResizeDirection(e.Location);
                mouseDownMoving = false;
                Cursor = GetResizeCursor(mouseDownResizeDirection);
                return;
            }
            // 检测是否点击了选中标记按钮
            if (mouseDownSelector.CheckRect.Contains(e.Location))
            {
                // Only paints the pressed check image directly on the window. No selector state
                // changes here.
                using (var g = CreateGraphics()) g.DrawImage(ResMgr.Table.CheckDown, mouseDownSelector.CheckRect);
                return;
            }
            // 否则开始移动
            mouseDownMoving = true;
            mouseDownResizing = false;
            Cursor = Cursors.SizeAll;
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            if (creatingSelector != null)
            {
                // A drawn rectangle failing the selector's SizeValid check is discarded, so a
                // click without a drag adds nothing.
                if (!creatingSelector.SizeValid)
                {
                    selectors.Remove(creatingSelector);
                }
            }
            else if(mouseDownSelector != null)
            {
                if (mouseDownSelector.ButtonRect.Contains(e.Location))
                {
                    selectors.Remove(mouseDownSelector);
                }
            }
            creatingSelector = null;
            mouseDownSelector = null;

            UpdateWindowShow();

            SelectorChanged();
        }

        /// <summary>
        /// The cursor is reset to the crosshair first, and later branches may override it. diffX
        /// and diffY are the total offset from the press point.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            Cursor = CustomCursors.Cross;
            var diffX = e.X - mouseDownPos.X;
            var diffY = e.Y - mouseDownPos.Y;
            // 正在绘制
            if(creatingSelector != null)
            {
                int left = mouseDownPos.X;
                int top = mouseDownPos.Y;
                // Dragging right or down limits the size to the space left in the client area.
                // Dragging left or up clamps the new edge at 0 and measures from there. For
                // example, Width 400, press at X 100 and cursor at X −20 give Left 0 and Width
                // 100/400 = 0.25.
                if (diffX >= 0)
                {
                    creatingSelector.Left = (float)left / Width;
                    creatingSelector.Width = (float)Math.Max(0, Math.Min(ClientRectangle.Right - left, diffX)) / Width;
                }
                else
                {
                    creatingSelector.Left = (float)Math.Max(0, Math.Min(mouseDownPos.X, e.X)) / this.Width;
                    creatingSelector.Width = (float)(mouseDownPos.X - Math.Max(0, e.X)) / this.Width;
                }
                if (diffY >= 0)
                {
                    creatingSelector.Top = (float)top / Height;
                    creatingSelector.Height = (float)Math.Max(0, Math.Min(ClientRectangle.Bottom - top, diffY)) / Height;
                }
                else
                {
                    creatingSelector.Top = (float)Math.Max(0, Math.Min(mouseDownPos.Y, e.Y)) / this.Height;
                    creatingSelector.Height = (float)(mouseDownPos.Y - Math.Max(0, e.Y)) / this.Height;
                }

                UpdateWindowShow();
            }
            // 正在移动，放大或缩小
            else if(mouseDownSelector != null)
            {
                int width = mouseDownSelector.ActualWidth;
                int height = mouseDownSelector.ActualHeight;
                var b = mouseDownSelectorActualBounds;
                var client = ClientRectangle;
                if (mouseDownMoving)
                {
                    // Clamps so the whole rectangle stays inside the client area. For example,
                    // client width 400, selector width 100, start Left 250 and diffX +80 give
                    // min(300, 330) = 300, so Left becomes 300/Width.
                    mouseDownSelector.Left = (float)(Math.Max(0, Math.Min(client.Right - width, b.Left + diffX))) / this.Width;
                    mouseDownSelector.Top = (float)Math.Max(0, Math.Min(client.Bottom - height, b.Top + diffY)) / this.Height;
                }
                else if (mouseDownResizing)
                {
                    var minBdSize = Selector.MinActualSize;
                    switch (mouseDownResizeDirection)
                    {
                        // Each corner case keeps the opposite edges fixed. The dragged edges are
                        // clamped to the client area and cannot cross within
                        // Selector.MinActualSize of the fixed edges. Width and Height are
                        // recomputed from the fixed edge using ActualLeft and ActualTop, read back
                        // after Left and Top are set.
                        case Selector.ResizeDirection.LeftTop:
                            mouseDownSelector.Left = (float)Math.Max(0, Math.Min(b.Right - minBdSize.Width, b.Left + diffX)) / Width;
                            mouseDownSelector.Width = (float)(b.Right - mouseDownSelector.ActualLeft) / Width;
                            mouseDownSelector.Top = (float)Math.Max(0, Math.Min(b.Bottom - minBdSize.Height, b.Top + diffY)) / Height;
                            mouseDownSelector.Height = (float)(b.Bottom - mouseDownSelector.ActualTop) / Height;
                            break;
                        case Selector.ResizeDirection.RightTop:
                            mouseDownSelector.Width = (float)Math.Max(Selector.MinActualSize.Width, Math.Min(client.Right - b.Left, b.Width + diffX)) / Width;
                            mouseDownSelector.Top = (float)Math.Max(0, Math.Min(b.Bottom - minBdSize.Height, b.Top + diffY)) / Height;
                            mouseDownSelector.Height = (float)(b.Bottom - mouseDownSelector.ActualTop) / Height;
                            break;
                        case Selector.ResizeDirection.LeftBottom:
                            mouseDownSelector.Left = (float)Math.Max(0, Math.Min(b.Right - minBdSize.Width, b.Left + diffX)) / Width;
                            mouseDownSelector.Width = (float)(b.Right - mouseDownSelector.ActualLeft) / Width;
                            mouseDownSelector.Height = (float)Math.Max(Selector.MinActualSize.Height, Math.Min(client.Bottom - b.Top, b.Height + diffY)) / Height;
                            break;
                        case Selector.ResizeDirection.RightBottom:
                            mouseDownSelector.Width = (float)Math.Max(Selector.MinActualSize.Width, Math.Min(client.Right - b.Left, b.Width + diffX)) / Width;
                            mouseDownSelector.Height = (float)Math.Max(Selector.MinActualSize.Height, Math.Min(client.Bottom - b.Top, b.Height + diffY)) / Height;
                            break;
                    }
                }
                UpdateWindowShow();
            }
            // 修改鼠标样式
            else
            {
                // When no drag is active, the cursor shows the resize direction under the pointer
                // for the topmost selector there, or the crosshair elsewhere.
                Selector selector = null;
                for (int i = selectors.Count - 1; i >= 0; --i)
                {
                    if (selectors[i].ActualBounds.Contains(e.Location))
                    {
                        selector = selectors[i];
                        break;
                    }
                }
                if(selector != null)
                {
                    Cursor = GetResizeCursor(selector.GetResizeDirection(e.Location));
                }
                else
                {
                    Cursor = CustomCursors.Cross;
                }
            }
        }

        /// <summary>
        /// Diagonal cursors match the corner pairs, and All shows the four-way move cursor.
        /// </summary>
        private Cursor GetResizeCursor(Selector.ResizeDirection direction)
        {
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

        public void SetOwner(Form ownerForm)
        {
            if (Owner != ownerForm)
            {
                if (Owner != null)
                {
                    Owner.LocationChanged -= OnOwnerLocationChanged;
                }
                Owner = ownerForm;
                if (Owner != null)
                {
                    // Removing the handler before adding it means a repeat subscription never
                    // registers it twice.
                    Owner.LocationChanged -= OnOwnerLocationChanged;
                    Owner.LocationChanged += OnOwnerLocationChanged;
                }
            }
        }

        private void OnOwnerLocationChanged(object sender, EventArgs e)
        {
            UpdateBoundsCallback?.Invoke();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Manual start position, so the host sets this form's bounds itself.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // SelectForm
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ClientSize = new Size(284, 261);
            this.Name = "SelectForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.Manual;
            this.Text = "";
            this.ResumeLayout(false);
        }
    }
}
