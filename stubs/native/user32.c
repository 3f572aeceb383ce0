/*
 * Stand-in for the user32 calls that LayeredForm makes, which Mono on Linux lacks. The window
 * system here (X11 through Mono) has no layered windows: UpdateLayeredWindow composes nothing and
 * reports failure, so the form paints its bitmap itself. GetDC hands out a screen DC record for
 * the window (0 = the screen) that ReleaseDC frees.
 */
#include <stdlib.h>

typedef struct { void *hwnd; } ScreenDC;

void *GetDC(void *hwnd)
{
    ScreenDC *dc = malloc(sizeof(ScreenDC));
    if (dc) dc->hwnd = hwnd;
    return dc;
}

int ReleaseDC(void *hwnd, void *hdc)
{
    ScreenDC *dc = hdc;
    if (!dc || dc->hwnd != hwnd) return 0;
    free(dc);
    return 1;
}

int UpdateLayeredWindow(void *hwnd, void *hdcDst, void *pptDst, void *psize, void *hdcSrc,
                        void *pptSrc, int crKey, void *pblend, int dwFlags)
{
    return 0;
}
