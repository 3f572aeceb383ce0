/*
 * Selects which set of buttons a message dialog shows.
 */
using System.Windows.Forms;
using Zenvitor.CommUtilities;
using Zenvitor.CommUtilities.Controls;

namespace Zenvitor.WatermarkRemover
{
    public enum MessageFormButtons
    {
        OK,
        YesNo,
        OpenFile,
    }
}
