/*
 * Extension methods for Windows Forms controls. Two of them run a delegate on the control's UI
 * thread and swallow any exception; the third gives a control's rectangle in screen coordinates.
 */
using log4net;
using System.Drawing;
using System.Windows.Forms;

namespace Zenvitor.WatermarkRemover
{
    public static class ControlExtensions
    {
        private static ILog log = LogManager.GetLogger(typeof(ControlExtensions));

        /// <summary>
        /// Returns at once on a disposed control. From another thread it blocks until the callback
        /// has run on the UI thread. Exceptions from marshalling and from the callback itself are
        /// both discarded.
        /// </summary>
        public static void SafeInvokeCallback(this Control ctrl, MethodInvoker callback)
        {
            if (ctrl.IsDisposed) return;

            try
            {
                if (ctrl.InvokeRequired)
                {
                    ctrl.Invoke(callback);
                }
                else
                {
                    callback();
                }
            }
            catch
            {
                // fail silently
            }
        }

        /// <summary>
        /// Like SafeInvokeCallback, but from another thread it queues the callback and returns
        /// without waiting; on the UI thread it still runs synchronously.
        /// </summary>
        public static void SafeBeginInvokeCallback(this Control ctrl, MethodInvoker callback)
        {
            if (ctrl.IsDisposed) return;

            try
            {
                if (ctrl.InvokeRequired)
                {
                    ctrl.BeginInvoke(callback);
                }
                else
                {
                    callback();
                }
            }
            catch
            {
                // fail silently
            }
        }

        /// <summary>
        /// A child's Location is in its parent's client coordinates, so the parent converts it. A
        /// control without a parent uses its own client-area origin with its full Size.
        /// </summary>
        public static Rectangle GetBoundsOnScreen(this Control ctrl)
        {
            if (ctrl.Parent == null)
            {
                return new Rectangle(ctrl.PointToScreen(Point.Empty), ctrl.Size);
            }

            return new Rectangle(ctrl.Parent.PointToScreen(ctrl.Location), ctrl.Size);
        }
    }
}
