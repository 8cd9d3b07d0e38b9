/* Stand-in for the imaging SDK's SmartZone workers (Drarivan.SmartZoneOCR5.Common.*.ssm for Drarivan.SmartZoneOCR.Net,
 * and, compiled with -DSMARTZONE_ICR, Drarivan.SmartZoneICR5.Common.*.ssm for Drarivan.SmartZoneICR.Net): Windows
 * engines that are not in the tree and not served. Mono reaches them through the dllmaps in
 * Drarivan.SmartZoneOCR.Net.dll.config and Drarivan.SmartZoneICR.Net.dll.config. Only the entry
 * points that reading a zone calls are here. The settings are kept as given (evaluation mode is
 * recorded; nothing grants a licence); the zone's 1-bpp bitmap is read by Tesseract (libtesseract's
 * C API, English data), limited to the zone's character set, and its text lines, characters and
 * confidences are given back one by one. Handwriting (ICR) is read the same way. */
#include <tesseract/capi.h>
#include "Worker.h"

#ifdef SMARTZONE_ICR
#define ERROR_BASE 20000
#else
#define ERROR_BASE 8000
#endif
enum { NullArgument = ERROR_BASE + 1, OutOfRange = ERROR_BASE + 2, NoImage = ERROR_BASE + 13, Internal = ERROR_BASE + 14, BadArea = ERROR_BASE + 15 };

typedef struct
{
    wchar16 *text;
    int confidence;
} Character;

typedef struct
{
    Character *characters;
    int count;
} TextLine;

typedef struct
{
    int evalMode, left, top, width, height, language, fieldType, minimumConfidence;
    int minimumLineHeight, multipleLines, splitMerged, splitOverlapping, detectSpaces;
    char *characterSet; /* UTF-8 */
    TextLine *lines;
    int lineCount, line, character;
} SmartZone;

typedef struct
{
    SmartZone *smartZone;
} Workspace;

EXPORT int WorkerInitialize(Workspace **workspace, const wchar16 *name, int options, void *callback, void *data)
{
    if (workspace == NULL)
        return NullArgument;
    *workspace = calloc(1, sizeof(Workspace));
    return 0;
}

EXPORT int WorkerInitialize2(Workspace *workspace, void **result)
{
    if (workspace == NULL || result == NULL)
        return NullArgument;
    *result = workspace;
    return 0;
}

EXPORT int WorkerInitializeSmartZone(Workspace *workspace, SmartZone **smartZone)
{
    if (workspace == NULL || smartZone == NULL)
        return NullArgument;
    *smartZone = workspace->smartZone = calloc(1, sizeof(SmartZone));
    return 0;
}

static void ClearResults(SmartZone *zone)
{
    for (int l = 0; l < zone->lineCount; l++)
    {
        for (int c = 0; c < zone->lines[l].count; c++)
            free(zone->lines[l].characters[c].text);
        free(zone->lines[l].characters);
    }
    free(zone->lines);
    zone->lines = NULL;
    zone->lineCount = zone->line = zone->character = 0;
}

EXPORT int WorkerDestroySmartZone(SmartZone *zone)
{
    if (zone == NULL)
        return NullArgument;
    ClearResults(zone);
    free(zone->characterSet);
    free(zone);
    return 0;
}

EXPORT int WorkerDestroyWorkspace(Workspace *workspace)
{
    if (workspace == NULL)
        return NullArgument;
    free(workspace);
    return 0;
}

#define SETTER(name, field) \
    EXPORT int Worker##name(SmartZone *zone, int value) \
    { if (zone == NULL) return NullArgument; zone->field = value; return 0; }
SETTER(SetEvalMode, evalMode)
SETTER(SetCharacterSetLanguage, language)
SETTER(SetFieldType, fieldType)
SETTER(SetMinimumCharacterConfidence, minimumConfidence)
SETTER(SetSegmentationMinimumTextLineHeight, minimumLineHeight)
SETTER(SetSegmentationMultipleTextLines, multipleLines)
SETTER(SetSegmentationSplitMergedChars, splitMerged)
SETTER(SetSegmentationSplitOverlappingChars, splitOverlapping)
SETTER(SetSegmentationDetectSpaces, detectSpaces)

EXPORT int WorkerSetArea(SmartZone *zone, int left, int top, int width, int height)
{
    if (zone == NULL)
        return NullArgument;
    if (left < 0 || top < 0 || width < 0 || height < 0)
        return BadArea;
    zone->left = left; zone->top = top; zone->width = width; zone->height = height;
    return 0;
}

/* UTF-16 to UTF-8 (characters of the basic plane, as the character sets are). */
static char *Narrow(const wchar16 *s)
{
    size_t n = Length16(s), m = 0;
    char *u = malloc(n * 3 + 1);
    for (size_t i = 0; i < n; i++)
    {
        unsigned c = s[i];
        if (c < 0x80)
            u[m++] = (char)c;
        else if (c < 0x800)
        {
            u[m++] = (char)(0xC0 | c >> 6);
            u[m++] = (char)(0x80 | (c & 0x3F));
        }
        else
        {
            u[m++] = (char)(0xE0 | c >> 12);
            u[m++] = (char)(0x80 | ((c >> 6) & 0x3F));
            u[m++] = (char)(0x80 | (c & 0x3F));
        }
    }
    u[m] = 0;
    return u;
}

/* UTF-8 to a new UTF-16 string (basic plane). */
static wchar16 *Wide(const char *u)
{
    size_t n = strlen(u), m = 0;
    wchar16 *s = malloc((n + 1) * sizeof(wchar16));
    for (size_t i = 0; i < n;)
    {
        unsigned char c = (unsigned char)u[i];
        if (c < 0x80) { s[m++] = c; i += 1; }
        else if ((c & 0xE0) == 0xC0 && i + 1 < n) { s[m++] = (wchar16)((c & 0x1F) << 6 | (u[i + 1] & 0x3F)); i += 2; }
        else if ((c & 0xF0) == 0xE0 && i + 2 < n) { s[m++] = (wchar16)((c & 0x0F) << 12 | (u[i + 1] & 0x3F) << 6 | (u[i + 2] & 0x3F)); i += 3; }
        else { s[m++] = 0xFFFD; i += (c & 0xF8) == 0xF0 ? 4 : 1; }
    }
    s[m] = 0;
    return s;
}

EXPORT int WorkerSetCharacterSetString(SmartZone *zone, const wchar16 *characters)
{
    if (zone == NULL || characters == NULL)
        return NullArgument;
    free(zone->characterSet);
    zone->characterSet = Narrow(characters);
    return 0;
}

static void AddCharacter(TextLine *line, const char *text, int confidence)
{
    line->characters = realloc(line->characters, sizeof(Character) * (line->count + 1));
    line->characters[line->count].text = Wide(text);
    line->characters[line->count].confidence = confidence;
    line->count++;
}

/* Reads the zone (the set area, or the whole bitmap) with Tesseract. Bits are packed rows, bit 0
 * black as in a GDI 1-bpp bitmap; the zone is handed over as 8-bit grey with a white margin. */
static int Analyze(SmartZone *zone, int width, int height, int stride, int resolution, const unsigned char *bits)
{
    if (zone == NULL)
        return NullArgument;
    if (bits == NULL || width <= 0 || height <= 0)
        return NoImage;
    int left = zone->left, top = zone->top, w = zone->width, h = zone->height;
    if (w == 0 || h == 0)
        left = 0, top = 0, w = width, h = height;
    if (left + w > width || top + h > height)
        return BadArea;
    const int margin = 10;
    int gw = w + 2 * margin, gh = h + 2 * margin;
    unsigned char *grey = malloc((size_t)gw * gh);
    memset(grey, 255, (size_t)gw * gh);
    for (int y = 0; y < h; y++)
        for (int x = 0; x < w; x++)
        {
            int px = left + x, py = top + y;
            if (!((bits[(long)py * stride + (px >> 3)] >> (7 - (px & 7))) & 1))
                grey[(long)(y + margin) * gw + x + margin] = 0;
        }

    ClearResults(zone);
    TessBaseAPI *api = TessBaseAPICreate();
    if (TessBaseAPIInit3(api, NULL, "eng") != 0)
    {
        TessBaseAPIDelete(api);
        free(grey);
        return Internal;
    }
    TessBaseAPISetPageSegMode(api, zone->multipleLines ? PSM_SINGLE_BLOCK : PSM_SINGLE_LINE);
    if (zone->characterSet != NULL && zone->characterSet[0] != 0)
    {
        /* spaces between words are found by segmentation, whatever the character set */
        char *allowed = malloc(strlen(zone->characterSet) + 2);
        strcpy(allowed, zone->characterSet);
        if (zone->detectSpaces && strchr(allowed, ' ') == NULL)
            strcat(allowed, " ");
        TessBaseAPISetVariable(api, "tessedit_char_whitelist", allowed);
        free(allowed);
    }
    TessBaseAPISetImage(api, grey, gw, gh, 1, gw);
    if (resolution > 0)
        TessBaseAPISetSourceResolution(api, resolution);
    int status = TessBaseAPIRecognize(api, NULL) == 0 ? 0 : Internal;
    TessResultIterator *it = status == 0 ? TessBaseAPIGetIterator(api) : NULL;
    if (it != NULL)
    {
        TessPageIterator *page = TessResultIteratorGetPageIterator(it);
        TextLine *line = NULL;
        do
        {
            char *symbol = TessResultIteratorGetUTF8Text(it, RIL_SYMBOL);
            if (symbol == NULL)
                continue;
            int confidence = (int)(TessResultIteratorConfidence(it, RIL_SYMBOL) + 0.5f);
            if (line == NULL || TessPageIteratorIsAtBeginningOf(page, RIL_TEXTLINE))
            {
                zone->lines = realloc(zone->lines, sizeof(TextLine) * (zone->lineCount + 1));
                line = &zone->lines[zone->lineCount++];
                line->characters = NULL;
                line->count = 0;
            }
            else if (zone->detectSpaces && TessPageIteratorIsAtBeginningOf(page, RIL_WORD))
                AddCharacter(line, " ", (int)(TessResultIteratorConfidence(it, RIL_WORD) + 0.5f));
            AddCharacter(line, symbol, confidence);
            TessDeleteText(symbol);
        } while (TessResultIteratorNext(it, RIL_SYMBOL));
        TessResultIteratorDelete(it);
    }
    TessBaseAPIEnd(api);
    TessBaseAPIDelete(api);
    free(grey);
    return status;
}

#ifdef SMARTZONE_ICR
EXPORT int WorkerAnalyzeFieldBitmap1bpp(SmartZone *zone, int stride, int width, int height, int resolution, const unsigned char *bits)
#else
EXPORT int WorkerAnalyzeFieldBitmap1bpp(SmartZone *zone, int width, int height, int stride, int resolution, const unsigned char *bits)
#endif
{
    return Analyze(zone, width, height, stride, resolution, bits);
}

EXPORT int WorkerGetTextBlockNumberTextLines(SmartZone *zone, int *count)
{
    if (zone == NULL || count == NULL)
        return NullArgument;
    *count = zone->lineCount;
    return 0;
}

EXPORT int WorkerSelectTextLine(SmartZone *zone, int index)
{
    if (zone == NULL)
        return NullArgument;
    if (index < 0 || index >= zone->lineCount)
        return OutOfRange;
    zone->line = index;
    zone->character = 0;
    return 0;
}

EXPORT int WorkerGetTextLineNumberCharacters(SmartZone *zone, int *count)
{
    if (zone == NULL || count == NULL)
        return NullArgument;
    *count = zone->lineCount == 0 ? 0 : zone->lines[zone->line].count;
    return 0;
}

EXPORT int WorkerSelectCharacter(SmartZone *zone, int index)
{
    if (zone == NULL)
        return NullArgument;
    if (zone->lineCount == 0 || index < 0 || index >= zone->lines[zone->line].count)
        return OutOfRange;
    zone->character = index;
    return 0;
}

/* Only the first result of a character is kept (index 0). The text stays owned by the zone. */
EXPORT int WorkerGetCharacterText(SmartZone *zone, int result, wchar16 **text)
{
    if (zone == NULL || text == NULL)
        return NullArgument;
    if (zone->lineCount == 0 || result != 0 || zone->character >= zone->lines[zone->line].count)
        return OutOfRange;
    *text = zone->lines[zone->line].characters[zone->character].text;
    return 0;
}

EXPORT int WorkerGetCharacterConfidence(SmartZone *zone, int result, int *confidence)
{
    if (zone == NULL || confidence == NULL)
        return NullArgument;
    if (zone->lineCount == 0 || result != 0 || zone->character >= zone->lines[zone->line].count)
        return OutOfRange;
    *confidence = zone->lines[zone->line].characters[zone->character].confidence;
    return 0;
}
