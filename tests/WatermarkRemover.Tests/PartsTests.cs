/*
 * Tests individual interface parts and helpers by calling their protected handlers and reading
 * private fields through reflection. Covered are region selection (SelectCtrl, SelectForm),
 * MessageForm, the ImageTipForm guide, marks on AddMarkerImageShowCtrl, time sections on
 * BurstOperationCtrl, and the static SectionDataMgr, plus time text, the purchase link and
 * behaviour bands. Tests that show real windows run on a separate STA thread through RunSta.
 * SectionDataMgr keeps sections per file name for the whole process, so each test uses its own
 * name and does not see another test's sections.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using Zenvitor.WatermarkRemover.Controls;

namespace Zenvitor.WatermarkRemover.Tests
{
    public class PartsTests
    {
        /// <summary>
        /// Public is included as well, so one flag set reaches public members, protected handlers
        /// and private fields.
        /// </summary>
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>
        /// Picks the first method with this name and argument count; overloads with the same count
        /// are not told apart.
        /// </summary>
        static object Call(object target, string method, params object[] args) =>
            target.GetType().GetMethods(Any).First(m => m.Name == method && m.GetParameters().Length == args.Length).Invoke(target, args);

        static T Field<T>(object target, string name)
        {
            // Walks up the base types with DeclaredOnly, so a private field declared in a base
            // class is also found. If none has it, MissingFieldException is thrown.
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(name, Any | BindingFlags.DeclaredOnly);
                if (f != null) return (T)f.GetValue(target);
            }
            throw new MissingFieldException(name);
        }

        /// <summary>
        /// Press at from, a move with Clicks 0 for each path point, then release at the last point.
        /// An empty path makes Last() throw.
        /// </summary>
        static void Drag(Control c, Point from, params Point[] path)
        {
            Call(c, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, from.X, from.Y, 0));
            foreach (var to in path)
                Call(c, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, to.X, to.Y, 0));
            Call(c, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, path.Last().X, path.Last().Y, 0));
        }

        /// <summary>
        /// Raises the control's Click through OnClick directly, with no mouse event.
        /// </summary>
        static void Click(Control c) => Call(c, "OnClick", EventArgs.Empty);

        /// <summary>Runs a window test on an STA thread of its own, which pumps its messages.</summary>
        static void RunSta(Action action)
        {
            Exception error = null;
            // An exception inside the thread would otherwise be lost, so it is kept and rethrown
            // on the test thread, with the original as the inner exception.
            var thread = new Thread(() => { try { action(); } catch (Exception e) { error = e; } });
            // Windows Forms expects its windows on an STA thread.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // A window left open blocks the thread; the 60-second limit turns that into a failure
            // instead of a hung run.
            Assert.True(thread.Join(60000), "the window test hung");
            if (error != null) throw new Exception(error.Message, error);
        }

        [Fact]
        public void RectangleDrawnByMouseOnSelectFormAndSelectCtrlComesBackFromGetSelectorRects()
        {
            // Drawn up and left past the corner: the region ends at the edge.
            var expected = new RectangleF(0, 0, 0.6f, 0.6f);
            // Drawn up and left of the press point, then back down and right: the region starts at the press point.
            var back = new RectangleF(0.7f, 0.7f, 0.2f, 0.2f);
            // On 200x100, 120 by 60 pixels is 0.6 by 0.6 of the control: the expected region for
            // the first drag, clipped at (0, 0).
            using (var ctrl = new SelectCtrl { Size = new Size(200, 100) })
            {
                Drag(ctrl, new Point(120, 60), new Point(-30, -10));
                // A 2x2 drag adds no region, as the next assert shows.
                Drag(ctrl, new Point(150, 10), new Point(152, 12));
                Assert.Equal(new[] { expected }, ctrl.GetSelectorRects());
                // The region runs from the press point (140, 70) to the release point (180, 90),
                // whatever the path in between: 40x20 pixels, which is 0.7, 0.7, 0.2, 0.2.
                Drag(ctrl, new Point(140, 70), new Point(130, 60), new Point(180, 90));
                Assert.Equal(new[] { expected, back }, ctrl.GetSelectorRects());
            }

            RunSta(() =>
            {
                using (var form = new SelectForm { StartPosition = FormStartPosition.Manual, Bounds = new Rectangle(10, 10, 200, 100), SelectorChanged = () => { } })
                {
                    form.Show();
                    // Lets the form handle the messages of being shown before input reaches it.
                    Application.DoEvents();
                    Drag(form, new Point(120, 60), new Point(-30, -10));
                    Drag(form, new Point(150, 10), new Point(152, 12));
                    Assert.Equal(new[] { expected }, form.GetSelectorRects());
                    using (var shown = form.GetBufferedBitmap())
                    {
                        // Inside the region, (60, 40) is drawn about half opaque; outside it,
                        // (160, 80) is white with alpha 1.
                        Assert.InRange(shown.GetPixel(60, 40).A, 130, 131);
                        Assert.Equal(Color.FromArgb(1, 255, 255, 255), shown.GetPixel(160, 80));
                    }

                    int changes = 0;
                    form.SelectorChanged = () => changes++;
                    // 12 pixels left of and 4 below the region's top right corner (120, 0).
                    var button = new Point(120 - 8 - 4, 4); // on the red X at the top right
                    // Press and release on the same point: the region goes and SelectorChanged
                    // fires once.
                    Drag(form, button, button);
                    Assert.Empty(form.GetSelectorRects());
                    Assert.Equal(1, changes);

                    var rects = new[] { new RectangleF(0, 0, 0.25f, 0.5f), new RectangleF(0.5f, 0.5f, 0.5f, 0.5f) };
                    // Regions set from outside come back unchanged.
                    form.SetSelectorRects(rects);
                    Assert.Equal(rects, form.GetSelectorRects());
                    // The press at (20, 20) lies inside the first region (0-50 by 0-50 pixels), so
                    // the region moves by (20, 10) pixels. That is 0.1 by 0.1, and its size stays
                    // the same.
                    Drag(form, new Point(20, 20), new Point(40, 30));
                    Assert.Equal(new RectangleF(0.1f, 0.1f, 0.25f, 0.5f), form.GetSelectorRects()[0]);
                    form.ClearAllSelectors();
                    Assert.Empty(form.GetSelectorRects());
                    Drag(form, new Point(140, 70), new Point(130, 60), new Point(180, 90));
                    // After clearing, the same back-and-forth drag gives the region from the press
                    // point alone.
                    Assert.Equal(new[] { back }, form.GetSelectorRects());
                }
            });
        }

        [Fact]
        public void AutoClosingMessageGivesOkWhenItClosesItselfAndTheClickedButtonBefore()
        {
            RunSta(() =>
            {
                // Left alone, the self-closing message returns OK even though it offers Yes and
                // No.
                Assert.Equal(DialogResult.OK, MessageForm.Show("closes itself", "", MessageBoxButtons.YesNo, true));
                using (var timer = new System.Windows.Forms.Timer { Interval = 100 })
                {
                    timer.Tick += (s, e) =>
                    {
                        // Waits until the message is open, then clicks its second button once by
                        // calling the handler directly.
                        var msg = Application.OpenForms.OfType<MessageForm>().FirstOrDefault();
                        if (msg == null) return;
                        timer.Stop();
                        Call(msg, "fBtn2_Click", msg, EventArgs.Empty);
                    };
                    timer.Start();
                    // A click before the message closes itself returns that button's answer, No.
                    Assert.Equal(DialogResult.No, MessageForm.Show("No is clicked", "", MessageBoxButtons.YesNo, true));
                }
            });
        }

        /// <summary>Opens the guide on a shown owner and clicks twice anywhere, then on lastButton.</summary>
        static bool RunGuide(Func<ImageTipForm, Rectangle> lastButton, out string seen)
        {
            bool result = false;
            string log = "";
            RunSta(() =>
            {
                using (var owner = new Form { StartPosition = FormStartPosition.Manual, Bounds = new Rectangle(20, 20, 640, 480) })
                using (var timer = new System.Windows.Forms.Timer { Interval = 100 })
                {
                    owner.Show();
                    Application.DoEvents();
                    int clicks = 0;
                    timer.Tick += (s, e) =>
                    {
                        // Looks for the visible guide among the owner's owned forms; ticks before
                        // it opens do nothing.
                        var tip = owner.OwnedForms.OfType<ImageTipForm>().FirstOrDefault(f => f.Visible);
                        if (tip == null) return;
                        // Logs the guide's step and whether it covers exactly the owner's bounds,
                        // e.g. "0:True ".
                        log += $"{Field<int>(tip, "step")}:{tip.Bounds == owner.Bounds} ";
                        // The first two clicks land at (1, 1) and only move the guide on a step.
                        // The third goes 2 pixels inside the button chosen by lastButton.
                        var at = clicks++ < 2 ? new Point(1, 1) : lastButton(tip).Location + new Size(2, 2);
                        Call(tip, "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, at.X, at.Y, 0));
                    };
                    timer.Start();
                    var r = new Rectangle(100, 100, 80, 40);
                    // Show blocks until the guide closes, while the timer ticks within it; its
                    // bool is the result.
                    result = ImageTipForm.Show(owner, owner.Bounds, r, r, r);
                }
            });
            seen = log;
            return result;
        }

        [Fact]
        public void GuideOpensOverItsOwnerStepsOnClicksAndIsTrueOnlyForDontShowAgain()
        {
            // Three steps are seen, each over the owner, and ending on button4 returns true.
            Assert.True(RunGuide(tip => Field<Rectangle>(tip, "button4Rect"), out var seen));
            Assert.Equal("0:True 1:True 2:True ", seen);
            // Ending on button3 returns false.
            Assert.False(RunGuide(tip => Field<Rectangle>(tip, "button3Rect"), out seen));
            using (var hidden = new Form())
            {
                // With an owner that was never shown, Show returns false at once, so no timer or
                // STA thread is needed.
                Assert.False(ImageTipForm.Show(hidden, Rectangle.Empty, Rectangle.Empty, Rectangle.Empty, Rectangle.Empty));
            }
        }

        [Fact]
        public void MarksAreAddedCopiedRemovedAndUndone()
        {
            string logo = Path.Combine(Path.GetTempPath(), "wmr-parts-logo.png");
            // An 80x40 picture for the image mark.
            using (var bmp = new Bitmap(80, 40)) bmp.Save(logo);
            using (var ctrl = new AddMarkerImageShowCtrl { Size = new Size(400, 300), Image = new Bitmap(640, 360) })
            {
                ctrl.AddTextMarker();
                var text = Assert.IsType<TextMarker>(ctrl.GetSelectedMarker());
                // The text mark is sized to the image (640x360), not to the control (400x300).
                Assert.Equal(new Size(640, 360), text.TextTargetSize);
                ctrl.AddImageMark(logo);
                var image = Assert.IsType<ImageMarker>(ctrl.GetSelectedMarker());
                Assert.Equal(new Size(80, 40), image.Image.Size);

                image.Left = 0.1f;
                // Each copy goes to the end of the list: text, image, copy of image, copy of text.
                ctrl.CopyMark(image);
                ctrl.CopyMark(text);
                var markers = ctrl.GetMarkers();
                Assert.Equal(4, markers.Length);
                var copy = Assert.IsType<ImageMarker>(markers[2]);
                // The copy takes the original's place and size, including the changed Left, within
                // 0.01.
                Assert.Equal(new[] { image.Left, image.Top, image.Width, image.Height }, new[] { copy.Left, copy.Top, copy.Width, copy.Height }, new Near());
                Assert.IsType<TextMarker>(markers[3]);

                // Undo takes back the newest addition, the text copy, and returns it.
                Assert.Same(markers[3], ctrl.Undo());
                ctrl.Remove(image);
                Assert.Equal(new Marker[] { text, copy }, ctrl.GetMarkers());
                // This Undo takes back the image copy, and the removal of image stays in force.
                // Redo then brings the copy back.
                Assert.Same(copy, ctrl.Undo());
                Assert.Equal(new Marker[] { text }, ctrl.GetMarkers());
                ctrl.Redo();
                Assert.Equal(new Marker[] { text, copy }, ctrl.GetMarkers());
            }
        }

        class Near : System.Collections.Generic.IEqualityComparer<float>
        {
            public bool Equals(float a, float b) => Math.Abs(a - b) < 0.01f;
            /// <summary>
            /// A constant hash sends every pair to Equals, where the 0.01 tolerance decides.
            /// </summary>
            public int GetHashCode(float f) => 0;
        }

        /// <summary>
        /// The control only raises events; these handlers write each change into SectionDataMgr
        /// under the given file name.
        /// </summary>
        static BurstOperationCtrl NewSections(string file, long duration)
        {
            var ctrl = new BurstOperationCtrl { Duration = duration, Size = new Size(254, 400) };
            ctrl.AddFileSectionData += (c, s) => SectionDataMgr.AddData(file, s);
            ctrl.DeleteFileSectionData += (c, i) => SectionDataMgr.RemoveData(file, i);
            ctrl.SelectedSectionTimeChanged += (c, i, begin, end) => SectionDataMgr.UpdateData(file, i, begin, end);
            // Creating the control brings in its first section: index 0 over the whole duration.
            ctrl.CreateControl();
            return ctrl;
        }

        /// <summary>
        /// Renders the file's sections as "index:start-end" in stored order, e.g. "0:0-100000
        /// 1:0-25000".
        /// </summary>
        static string Times(string file) =>
            string.Join(" ", SectionDataMgr.GetSectionDataOfFile(file).Select(s => $"{s.Index}:{s.StartTimeMs}-{s.EndTimeMs}"));

        static TimeBurstCtrl[] Segments(BurstOperationCtrl ctrl) => Field<System.Collections.Generic.List<TimeBurstCtrl>>(ctrl, "timeBurstList").ToArray();

        [Fact]
        public void SectionsAreAddedUpToFiveClosedAndRenumbered()
        {
            string file = "sections-add.mp4";
            using (var ctrl = NewSections(file, 100000))
            {
                Assert.Equal("0:0-100000", Times(file));
                var add = Field<ImageButton>(ctrl, "btnBurst");
                // Five clicks add only four sections: the fifth finds the cap of five reached. The
                // new ones split 100000 ms into quarters.
                for (int i = 0; i < 5; i++) Click(add);
                Assert.Equal("0:0-100000 1:0-25000 2:25000-50000 3:50000-75000 4:75000-100000", Times(file));
                Assert.Equal(new[] { 1, 2, 3, 4, 5 }, Segments(ctrl).Select(s => s.TitleIndex));
                Assert.True(Segments(ctrl)[4].IsSelected);
                // The first section has no close button that works.
                Assert.False(Segments(ctrl)[0].CanClose);

                var changes = "";
                ctrl.SelectedSectionChanging += (c, from, to) => changes += $"{from}>{to} ";
                // Closing the selected section 4 moves the selection to section 3 and reports
                // "4>3".
                Click(Field<ImageButton>(Segments(ctrl)[4], "imgBtn"));
                Assert.True(Segments(ctrl)[3].IsSelected);
                // Closing section 2, which is not selected, changes no selection; the titles are
                // renumbered 1 to 3.
                Click(Field<ImageButton>(Segments(ctrl)[2], "imgBtn"));
                Assert.Equal("0:0-100000 1:0-25000 3:50000-75000", Times(file));
                Assert.Equal("4>3 ", changes);
                Assert.Equal(new[] { 1, 2, 3 }, Segments(ctrl).Select(s => s.TitleIndex));

                Click(add);
                // The new section gets index 5, not a freed one, takes the span 25000-50000 and
                // becomes selected ("3>5").
                Assert.Equal("0:0-100000 1:0-25000 3:50000-75000 5:25000-50000", Times(file));
                Assert.Equal("4>3 3>5 ", changes);
            }
        }

        [Fact]
        public void SelectedSectionTimesAreEditedAndKeptInSectionDataMgr()
        {
            string file = "sections-edit.mp4";
            using (var ctrl = NewSections(file, 100000))
            {
                Click(Field<ImageButton>(ctrl, "btnBurst"));
                Click(Field<ImageButton>(ctrl, "btnBurst"));
                var first = Segments(ctrl)[0];
                // Entering the first section selects it and clears the selection of the others.
                Call(first, "OnEnter", EventArgs.Empty);
                Assert.True(first.IsSelected);
                Assert.False(Segments(ctrl)[2].IsSelected);

                var end = Field<MaskedTextBox>(first, "txtBurstEnd");
                // Each value is committed with Return. The last, 90500 ms, is what the box and the
                // store keep.
                foreach (var text in new[] { "00:01:40.001", "00:00:00.000", "00:01:30.500" })
                {
                    end.Text = text;
                    Call(end, "OnKeyDown", new KeyEventArgs(Keys.Return));
                }
                Assert.Equal("00:01:30.500", end.Text);
                ctrl.SetBeginTimeValue(first.BurstIndex, 1000);
                // Only the selected section's entry changes: section 2 keeps 25000 as its start.
                ctrl.SetBeginTimeValue(Segments(ctrl)[2].BurstIndex, 2000);
                Assert.Equal("0:1000-90500 1:0-25000 2:25000-50000", Times(file));

                bool? applyAll = null;
                ctrl.OnApplyAllChecked += v => applyAll = v;
                // Ticking "apply all" raises OnApplyAllChecked with true.
                Click(Field<CheckBox>(ctrl, "ckBoxApplyAll"));
                Assert.True(applyAll);
                Click(Field<CheckButton>(ctrl, "btnPreview"));
                Assert.True(ctrl.PreviewChecked);
            }
        }

        [Fact]
        public void SectionDataMgrReplacesOrAppendsByIndexAndSkipsEmptiedFiles()
        {
            string file = "sections-store.mp4";
            SectionDataMgr.AddData(file, new Section { Index = 0, EndTimeMs = 10 });
            SectionDataMgr.AddData(file, new Section { Index = 1, EndTimeMs = 20 });
            // Adding an existing index replaces that entry in place: section 0 now ends at 30, and
            // section 1 stays second.
            SectionDataMgr.AddData(file, new Section { Index = 0, EndTimeMs = 30 });
            Assert.Equal("0:0-30 1:0-20", Times(file));
            var rects = new[] { new RectangleF(0.1f, 0.1f, 0.2f, 0.2f) };
            SectionDataMgr.UpdateData(file, 1, rects);
            // The rectangles are kept as the same array, not a copy.
            Assert.Same(rects, SectionDataMgr.GetSelectorRects(file, 1));
            Assert.Contains(SectionDataMgr.GetDataForConvert(), d => d.File == file && d.Sections.Length == 2);

            SectionDataMgr.RemoveData(file, 0);
            SectionDataMgr.RemoveData(file, 1);
            // Removing both sections by index leaves an empty list for the file, and files with no
            // sections are left out of the data for conversion.
            Assert.Empty(SectionDataMgr.GetSectionDataOfFile(file));
            Assert.DoesNotContain(SectionDataMgr.GetDataForConvert(), d => d.File == file);
            SectionDataMgr.RemoveData(file);
            // Removing by file alone drops the file, so its list becomes null.
            Assert.Null(SectionDataMgr.GetSectionDataOfFile(file));
        }

        [Fact]
        public void TimeTextConvertsToMillisecondsAndBack()
        {
            // 1 h + 2 min + 3 s + 456 ms = 3600000 + 120000 + 3000 + 456 = 3723456.
            Assert.Equal(3723456, TimeHelper.TimeConvert("01:02:03.456"));
            Assert.Equal(1001, TimeHelper.TimeConvert("00:00:01.001"));
            Assert.Equal("01:02:03.456", TimeHelper.MillisecondsToFormattedTime(3723456, true));
            Assert.Equal("01:02:03", TimeHelper.MillisecondsToFormattedTime(3723456, false));
            // An empty time mask, only separators and spaces, reads as 0.
            Assert.Equal(0, TimeHelper.TimeConvert("  :  :  .   "));
        }

        [Fact]
        public void PurchaseLinkCarriesTheVersionAndTheAppTypeWhenSet()
        {
            // The app type is static, so it is saved here and put back in finally.
            string store = App.ProductInfo.StoreUrl, old = AppConfig.AppType;
            try
            {
                AppConfig.SetAppType("");
                // With an empty app type the link carries only the version.
                Assert.Equal(store + "?v=" + App.ShortVersion, Urls.Purchase);
                AppConfig.SetAppType("pro");
                // With an app type set, apptype comes first and the version follows with "&".
                Assert.Equal(store + "?apptype=pro&v=" + App.ShortVersion, Urls.Purchase);
            }
            finally
            {
                AppConfig.SetAppType(old);
            }
        }

        [Fact]
        public void BehaviorDataPutsCountsAndResolutionsInBands()
        {
            // Each pair of neighbours straddles a band edge. 0 gets its own band "0", 1-5 is
            // "1_5", and so on up to 41-100; anything above 100 is "100_".
            var counts = new[] { 0, 1, 5, 6, 10, 11, 20, 21, 40, 41, 100, 101 };
            Assert.Equal(new[] { "0", "1_5", "1_5", "6_10", "6_10", "11_20", "11_20", "21_40", "21_40", "41_100", "41_100", "100_" },
                counts.Select(BehaviorData.GetSectionString));
            // Bands start at 720, 1080, 2048 and 4000, and each edge value belongs to the band
            // above it.
            var sizes = new[] { 719, 720, 1079, 1080, 2047, 2048, 3999, 4000 };
            Assert.Equal(new[] { "_720", "720_1080", "720_1080", "1080_2k", "1080_2k", "2k_4k", "2k_4k", "4k_" },
                sizes.Select(BehaviorData.GetResolutionString));
        }
    }
}
