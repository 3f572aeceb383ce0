/*
 * Stand-in for the native media library (WXMedia) that the program calls: its log file.
 * Strings arrive as UTF-16 (CharSet.Unicode).
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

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
    if (!logf) logf = fopen(path, "a");
    wx_log("WXMedia started, log %s", path);
    free(path);
}

void WXDeviceDeinitMirror(void)
{
    wx_log("%s", "WXMedia stopped");
    if (logf) fclose(logf);
    logf = NULL;
}
