/*
 * Checks the picture side of watermark removal. It makes a 160x120 test picture with ffmpeg and
 * shows it in an ImageShowCtrl of 320x240. The tests drive the control's private selection child
 * through its protected mouse handlers, so no window or message loop is needed for the drags. They
 * then check the mask, the local preview, the AI delogo client against a local server, undo and
 * redo, and the element cap. Static settings (AppConfig.AiDelogoUrl,
 * DrawingOperHelper.DrawingMode) are changed inside try blocks and put back in finally, so later
 * tests see the usual values.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using Zenvitor.WatermarkRemover.Controls;
using Zenvitor.WatermarkRemover.Drawing;

namespace Zenvitor.WatermarkRemover.Tests
{
    public class ImageRemovalTests
    {
        /// <summary>
        /// Built on first use and shared by every test in the process, so ffmpeg runs once. It must
        /// be on the PATH.
        /// </summary>
        static readonly Lazy<string> picture = new Lazy<string>(() =>
        {
            // A GUID in the name keeps concurrent test runs from writing the same file.
            string file = Path.Combine(Path.GetTempPath(), "wr-removal-" + Guid.NewGuid().ToString("N") + ".png");
            // The file is written by a child process; WaitForExit makes sure ffmpeg has finished
            // before the path is handed out. "-frames:v 1" gives a single picture.
            using (var p = Process.Start(new ProcessStartInfo("ffmpeg", "-v error -f lavfi -i testsrc=size=160x120 -frames:v 1 -y " + file) { UseShellExecute = false }))
                p.WaitForExit();
            return file;
        });

        /// <summary>ImageShowCtrl at twice the picture's size, so control (x, y) is picture (x / 2, y / 2).</summary>
        static ImageShowCtrl NewShowCtrl() => new ImageShowCtrl { ImageFile = picture.Value, Size = new Size(320, 240) };

        /// <summary>
        /// Mouse input goes to this private child, not to ImageShowCtrl itself. If the field is
        /// renamed, GetField returns null and the cast call throws.
        /// </summary>
        static SelectCtrlNew Selection(ImageShowCtrl ctrl) => (SelectCtrlNew)typeof(ImageShowCtrl).GetField("selectCtrl", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ctrl);

        /// <summary>
        /// Calls the named protected handler by reflection with a left-button event (one click,
        /// wheel delta 0).
        /// </summary>
        static void Mouse(Control c, string handler, int x, int y) =>
            c.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });

        /// <summary>
        /// A click is move, press, release in that order, so the pointer is over the spot before
        /// the press, as with a real mouse.
        /// </summary>
        static void Click(Control c, int x, int y)
        {
            Mouse(c, "OnMouseMove", x, y);
            Mouse(c, "OnMouseDown", x, y);
            Mouse(c, "OnMouseUp", x, y);
        }

        /// <summary>
        /// A drag has a single move, straight to the end point. The box therefore spans the press
        /// point to (x2, y2), with nothing in between.
        /// </summary>
        static void Drag(Control c, int x1, int y1, int x2, int y2)
        {
            Mouse(c, "OnMouseMove", x1, y1);
            Mouse(c, "OnMouseDown", x1, y1);
            Mouse(c, "OnMouseMove", x2, y2);
            Mouse(c, "OnMouseUp", x2, y2);
        }

        /// <summary>
        /// Looks only at fields declared on the object's own runtime type; private fields of a base
        /// class are not found this way.
        /// </summary>
        static T Field<T>(object o, string name) => (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

        /// <summary>
        /// A mask pixel with R == 255 counts as marked. Every unmarked pixel must match the source
        /// exactly, and more than half of the marked ones must differ. For example, 1200 marked
        /// pixels need at least 601 changed; masked &gt; 0 also fails an empty mask.
        /// </summary>
        static void AssertOnlyMaskedChanged(Bitmap source, Bitmap mask, Bitmap result)
        {
            Assert.Equal(source.Size, result.Size);
            int masked = 0, changed = 0;
            for (int y = 0; y < source.Height; y++)
                for (int x = 0; x < source.Width; x++)
                {
                    bool differs = source.GetPixel(x, y) != result.GetPixel(x, y);
                    if (mask.GetPixel(x, y).R == 255)
                    {
                        masked++;
                        if (differs) changed++;
                    }
                    else
                        Assert.False(differs, $"unmasked pixel ({x}, {y}) changed");
                }
            Assert.True(masked > 0 && changed > masked / 2, $"{changed} of {masked} masked pixels changed");
        }

        /// <summary>
        /// Binding to port 0 lets the OS choose an unused port. Stopping the listener frees it
        /// again, for the server to use or to stay unreachable.
        /// </summary>
        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        [Fact]
        public void RectangleMarkedByMouseGivesMaskWhiteJustThere()
        {
            var ctrl = NewShowCtrl();
            var sel = Selection(ctrl);
            // Control coordinates halve into picture coordinates: (100, 60)-(180, 120) becomes
            // picture (50, 30)-(90, 60), the first box tested below.
            Drag(sel, 100, 60, 180, 120);
            Drag(sel, 200, 150, 300, 200);
            // Dragged up and left past the picture's corner: the box ends at the anchor.
            Drag(sel, 40, 30, -30, -20);
            // All three drags became elements, including the one that crossed the picture's edge.
            Assert.Equal(3, ctrl.GetElementCounts(new Bitmap(1, 1)));

            using (var mask = ctrl.GetMaskImage(new Size(160, 120)))
                for (int y = 0; y < 120; y++)
                    for (int x = 0; x < 160; x++)
                    {
                        // Boxes include their left and top edges and exclude the right and bottom
                        // ones. The third drag, clipped at (0, 0) and ending at the anchor (20,
                        // 15), covers x < 20 and y < 15.
                        bool inside = x >= 50 && x < 90 && y >= 30 && y < 60 || x >= 100 && x < 150 && y >= 75 && y < 100 || x < 20 && y < 15;
                        Assert.True(mask.GetPixel(x, y).ToArgb() == (inside ? Color.White : Color.Black).ToArgb(), $"mask at ({x}, {y})");
                    }

            // A brush stroke of two points, from picture (100, 20) to (120, 20).
            var brushed = NewShowCtrl();
            // The drawing mode is static, so it is set to Brush only for this drag and set back to
            // Rect in finally, even if the drag throws.
            DrawingOperHelper.DrawingMode = DrawingMode.Brush;
            try { Drag(Selection(brushed), 200, 40, 240, 40); }
            finally { DrawingOperHelper.DrawingMode = DrawingMode.Rect; }
            using (var mask = brushed.GetMaskImage(new Size(160, 120)))
            {
                // The stroke runs through picture (110, 20), its midpoint, so that pixel is white.
                // The pixel 10 below it is black, so the stroke reaches less than 10 pixels to
                // each side.
                Assert.Equal(Color.White.ToArgb(), mask.GetPixel(110, 20).ToArgb());
                Assert.Equal(Color.Black.ToArgb(), mask.GetPixel(110, 30).ToArgb());
            }
        }

        [Fact]
        public void LocalPreviewChangesOnlyTheMaskedPixels()
        {
            var ctrl = NewShowCtrl();
            Drag(Selection(ctrl), 40, 30, 120, 90);
            // The preview is built in the background and appears in the private previewImage field
            // when done.
            ctrl.SetPreview(true, false);
            Image preview = null;
            // Polls up to 100 times, sleeping 50 ms after each failed look, so it waits about 5
            // seconds at most.
            for (int i = 0; i < 100 && preview == null; i++, Thread.Sleep(50))
                preview = Field<Image>(ctrl, "previewImage");

            Assert.NotNull(preview);
            // The mask is taken at the source's own size (160x120), so it lines up pixel for pixel
            // with the preview. The box is picture (20, 15)-(60, 45).
            using (var source = (Bitmap)ImageHelper.ReadFromFile(picture.Value))
            using (var mask = ctrl.GetMaskImage(source.Size))
                AssertOnlyMaskedChanged(source, mask, (Bitmap)preview);
        }

        [Fact]
        public void AiPreviewThroughStandInServerReturnsTheResultAndReportsProgressTo100()
        {
            var ctrl = NewShowCtrl();
            Drag(Selection(ctrl), 40, 30, 120, 90);
            // The server listens on a port nobody else holds at the moment; it is started inside
            // the try so finally always stops it.
            var server = new AiDelogoServer.Server(FreePort());
            string oldUrl = AppConfig.AiDelogoUrl;
            using (var source = (Bitmap)ImageHelper.ReadFromFile(picture.Value))
            using (var mask = ctrl.GetMaskImage(source.Size))
            {
                // AiDelogo takes file paths, so the mask is written to a temporary file, which
                // finally deletes.
                string maskFile = ImageHelper.SaveImageToTempFile(mask);
                try
                {
                    server.Start();
                    AppConfig.AiDelogoUrl = server.Address + "app/aimage";
                    var ai = new AiDelogo(picture.Value, maskFile);
                    var progress = new List<int>();
                    // Records every progress report; the last one must be 100 once the result is
                    // back.
                    ai.DelogoProgressChanged += (s, p) => progress.Add(p);

                    // StartDelogo blocks until the result image (or null) is ready, so the asserts
                    // below see the final state.
                    var result = ai.StartDelogo();

                    Assert.NotNull(result);
                    Assert.Equal(100, progress[progress.Count - 1]);
                    AssertOnlyMaskedChanged(source, mask, (Bitmap)result);
                }
                finally
                {
                    // Puts the URL back before stopping the server, so other tests never inherit
                    // the local address.
                    AppConfig.AiDelogoUrl = oldUrl;
                    server.Stop();
                    File.Delete(maskFile);
                }
            }
        }

        [Fact]
        public void AiDelogoWithTheServiceUnreachableReturnsNoPicture()
        {
            string oldUrl = AppConfig.AiDelogoUrl;
            try
            {
                // Nothing listens on a port just freed, so the request cannot connect.
                AppConfig.AiDelogoUrl = "http://127.0.0.1:" + FreePort() + "/app/aimage";
                // The same file serves as picture and mask, because the request never reaches a
                // server that would read them.
                var ai = new AiDelogo(picture.Value, picture.Value);
                Assert.Null(ai.StartDelogo());
                // A failed request leaves progress below 10 instead of running it to 100.
                Assert.True(ai.Progress < 10);
            }
            finally
            {
                AppConfig.AiDelogoUrl = oldUrl;
            }
        }

        [Fact]
        public void ElementsAreDeletedByTheirCrossAndComeBackByUndoRedo()
        {
            var ctrl = NewShowCtrl();
            var sel = Selection(ctrl);
            var image = new Bitmap(1, 1);
            Drag(sel, 40, 30, 120, 90);
            Drag(sel, 200, 150, 300, 200);
            Assert.True(ctrl.CanUndo);

            // Undo takes back the newest element, leaving one; redo restores it, and with nothing
            // left undone CanRedo is false again.
            ctrl.OnUndoClick();
            Assert.Equal(1, ctrl.GetElementCounts(image));
            Assert.True(ctrl.CanRedo);
            ctrl.OnRedoClick();
            Assert.Equal(2, ctrl.GetElementCounts(image));
            Assert.False(ctrl.CanRedo);

            // The red cross sits at the top right corner, one gripper length in.
            int g = DpiHelper.GetScaledValue(8);
            // The first box spans control (40, 30)-(120, 90). At 100% scaling g = 8, so the click
            // lands at (120 - 8 - 4, 30 + 4) = (108, 34), inside the cross.
            Click(sel, 120 - g - g / 2, 30 + g / 2);
            Assert.Equal(1, ctrl.GetElementCounts(image));
            ctrl.OnUndoClick();
            Assert.Equal(2, ctrl.GetElementCounts(image));
            // After undoing the deletion, picture (30, 20) lies inside the restored box (20,
            // 15)-(60, 45), so the mask is white there.
            using (var mask = ctrl.GetMaskImage(new Size(160, 120)))
                Assert.Equal(Color.White.ToArgb(), mask.GetPixel(30, 20).ToArgb());
        }

        [Fact]
        public void ANewElementPastTheCapIsRefusedWithTheTrialMessage()
        {
            var ctrl = NewShowCtrl();
            var sel = Selection(ctrl);
            // Each box is 50 pixels wide and spaced 80 apart: x 10-60, 90-140 and 170-220, all on
            // y 10-60, so none overlaps another.
            for (int i = 0; i < App.MaxSelectorNum; i++)
                Drag(sel, 10 + i * 80, 10, 60 + i * 80, 60);
            // Both asserts come after the loop but state its preconditions: an unactivated account
            // and a cap of three.
            Assert.False(Account.IsActived);
            Assert.Equal(3, App.MaxSelectorNum);

            string shown = null;
            // The fourth drag does not return while the message is up. This timer ticks inside the
            // message's own event loop, reads its private text and closes it, which lets the drag
            // finish.
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms)
                    if (f is MessageForm)
                    {
                        shown = Field<string>(f, "text");
                        timer.Stop();
                        f.Close();
                        break;
                    }
            };
            timer.Start();
            Drag(sel, 20, 150, 100, 200);
            timer.Dispose();

            Assert.Equal(LangEx.Get("TrialLimits5"), shown);
            // The refused drag added nothing, so the count stays at the cap.
            Assert.Equal(3, ctrl.GetElementCounts(new Bitmap(1, 1)));
        }
    }
}
