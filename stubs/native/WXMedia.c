/*
 * Stand-in for the native media library (WXMedia) that the program calls through WXMediaLib,
 * WXMediaInfoLib and WXPlayLib. It hands the work on to Debian's ffprobe and ffmpeg:
 * - the log file (WXDeviceInitMirror), which also takes ffmpeg's errors;
 * - media info: frame size as displayed, duration, stream counts (ffprobe);
 * - pictures: one frame written to an image file (ffmpeg);
 * - the player: a thread reads 32-bit BGRA frames (stride width * 4, big videos scaled down for
 *   the preview) from `ffmpeg -f rawvideo` and hands them to the video callback at playing pace;
 *   event 36 tells the end of the media. There is no sound device: volume is only kept, speed
 *   sets the pace;
 * - the converter: ffmpeg's overlay filter lays a picture over every frame, keeping the sound.
 * Strings arrive as UTF-16 (CharSet.Unicode). Every call with a zero handle returns without harm.
 */
#define _GNU_SOURCE
#include <errno.h>
#include <fcntl.h>
#include <pthread.h>
#include <signal.h>
#include <spawn.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <sys/wait.h>
#include <time.h>
#include <unistd.h>

extern char **environ;

enum { OPEN = 1, PLAY, PAUSE, STOP };   /* player states, as VideoPlayer reads them */
enum { EVENT_END = 36, PREVIEW_EDGE = 960 };

typedef void (*video_cb)(uint8_t *buf, int width, int height);
typedef void (*event_cb)(void *ctx, const uint16_t *id, unsigned event, const uint16_t *msg);
typedef int (*progress_cb)(int64_t ms);

static FILE *logf;

/* UTF-16 path to UTF-8, with backslashes as slashes. */
static char *path_utf8(const uint16_t *w)
{
    size_t n = 0;
    while (w && w[n]) n++;
    char *s = malloc(n * 3 + 1), *p = s;
    for (size_t i = 0; i < n; i++) {
        uint32_t c = w[i] == '\\' ? '/' : w[i];
        if (c < 0x80) *p++ = c;
        else if (c < 0x800) { *p++ = 0xC0 | c >> 6; *p++ = 0x80 | (c & 63); }
        else { *p++ = 0xE0 | c >> 12; *p++ = 0x80 | (c >> 6 & 63); *p++ = 0x80 | (c & 63); }
    }
    *p = 0;
    return s;
}

void wx_log(const char *fmt, const char *arg)
{
    if (!logf) return;
    fprintf(logf, fmt, arg);
    fputc('\n', logf);
    fflush(logf);
}

void WXDeviceInitMirror(const uint16_t *logFile)
{
    char *path = path_utf8(logFile);
    char *slash = strrchr(path, '/');
    if (slash) { *slash = 0; mkdir(path, 0755); *slash = '/'; }
    if (!logf) logf = fopen(path, "ae");
    wx_log("WXMedia started, log %s", path);
    free(path);
}

void WXDeviceDeinitMirror(void)
{
    wx_log("%s", "WXMedia stopped");
    if (logf) fclose(logf);
    logf = NULL;
}

/* Starts argv[0] with no input, its output into a pipe (*out) or nowhere, its errors into the
 * log; gives the process id, or -1. */
static pid_t run(char **argv, int *out)
{
    int fds[2];
    pid_t pid;
    posix_spawn_file_actions_t fa;
    if (out && pipe2(fds, O_CLOEXEC)) return -1;
    posix_spawn_file_actions_init(&fa);
    posix_spawn_file_actions_addopen(&fa, 0, "/dev/null", O_RDONLY, 0);
    if (out) posix_spawn_file_actions_adddup2(&fa, fds[1], 1);
    else posix_spawn_file_actions_addopen(&fa, 1, "/dev/null", O_WRONLY, 0);
    if (logf) posix_spawn_file_actions_adddup2(&fa, fileno(logf), 2);
    else posix_spawn_file_actions_addopen(&fa, 2, "/dev/null", O_WRONLY, 0);
    if (posix_spawnp(&pid, argv[0], &fa, NULL, argv, environ)) pid = -1;
    posix_spawn_file_actions_destroy(&fa);
    if (out) {
        close(fds[1]);
        *out = fds[0];
        if (pid < 0) { close(fds[0]); *out = -1; }
    }
    return pid;
}

/* Waits for a process; its exit code, or -1. */
static int finish(pid_t pid)
{
    int st;
    if (pid <= 0) return -1;
    while (waitpid(pid, &st, 0) < 0) if (errno != EINTR) return -1;
    return WIFEXITED(st) ? WEXITSTATUS(st) : -1;
}

static int64_t now_ms(void)
{
    struct timespec t;
    clock_gettime(CLOCK_MONOTONIC, &t);
    return t.tv_sec * 1000LL + t.tv_nsec / 1000000;
}

/* ---- media info ---- */

typedef struct {
    char *file;
    int width, height, videos, audios;   /* size of the first video stream, as displayed */
    int64_t duration;                    /* ms */
    double fps;
} media_t;

/* Reads the file's streams with ffprobe: 0, 1 when it can't be read, 2 when it has no video. */
static int probe(media_t *m, const uint16_t *file)
{
    char *argv[] = { "ffprobe", "-v", "error", "-show_entries",
        "stream=codec_type,width,height,r_frame_rate:stream_tags=rotate:stream_side_data=rotation:format=duration",
        "-of", "default=nw=1", NULL, NULL };
    char line[256];
    int fd, a, b, video = 0, rotate = 0;
    double d;
    memset(m, 0, sizeof *m);
    argv[7] = m->file = path_utf8(file);
    pid_t pid = run(argv, &fd);
    if (pid < 0) return 1;
    FILE *f = fdopen(fd, "r");
    while (fgets(line, sizeof line, f) || (ferror(f) && errno == EINTR && (clearerr(f), 1))) {
        if (sscanf(line, "duration=%lf", &d) == 1) m->duration = (int64_t)(d * 1000 + 0.5);
        else if (!strncmp(line, "codec_type=", 11)) {
            video = !strcmp(line + 11, "video\n") && !m->videos++;
            m->audios += !strcmp(line + 11, "audio\n");
        } else if (!video) continue;
        else if (sscanf(line, "width=%d", &a) == 1) m->width = a;
        else if (sscanf(line, "height=%d", &a) == 1) m->height = a;
        else if (sscanf(line, "r_frame_rate=%d/%d", &a, &b) == 2 && a > 0 && b > 0) m->fps = (double)a / b;
        else if (sscanf(line, "rotation=%d", &a) == 1 || sscanf(line, "TAG:rotate=%d", &a) == 1) rotate = a;
    }
    fclose(f);
    if (finish(pid) != 0) return 1;
    if (!m->videos || m->width <= 0 || m->height <= 0) return 2;
    if (abs(rotate) % 180 == 90) { a = m->width; m->width = m->height; m->height = a; }
    if (m->fps <= 0 || m->fps > 30) m->fps = m->fps > 30 ? 30 : 25;
    return 0;
}

/* Writes the frame at ms to an image file (format by its extension): 0, or -1. */
static int picture(const char *src, int64_t ms, const uint16_t *file, int quality)
{
    char ss[32], q[16];
    struct stat st;
    snprintf(ss, sizeof ss, "%.3f", ms / 1000.0);
    snprintf(q, sizeof q, "%d", 2 + (100 - quality) * 29 / 100);
    char *dst = path_utf8(file);
    char *argv[] = { "ffmpeg", "-nostdin", "-v", "error", "-y", "-ss", ss, "-i", (char *)src,
        "-frames:v", "1", "-q:v", q, "-update", "1", dst, NULL };
    unlink(dst);
    int ret = finish(run(argv, NULL)) == 0 && stat(dst, &st) == 0 && st.st_size > 0 ? 0 : -1;
    free(dst);
    return ret;
}

media_t *WXMediaInfoCreate(const uint16_t *file, int *err)
{
    media_t *m = malloc(sizeof *m);
    *err = probe(m, file);
    if (*err == 0) return m;
    wx_log("Not a video: %s", m->file);
    free(m->file);
    free(m);
    return NULL;
}

int WXMediaInfoGetAudioChannelNumber(media_t *m) { return m ? m->audios : 0; }
int WXMediaInfoGetVideoChannelNumber(media_t *m) { return m ? m->videos : 0; }
int WXMediaInfoGetVideoWidth(media_t *m) { return m ? m->width : 0; }
int WXMediaInfoGetVideoHeight(media_t *m) { return m ? m->height : 0; }
int64_t WXMediaInfoGetFileDuration(media_t *m) { return m ? m->duration : 0; }
int WXMediaInfoGetPicture(media_t *m, const uint16_t *file) { return m ? picture(m->file, 0, file, 100) : -1; }

void WXMediaInfoDestroy(media_t *m)
{
    if (!m) return;
    free(m->file);
    free(m);
}

/* ---- the player ---- */

typedef struct {
    media_t m;
    int vw, vh;                   /* size of the frames handed on */
    pthread_mutex_t lock;
    pthread_cond_t cond;
    pthread_t thread;
    int started, quit, seek, state, volume, speed;
    int64_t pos;                  /* ms of the frame shown last, or of the seek */
    pid_t dec;                    /* the decoding ffmpeg */
    void *view;
    video_cb on_video;
    event_cb on_event;
} player_t;

/* Ends the decoder (lock held); kill alone, as Seek does, wakes a reader. */
static void end_decoder(player_t *p, int *fd)
{
    if (p->dec > 0) { kill(p->dec, SIGKILL); finish(p->dec); }
    p->dec = 0;
    if (*fd >= 0) close(*fd);
    *fd = -1;
}

static void start_decoder(player_t *p, int *fd)
{
    char ss[32], vf[64];
    snprintf(ss, sizeof ss, "%.3f", p->pos / 1000.0);
    snprintf(vf, sizeof vf, "fps=%g,scale=%d:%d", p->m.fps, p->vw, p->vh);
    char *argv[] = { "ffmpeg", "-nostdin", "-v", "error", "-ss", ss, "-i", p->m.file, "-an", "-sn",
        "-vf", vf, "-f", "rawvideo", "-pix_fmt", "bgra", "-", NULL };
    p->dec = run(argv, fd);
}

/* Reads a whole frame; 0 at the end of the stream. */
static int read_frame(int fd, uint8_t *buf, size_t size)
{
    for (size_t got = 0; got < size;) {
        ssize_t n = read(fd, buf + got, size - got);
        if (n < 0 && errno == EINTR) continue;
        if (n <= 0) return 0;
        got += n;
    }
    return 1;
}

static void wait_until(player_t *p, int64_t ms)
{
    struct timespec t;
    clock_gettime(CLOCK_MONOTONIC, &t);
    ms -= now_ms();
    t.tv_sec += ms / 1000;
    t.tv_nsec += ms % 1000 * 1000000;
    if (t.tv_nsec >= 1000000000) { t.tv_sec++; t.tv_nsec -= 1000000000; }
    pthread_cond_timedwait(&p->cond, &p->lock, &t);
}

/* Decodes from pos and hands each frame on when its time comes; after a seek the first frame
 * goes at once, also while paused. At the end the state is STOP and event 36 goes out. */
static void *play_loop(void *arg)
{
    player_t *p = arg;
    size_t size = (size_t)p->vw * p->vh * 4;
    uint8_t *buf = malloc(size);
    int fd = -1, show = 0, have = 0;
    int64_t base = 0, n = 0, due = 0;
    pthread_mutex_lock(&p->lock);
    while (!p->quit) {
        if (p->seek) {
            p->seek = 0;
            end_decoder(p, &fd);
            start_decoder(p, &fd);
            base = p->pos, n = 0, show = 1, have = 0, due = now_ms();
        }
        if (!show && p->state != PLAY) {
            if (!have) end_decoder(p, &fd);   /* no decoder idles; playing on starts a new one */
            pthread_cond_wait(&p->cond, &p->lock);
            if (fd < 0 && p->state == PLAY && p->pos < p->m.duration) p->seek = 1;
            due = now_ms();
            continue;
        }
        if (!have) {
            pthread_mutex_unlock(&p->lock);
            have = read_frame(fd, buf, size);
            pthread_mutex_lock(&p->lock);
            if (p->seek || p->quit) continue;
            if (!have) {
                end_decoder(p, &fd);
                show = 0;
                if (p->state != PLAY) continue;
                p->state = STOP;
                p->pos = p->m.duration;
                event_cb cb = p->on_event;
                pthread_mutex_unlock(&p->lock);
                if (cb) cb(NULL, (const uint16_t *)u"WXFfplay", EVENT_END, (const uint16_t *)u"");
                pthread_mutex_lock(&p->lock);
                continue;
            }
        }
        if (!show && now_ms() < due) { wait_until(p, due); continue; }
        p->pos = base + (int64_t)(n++ * 1000 / p->m.fps);
        due = (due < now_ms() - 500 ? now_ms() : due) + (int64_t)(100000 / p->m.fps / p->speed);
        show = have = 0;
        video_cb cb = p->on_video;
        pthread_mutex_unlock(&p->lock);
        if (cb) cb(buf, p->vw, p->vh);
        pthread_mutex_lock(&p->lock);
    }
    end_decoder(p, &fd);
    pthread_mutex_unlock(&p->lock);
    free(buf);
    return NULL;
}

player_t *WXFfplayCreate(const uint16_t *type, const uint16_t *file, int speed, int64_t seekMs)
{
    player_t *p = calloc(1, sizeof *p);
    if (probe(&p->m, file)) {
        wx_log("Can not play: %s", p->m.file);
        free(p->m.file);
        free(p);
        return NULL;
    }
    double scale = (double)PREVIEW_EDGE / (p->m.width > p->m.height ? p->m.width : p->m.height);
    p->vw = scale < 1 ? (int)(p->m.width * scale) : p->m.width;
    p->vh = scale < 1 ? (int)(p->m.height * scale) : p->m.height;
    pthread_mutex_init(&p->lock, NULL);
    pthread_condattr_t ca;
    pthread_condattr_init(&ca);
    pthread_condattr_setclock(&ca, CLOCK_MONOTONIC);
    pthread_cond_init(&p->cond, &ca);
    p->state = OPEN, p->seek = 1, p->pos = seekMs, p->volume = 50, p->speed = speed > 0 ? speed : 100;
    wx_log("Player opened: %s", p->m.file);
    return p;
}

/* Sets a field under the lock and wakes the player thread. */
#define SET(p, stmt) do { if (!p) return; pthread_mutex_lock(&p->lock); stmt; \
    pthread_cond_signal(&p->cond); pthread_mutex_unlock(&p->lock); } while (0)

int WXFfplayGetState(player_t *p) { return p ? p->state : 0; }
int64_t WXFfplayGetCurrTime(player_t *p) { return p ? p->pos : 0; }
int64_t WXFfplayGetTotalTime(player_t *p) { return p ? p->m.duration : 0; }
void WXFfplayPause(player_t *p) { SET(p, if (p->state == PLAY) p->state = PAUSE); }
void WXFfplaySetVolume(player_t *p, int volume) { SET(p, p->volume = volume); }
void WXFfplaySpeed(player_t *p, int speed) { SET(p, if (speed > 0) p->speed = speed); }
void WXFfplaySetView(player_t *p, void *hwnd) { SET(p, p->view = hwnd); }
void WXFfplaySetVideoCB(player_t *p, video_cb cb) { SET(p, p->on_video = cb); }
void WXFfplaySetEventCb(player_t *p, event_cb cb) { SET(p, p->on_event = cb); }

void WXFfplaySeek(player_t *p, int64_t ms)
{
    SET(p, p->pos = ms < 0 ? 0 : ms > p->m.duration ? p->m.duration : ms; p->seek = 1;
        if (p->dec > 0) kill(p->dec, SIGKILL));
}

/* Shows the current frame again. */
void WXFfplayRefresh(player_t *p) { if (p && p->state != PLAY) WXFfplaySeek(p, p->pos); }

/* Stopping goes back to the first frame. */
void WXFfplayStop(player_t *p) { SET(p, p->state = STOP); WXFfplaySeek(p, 0); }

uint8_t WXFfplayStart(player_t *p)
{
    if (!p) return 0;
    pthread_mutex_lock(&p->lock);
    if (!p->started) p->started = !pthread_create(&p->thread, NULL, play_loop, p);
    int started = p->started;
    if (started) p->state = PLAY;
    pthread_cond_signal(&p->cond);
    pthread_mutex_unlock(&p->lock);
    return started;
}

void WXFfplayResume(player_t *p) { WXFfplayStart(p); }

int WXFfplayShotPicture(player_t *p, const uint16_t *file, int quality)
{
    return p ? picture(p->m.file, p->pos, file, quality) : -1;
}

void WXFfplayDestroy(player_t *p)
{
    SET(p, p->quit = 1; if (p->dec > 0) kill(p->dec, SIGKILL));
    if (p->started) pthread_join(p->thread, NULL);
    pthread_cond_destroy(&p->cond);
    pthread_mutex_destroy(&p->lock);
    free(p->m.file);
    free(p);
}

/* ---- the converter ---- */

/* Lays picture (scaled to the frame size) over every frame of src from startMs to endMs and
 * writes dst (H.264, AAC). progress gets the ms converted so far; a nonzero answer stops.
 * 0 done, 1 stopped, 2 src is no video, 3 ffmpeg failed. dst is removed unless done. */
int WXFfmpegOverlay(const uint16_t *src, const uint16_t *picture, const uint16_t *dst,
                    int64_t startMs, int64_t endMs, progress_cb progress)
{
    media_t m;
    char ss[32], t[32], vf[96], line[256];
    int fd, stopped = 0, ret = 2;
    char *pic = path_utf8(picture), *out = path_utf8(dst);
    if (probe(&m, src) == 0) {
        snprintf(ss, sizeof ss, "%.3f", startMs / 1000.0);
        snprintf(t, sizeof t, "%.3f", (endMs - startMs) / 1000.0);
        snprintf(vf, sizeof vf, "[1:v]scale=%d:%d[m];[0:v][m]overlay=0:0,format=yuv420p[v]", m.width, m.height);
        char *argv[] = { "ffmpeg", "-nostdin", "-v", "error", "-y", "-ss", ss, "-t", t, "-i", m.file,
            "-i", pic, "-filter_complex", vf, "-map", "[v]", "-map", "0:a?", "-c:v", "libx264",
            "-preset", "veryfast", "-c:a", "aac", "-progress", "pipe:1", "-nostats", out, NULL };
        wx_log("Converting %s", m.file);
        pid_t pid = run(argv, &fd);
        FILE *f = pid > 0 ? fdopen(fd, "r") : NULL;
        while (f && (fgets(line, sizeof line, f) || (ferror(f) && errno == EINTR && (clearerr(f), 1)))) {
            if (!stopped && !strncmp(line, "out_time_us=", 12) && progress && progress(atoll(line + 12) / 1000))
                stopped = !kill(pid, SIGTERM);
        }
        if (f) fclose(f);
        ret = finish(pid) == 0 && !stopped ? 0 : stopped ? 1 : 3;
    }
    wx_log(ret == 0 ? "Converted to %s" : "Not converted: %s", out);
    if (ret) unlink(out);
    free(m.file);
    free(pic);
    free(out);
    return ret;
}
