/*
 * Stand-in for the gdi32 memory-DC calls that LayeredForm makes, which Mono on Linux lacks (its
 * own config sends gdi32 to libgdiplus, which has none of them). A memory DC is a record of the
 * object selected into it. Under Mono, Bitmap.GetHbitmap gives a libgdiplus image rather than a
 * GDI bitmap, so DeleteObject disposes it there.
 */
#include <dlfcn.h>
#include <stdlib.h>

typedef struct { void *selected; } MemDC;

void *CreateCompatibleDC(void *hdc)
{
    return calloc(1, sizeof(MemDC));
}

void *SelectObject(void *hdc, void *obj)
{
    MemDC *dc = hdc;
    if (!dc) return NULL;
    void *old = dc->selected;
    dc->selected = obj;
    return old;
}

int DeleteObject(void *obj)
{
    static int (*dispose)(void *);
    if (!dispose) {
        void *lib = dlopen("libgdiplus.so.0", RTLD_LAZY | RTLD_NOLOAD);
        if (lib) dispose = (int (*)(void *))dlsym(lib, "GdipDisposeImage");
    }
    return obj && dispose && dispose(obj) == 0;
}

int DeleteDC(void *hdc)
{
    if (!hdc) return 0;
    free(hdc);
    return 1;
}
