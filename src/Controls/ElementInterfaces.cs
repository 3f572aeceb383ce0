using System.Drawing;
using Zenvitor.WatermarkRemover.Drawing;

namespace Zenvitor.WatermarkRemover.Controls
{
    /// <summary>A control that holds drawn elements, so that they can size themselves to it and undo and redo can take one away and put it back.</summary>
    public interface IElementParent
    {
        SizeF ContentSize { get; }
        void AddElement(Element element, bool canUndo);
        void RemoveElement(Element element, bool canUndo);
    }

    /// <summary>One undoable step on an element: Restore undoes it and returns the step that redoes it.</summary>
    public interface IMemo
    {
        IMemo Restore();
    }
}
