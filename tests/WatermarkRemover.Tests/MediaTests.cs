/*
 * Runs the WXFFMPEG wrappers VideoInfo, VideoPlayer and VideoConverter on short clips generated by
 * the ffmpeg command line. xUnit builds a new instance for each test, so each test gets a fresh
 * temporary folder from the constructor, and Dispose deletes it with everything written there.
 * Clips are made on demand with MakeVideo or MakeTextFile. Background work is awaited either by
 * polling (WaitFor) or by the converter's first state change (Run). Times are in milliseconds, and
 * checks on them allow about ±50 ms for a 2-second clip.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;
using Zenvitor.WatermarkRemover.WXFFMPEG;

namespace Zenvitor.WatermarkRemover.Tests
{
    /// <summary>The media library: VideoInfo, VideoPlayer and VideoConverter on videos made by ffmpeg.</summary>
    public class MediaTests : IDisposable
    {
        /// <summary>
        /// The GUID gives each test instance its own folder, so outputs such as out.mp4 from
        /// different tests never meet.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "media-tests-" + Guid.NewGuid().ToString("N"));

        public MediaTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            // The recursive delete removes the clips, frames and conversion outputs together.
            Directory.Delete(dir, true);
        }

        private static void Ffmpeg(string args)
        {
            // "-nostdin" keeps ffmpeg from reading the test's standard input, "-y" overwrites
            // existing files, and "-v error" prints only errors.
            using (var p = Process.Start(new ProcessStartInfo("ffmpeg", "-nostdin -v error -y " + args) { UseShellExecute = false }))
            {
                p.WaitForExit();
                // A failed ffmpeg run fails the test here, before a missing file can cause a more
                // confusing error later.
                Assert.Equal(0, p.ExitCode);
            }
        }

        /// <summary>A 320x240 video of the given lavfi source with a sine tone.</summary>
        private string MakeVideo(string source = "testsrc", int seconds = 2)
        {
            // The name comes from the source and length, e.g. "testsrc2.mp4", so identical
            // requests reuse one path and "-y" overwrites it.
            string file = Path.Combine(dir, source + seconds + ".mp4");
            // The two lavfi inputs are a 320x240 picture at 25 fps and a sine tone, both lasting
            // the given seconds. "-shortest" ends the file with the shorter stream; 2 seconds
            // gives 50 frames.
            Ffmpeg(string.Format("-f lavfi -i {0}=size=320x240:rate=25:duration={1} -f lavfi -i sine=duration={1} -c:v libx264 -pix_fmt yuv420p -c:a aac -shortest \"{2}\"", source, seconds, file));
            return file;
        }

        private string MakeTextFile()
        {
            // The file has a video extension but text content, so only reading it shows it is not
            // a video.
            string file = Path.Combine(dir, "notvideo.mp4");
            File.WriteAllText(file, "not a video");
            return file;
        }

        /// <summary>
        /// Returns quietly when the time runs out; the caller's own asserts then report what did
        /// not happen.
        /// </summary>
        private static void WaitFor(Func<bool> done, int ms = 15000)
        {
            var sw = Stopwatch.StartNew();
            while (!done() && sw.ElapsedMilliseconds < ms) Thread.Sleep(50);
        }

        [Fact]
        public void VideoInfoGivesSizeDurationAndFirstFrame_AndNothingForANonVideo()
        {
            using (var info = new VideoInfo(MakeVideo()))
            {
                // The size and duration are read only after Initialize.
                info.Initialize();
                Assert.Equal(320, info.VideoImageWidth);
                Assert.Equal(240, info.VideoImageHeight);
                // Duration is in milliseconds: the 2-second clip must measure 1950 to 2050.
                Assert.InRange(info.Duration, 1950, 2050);
                string first = info.GetFirstImage();
                using (var image = ImageHelper.ReadFromFile(first))
                {
                    Assert.Equal(new Size(320, 240), image.Size);
                }
                // GetFirstImage leaves a file behind, so the test deletes it.
                FileDirectoryHelper.TryDelFile(first);
            }

            using (var info = new VideoInfo(MakeTextFile()))
            {
                // Initialize on a non-video does not throw; it leaves width 0 and no first frame.
                info.Initialize();
                Assert.Equal(0, info.VideoImageWidth);
                Assert.Null(info.GetFirstImage());
            }
        }

        [Fact]
        public void VideoPlayerPlaysToTheEndWithFramesAndTicks()
        {
            int frames = 0;
            var ticks = new List<long>();
            var states = new List<VideoPlayer.PlayState>();
            using (var player = new VideoPlayer(MakeVideo()))
            {
                // Callbacks may come from the player's own threads. The frame count therefore uses
                // Interlocked, and the lists are locked wherever they are touched.
                player.OnVideoData += (buf, w, h) =>
                {
                    Assert.Equal(320, w);
                    Assert.Equal(240, h);
                    Interlocked.Increment(ref frames);
                };
                player.PlayTick += (cur, total) => { lock (ticks) ticks.Add(cur); };
                player.PlayStateChanged += s => { lock (states) states.Add(s); };
                player.Start();
                // Waits for a Playing state followed by Stopped as the latest one. Stopped alone
                // would also match a player that never started.
                WaitFor(() => { lock (states) return states.Contains(VideoPlayer.PlayState.Playing) && states.Last() == VideoPlayer.PlayState.Stopped; });

                Assert.Equal(VideoPlayer.PlayState.Stopped, player.CurPlayState);
                Assert.InRange(player.TotalDuration, 1950, 2050);
                // 2 seconds at 25 fps makes 50 frames; 40 to 60 allows for frames dropped or
                // repeated at the edges.
                Assert.InRange(frames, 40, 60);
                // At least one tick must fall in the second half of playback, so ticks keep coming
                // until near the end.
                lock (ticks) Assert.Contains(ticks, t => t >= 800 && t < 2050);
            }
        }

        [Fact]
        public void AMissingFileGivesNoPlayerAndNoCrash()
        {
            using (var player = new VideoPlayer(Path.Combine(dir, "missing.mp4")))
            {
                // With a missing file, each call below must do nothing and not throw.
                player.Start();
                Thread.Sleep(300);
                player.Pause();
                player.SeekTo(500);
                player.UpdatePlayTime();
                Assert.False(player.TakeCurrentScreenshot(Path.Combine(dir, "shot.png")));
                Assert.Equal(0, player.TotalDuration);
                Assert.Equal(VideoPlayer.PlayState.Stopped, player.CurPlayState);
            }
        }

        /// <summary>
        /// Each converter writes the whole 320x240 frame from 0 ms to endTime ms into out.mp4 in
        /// the test folder, with the given marks.
        /// </summary>
        private VideoConverter Converter(string src, long endTime, params Marker[] markers)
        {
            return new VideoConverter
            {
                SrcFile = src,
                DstFile = Path.Combine(dir, "out.mp4"),
                StartTime = 0,
                EndTime = endTime,
                VideoWidth = 320,
                VideoHeight = 240,
                AddMarkData = new AddMarkData { Markers = markers }
            };
        }

        private static VideoConverter.ConvertState Run(VideoConverter converter)
        {
            var done = new ManualResetEventSlim();
            // Subscribing before StartConvert ensures a fast state change is not missed.
            converter.ConvertStateChanged += c => done.Set();
            converter.StartConvert();
            // StartConvert returns while the work is still running; the state reads Coverting
            // until it changes.
            Assert.Equal(VideoConverter.ConvertState.Coverting, converter.State);
            // Only the first state change after the start is awaited, and the state then read is
            // taken as the outcome.
            Assert.True(done.Wait(30000));
            return converter.State;
        }

        [Fact]
        public void ConversionBurnsTheMarksWhereExportPutsThem()
        {
            // Position and size are fractions of the frame: the text box starts at its centre and
            // spans 40% by 30% of it.
            var text = new TextMarker { Content = "AB", TextColor = Color.White, TextSize = 40, TextTargetSize = new Size(320, 240), Left = 0.5f, Top = 0.5f, Width = 0.4f, Height = 0.3f };
            var red = new Bitmap(40, 40);
            using (var g = Graphics.FromImage(red)) g.Clear(Color.Red);
            // A 40x40 red square placed at 10% in, a quarter of the frame wide and high, turned 30
            // degrees.
            var image = new ImageMarker { Image = red, Left = 0.1f, Top = 0.1f, Width = 0.25f, Height = 0.25f, RotateDegree = 30 };
            // The "color" source gives a solid black clip, so any bright pixel in the output comes
            // from the marks. Only the first 1500 ms are converted.
            var converter = Converter(MakeVideo("color"), 1500, text, image);
            long lastTick = 0, tickDuration = 0;
            converter.ConvertTick += (c, cur, duration) => { lastTick = cur; tickDuration = duration; };

            Assert.Equal(VideoConverter.ConvertState.Completed, Run(converter));
            // The ticks report the converted span, EndTime minus StartTime: 1500 - 0 = 1500.
            Assert.Equal(1500, tickDuration);
            Assert.InRange(lastTick, 1, 1600);
            using (var info = new VideoInfo(converter.DstFile))
            {
                info.Initialize();
                Assert.InRange(info.Duration, 1400, 1600);
            }

            string framePng = Path.Combine(dir, "frame.png");
            // Takes the output frame at 0.5 s to compare with the expected marks.
            Ffmpeg(string.Format("-ss 0.5 -i \"{0}\" -frames:v 1 \"{1}\"", converter.DstFile, framePng));
            // The same marks are drawn by Export onto a transparent bitmap of the frame size; this
            // gives the picture the conversion should have burned in.
            using (var marks = new Bitmap(320, 240, PixelFormat.Format32bppArgb))
            using (var frame = new Bitmap(framePng))
            {
                using (var g = Graphics.FromImage(marks))
                {
                    text.Export(g, marks.Size);
                    image.Export(g, marks.Size);
                }
                int opaque = 0, matching = 0, clear = 0, black = 0;
                for (int y = 0; y < 240; y++)
                {
                    for (int x = 0; x < 320; x++)
                    {
                        Color m = marks.GetPixel(x, y), f = frame.GetPixel(x, y);
                        // Sum of the per-channel gaps. For example, mark red (255, 0, 0) against
                        // frame (240, 10, 12) gives 15 + 10 + 12 = 37, which counts as a match
                        // under 120.
                        int diff = Math.Abs(m.R - f.R) + Math.Abs(m.G - f.G) + Math.Abs(m.B - f.B);
                        // Only fully opaque mark pixels are compared, and only fully clear ones
                        // are checked for black. Half-transparent edge pixels are skipped because
                        // encoding blurs them.
                        if (m.A == 255) { opaque++; if (diff < 120) matching++; }
                        if (m.A == 0) { clear++; if (f.R + f.G + f.B < 60) black++; }
                    }
                }
                // Over 1500 opaque pixels proves both marks were drawn at all. The 90% and 98%
                // limits leave room for compression error.
                Assert.True(opaque > 1500, "marks drawn: " + opaque);
                Assert.True(matching > opaque * 0.9, matching + " of " + opaque + " mark pixels in the frame");
                Assert.True(black > clear * 0.98, black + " of " + clear + " other pixels stay black");
            }
        }

        [Fact]
        public void ANonVideoSourceErrorsAndAStopStops()
        {
            var text = new TextMarker { Content = "AB", TextTargetSize = new Size(320, 240), Left = 0.1f, Top = 0.1f, Width = 0.5f, Height = 0.3f };

            // The text file fails to open as a video, so the conversion must end Errored with a
            // message and leave no output file.
            var bad = Converter(MakeTextFile(), 1000, text);
            Assert.Equal(VideoConverter.ConvertState.Errored, Run(bad));
            Assert.NotEmpty(bad.LastError);
            Assert.False(File.Exists(bad.DstFile));

            // A 10-second clip makes sure the conversion is still running when the first tick asks
            // it to stop.
            var stopped = Converter(MakeVideo(seconds: 10), 10000, text);
            stopped.ConvertTick += (c, cur, duration) => c.StopConvert();
            Assert.Equal(VideoConverter.ConvertState.Stopped, Run(stopped));
            // A stopped conversion leaves no partial output behind.
            Assert.False(File.Exists(stopped.DstFile));
        }
    }
}
