/*
 * A canvas control that keeps a list of text or image markers, draws them in list order, and lets
 * the user select, move, resize or delete them with the mouse. Marker layout is stored as
 * fractions of the control size, so the mouse handlers divide pixel positions by Width or Height,
 * and OnSizeChanged passes the new size to each marker. A press records the hit marker and its
 * starting pixel bounds, each move works from the offset to that press, and release ends the drag
 * and raises MarkerChanged. Additions and removals can be recorded as memos: Undo and Redo restore
 * a memo and push whatever Restore returns onto the opposite stack.
 */
using Zenvitor.WatermarkRemover.Drawing;
using log4net;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Zenvitor.WatermarkRemover.Controls
{
    public class MarkCtrl : UserControl, IMarkParent
    {
        /// <summary>
        /// The marker hit by the current press. It is null when nothing was hit, and it is cleared
        /// on release.
        /// </summary>
        public Marker mouseDownMarker;
        bool mouseDownMoving;
        bool mouseDownResizing;
        Point mouseDownPos;
        /// <summary>
        /// Pixel bounds at the moment of the press. Drag math adds the mouse offset to these rather
        /// than to the current bounds, so error does not build up across moves.
        /// </summary>
        Rectangle mouseDownActualBounds;
        Marker.ResizeDirection mouseDownResizeDirection;

        List<Marker> markers = new List<Marker>();
        /// <summary>
        /// Set when ImageSizeChanged requests a repaint and cleared at the end of OnPaint. A burst
        /// of size changes therefore queues only one Invalidate until a paint happens.
        /// </summary>
        bool refreshSuspended;
        public Marker[] Markers
        {
            // Returns a copy, so changing the array does not change the list.
            get { return markers.ToArray(); }
        }

        /// <summary>
        /// Empties only the list: it does not repaint or touch the selection or the undo and redo
        /// stacks.
        /// </summary>
        public void Clear()
        {
            markers.Clear();
        }

        public int GetElementCounts()
        {
            return markers.Count;
        }

        /// <summary>
        /// The empty delegates let these events be invoked without a null check.
        /// </summary>
        public event Action<Marker> MarkerSelected = delegate { };
        public event Action<Marker> MarkerChanged = delegate { };

        Marker selectedMarker;
        public Marker SelectedMarker
        {
            get { return selectedMarker; }
        }

        public event Action CanRedoChanged=delegate { };
        public event Action CanUndoChanged = delegate { };
        ILog log = LogManager.GetLogger(typeof(MarkCtrl));

        #region undo redo
        private Stack<IMarkMemo> undoStack = new Stack<IMarkMemo>();
        private Stack<IMarkMemo> redoStack = new Stack<IMarkMemo>();
        /// <summary>
        /// True while Undo, Redo or ClearUndoRedoState runs. CanUndo and CanRedo report false
        /// during that time.
        /// </summary>
        private bool isInUndoRedo = false;
        #endregion undo redo

        public MarkCtrl()
        {
            InitializeComponent();

            this.SetStyle(
                ControlStyles.UserPaint |
                ControlStyles.AllPaintingInWmPaint |
                ControlStyles.SupportsTransparentBackColor|
                ControlStyles.OptimizedDoubleBuffer, true);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);

            foreach (Marker marker in markers)
            {
                // Keeps every marker's OwnerSize in step with the control before the repaint.
                marker.OwnerSize = this.Size;
            }
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // Later markers paint over earlier ones. OnMouseDown walks the list backwards, so the
            // topmost marker wins the hit test.
            foreach (Marker marker in markers)
            {
                marker.Draw(e.Graphics);
            }

            refreshSuspended = false;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            mouseDownPos = e.Location;

            // The first hit in each check ends the loop with break, so only one marker is taken
            // per press.
            for (int i = markers.Count - 1; i >= 0; i--)
            {
                Marker marker = markers[i];

                // The close button only acts on a selected marker. Removal is recorded for undo,
                // and mouseDownMarker is nulled, so SelectMarker(null) below deselects everything.
                if (marker.IsSelected && marker.ButtonCloseRect.Contains(e.Location))
                {
                    RemoveMarker(marker, true);
                    mouseDownMarker = null;
                    break;
                }

                // Corner handles are tested before the body, so a press on a handle that overlaps
                // the body resizes instead of moving.
                if (marker.LeftTopCircleRect.Contains(e.Location) ||
                    marker.LeftBottomCircleRect.Contains(e.Location) ||
                    marker.RightBottomCircleRect.Contains(e.Location))
                {
                    mouseDownResizing = true;
                    mouseDownMoving = false;
                    mouseDownResizeDirection = marker.GetResizeDirection(e.Location);
                    this.Cursor = GetResizeCursor(mouseDownResizeDirection);
                    mouseDownMarker = marker;
                    mouseDownActualBounds = marker.ActualBounds;
                    break;
                }

                // A press on the body or on the rotate area starts a move.
                if (marker.ActualBounds.Contains(e.Location) || marker.RotateRect.Contains(e.Location)) //image or text region
                {
                    mouseDownResizing = false;
                    mouseDownMoving = true;
                    this.Cursor = Cursors.SizeAll;
                    mouseDownMarker = marker;
                    mouseDownActualBounds = marker.ActualBounds;
                    break;
                }
            }

            // Tiled markers can be selected but not dragged. mouseDownMarker stays set, so release
            // still raises MarkerChanged for them.
            if (mouseDownMarker == null || mouseDownMarker.IsTileLayout)
            {
                mouseDownResizing = false;
                mouseDownMoving = false;
                this.Cursor = Cursors.Default;
            }

            SelectMarker(mouseDownMarker);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            mouseDownResizing = mouseDownMoving = false;

            if (mouseDownMarker != null)
            {
                // Any press-release on a marker, even without movement, clears IsApplyAllChecked
                // before MarkerChanged is raised.
                mouseDownMarker.IsApplyAllChecked = false;
                MarkerChanged.Invoke(mouseDownMarker);
            }

            mouseDownMarker = null;
            this.Cursor = Cursors.Default;
            this.Invalidate();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // Offsets are measured from the press point, not from the previous move.
            int offsetX = e.X - mouseDownPos.X;
            int offsetY = e.Y - mouseDownPos.Y;

            if (mouseDownMarker != null)
            {
                // The current pixel size is used to clamp a move so the marker stays inside the
                // client area.
                int left = mouseDownMarker.ActualLeft;
                int top = mouseDownMarker.ActualTop;
                int width = mouseDownMarker.ActualWidth;
                int height = mouseDownMarker.ActualHeight;

                Rectangle bdw = mouseDownActualBounds;
                Rectangle rect = this.ClientRectangle;

                if (mouseDownMoving)
                {
                    // While IsSudokuChosen is set, dragging does not change the marker's position
                    // or size.
                    if(!mouseDownMarker.IsSudokuChosen)
                    {
                        // For example, width 500, marker width 100, pressed left 350 and offset
                        // +80 give min(400, 430) = 400, so Left = 0.8. Negative results clamp to
                        // 0.
                        mouseDownMarker.Left = (float)Math.Max(0, Math.Min((rect.Right - width), (bdw.Left + offsetX))) / this.Width;
                        mouseDownMarker.Top = (float)Math.Max(0, Math.Min((rect.Bottom - height), (bdw.Top + offsetY))) / this.Height;
                    }
                }
                else if (mouseDownResizing)
                {
                    if(!mouseDownMarker.IsSudokuChosen)
                    {
                        Size min = Marker.MinActualSize;
                        switch (mouseDownResizeDirection)
                        {
                            // The right and bottom edges stay fixed at the pressed bounds. Left
                            // must be assigned before ActualLeft is read for the new width. For
                            // example, pressed left 100, right 300, min width 20 and offset -150
                            // give left = max(0, min(280, -50)) = 0, so the width is 300.
                            case Marker.ResizeDirection.LeftTop:
                                mouseDownMarker.Left = (float)Math.Max(0, Math.Min(bdw.Right - min.Width, (bdw.Left + offsetX))) / this.Width;
                                mouseDownMarker.Width = (float)(bdw.Right - mouseDownMarker.ActualLeft) / this.Width;

                                mouseDownMarker.Top = (float)Math.Max(0, Math.Min(bdw.Bottom - min.Height, (bdw.Top + offsetY))) / this.Height;
                                mouseDownMarker.Height = (float)(bdw.Bottom - mouseDownMarker.ActualTop) / this.Height;
                                break;
                            case Marker.ResizeDirection.RightTop:
                                // The width follows the offset, bounded below by the minimum size
                                // and above by the distance to the client's right edge. The top
                                // edge is handled as in LeftTop.
                                mouseDownMarker.Width = (float)Math.Max(Selector.MinActualSize.Width, Math.Min(rect.Right - bdw.Left, bdw.Width + offsetX)) / this.Width;

                                mouseDownMarker.Top = (float)Math.Max(0, Math.Min(bdw.Bottom - min.Height, (bdw.Top + offsetY))) / this.Height;
                                mouseDownMarker.Height = (float)(bdw.Bottom - mouseDownMarker.ActualTop) / this.Height;
                                break;
                            case Marker.ResizeDirection.LeftBottom:
                                mouseDownMarker.Left = (float)Math.Max(0, Math.Min(bdw.Right - min.Width, (bdw.Left + offsetX))) / this.Width;
                                mouseDownMarker.Width = (float)(bdw.Right - mouseDownMarker.ActualLeft) / this.Width;

                                mouseDownMarker.Height = (float)Math.Max(Selector.MinActualSize.Height, Math.Min(rect.Bottom - bdw.Top, bdw.Height + offsetY)) / this.Height;
                                break;
                            // For example, pressed left 100, width 200, client right 500 and
                            // offset +250 give min(400, 450) = 400 pixels.
                            case Marker.ResizeDirection.RightBottom:
                                mouseDownMarker.Width = (float)Math.Max(Selector.MinActualSize.Width, Math.Min(rect.Right - bdw.Left, bdw.Width + offsetX)) / this.Width;
                                mouseDownMarker.Height = (float)Math.Max(Selector.MinActualSize.Height, Math.Min(rect.Bottom - bdw.Top, bdw.Height + offsetY)) / this.Height;
                                break;
                        }
                    }
                }

                // The control repaints on move only while a marker is pressed.
                this.Invalidate();
            }
        }

        #region markers

        public TextMarker CreateTextMarker(Image image)
        {
            // The marker is centred, 20% wide and 1/6 high: Left 0.4 and Top 5/12, about 0.417.
            return new TextMarker()
            {
                Width = 0.2f,
                InitialWidth = 0.2f,
                Height = 1.0f / 6,
                InitialHeight = 1.0f/6,
                Left = (1.0f - 0.2f) / 2,
                Top = (1.0f - 1.0f / 6) / 2,
                OwnerSize = this.Size
            };
        }

        public ImageMarker CreateImageMarker(string filePath)
        {
            return CreateImageMarker(ImageHelper.ReadFromFile(filePath));
        }

        public ImageMarker CreateImageMarker(Image img)
        {
            float width = 0.2f;
            // The height fraction keeps the image's on-screen aspect ratio. For example, a 500x400
            // control and a 100x200 image give 0.2*500*200/(100*400) = 0.5.
            float height = width * this.Size.Width * img.Height / (img.Width * this.Size.Height);
            // Tall images are capped at 80% height and the width is recomputed for the same ratio.
            // For example, a 100x400 image first gives 1.0; it becomes 0.8, and the width becomes
            // 0.8*100*400/(500*400) = 0.16.
            if (height > 0.8f)
            {
                height = 0.8f;
                width = height * img.Width * this.Size.Height / (this.Size.Width * img.Height);
            }

            return new ImageMarker()
            {
                Width = width,
                InitialWidth = width,
                Height = height,
                InitialHeight =height,
                Left = (1.0f - width) / 2,
                Top = (1.0f - height) / 2,
                Image = img,
                OwnerSize = this.Size
            };
        }

        public void SelectMarker(Marker markerToSelect)
        {
            // MarkerSelected is raised only when the target was not already selected, including
            // for null (alreadySelected is null). Pressing again on the selected marker does not
            // raise it again.
            bool? alreadySelected = markerToSelect?.IsSelected;
            foreach (Marker marker in markers)
            {
                marker.IsSelected = (marker == markerToSelect && markerToSelect != null);
            }
            if (alreadySelected != true)
            {
                MarkerSelected(markerToSelect);
            }
            selectedMarker = markerToSelect;
        }

        public void MarkTextContentChanged(string content)
        {
            // Each text setter below acts only when the selection is a TextMarker; otherwise the
            // call is ignored.
            TextMarker textMarker = selectedMarker as TextMarker;
            if (textMarker != null)
            {
                textMarker.Content = content;
                this.Invalidate();
            }
        }

        public void MarkTextColorChanged(Color color)
        {
            TextMarker textMarker = selectedMarker as TextMarker;
            if (textMarker != null)
            {
                textMarker.TextColor = color;
                this.Invalidate();
            }
        }

        public void MarkTextSizeChanged(int size)
        {
            TextMarker textMarker = selectedMarker as TextMarker;
            if (textMarker != null)
            {
                textMarker.TextSize = size;
                this.Invalidate();
            }
        }

        public void MarkTextBoldChanged(bool isBold)
        {
            TextMarker textMarker = selectedMarker as TextMarker;
            if (textMarker != null)
            {
                textMarker.IsBold = isBold;
                this.Invalidate();
            }
        }

        public void MarkTextFontFamilyChanged(FontFamily fontFamily)
        {
            TextMarker textMarker = selectedMarker as TextMarker;
            if (textMarker != null)
            {
                textMarker.TextFontFamily = fontFamily;
                this.Invalidate();
            }
        }

        public void MarkTextItalicChanged(bool isItalic)
        {
            TextMarker textMarker = selectedMarker as TextMarker;
            if (textMarker != null)
            {
                textMarker.IsItalic = isItalic;
                this.Invalidate();
            }
        }

        public void TransparencyChanged(int value)
        {
            // This setting and the ones that follow apply to any marker type that is selected.
            if (selectedMarker != null)
            {
                selectedMarker.Transparency = value;
                this.Invalidate();
            }
        }

        public void RotateChanged(int value)
        {
            if (selectedMarker != null)
            {
                selectedMarker.RotateDegree = value;
                this.Invalidate();
            }
        }

        public void SudokuLocationChanged(Sudoku.Locations location)
        {
            if(selectedMarker != null)
            {
                selectedMarker.SudokuLocation = location;
                this.Invalidate();
            }
        }

        public void SudokuClicked(bool isSudokuChoose)
        {
            if(selectedMarker != null)
            {
                selectedMarker.IsSudokuChosen = isSudokuChoose;
                this.Invalidate();
            }
        }

        public void ImageSizeChanged(int value)
        {
            ImageMarker imageMarker = selectedMarker as ImageMarker;
            // Values outside the ImageMarker percent range are ignored.
            if (imageMarker != null && value >= ImageMarker.MinSizePercent && value <= ImageMarker.MaxSizePercent)
            {
                imageMarker.SizePercent = value;

                // Only the first change since the last paint calls Invalidate.
                if (!refreshSuspended)
                {
                    refreshSuspended = true;
                    Invalidate();
                }
            }
        }

        public void ImageTileClicked(bool isTileImage)
        {
            if (selectedMarker is ImageMarker)
            {
                // Tiling deselects the marker, and OnMouseDown will not drag a tiled marker.
                selectedMarker.IsSelected = false;
                selectedMarker.IsTileLayout = isTileImage;
                this.Invalidate();
            }
        }

        public void TextTileClicked(bool isTileText)
        {
            if (selectedMarker is TextMarker)
            {
                selectedMarker.IsSelected = false;
                selectedMarker.IsTileLayout = isTileText;
                this.Invalidate();
            }
        }


        #endregion


        #region helper
        /// <summary>
        /// Diagonal handles map to diagonal resize cursors, and All maps to the move cursor.
        /// </summary>
        Cursor GetResizeCursor(Marker.ResizeDirection direction)
        {
            switch (direction)
            {
                case Marker.ResizeDirection.LeftTop:
                case Marker.ResizeDirection.RightBottom:
                    return Cursors.SizeNWSE;
                case Marker.ResizeDirection.RightTop:
                case Marker.ResizeDirection.LeftBottom:
                    return Cursors.SizeNESW;
                case Marker.ResizeDirection.All:
                    return Cursors.SizeAll;
                default:
                    return Cursors.Default;
            }
        }
        #endregion

        #region UndoRedo
        #region memos
        public void AddMarker(Marker marker, bool canUndo)
        {
            if (marker == null)
            {
                return;
            }

            // Appending puts the new marker on top for both drawing and hit testing.
            markers.Add(marker);

            if(canUndo)
            {
                this.MakeUndoable(new AddMarkMemo(this, marker));
            }
        }

        public void RemoveMarker(Marker marker, bool canUndo)
        {
            if (marker == null)
            {
                return;
            }

            // The marker is cleared first, so the detached marker does not keep its selected
            // state.
            marker.IsSelected = false;
            markers.Remove(marker);

            if (canUndo)
            {
                this.MakeUndoable(new DeleteMarkMemo(this, marker));
            }
        }
        #endregion memos

        private void ClearRedo()
        {
            this.redoStack.Clear();
        }

        public void MakeUndoable(IMarkMemo memento)
        {
            if (memento == null)
            {
                return;
            }

            // A new action discards the redo history. Both events are raised because both flags
            // may change.
            ClearRedo();
            this.undoStack.Push(memento);
            CanRedoChanged();
            CanUndoChanged();
        }

        public bool CanUndo
        {
            get
            {
                return this.undoStack.Count > 0
                    && !this.isInUndoRedo;
            }
        }

        public bool CanRedo
        {
            get
            {
                return this.redoStack.Count > 0
                        && !this.isInUndoRedo;
            }
        }

        /// <summary>
        /// Clears undo/redo state.
        /// </summary>
        public void ClearUndoRedoState()
        {
            // Waits in 50 ms sleeps until any running undo or redo finishes.
            while (this.isInUndoRedo)
            {
                System.Threading.Thread.Sleep(50);
            }
            this.isInUndoRedo = true;
            this.undoStack.Clear();
            this.redoStack.Clear();
            this.isInUndoRedo = false;
            CanRedoChanged();
            CanUndoChanged();
        }

        public Marker Undo()
        {
            IMarkMemo memo= null;
            if (!this.CanUndo)
            {
                return null;
            }

            this.isInUndoRedo = true;
            
            try
            {
                memo = this.undoStack.Pop();
                // Restore's result goes onto the redo stack. Exceptions from Pop or Restore are
                // swallowed, and the flag is still reset below.
                this.redoStack.Push(memo.Restore());
            }
            catch (Exception)
            {
            }
            this.isInUndoRedo = false;
            Invalidate();
            CanRedoChanged();
            CanUndoChanged();

            // Returns the marker of the memo that was just undone.
            return memo.GetMarker();
        }

        public void Redo()
        {
            if (!this.CanRedo)
            {
                return;
            }
            this.isInUndoRedo = true;
            try
            {
                IMarkMemo memo = this.redoStack.Pop();
                // Mirrors Undo: the restored memo moves back onto the undo stack, and nothing is
                // returned.
                this.undoStack.Push(memo.Restore());
            }
            catch (Exception)
            {
            }
            this.isInUndoRedo = false;
            Invalidate();
            CanRedoChanged();
            CanUndoChanged();
        }
        #endregion

        #region Component Designer generated code
        private IContainer components;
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
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "MarkCtrl";
            this.Padding = new System.Windows.Forms.Padding(9, 23, 9, 9);
            this.Size = new System.Drawing.Size(235, 146);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
