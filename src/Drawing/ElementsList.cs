/*
 * Holds the elements of one drawing as a list.
 */
using System.Collections.Generic;
using System.Drawing;

namespace Zenvitor.WatermarkRemover.Drawing
{
    /// <summary>
    /// 绘制操作的结点
    /// </summary>
    public class ElementsList : List<Element>
    {
        public void Draw(Graphics graphics, Size targetSize, bool exporting)
        {
            // Elements draw in list order, so later entries paint over earlier ones.
            ForEach(element => element.Draw(graphics, targetSize, exporting));
        }
    }
}
