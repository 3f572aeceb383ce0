/*
 * Plays one media file through a native player handle, which is created on the first Start inside
 * a background task and then driven for playback, seek, speed, volume and screenshots. A
 * one-second timer polls the native state and time, maps the state codes onto PlayState and raises
 * PlayTick. Both the native end-of-media event and the timer's stop branch pause the player and
 * rewind it to zero. Frames go to PlayerWindow if it was set before creation, and otherwise to
 * OnVideoData. Dispose detaches the callbacks and destroys the handle.
 */
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Threading.Tasks;

namespace Zenvitor.WatermarkRemover.WXFFMPEG
{
    internal class VideoPlayer : IDisposable
    {
        public static readonly string LogFile = Path.Combine(AppConfig.UserAppDataPath, @"log\Zenvitor.WXPlayer.log");

        /// <summary>
        /// Codes returned by WXFfplayGetState. CheckPlayState maps Play, Pause and Stop to
        /// PlayState, and maps Open and any unknown code to Stopped.
        /// </summary>
        private const int PlayerStateOpen = 1;
        private const int PlayerStatePlay = 2;
        private const int PlayerStatePause = 3;
        private const int PlayerStateStop = 4;
        /// <summary>
        /// Event id compared in OnEventWCallback. Receiving it pauses the player and rewinds it
        /// instead of destroying it.
        /// </summary>
        private const uint PlayMediaEndEvent = 36u;

        /// <summary>
        /// 正在播放文件的路径
        /// </summary>
        public string FilePath { get; private set; }

        /// <summary>
        /// Serializes FreeResource so that Dispose and the finalizer destroy the handle at most
        /// once.
        /// </summary>
        private readonly object freeMutex = new object();
        /// <summary>
        /// 播放速度
        /// </summary>
        public AVSpeed Speed { get; private set; } = AVSpeed.Normal;
        /// <summary>
        /// Set by ChangeSpeed and cleared by the next timer tick, which uses it to decide whether
        /// to discard that tick's time reading.
        /// </summary>
        private bool changedSpeed = false;

        /// <summary>
        /// Read once in Create. It bounds SeekTo and filters which time readings are reported
        /// through PlayTick.
        /// </summary>
        private long totalDuration = 0;
        /// <summary>
        /// 视频总长度
        /// </summary>
        public long TotalDuration => totalDuration;

        private long curPlayTime = 0;
        /// <summary>
        /// 当前播放进度
        /// </summary>
        public long CurPlayTime => curPlayTime;

        /// <summary>
        /// Clamped to 0..100 by SetVolume and reapplied after every speed change.
        /// </summary>
        private int curVolume = 50;
        /// <summary>
        /// 当前播放音量
        /// </summary>
        public int CurVolume => curVolume;
        /// <summary>
        /// 视频播放时实时的数据回调函数
        /// </summary>
        public event VideoDataCallbck OnVideoData = (i, j, k) => { };
        /// <summary>
        /// 视频的播放时间回调
        /// </summary>
        public event WXFfmpegOnVideoDataTime OnVideoDataTime = (i, j, k, l) => { };

        /// <summary>
        /// 播放进度改变事件
        /// 播放器是毫秒为单位返回的进度，所以该事件为每秒触发一次
        /// </summary>
        public event Action<long, long> PlayTick = (c, e) => { };

        /// <summary>
        /// 播放状态改变的事件
        /// <para/>
        /// 播放器主动改变播放状态的时候
        ///
        /// </summary>
        public event Action<VideoPlayer.PlayState> PlayStateChanged = state => { };

        /// <summary>
        /// 播放时长改变的事件
        /// </summary>
        public event Action DurationChanged = () => { };

        private VideoPlayer.PlayState curPlayState = VideoPlayer.PlayState.Stopped;
        /// <summary>
        /// 当前的播放状态
        /// </summary>
        public VideoPlayer.PlayState CurPlayState
        {
            get => curPlayState;

            private set
            {
                // Events fire only on an actual change, on whichever thread sets the state.
                // Entering Stopped also reports progress 0 so listeners reset their position.
                if (curPlayState != value)
                {
                    curPlayState = value;

                    PlayStateChanged(curPlayState);
                    if (curPlayState == PlayState.Stopped)
                    {
                        PlayTick(0, totalDuration);
                    }
                }
            }
        }

        /// <summary>
        /// 开始播放之后就暂停
        /// <para/>
        /// 所以如果已经播放开始了之后就不会再改变开始(播放)或暂停了
        /// </summary>
        public bool PauseOnStart { get; set; }

        private log4net.ILog log = log4net.LogManager.GetLogger(typeof(VideoPlayer));
        /// <summary>
        /// IntPtr.Zero means not created yet, creation failed, or already freed. Most public
        /// methods check this before calling native code.
        /// </summary>
        private IntPtr playID = IntPtr.Zero;
        private System.Timers.Timer playTimer;
        /// <summary>
        /// Held in fields so the delegates passed to native code stay reachable for the player's
        /// lifetime.
        /// </summary>
        private VideoDataCallbck videoDataCallback;
        private WXFfmpegOnEvent eventWCallback;
        /// <summary>
        /// Guards curPlayTime between UpdatePlayTime and the timer tick.
        /// </summary>
        private readonly object playTimeMutex = new object();

        /// <summary>
        /// 播放器的执行windows的handle
        /// </summary>
        public IntPtr PlayerWindow { get; set; }
        /// <summary>
        ///    是否支持播放倍速, 在初始化之后才能完成, 所以外部如果需要这个属性判断的话,
        ///    最好添加检测初始化完成的state判断
        /// </summary>
        public bool SupportChangeSpeed { get; private set; }

        /// <summary>
        /// 更改速度的过程中的锁, 避免速度改变了, 但进度没变, 导致进度条显示有问题
        /// </summary>
        private bool updatingProgress = false;

        /// <summary>
        /// Filled in Create from media info. They stay 0 if the media info handle cannot be
        /// created.
        /// </summary>
        private int videoChannels = 0;
        private int audioChannels = 0;


        public VideoPlayer(string filePath)
        {
            this.FilePath = filePath;
            this.videoDataCallback = new VideoDataCallbck(OnVideoDataCallback);
            this.eventWCallback = new WXFfmpegOnEvent(OnEventWCallback);
            // Decided from the file extension alone, before any native player exists.
            this.SupportChangeSpeed = CheckSupportChangeSpeed(filePath);
            // The timer is not started here. Start, after a successful native start, and Resume
            // start it.
            this.playTimer = new System.Timers.Timer { Interval = 1000 };
            this.playTimer.Elapsed += OnPlayTimerElapsed;
        }

        /// <summary>
        /// 初始化并不创建播放器
        /// <para/>
        /// 目的在于:
        /// <para/>
        /// 如果需要提前获取播放速度, 那么就会创建播放器
        /// <para/>
        /// 如果真到需要播放了, 再次创建就会出现2次对象的情况
        /// <para/>
        /// 故做了这样具有迷惑性的方法
        /// </summary>
        public void Initialize()
        {
        }

        /// <summary>
        /// 开始播放
        /// </summary>
        /// <param name="needResume">是否需要指定已经继续播放了</param>
        public void Start(bool needResume = false)
        {
            // A playing handle is left alone and a paused or stopped one is resumed. Any other
            // state goes through creation and a fresh start.
            int state = WXPlayLib.WXFfplayGetState(playID);

            if (state == PlayerStatePlay)
            {
                return;
            }

            if (state == PlayerStatePause || state == PlayerStateStop)
            {
                this.Resume();
            }
            else
            {
                // Creation and start run on a thread-pool task, so Start returns before playback
                // begins. If Create fails, playID stays zero and nothing starts.
                Task.Factory.StartNew(() =>
                {
                    if (playID == IntPtr.Zero)
                    {
                        Create();
                    }

                    if (playID != IntPtr.Zero && WXPlayLib.WXFfplayStart(playID))
                    {
                        log.InfoFormat("Play started: {0}.", FilePath);

                        playTimer.Start();

                        // The timer is already running here, so its next tick sees the native
                        // Pause state and reports Paused.
                        if (PauseOnStart)
                        {
                            WXPlayLib.WXFfplayPause(playID);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// 暂停播放
        /// </summary>
        public void Pause()
        {
            WXPlayLib.WXFfplayPause(playID);
        }

        /// <summary>
        /// 继续播放
        /// </summary>
        public void Resume()
        {
            WXPlayLib.WXFfplayResume(playID);
            // Restarts polling that Stop, FakeStop, the end event or the timer's stop branch may
            // have halted.
            playTimer.Start();
        }

        public void Refresh()
        {
            WXPlayLib.WXFfplayRefresh(playID);
        }

        /// <summary>
        /// 停止播放
        /// </summary>
        /// <returns></returns>
        public void Stop()
        {
            // Does nothing without a handle. The timer stops first, then the player rewinds. The
            // native stop runs on a task, and Stopped is set only after that task returns.
            if (playID != IntPtr.Zero)
            {
                playTimer?.Stop();
                WXPlayLib.WXFfplaySeek(playID, 0);
                Task.Factory.StartNew(() =>
                {
                    WXPlayLib.WXFfplayStop(playID);
                    CurPlayState = VideoPlayer.PlayState.Stopped;
                });
            }
        }

        /// <summary>
        /// 快速反馈stop命令并伪停止
        /// <para/>
        /// 适用于实时的操作命令需要保证界面响应速度的情况下使用
        /// </summary>
        public void FakeStop()
        {
            // Pauses instead of stopping, so the handle stays usable. Setting Stopped and then
            // Paused raises both transitions: listeners see Stopped and progress 0, and the final
            // state is Paused. Because the native state is Pause, a later Start takes the Resume
            // path.
            playTimer.Stop();
            WXPlayLib.WXFfplayPause(playID);
            WXPlayLib.WXFfplaySeek(playID, 0);
            CurPlayState = VideoPlayer.PlayState.Stopped;
            CurPlayState = VideoPlayer.PlayState.Paused;
        }

        /// <summary>
        /// 可用的速度:
        /// 0.5
        /// 1
        /// 1.25
        /// 1.5
        /// </summary>
        /// <param name="newSpeed"></param>
        public void ChangeSpeed(AVSpeed newSpeed)
        {
            // Nothing happens when the file type is unsupported, the speed is unchanged, or no
            // handle exists yet. In the last case Speed keeps its old value, and Create uses that
            // value.
            if (SupportChangeSpeed && newSpeed != Speed)
            {
                if (playID != IntPtr.Zero)
                {
                    WXPlayLib.WXFfplaySetVolume(playID, 0);
                    Speed = newSpeed;
                    WXPlayLib.WXFfplaySpeed(playID, (int)newSpeed);
                    // Restores curVolume, so a level set through SetVolume survives the speed
                    // change.
                    WXPlayLib.WXFfplaySetVolume(playID, curVolume);

                    // Tells the next timer tick to check its reading against the last stored time.
                    changedSpeed = true;
                }
            }
        }

        /// <summary>
        /// 不是获取当前的播放进度，
        /// <para/>
        /// 如果你用这个获取当前的播放进度，那么就始终获取不到准确的进度
        /// </summary>
        /// <param name="milliseconds"></param>
        public void SeekTo(long milliseconds)
        {
            // curPlayTime changes only on timer ticks and UpdatePlayTime, so a request equal to
            // the last polled time is dropped.
            if (curPlayTime == milliseconds)
            {
                return;
            }

            // Clamps the request to [1, totalDuration - 1]. With totalDuration 60000, a request of
            // 0 becomes 1, 70000 becomes 59999, and 30000 passes unchanged.
            long seekTime =
                milliseconds < 1 ? 1 : milliseconds > totalDuration - 1 ? totalDuration - 1 : milliseconds;

            if (playID != IntPtr.Zero)
            {
                WXPlayLib.WXFfplaySeek(playID, seekTime);
            }
        }

        /// <summary>
        /// 音量
        /// </summary>
        /// <param name="volume">0~100</param>
        public void SetVolume(int volume)
        {
            if (playID != IntPtr.Zero)
            {
                // Examples: -5 becomes 0 and 150 becomes 100. Without a handle the value is not
                // stored at all.
                this.curVolume = volume < 0 ? 0 : volume > 100 ? 100 : volume;
                WXPlayLib.WXFfplaySetVolume(playID, this.curVolume);
            }
        }

        /// <summary>
        /// 手动更新时间， 需要该播放器不在播放状态的情况下使用
        /// </summary>
        public void UpdatePlayTime()
        {
            lock (playTimeMutex)
            {
                // Reads the native time directly, outside the timer, using the same range filter
                // before reporting.
                curPlayTime = WXPlayLib.WXFfplayGetCurrTime(playID);
                // A negative reading, or one beyond totalDuration, is stored but not reported.
                if (curPlayTime >= 0 && curPlayTime <= totalDuration)
                {
                    PlayTick(curPlayTime, totalDuration);
                }
            }
        }

        public bool TakeCurrentScreenshot(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return false;
            }

            try
            {
                WXPlayLib.WXFfplayShotPicture(playID, filePath,100);
                // Success is judged by the file existing afterwards, not by a result from the
                // native call.
                return File.Exists(filePath);
            }
            catch (Exception ex)
            {
                log.ErrorFormat("Error while taking screenshot , {0}, {1}.", filePath, ex.Message);
            }
            return false;
        }

        #region -- private --

        /// <summary>
        /// Returns true at once if a handle exists, and false if the file is missing or native
        /// creation fails. On success it wires output and events, then reads the duration and
        /// channel counts.
        /// </summary>
        private bool Create()
        {
            if (playID != IntPtr.Zero)
            {
                return true;
            }

            if (!File.Exists(FilePath))
            {
                log.WarnFormat("File not exist: {0}.", FilePath);
                return false;
            }

            try
            {
                playID = IntPtr.Zero;

                if (playID == IntPtr.Zero)
                {
                    // The current Speed is passed in, so a speed recorded by ChangeSpeed is kept
                    // when this is called again after a reset.
                    playID = WXPlayLib.WXFfplayCreate("", FilePath, Speed, 0);
                }

                if (playID == IntPtr.Zero)
                {
                    log.ErrorFormat("Can not create video play: {0}.", FilePath);
                    return false;
                }

                // PlayerWindow is read only here, so it must be set before the first Start to take
                // effect.
                if (PlayerWindow != IntPtr.Zero)
                {
                    // 如果设置了PlayerWindow， 那么只能通过玩家Window播放
                    WXPlayLib.WXFfplaySetView(playID, PlayerWindow);
                }
                else
                {
                    // 没设置PlayerWindow， 自己管理绘制到指定位置
                    WXPlayLib.WXFfplaySetVideoCB(playID, videoDataCallback);
                }

                WXPlayLib.WXFfplaySetEventCb(playID, eventWCallback);

                //播放总时长
                totalDuration = WXPlayLib.WXFfplayGetTotalTime(playID);

                // Raised on the task thread that runs Create, after totalDuration has been
                // updated.
                DurationChanged();

                IntPtr mediaInfo = IntPtr.Zero;
                try
                {
                    int retCode = 0;
                    // The media info handle is separate from the player handle. It is destroyed in
                    // finally, and any error leaves the channel counts at their previous values.
                    mediaInfo = WXMediaInfoLib.WXMediaInfoCreate(FilePath, ref retCode);
                    if (mediaInfo!=IntPtr.Zero)
                    {
                        audioChannels = WXMediaInfoLib.WXMediaInfoGetAudioChannelNumber(mediaInfo);
                        videoChannels = WXMediaInfoLib.WXMediaInfoGetVideoChannelNumber(mediaInfo);
                    }
                }
                catch
                {

                }
                finally
                {
                    if (mediaInfo != IntPtr.Zero)
                    {
                        WXMediaInfoLib.WXMediaInfoDestroy(mediaInfo);
                    }
                }
            }
            catch (Exception ex)
            {
                log.ErrorFormat("Error while create play, {0}, {1}.", FilePath, ex.Message);
                // Any exception during setup leaves playID zero, so later calls treat the player
                // as not created.
                playID = IntPtr.Zero;
            }
            return playID != IntPtr.Zero;
        }

        /// <summary>
        /// 视频数据回调
        /// </summary>
        /// <param name="ptrbuf"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        private void OnVideoDataCallback(IntPtr ptrbuf, int width, int height)
        {
            // Runs on the native caller's thread and forwards the frame pointer and size
            // unchanged.
            OnVideoData(ptrbuf, width, height);
        }

        /// <summary>
        /// 访问「WXFfmpeg_OnEvent:ctx:0,uid:0,id:video_play_336,event:36,msg:」
        /// <para/>
        /// 到了视频的时长的时候，该方法会调用
        /// <para/>
        /// 停止播放，重设播放进度为0
        /// </summary>
        /// <param name="ptrCtx"></param>
        /// <param name="wszID"></param>
        /// <param name="iEvent"></param>
        /// <param name="wszMsg"></param>
        private void OnEventWCallback(IntPtr ptrCtx, string wszID, uint iEvent, string wszMsg)
        {
            // The timer stops before the state changes, so no tick overwrites the Stopped report.
            // Pause and rewind are used instead of a native stop, so a later Start sees Pause and
            // resumes.
            if (iEvent == PlayMediaEndEvent)
            {
                playTimer.Stop();
                CurPlayState = VideoPlayer.PlayState.Stopped;
                WXPlayLib.WXFfplayPause(playID);
                WXPlayLib.WXFfplaySeek(playID, 0);
            }
        }

        /// <summary>
        /// 计时器回调的会很频繁
        /// 
        /// </summary>
        private void OnPlayTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // System.Timers.Timer can fire overlapping ticks on pool threads. This flag skips a
            // tick while another is still running.
            if (playID == IntPtr.Zero || updatingProgress)
            {
                return;
            }
            updatingProgress = true;

            try
            {
                // Also updates CurPlayState, which may raise PlayStateChanged from the timer
                // thread.
                int state = CheckPlayState();
                // A native Stop state is turned into pause plus rewind, and polling halts until
                // Resume or Start.
                if (state == PlayerStateStop)
                {
                    WXPlayLib.WXFfplayPause(playID);
                    WXPlayLib.WXFfplaySeek(playID, 0);
                    playTimer.Stop();
                    return;
                }

                long currentTime = WXPlayLib.WXFfplayGetCurrTime(playID);

                if (changedSpeed)
                {
                    changedSpeed = false;
                    // The first reading after a speed change is discarded if it differs from the
                    // last stored time by more than 3 ms. For example, last 10000 and read 11000
                    // means the value is not stored, and the flag is already cleared for the next
                    // tick.
                    if (Math.Abs(currentTime - this.curPlayTime) > 3)
                    {
                        return;
                    }
                }

                lock (playTimeMutex)
                {
                    curPlayTime = currentTime;
                    if (curPlayTime >= 0 && curPlayTime <= totalDuration)
                    {
                        PlayTick(curPlayTime, totalDuration);
                    }
                }
            }
            finally
            {
                updatingProgress = false;
            }
        }

        /// <summary>
        /// Returns the raw native code so callers can act on it after CurPlayState has been
        /// updated.
        /// </summary>
        private int CheckPlayState()
        {
            int state = WXPlayLib.WXFfplayGetState(playID);
            switch (state)
            {
                case PlayerStatePlay:
                    CurPlayState = VideoPlayer.PlayState.Playing;
                    break;

                case PlayerStatePause:
                    CurPlayState = VideoPlayer.PlayState.Paused;
                    break;

                case PlayerStateStop:
                    CurPlayState = VideoPlayer.PlayState.Stopped;
                    break;

                case PlayerStateOpen:
                default:
                    CurPlayState = VideoPlayer.PlayState.Stopped;
                    break;
            }
            return state;
        }

        /// <summary>
        /// 置空
        /// , 避免播放器销毁前还在继续, 导致native层的缓存一直增大
        /// </summary>
        private void FreeResource()
        {
            lock (freeMutex)
            {
                if (playID != IntPtr.Zero)
                {                  
                    // The view and event callback are detached before the native destroy call.
                    WXPlayLib.WXFfplaySetView(playID, IntPtr.Zero);
                    WXPlayLib.WXFfplaySetEventCb(playID, null);
                    WXPlayLib.WXFfplayDestroy(playID);
                    playID = IntPtr.Zero;
                }
            }
        }

        /// <summary>
        /// 检测文件是否支持播放时变速
        /// </summary>
        /// <returns></returns>
        private bool CheckSupportChangeSpeed(string filePath)
        {
            // The extension is compared case-insensitively: "a.WMV" gives ".wmv" and false,
            // "a.mp4" gives true, and a path with no extension gives false.
            string fileType = Path.GetExtension(filePath).ToLower();
            return !string.IsNullOrEmpty(fileType) && fileType != ".wmv" &&
                   fileType != ".asf" && fileType != ".wav" && fileType != ".wma";
        }

        #endregion -- private --

        #region --dispose--

        /// <summary>
        /// The finalizer frees only the native handle, because managed objects such as the timer
        /// may already be finalized.
        /// </summary>
        ~VideoPlayer()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private bool disposed;

        protected virtual void Dispose(bool disposing)
        {
            // The disposed flag makes repeated Dispose calls no-ops.
            if (disposed) { return; }

            //free native resources
            FreeResource();
            if (disposing)
            {

                //free managed resources

                playTimer?.Dispose();
                // Cleared so the null-conditional calls on playTimer see null after disposal.
                playTimer = null;

            }
            disposed = true;
        }
        #endregion --dispose--

        /// <summary>
        /// 前后台对应播放状态
        /// </summary>
        public enum PlayState
        {
            /// <summary>
            /// 关闭播放器 对象
            /// </summary>
            Stopped,
            /// <summary>
            /// 播放中
            /// </summary>
            Playing,
            /// <summary>
            /// 暂停
            /// </summary>
            Paused,
        }
    }
}
