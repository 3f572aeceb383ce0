/*
 * A drawing surface where the user draws rectangle, polygon or brush shapes over the client area.
 * Finished shapes are kept in an element list. They are painted on screen and can be exported as a
 * bitmap on black. On mouse-down the control either picks a finished rectangle under the pointer
 * to close, resize or move it, or it starts or continues the in-progress shape; mouse-move and
 * mouse-up are passed to whichever of the two is active. Finished, valid shapes are committed
 * through AddElement, which records an IMemo. Undo and Redo move memos between two stacks by
 * calling Restore.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Zenvitor.WatermarkRemover.Drawing;

namespace Zenvitor.WatermarkRemover.Controls
{
    public class SelectCtrlNew : UserControl, IElementParent
    {
        #region Event

        /// <summary>
        /// Raised after a memo is recorded, after the stacks are cleared and after each Undo or
        /// Redo, so toolbar state can be refreshed.
        /// </summary>
        public event Action CanRedoChanged = () => { };
        public event Action CanUndoChanged = () => { };
        /// <summary>
        /// Raised at the end of every mouse-up, whether or not a shape was added or changed.
        /// </summary>
        public event Action ElementChanged = () => { };

        #endregion Event

        #region Field

        /// <summary>
        /// The shape being drawn. It is created lazily on mouse-down and is not in elements until
        /// mouse-up finds it ended and valid.
        /// </summary>
        private Element drawingElement;
        /// <summary>
        /// Chosen by GetRectElementOperByLocation on mouse-down and reset to the none value on
        /// every mouse-up.
        /// </summary>
        private RectElementOper rectElementOper;
        /// <summary>
        /// The finished rectangle hit on mouse-down. While it is set, mouse events go to it instead
        /// of drawingElement, and mouse-up clears it.
        /// </summary>
        private Element operElement;
        private ElementsList elements = new ElementsList();
        /// <summary>
        /// Updated on each Rect-mode mouse-move and read by the next mouse-down's hit test, so the
        /// operation chosen depends on where the pointer last moved.
        /// </summary>
        private ResizeDirection resizeDirection = ResizeDirection.All;
        private DrawingMode drawMode = DrawingMode.Rect;
        private Stack<IMemo> undoStack = new Stack<IMemo>();
        private Stack<IMemo> redoStack = new Stack<IMemo>();
        /// <summary>
        /// True while a memo's Restore runs. It blocks recording and makes CanUndo and CanRedo
        /// false.
        /// </summary>
        private bool isInUndoRedo;

        #endregion Field

        #region Property

        public DrawingMode DrawMode
        {
            get { return drawMode; }
            // The setter acts only when the mode actually changes, so reading the helper's mode on
            // every mouse event leaves shapes alone unless the mode differs.
            set
            {
                if (drawMode != value)
                {
                    drawMode = value;
                    OnDrawModeChanged();
                }
            }
        }

        /// <summary>
        /// Exposes the client size as the content size for IElementParent.
        /// </summary>
        public SizeF ContentSize => ClientSize;

        #endregion Property

        public SelectCtrlNew()
        {
            InitializeComponent();
            // User painting with double buffering lets OnPaint redraw all shapes on every
            // mouse-move without flicker.
            SetStyle(ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor, true);
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
        }

        #region Paint

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // Shapes are drawn and hit-tested against ClientSize, so a resize moves where they
            // land and a full repaint is needed.
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // Committed shapes are drawn first and the in-progress shape last, so it shows on top.
            elements.Draw(e.Graphics, ClientSize, false);

            drawingElement?.Draw(e.Graphics, ClientSize, false);
        }

        #endregion Paint

        #region Mouse Event

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // The mode is read from the shared helper on each press, so a toolbar change takes
            // effect at the next click.
            DrawMode = DrawingOperHelper.DrawingMode;

            if (drawMode == DrawingMode.Rect)
            {
                OnDrawModeIsRect(e);
            }

            // A rectangle hit in Rect mode wins over drawing. A close operation removes it with an
            // undo memo; any other operation hands the press to the rectangle.
            if (operElement != null && drawMode == DrawingMode.Rect)
            {
                if (rectElementOper == RectElementOper.RectElementCloseOper)
                {
                    RemoveElement(operElement, true);
                    return;
                }
                else
                {
                    operElement.HandleMouseDown(e);
                    return;
                }
            }
            else
            {
                // Only committed shapes are counted, so a polygon still in progress can keep
                // taking clicks. When the limit is reached a message is shown instead, with text
                // chosen by Account.IsActived.
                if (GetElementCounts() < App.MaxSelectorNum)
                {
                    if (drawingElement == null)
                    {
                        drawingElement = CreateDrawingElement();
                        drawingElement.Parent = this;
                    }

                    // CreateDrawingElement returns null for modes other than the three drawing
                    // ones, so nothing is started then.
                    if (drawingElement != null)
                    {
                        drawingElement.HandleMouseDown(e);
                    }
                    Invalidate();
                }
                else
                {
                    if (Account.IsActived)
                        MessageForm.Show(FindForm(), LangEx.Get("TrialLimits4"), App.Name, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, false);
                    else
                        MessageForm.Show(FindForm(), LangEx.Get("TrialLimits5"), App.Name, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, false);
                }
            }
        }

        /// <summary>
        /// Clears the list without recording a memo, repainting or raising ElementChanged.
        /// </summary>
        internal void ClearAllElements()
        {
            elements.Clear();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            DrawMode = DrawingOperHelper.DrawingMode;

            // The mode cursor is set first and may be replaced below by a resize cursor while
            // hovering a finished rectangle.
            if (drawMode == DrawingMode.Rect || drawMode == DrawingMode.Polygon)
            {
                Cursor = CustomCursors.Cross;
            }
            else if (drawMode == DrawingMode.Brush)
            {
                Cursor = CustomCursors.Brush;
            }
            else
            {
                Cursor = Cursors.Default;
            }

            if (elements.Count > 0 && drawMode == DrawingMode.Rect)
            {
                RectElement selectedElement = GetRectElement(e.Location);
                if (selectedElement != null)
                {
                    resizeDirection = selectedElement.GetResizeDirection(e.Location, ClientSize);
                }
                else
                {
                    resizeDirection = ResizeDirection.None;
                }

                // The resize cursor is not shown while that rectangle is being pressed and
                // dragged.
                if (selectedElement != null && !selectedElement.IsMouseDown)
                    Cursor = GetResizeCursor(resizeDirection);
            }

            // Moves go to the rectangle being operated on if there is one, otherwise to the shape
            // being drawn.
            if (operElement == null)
            {
                if (drawingElement != null)
                    drawingElement.HandleMouseMove(e);
            }
            else
            {
                if (operElement != null && drawMode == DrawingMode.Rect)
                    operElement.HandleMouseMove(e);
            }

            Invalidate();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            // An operated rectangle takes precedence over drawing. Clearing operElement ends the
            // move or resize.
            if (operElement != null)
            {
                operElement.HandleMouseUp(e);
                operElement = null;
            }
            else if (drawingElement != null)
            {
                drawingElement.HandleMouseUp(e);
                // An ended, valid shape is committed with an undo memo, and an ended, invalid one
                // is discarded. A shape that has not ended, such as a polygon still taking points,
                // stays as drawingElement for the next press.
                if (drawingElement.DrawingEnded && drawingElement.IsValid)
                {
                    AddElement(drawingElement, true);
                    drawingElement = null;
                }
                else if (drawingElement.DrawingEnded && !drawingElement.IsValid)
                {
                    drawingElement = null;
                }
            }
            Invalidate();
            rectElementOper = RectElementOper.RectElementNoneOper;
            Cursor = Cursors.Default;
            ElementChanged.Invoke();
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);

            // Only the in-progress shape hears double-clicks. Committing still happens in
            // OnMouseUp once the shape reports DrawingEnded.
            if (drawingElement != null)
            {
                drawingElement.HandleMouseDoubleClick(e);
            }
        }

        #endregion Mouse Event

        private Element CreateDrawingElement()
        {
            switch (DrawMode)
            {
                case DrawingMode.Rect:
                    // A new rectangle shows the cross cursor while it is dragged out.
                    Cursor = CustomCursors.Cross;
                    return new RectElement();

                case DrawingMode.Polygon:
                    return new PolygonElement();

                case DrawingMode.Brush:
                    return new BrushElement();
            }
            return null;
        }

        private void OnDrawModeChanged()
        {
            // Switching modes drops both the in-progress shape and the operated rectangle without
            // adding them or recording a memo.
            operElement = drawingElement = null;
        }

        private void OnDrawModeIsRect(MouseEventArgs e)
        {
            GetRectElementOperByLocation(e.Location);
            if (operElement != null && rectElementOper != RectElementOper.RectElementNoneOper)
            {
                // Sets the rectangle's press flags so that its own mouse handlers know whether to
                // resize or move. A close operation leaves them unchanged.
                switch (rectElementOper)
                {
                    case RectElementOper.RectElementResizeOper:
                        operElement.mouseDownResizing = true;
                        operElement.mouseDownMoving = false;
                        break;

                    case RectElementOper.RectElementMoveOper:
                        operElement.mouseDownMoving = true;
                        operElement.mouseDownResizing = false;
                        break;
                }
            }
        }

        private void GetRectElementOperByLocation(Point p)
        {
            // With an empty list this returns before clearing operElement; it still relies on
            // mouse-up having cleared it.
            if (elements.Count <= 0)
                return;
            operElement = null;
            // The loop does not stop at the first hit, so the last matching rectangle in list
            // order is chosen, while GetRectElement returns the first match.
            foreach (var item in elements)
            {
                if (item is RectElement rect && rect.DrawingEnded)
                {
                    if (rect.IsLocationInElementRect(p, ClientSize))
                    {
                        rectElementOper = rect.GetRectElementOper(p, ClientSize, resizeDirection);
                        operElement = rect;
                    }
                }
            }
        }

        private RectElement GetRectElement(Point p)
        {
            foreach (var item in elements)
            {
                if (item is RectElement rect && rect.DrawingEnded)
                {
                    if (rect.IsLocationInElementRect(p, ClientSize))
                    {
                        return rect;
                    }
                }
            }
            return null;
        }

        private Cursor GetResizeCursor(ResizeDirection direction)
        {
            // Corners map to diagonal sizing cursors and All to the move cursor. Any other value,
            // including None, falls back to the cross.
            switch (direction)
            {
                case ResizeDirection.LeftTop:
                case ResizeDirection.RightBottom:
                    return Cursors.SizeNWSE;

                case ResizeDirection.RightTop:
                case ResizeDirection.LeftBottom:
                    return Cursors.SizeNESW;

                case ResizeDirection.All:
                    return Cursors.SizeAll;
            }
            return CustomCursors.Cross;
        }

        #region Undo Redo

        public bool CanUndo => undoStack.Count > 0 && !isInUndoRedo;

        public bool CanRedo => redoStack.Count > 0 && !isInUndoRedo;

        /// <summary>
        /// Memos arriving during a restore, or null ones, are ignored. A new action clears redo.
        /// For example, after adding A and B and undoing B, adding C empties the redo stack, so B
        /// can no longer be redone.
        /// </summary>
        public void MakeUndoable(IMemo memento)
        {
            if (isInUndoRedo || memento == null)
                return;

            redoStack.Clear();
            undoStack.Push(memento);
            CanRedoChanged.Invoke();
            CanUndoChanged.Invoke();
        }

        public void ClearUndoRedoState()
        {
            // Waits in 50 ms steps until a running Undo or Redo has reset the flag, then empties
            // both stacks.
            while (isInUndoRedo)
            {
                System.Threading.Thread.Sleep(50);
            }
            isInUndoRedo = true;
            undoStack.Clear();
            redoStack.Clear();
            isInUndoRedo = false;
            CanRedoChanged.Invoke();
            CanUndoChanged.Invoke();
        }

        public void Undo()
        {
            if (!CanUndo)
                return;

            isInUndoRedo = true;
            try
            {
                // Restore returns the memo for the opposite direction, which goes onto the redo
                // stack. If Restore throws, the popped memo is lost, and the flag is still reset
                // below because it sits outside the try.
                IMemo memento = undoStack.Pop();

                redoStack.Push(memento.Restore());
            }
            catch { }
            isInUndoRedo = false;

            Invalidate();
            CanRedoChanged.Invoke();
            CanUndoChanged.Invoke();
        }

        public void Redo()
        {
            if (!CanRedo)
                return;

            isInUndoRedo = true;
            try
            {
                // Mirror of Undo: the memo that Restore returns goes back onto the undo stack.
                IMemo memento = redoStack.Pop();

                undoStack.Push(memento.Restore());
            }
            catch { }
            isInUndoRedo = false;

            Invalidate();
            CanRedoChanged.Invoke();
            CanUndoChanged.Invoke();
        }

        #endregion

        #region Element Operation

        [Obsolete]
        public RectangleF[] GetSelectorRects()
        {
            return new RectangleF[] { };
        }

        public int GetElementCounts()
        {
            return elements.Count;
        }

        public Bitmap Export(Size imageSize)
        {
            // Shapes are drawn at the export size, with the final argument true where on-screen
            // painting passes false.
            var bitmap = new Bitmap(imageSize.Width, imageSize.Height);
            using (var g = Graphics.FromImage(bitmap))
            {
                g.FillRectangle(Brushes.Black, 0, 0, bitmap.Width, bitmap.Height);

                elements.Draw(g, bitmap.Size, true);
            }
            return bitmap;
        }

        public void AddElement(Element element, bool canUndo)
        {
            // Null is ignored. Passing canUndo false lets callers change the list without
            // recording a memo.
            if (element == null)
                return;
            elements.Add(element);
            if (canUndo)
            {
                MakeUndoable(new AddElementMemo(this, element));
            }
        }

        public void RemoveElement(Element element, bool canUndo)
        {
            if (element == null)
                return;
            elements.Remove(element);
            if (canUndo)
            {
                MakeUndoable(new DeleteElementMemo(this, element));
            }
        }

        /// <summary>
        /// Returns the same list instance the control draws, so changes made through it affect
        /// painting and hit-testing.
        /// </summary>
        internal ElementsList GetElements()
        {
            return elements;
        }

        #endregion Element Operation

        #region Designer Code Block

        /// <summary>
        ///  Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // SelectCtrlNew
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(168F, 168F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Name = "SelectCtrlNew";
            this.ResumeLayout(false);

        }

        #endregion Component Designer generated code

        #endregion Designer Code Block
    }
}
