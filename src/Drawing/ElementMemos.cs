/*
 * Provides undo entries for adding and removing elements. Each memo's Restore reverses its action
 * on the parent and returns the opposite memo, so restoring that memo in turn reapplies the
 * action.
 */
using Zenvitor.WatermarkRemover.Controls;

namespace Zenvitor.WatermarkRemover.Drawing
{
    internal class AddElementMemo : IMemo
    {
        private IElementParent parent;
        private Element element;

        public AddElementMemo(IElementParent parent, Element element)
        {
            this.parent = parent;
            this.element = element;
        }

        public IMemo Restore()
        {
            // The opposite memo is built before the element is removed, and it holds the same
            // parent and element.
            var restoreData = new DeleteElementMemo(parent, element);
            parent.RemoveElement(element, false);
            return restoreData;
        }
    }

    internal class DeleteElementMemo : IMemo
    {
        private IElementParent parent;
        private Element element;

        public DeleteElementMemo(IElementParent parent, Element element)
        {
            this.parent = parent;
            this.element = element;
        }

        public IMemo Restore()
        {
            var restoreData = new AddElementMemo(parent, element);
            parent.AddElement(element, false);
            return restoreData;
        }
    }
}
