/* Stand-in for the imaging SDK's FormDirector worker (Drarivan.FormDirector3.Common.*.ssm, a
 * Windows engine that Drarivan.FormDirector3.Net P/Invokes; it is not in the tree and not
 * served). Mono reaches it through the dllmap in Drarivan.FormDirector3.Net.dll.config. Only the
 * entry points that OCR of a page calls are here: the workspace with its reference count (the
 * template image and form set share FormDirector's handle), evaluation mode (recorded; nothing
 * grants a licence), and a template image's round trip. The image "compressed" for the wrapper is
 * kept as width, height, resolutions and packed 1-bpp rows (bit set = ink). */
#include "Worker.h"

typedef struct
{
    int references, evalMode;
} Workspace;

static int liveWorkspaces;

typedef struct
{
    int32_t width, height;
    float xres, yres;
} Header;

/* BitmapInfo of the wrapper (Drarivan.FormDirector3.Net src/BitmapInfo.cs) */
typedef struct
{
    int bpp, planes, stride;
    float xres, yres;
    int width, height, zeroColor;
    unsigned char *buf;
    int nColors;
} BitmapInfo;

EXPORT int WorkerInitialize(Workspace **worker, const wchar16 *componentName, const wchar16 *debugLines, void *designRun, void *user)
{
    if (worker == NULL)
        return 1;
    *worker = calloc(1, sizeof(Workspace));
    __atomic_add_fetch(&liveWorkspaces, 1, __ATOMIC_SEQ_CST);
    return 0;
}

EXPORT int WorkerAddReference(Workspace *worker)
{
    return worker == NULL ? -1 : __atomic_add_fetch(&worker->references, 1, __ATOMIC_SEQ_CST);
}

/* Gives the references left; at 0 the wrapper destroys the workspace. */
EXPORT int WorkerDeleteReference(Workspace *worker)
{
    return worker == NULL ? -1 : __atomic_sub_fetch(&worker->references, 1, __ATOMIC_SEQ_CST);
}

EXPORT int WorkerSetEvalMode(Workspace *worker, int mode)
{
    if (worker == NULL)
        return 1;
    worker->evalMode = mode;
    return 0;
}

EXPORT int WorkerDestroy(Workspace *worker)
{
    if (worker == NULL)
        return 1;
    free(worker);
    __atomic_sub_fetch(&liveWorkspaces, 1, __ATOMIC_SEQ_CST);
    return 0;
}

EXPORT int WorkerCanDestroy(void)
{
    return __atomic_load_n(&liveWorkspaces, __ATOMIC_SEQ_CST) == 0;
}

EXPORT int WorkerImportFromImage(Workspace *worker, unsigned char **data, int *length, int *width, int *height,
                                 float *xres, float *yres, BitmapInfo *info, const void *palette)
{
    if (worker == NULL || info == NULL || info->buf == NULL)
        return 1;
    if (info->bpp != 1 || info->width <= 0 || info->height <= 0)
        return 1;
    Header header = { info->width, info->height, info->xres, info->yres };
    int rowBytes = (info->width + 7) / 8;
    *length = (int)sizeof header + rowBytes * info->height;
    *data = calloc(*length, 1);
    memcpy(*data, &header, sizeof header);
    unsigned char *ink = InkFromPacked(info->buf, info->width, info->height, info->stride, info->zeroColor == 0);
    unsigned char *rows = *data + sizeof header;
    for (int y = 0; y < info->height; y++)
        for (int x = 0; x < info->width; x++)
            if (ink[(long)y * info->width + x])
                rows[(long)y * rowBytes + (x >> 3)] |= (unsigned char)(0x80 >> (x & 7));
    free(ink);
    *width = header.width;
    *height = header.height;
    *xres = header.xres;
    *yres = header.yres;
    return 0;
}

EXPORT void WorkerDeleteNativeMemory(Workspace *worker, void *memory)
{
    free(memory);
}

EXPORT int WorkerExportToHbitmap(Workspace *worker, const unsigned char *data, int length, void **hbitmap)
{
    Header header;
    if (worker == NULL || data == NULL || length < (int)sizeof header)
        return 1;
    memcpy(&header, data, sizeof header);
    int rowBytes = (header.width + 7) / 8;
    if (header.width <= 0 || header.height <= 0 || length < (int)sizeof header + rowBytes * header.height)
        return 1;
    Page page = { header.width, header.height, header.xres, header.yres, 4, NULL };
    page.ink = InkFromPacked(data + sizeof header, header.width, header.height, rowBytes, 0);
    *hbitmap = BitmapFromPage(&page);
    free(page.ink);
    return *hbitmap == NULL;
}
