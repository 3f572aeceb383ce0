/*
 * Stand-in for the two kernel32 private-profile functions that Ini calls, which Mono on Linux
 * lacks: GetPrivateProfileStringW and WritePrivateProfileStringW over a UTF-8 INI file.
 * Strings arrive as UTF-16 (CharSet.Unicode). Section and key names match without letter case.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

typedef uint16_t wchar16;

static char *to_utf8(const wchar16 *w)
{
    if (!w) return NULL;
    size_t n = 0;
    while (w[n]) n++;
    char *s = malloc(n * 4 + 1), *p = s;
    for (size_t i = 0; i < n; i++) {
        uint32_t c = w[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n) c = 0x10000 + ((c - 0xD800) << 10) + (w[++i] - 0xDC00);
        if (c < 0x80) *p++ = c;
        else if (c < 0x800) { *p++ = 0xC0 | c >> 6; *p++ = 0x80 | (c & 63); }
        else if (c < 0x10000) { *p++ = 0xE0 | c >> 12; *p++ = 0x80 | (c >> 6 & 63); *p++ = 0x80 | (c & 63); }
        else { *p++ = 0xF0 | c >> 18; *p++ = 0x80 | (c >> 12 & 63); *p++ = 0x80 | (c >> 6 & 63); *p++ = 0x80 | (c & 63); }
    }
    *p = 0;
    return s;
}

/* Writes UTF-8 text as UTF-16 into out (size units with the terminator); returns units written. */
static int to_utf16(const char *s, wchar16 *out, int size)
{
    int n = 0;
    const unsigned char *p = (const unsigned char *)s;
    while (*p && n < size - 1) {
        uint32_t c = *p++;
        if (c >= 0xF0) { c = (c & 7) << 18; c |= (*p++ & 63) << 12; c |= (*p++ & 63) << 6; c |= *p++ & 63; }
        else if (c >= 0xE0) { c = (c & 15) << 12; c |= (*p++ & 63) << 6; c |= *p++ & 63; }
        else if (c >= 0xC0) { c = (c & 31) << 6; c |= *p++ & 63; }
        if (c >= 0x10000) {
            if (n + 2 > size - 1) break;
            c -= 0x10000;
            out[n++] = 0xD800 + (c >> 10);
            out[n++] = 0xDC00 + (c & 0x3FF);
        } else out[n++] = c;
    }
    if (size > 0) out[n] = 0;
    return n;
}

static char *read_file(const char *path)
{
    FILE *f = fopen(path, "rb");
    if (!f) return NULL;
    fseek(f, 0, SEEK_END);
    long len = ftell(f);
    fseek(f, 0, SEEK_SET);
    char *buf = malloc(len + 1);
    len = fread(buf, 1, len, f);
    buf[len] = 0;
    fclose(f);
    return buf;
}

static char *trim(char *s)
{
    while (*s == ' ' || *s == '\t') s++;
    char *e = s + strlen(s);
    while (e > s && (e[-1] == ' ' || e[-1] == '\t' || e[-1] == '\r')) *--e = 0;
    return s;
}

/*
 * Finds key in section. Returns the value (malloc'd) or NULL, and tells where the
 * section's last line ends (*sec_end, -1 if no section) and where the key line starts and ends.
 */
static char *find_value(const char *text, const char *section, const char *key, long *sec_end, long *line_start, long *line_end)
{
    long off = 0, len = strlen(text);
    int in_sec = 0;
    *sec_end = -1; *line_start = -1;
    while (off < len) {
        const char *nl = strchr(text + off, '\n');
        long end = nl ? nl - text + 1 : len;
        char *line = strndup(text + off, end - off);
        if (nl) line[end - off - 1] = 0;
        char *t = trim(line);
        if (*t == '[') {
            char *close = strchr(t, ']');
            if (close) *close = 0;
            in_sec = strcasecmp(trim(t + 1), section) == 0;
            if (in_sec) *sec_end = end;
        } else if (in_sec) {
            char *eq = strchr(t, '=');
            if (*t && *t != ';') *sec_end = end;
            if (eq) {
                *eq = 0;
                if (strcasecmp(trim(t), key) == 0) {
                    char *v = strdup(trim(eq + 1));
                    *line_start = off; *line_end = end;
                    free(line);
                    return v;
                }
            }
        }
        free(line);
        off = end;
    }
    return NULL;
}

int GetPrivateProfileStringW(const wchar16 *app, const wchar16 *key, const wchar16 *def, wchar16 *ret, int size, const wchar16 *file)
{
    char *path = to_utf8(file), *section = to_utf8(app), *name = to_utf8(key), *d = to_utf8(def);
    char *text = path ? read_file(path) : NULL;
    char *value = NULL;
    long sec_end, line_start, line_end;
    if (text && section && name) value = find_value(text, section, name, &sec_end, &line_start, &line_end);
    int n = to_utf16(value ? value : (d ? d : ""), ret, size);
    free(path); free(section); free(name); free(d); free(text); free(value);
    return n;
}

int WritePrivateProfileStringW(const wchar16 *app, const wchar16 *key, const wchar16 *val, const wchar16 *file)
{
    if (!app || !key || !val || !file) return 0;
    char *path = to_utf8(file), *section = to_utf8(app), *name = to_utf8(key), *value = to_utf8(val);
    char *text = read_file(path);
    if (!text) text = strdup("");
    long sec_end, line_start, line_end;
    char *old = find_value(text, section, name, &sec_end, &line_start, &line_end);
    FILE *f = fopen(path, "wb");
    int ok = f != NULL;
    if (f) {
        long len = strlen(text);
        if (old) {
            fwrite(text, 1, line_start, f);
            fprintf(f, "%s=%s\n", name, value);
            fwrite(text + line_end, 1, len - line_end, f);
        } else if (sec_end >= 0) {
            fwrite(text, 1, sec_end, f);
            if (sec_end > 0 && text[sec_end - 1] != '\n') fputc('\n', f);
            fprintf(f, "%s=%s\n", name, value);
            fwrite(text + sec_end, 1, len - sec_end, f);
        } else {
            fwrite(text, 1, len, f);
            if (len > 0 && text[len - 1] != '\n') fputc('\n', f);
            fprintf(f, "[%s]\n%s=%s\n", section, name, value);
        }
        fclose(f);
    }
    free(old); free(text); free(path); free(section); free(name); free(value);
    return ok;
}

int GetPrivateProfileString(const wchar16 *app, const wchar16 *key, const wchar16 *def, wchar16 *ret, int size, const wchar16 *file)
{
    return GetPrivateProfileStringW(app, key, def, ret, size, file);
}

int WritePrivateProfileString(const wchar16 *app, const wchar16 *key, const wchar16 *val, const wchar16 *file)
{
    return WritePrivateProfileStringW(app, key, val, file);
}
