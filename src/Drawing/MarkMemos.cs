/*
 * Provides undo entries for adding and removing markers. They work like the element memos: Restore
 * reverses the action on the parent and returns the opposite memo for the same marker. GetMarker
 * lets the caller see which marker an entry concerns without restoring it.
 */
using Zenvitor.WatermarkRemover.Controls;

namespace Zenvitor.WatermarkRemover.Drawing
{
    internal class AddMarkMemo : IMarkMemo
    {
        private IMarkParent parent;
        private Marker mark;

        public AddMarkMemo(IMarkParent parent, Marker mark)
        {
            this.parent = parent;
            this.mark = mark;
        }

        public Marker GetMarker()
        {
            return mark;
        }

        public IMarkMemo Restore()
        {
            // The returned memo re-adds the marker, so restoring the pair in turn toggles the
            // marker back and forth.
            var restoreData = new DeleteMarkMemo(parent, mark);
            parent.RemoveMarker(mark, false);
            return restoreData;
        }
    }

    internal class DeleteMarkMemo : IMarkMemo
    {
        private IMarkParent parent;
        private Marker mark;

        public DeleteMarkMemo(IMarkParent parent, Marker mark)
        {
            this.parent = parent;
            this.mark = mark;
        }

        public Marker GetMarker()
        {
            return mark;
        }

        public IMarkMemo Restore()
        {
            var restoreData = new AddMarkMemo(parent, mark);
            parent.AddMarker(mark, false);
            return restoreData;
        }
    }
}
