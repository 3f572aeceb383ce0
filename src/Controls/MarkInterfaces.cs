namespace Zenvitor.WatermarkRemover.Controls
{
    /// <summary>A control that holds marks, so that undo and redo can take one away and put it back.</summary>
    public interface IMarkParent
    {
        void AddMarker(Marker marker, bool canUndo);
        void RemoveMarker(Marker marker, bool canUndo);
    }

    /// <summary>One undoable step on a mark: Restore undoes it and returns the step that redoes it.</summary>
    public interface IMarkMemo
    {
        IMarkMemo Restore();
        Marker GetMarker();
    }
}
