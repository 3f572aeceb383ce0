/*
 * Stand-in for the native watermark removal library (LibDelogo) that DelogoLib calls: its two
 * functions on 32-bit BGRA pictures (stride width * 4). The marked pixels are filled from their
 * surroundings, ring by ring from the edge of the mark inwards, each with the mean of its filled
 * neighbours; every other pixel stays as it was.
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

static void fill(uint8_t *img, uint8_t *todo, int w, int h)
{
    uint8_t *next = malloc((size_t)w * h);
    int filled = 1;
    while (filled) {
        filled = 0;
        memcpy(next, todo, (size_t)w * h);
        for (int y = 0; y < h; y++)
            for (int x = 0; x < w; x++) {
                size_t i = (size_t)y * w + x;
                if (!todo[i]) continue;
                int sum[4] = {0}, n = 0;
                for (int dy = -1; dy <= 1; dy++)
                    for (int dx = -1; dx <= 1; dx++) {
                        int nx = x + dx, ny = y + dy;
                        if (nx < 0 || ny < 0 || nx >= w || ny >= h || todo[(size_t)ny * w + nx]) continue;
                        for (int c = 0; c < 4; c++) sum[c] += img[((size_t)ny * w + nx) * 4 + c];
                        n++;
                    }
                if (!n) continue;
                for (int c = 0; c < 4; c++) img[i * 4 + c] = (sum[c] + n / 2) / n;
                next[i] = 0;
                filled++;
            }
        memcpy(todo, next, (size_t)w * h);
    }
    free(next);
}

int WXDelogosRGBA(uint8_t *dst, const uint8_t *src, int width, int height, const int32_t (*rects)[4], int nb_rects)
{
    uint8_t *todo = calloc((size_t)width * height, 1);
    if (dst != src) memcpy(dst, src, (size_t)width * height * 4);
    for (int r = 0; r < nb_rects; r++)
        for (int y = rects[r][1] < 0 ? 0 : rects[r][1]; y < rects[r][1] + rects[r][3] && y < height; y++)
            for (int x = rects[r][0] < 0 ? 0 : rects[r][0]; x < rects[r][0] + rects[r][2] && x < width; x++)
                todo[(size_t)y * width + x] = 1;
    fill(dst, todo, width, height);
    free(todo);
    return 0;
}

int WXDelogosRGBAMask(uint8_t *dst, const uint8_t *src, const uint8_t *mask, int mask_stride, int width, int height)
{
    uint8_t *todo = malloc((size_t)width * height);
    if (dst != src) memcpy(dst, src, (size_t)width * height * 4);
    for (int y = 0; y < height; y++)
        for (int x = 0; x < width; x++)
            todo[(size_t)y * width + x] = mask[(size_t)y * mask_stride + x] != 0;
    fill(dst, todo, width, height);
    free(todo);
    return 0;
}
