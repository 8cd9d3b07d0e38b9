/* Shared by the stand-ins of the imaging SDK's native workers (FormFix5.c, FormDirector3.c,
 * SmartZone5.c, Win32.c): the Windows engine they replace is not in the tree and is not served.
 * Pages are kept as one byte per pixel (1 = ink). Under Mono an HBITMAP is a libgdiplus GpBitmap,
 * so bitmaps handed back are made with libgdiplus' flat API. */
#ifndef DRARIVAN_WORKER_H
#define DRARIVAN_WORKER_H

#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define EXPORT __attribute__((visibility("default")))

typedef uint16_t wchar16; /* the wrappers' UTF-16 strings */

typedef struct
{
    int width, height;
    float xres, yres;
    int unit;             /* GraphicsUnit */
    unsigned char *ink;   /* width * height, 1 = ink */
} Page;

/* Reads a packed 1-bpp bitmap; zeroIsInk says which bit value is black. */
static inline unsigned char *InkFromPacked(const unsigned char *bits, int width, int height, int stride, int zeroIsInk)
{
    unsigned char *ink = malloc((size_t)width * height + 1);
    for (int y = 0; y < height; y++)
    {
        const unsigned char *row = bits + (long)y * stride;
        for (int x = 0; x < width; x++)
        {
            int bit = (row[x >> 3] >> (7 - (x & 7))) & 1;
            ink[(long)y * width + x] = zeroIsInk ? !bit : bit;
        }
    }
    return ink;
}

/* GDI+ flat API of libgdiplus (the library Mono's System.Drawing runs on). */
extern int GdipCreateBitmapFromScan0(int width, int height, int stride, int format, unsigned char *scan0, void **bitmap);
extern int GdipCloneImage(void *image, void **clone);
extern int GdipDisposeImage(void *image);
extern int GdipBitmapSetResolution(void *bitmap, float xdpi, float ydpi);
#define PixelFormat1bppIndexed 0x00030101

/* A 1-bpp GpBitmap of the page (default palette: 0 black, 1 white), owned by the caller. */
static inline void *BitmapFromPage(const Page *page)
{
    int stride = ((page->width + 31) / 32) * 4;
    unsigned char *bits = calloc((size_t)stride * page->height + 1, 1);
    for (int y = 0; y < page->height; y++)
        for (int x = 0; x < page->width; x++)
            if (!page->ink[(long)y * page->width + x])
                bits[(long)y * stride + (x >> 3)] |= (unsigned char)(0x80 >> (x & 7));
    void *shared = NULL, *owned = NULL;
    if (GdipCreateBitmapFromScan0(page->width, page->height, stride, PixelFormat1bppIndexed, bits, &shared) == 0)
    {
        GdipCloneImage(shared, &owned);
        GdipDisposeImage(shared);
    }
    free(bits);
    if (owned != NULL && page->xres > 0 && page->yres > 0)
        GdipBitmapSetResolution(owned, page->xres, page->yres);
    return owned;
}

static inline size_t Length16(const wchar16 *s)
{
    size_t n = 0;
    while (s != NULL && s[n] != 0)
        n++;
    return n;
}

/* An ASCII text as a new UTF-16 string. */
static inline wchar16 *Widen(const char *s)
{
    size_t n = strlen(s);
    wchar16 *w = malloc((n + 1) * sizeof(wchar16));
    for (size_t i = 0; i <= n; i++)
        w[i] = (unsigned char)s[i];
    return w;
}

/* The value of key in a "key=value;..." UTF-16 stream, or fallback. */
static inline int StreamValue(const wchar16 *stream, const char *key, int fallback)
{
    size_t n = Length16(stream), k = strlen(key);
    for (size_t i = 0; i + k < n; i++)
    {
        if ((i == 0 || stream[i - 1] == ';') && stream[i + k] == '=')
        {
            size_t j = 0;
            while (j < k && stream[i + j] == (unsigned char)key[j])
                j++;
            if (j == k)
            {
                char number[32];
                size_t m = 0;
                for (size_t p = i + k + 1; p < n && stream[p] != ';' && m < sizeof number - 1; p++)
                    number[m++] = (char)stream[p];
                number[m] = 0;
                return atoi(number);
            }
        }
    }
    return fallback;
}

#endif
