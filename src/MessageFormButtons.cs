/*
 * Selects which set of buttons a message dialog shows.
 */
using System.Windows.Forms;
using Zenvitor.CommUtilities;

namespace Zenvitor.WatermarkRemover
{
    public enum MessageFormButtons
    {
        OK,
        YesNo,
        OpenFile,
    }
}
