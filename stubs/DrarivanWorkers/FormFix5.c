/* Stand-in for the imaging SDK's FormFix worker (Drarivan.FormFix5.Common.*.ssm, a Windows engine
 * that Drarivan.FormFix5.Net P/Invokes; it is not in the tree and not served). Mono reaches it
 * through the dllmap in Drarivan.FormFix5.Net.dll.config. Only the entry points that OCR of a page
 * calls are here, with the wrapper's signatures (strings UTF-16, ErrorInfo filled on failure).
 * It does the work plainly: images and settings are kept as given; identification scores each
 * form model against the page by the share of agreeing inked cells on a coarse grid (one cell of
 * tolerance) and gives that share as the 0-100 confidence; registration takes the page as it is;
 * drop-out crops the field's area. Evaluation mode is recorded; nothing grants a licence. */
#include "Worker.h"

typedef struct
{
    int32_t Number;
    wchar16 Message[1024];
} ErrorInfo;

enum { NullArgument = 1, ParmRange = 2, NullImage = 3 };

typedef struct
{
    int runTime, evalMode;
} Workspace;

enum Kind { FormImage, FormModel, DropOutProcessor, IdentificationProcessor, IdentificationResult, RegistrationResult };

typedef struct Satellite
{
    enum Kind kind;
    Page page;                       /* FormImage, FormModel */
    wchar16 *stream;                 /* the last WriteToStream, kept until the next or the end */
    int x, y, width, height;         /* DropOutProcessor area */
    int method, reconstruction, misRegistration;
    int quality, certainty, minimumConfidence, rotated90, rotated180, rotated270, autoAlign;
    void *readChecksum, *readDataItem, *writeDataItem;
    struct Satellite **models;       /* IdentificationProcessor */
    int modelCount;
    int modelIndex, *confidences;    /* IdentificationResult */
    int state;                       /* RegistrationResult: 0 Complete, 2 Failed */
} Satellite;

static int liveObjects;

static int Fail(ErrorInfo *error, int number, const char *message)
{
    if (error != NULL)
    {
        error->Number = number;
        size_t i = 0;
        for (; message[i] != 0 && i < 1023; i++)
            error->Message[i] = (unsigned char)message[i];
        error->Message[i] = 0;
    }
    return 1;
}

static Satellite *New(enum Kind kind)
{
    Satellite *s = calloc(1, sizeof(Satellite));
    s->kind = kind;
    s->page.unit = 4; /* GraphicsUnit.Inch */
    s->modelIndex = -1;
    __atomic_add_fetch(&liveObjects, 1, __ATOMIC_SEQ_CST);
    return s;
}

#define CHECK(p) if ((p) == NULL) return Fail(error, NullArgument, "The object handle is null.")

EXPORT int WorkerInitialize(Workspace **worker, const wchar16 *debugLines, const wchar16 *componentDll, ErrorInfo *error, void *designRun, void *user)
{
    CHECK(worker);
    *worker = calloc(1, sizeof(Workspace));
    __atomic_add_fetch(&liveObjects, 1, __ATOMIC_SEQ_CST);
    return 0;
}

EXPORT int WorkerSetRunTime(Workspace *worker, int mode, ErrorInfo *error)
{
    CHECK(worker);
    worker->runTime = mode;
    return 0;
}

EXPORT int WorkerInitialize2(Workspace *worker, void **id, ErrorInfo *error)
{
    CHECK(worker);
    *id = worker;
    return 0;
}

EXPORT int WorkerGetBuildType(int *type)
{
    *type = 0; /* production, as the wrapper is */
    return 0;
}

EXPORT int WorkerSetEvalMode(Workspace *worker, int mode, ErrorInfo *error)
{
    CHECK(worker);
    worker->evalMode = mode;
    return 0;
}

EXPORT int WorkerDestroy(Workspace *worker, ErrorInfo *error)
{
    CHECK(worker);
    free(worker);
    __atomic_sub_fetch(&liveObjects, 1, __ATOMIC_SEQ_CST);
    return 0;
}

/* 0 once every workspace and object is gone (the wrapper then lets the library go). */
EXPORT int WorkerCanDestroy(void)
{
    return __atomic_load_n(&liveObjects, __ATOMIC_SEQ_CST) == 0 ? 0 : 1;
}

EXPORT int WorkerDestructor(Satellite *s, ErrorInfo *error)
{
    CHECK(s);
    free(s->page.ink);
    free(s->stream);
    free(s->models);
    free(s->confidences);
    free(s);
    __atomic_sub_fetch(&liveObjects, 1, __ATOMIC_SEQ_CST);
    return 0;
}

static int Construct(Workspace *worker, Satellite **object, enum Kind kind, ErrorInfo *error)
{
    CHECK(worker);
    *object = New(kind);
    return 0;
}

/* ---- drop-out ---- */

EXPORT int WorkerDropOutProcessor_Constructor(Workspace *worker, Satellite **object, ErrorInfo *error)
{
    return Construct(worker, object, DropOutProcessor, error);
}

EXPORT int WorkerDropOutProcessor_GetArea(Satellite *s, int *x, int *y, int *width, int *height, ErrorInfo *error)
{
    CHECK(s);
    *x = s->x; *y = s->y; *width = s->width; *height = s->height;
    return 0;
}

EXPORT int WorkerDropOutProcessor_SetArea(Satellite *s, int x, int y, int width, int height, ErrorInfo *error)
{
    CHECK(s);
    s->x = x; s->y = y; s->width = width; s->height = height;
    return 0;
}

EXPORT int WorkerDropOutProcessor_SetDropOutMethod(Satellite *s, int method, ErrorInfo *error)
{
    CHECK(s);
    s->method = method;
    return 0;
}

EXPORT int WorkerDropOutProcessor_SetPerformReconstruction(Satellite *s, int value, ErrorInfo *error)
{
    CHECK(s);
    s->reconstruction = value;
    return 0;
}

EXPORT int WorkerDropOutProcessor_SetAllowableMisRegistration(Satellite *s, int value, ErrorInfo *error)
{
    CHECK(s);
    s->misRegistration = value;
    return 0;
}

static wchar16 *Keep(Satellite *s, const char *text)
{
    free(s->stream);
    s->stream = Widen(text);
    return s->stream;
}

EXPORT int WorkerDropOutProcessor_WriteToStream(Satellite *s, wchar16 **stream, ErrorInfo *error)
{
    CHECK(s);
    char text[128];
    snprintf(text, sizeof text, "DropOutMethod=%d;PerformReconstruction=%d;AllowableMisRegistration=%d",
             s->method, s->reconstruction, s->misRegistration);
    *stream = Keep(s, text);
    return 0;
}

EXPORT int WorkerDropOutProcessor_ReadFromStream(Satellite *s, const wchar16 *stream, ErrorInfo *error)
{
    CHECK(s);
    CHECK(stream);
    s->method = StreamValue(stream, "DropOutMethod", s->method);
    s->reconstruction = StreamValue(stream, "PerformReconstruction", s->reconstruction);
    s->misRegistration = StreamValue(stream, "AllowableMisRegistration", s->misRegistration);
    return 0;
}

/* The field image is the area cut out of the filled page; the confidence is the share of the
 * area that lies on the page. */
EXPORT int WorkerDropOutProcessor_CreateImageOfField(Satellite *s, Satellite *field, int *confidence, Satellite *filled,
                                                     Satellite *registration, Satellite *model, ErrorInfo *error)
{
    CHECK(s); CHECK(field); CHECK(filled);
    if (filled->page.ink == NULL)
        return Fail(error, NullImage, "The filled image holds no image data.");
    if (s->width <= 0 || s->height <= 0)
        return Fail(error, ParmRange, "The drop-out area is empty.");
    Page *from = &filled->page, *to = &field->page;
    free(to->ink);
    *to = *from;
    to->width = s->width;
    to->height = s->height;
    to->ink = calloc((size_t)s->width * s->height, 1);
    long inside = 0;
    for (int y = 0; y < s->height; y++)
        for (int x = 0; x < s->width; x++)
        {
            int px = s->x + x, py = s->y + y;
            if (px >= 0 && py >= 0 && px < from->width && py < from->height)
            {
                to->ink[(long)y * s->width + x] = from->ink[(long)py * from->width + px];
                inside++;
            }
        }
    *confidence = (int)(100 * inside / ((long)s->width * s->height));
    return 0;
}

/* ---- images and models ---- */

EXPORT int WorkerFormImage_Constructor(Workspace *worker, Satellite **object, ErrorInfo *error)
{
    return Construct(worker, object, FormImage, error);
}

EXPORT int WorkerFormImage_FromBitmap(Satellite *s, int width, int height, float xres, float yres, int stride,
                                      const unsigned char *scan0, int zeroIsBlack, ErrorInfo *error)
{
    CHECK(s);
    CHECK(scan0);
    if (width <= 0 || height <= 0)
        return Fail(error, ParmRange, "The bitmap has no pixels.");
    free(s->page.ink);
    s->page.ink = InkFromPacked(scan0, width, height, stride, zeroIsBlack);
    s->page.width = width;
    s->page.height = height;
    s->page.xres = xres;
    s->page.yres = yres;
    return 0;
}

EXPORT int WorkerFormImage_GetIsImagePresent(Satellite *s, int *value, ErrorInfo *error)
{
    CHECK(s);
    *value = s->page.ink != NULL;
    return 0;
}

EXPORT int WorkerFormImage_ToHbitmap(Satellite *s, void **hbitmap, int release, ErrorInfo *error)
{
    CHECK(s);
    if (s->page.ink == NULL)
        return Fail(error, NullImage, "The image holds no image data.");
    *hbitmap = BitmapFromPage(&s->page);
    if (*hbitmap == NULL)
        return Fail(error, 5, "The bitmap could not be made.");
    if (release)
    {
        free(s->page.ink);
        s->page.ink = NULL;
    }
    return 0;
}

EXPORT int WorkerFormImage_GetHorizontalResolution(Satellite *s, float *value, ErrorInfo *error)
{
    CHECK(s);
    *value = s->page.xres;
    return 0;
}

EXPORT int WorkerFormImage_SetHorizontalResolution(Satellite *s, float value, ErrorInfo *error)
{
    CHECK(s);
    s->page.xres = value;
    return 0;
}

EXPORT int WorkerFormImage_GetVerticalResolution(Satellite *s, float *value, ErrorInfo *error)
{
    CHECK(s);
    *value = s->page.yres;
    return 0;
}

EXPORT int WorkerFormImage_SetVerticalResolution(Satellite *s, float value, ErrorInfo *error)
{
    CHECK(s);
    s->page.yres = value;
    return 0;
}

EXPORT int WorkerFormImage_SetResolutionUnit(Satellite *s, int unit, ErrorInfo *error)
{
    CHECK(s);
    s->page.unit = unit;
    return 0;
}

EXPORT int WorkerFormModel_Constructor(Workspace *worker, Satellite **object, ErrorInfo *error)
{
    return Construct(worker, object, FormModel, error);
}

EXPORT int WorkerFormModel_SetToCopyOfImage(Satellite *s, Satellite *image, ErrorInfo *error)
{
    CHECK(s); CHECK(image);
    if (image->page.ink == NULL)
        return Fail(error, NullImage, "The image holds no image data.");
    size_t size = (size_t)image->page.width * image->page.height;
    free(s->page.ink);
    s->page = image->page;
    s->page.ink = malloc(size);
    memcpy(s->page.ink, image->page.ink, size);
    return 0;
}

EXPORT int WorkerFormModel_GetWidth(Satellite *s, int *value, ErrorInfo *error)
{
    CHECK(s);
    *value = s->page.width;
    return 0;
}

EXPORT int WorkerFormModel_GetHeight(Satellite *s, int *value, ErrorInfo *error)
{
    CHECK(s);
    *value = s->page.height;
    return 0;
}

EXPORT int WorkerFormModel_GetHorizontalResolution(Satellite *s, float *value, ErrorInfo *error)
{
    CHECK(s);
    *value = s->page.xres;
    return 0;
}

EXPORT int WorkerFormModel_GetVerticalResolution(Satellite *s, float *value, ErrorInfo *error)
{
    CHECK(s);
    *value = s->page.yres;
    return 0;
}

EXPORT int WorkerFormModel_GetResolutionUnit(Satellite *s, int *value, ErrorInfo *error)
{
    CHECK(s);
    *value = s->page.unit;
    return 0;
}

/* ---- identification ---- */

EXPORT int WorkerIdentificationProcessor_Constructor(Workspace *worker, Satellite **object, ErrorInfo *error)
{
    return Construct(worker, object, IdentificationProcessor, error);
}

EXPORT int WorkerIdentificationProcessor_SetReadChecksumCallback(Satellite *s, void *callback, int user, ErrorInfo *error)
{
    CHECK(s);
    s->readChecksum = callback;
    return 0;
}

EXPORT int WorkerIdentificationProcessor_SetReadDataItemCallback(Satellite *s, void *callback, int user, ErrorInfo *error)
{
    CHECK(s);
    s->readDataItem = callback;
    return 0;
}

EXPORT int WorkerIdentificationProcessor_SetWriteDataItemCallback(Satellite *s, void *callback, int user, ErrorInfo *error)
{
    CHECK(s);
    s->writeDataItem = callback;
    return 0;
}

#define SETTER(name, field) \
    EXPORT int WorkerIdentificationProcessor_Set##name(Satellite *s, int value, ErrorInfo *error) \
    { CHECK(s); s->field = value; return 0; }
SETTER(IdentificationQuality, quality)
SETTER(IdentificationCertainty, certainty)
SETTER(MinimumIdentificationConfidence, minimumConfidence)
SETTER(IdentifyRotated90, rotated90)
SETTER(IdentifyRotated180, rotated180)
SETTER(IdentifyRotated270, rotated270)

EXPORT int WorkerIdentificationProcessor_WriteToStream(Satellite *s, wchar16 **stream, ErrorInfo *error)
{
    CHECK(s);
    char text[256];
    snprintf(text, sizeof text, "IdentificationQuality=%d;IdentificationCertainty=%d;MinimumIdentificationConfidence=%d;"
             "IdentifyRotated90=%d;IdentifyRotated180=%d;IdentifyRotated270=%d;AutoAlign=%d",
             s->quality, s->certainty, s->minimumConfidence, s->rotated90, s->rotated180, s->rotated270, s->autoAlign);
    *stream = Keep(s, text);
    return 0;
}

EXPORT int WorkerIdentificationProcessor_ReadFromStream(Satellite *s, const wchar16 *stream, ErrorInfo *error)
{
    CHECK(s);
    CHECK(stream);
    s->quality = StreamValue(stream, "IdentificationQuality", s->quality);
    s->certainty = StreamValue(stream, "IdentificationCertainty", s->certainty);
    s->minimumConfidence = StreamValue(stream, "MinimumIdentificationConfidence", s->minimumConfidence);
    s->rotated90 = StreamValue(stream, "IdentifyRotated90", s->rotated90);
    s->rotated180 = StreamValue(stream, "IdentifyRotated180", s->rotated180);
    s->rotated270 = StreamValue(stream, "IdentifyRotated270", s->rotated270);
    s->autoAlign = StreamValue(stream, "AutoAlign", s->autoAlign);
    return 0;
}

EXPORT int WorkerIdentificationProcessor_GetLimitIdentificationToSubset(Satellite *s, int *value, ErrorInfo *error)
{
    CHECK(s);
    *value = 0; /* no subset is ever set here */
    return 0;
}

EXPORT int WorkerIdentificationProcessor_GetAutoAlign(Satellite *s, int *value, ErrorInfo *error)
{
    CHECK(s);
    *value = s->autoAlign;
    return 0;
}

EXPORT int WorkerIdentificationProcessor_ClearFormModels(Satellite *s, ErrorInfo *error)
{
    CHECK(s);
    free(s->models);
    s->models = NULL;
    s->modelCount = 0;
    return 0;
}

EXPORT int WorkerIdentificationProcessor_SetFormModels(Satellite *s, Satellite **models, int count, ErrorInfo *error)
{
    CHECK(s);
    if (count < 0)
        return Fail(error, ParmRange, "The model count is negative.");
    if (count > 0)
        CHECK(models);
    free(s->models);
    s->models = malloc(sizeof(Satellite *) * (count + 1));
    if (count > 0)
        memcpy(s->models, models, sizeof(Satellite *) * count);
    s->modelCount = count;
    return 0;
}

#define COLUMNS 64

/* Marks the cells of a rows x COLUMNS grid laid over the page that hold ink (2% of the cell). */
static unsigned char *Cells(const Page *page, int rows)
{
    unsigned char *cells = calloc((size_t)rows * COLUMNS, 1);
    for (int r = 0; r < rows; r++)
        for (int c = 0; c < COLUMNS; c++)
        {
            int x0 = (int)((long)c * page->width / COLUMNS), x1 = (int)((long)(c + 1) * page->width / COLUMNS);
            int y0 = (int)((long)r * page->height / rows), y1 = (int)((long)(r + 1) * page->height / rows);
            long ink = 0, all = (long)(x1 - x0) * (y1 - y0);
            for (int y = y0; y < y1; y++)
                for (int x = x0; x < x1; x++)
                    ink += page->ink[(long)y * page->width + x];
            cells[r * COLUMNS + c] = all > 0 && ink * 50 >= all && ink > 0;
        }
    return cells;
}

static int Near(const unsigned char *cells, int rows, int r, int c)
{
    for (int dr = -1; dr <= 1; dr++)
        for (int dc = -1; dc <= 1; dc++)
            if (r + dr >= 0 && r + dr < rows && c + dc >= 0 && c + dc < COLUMNS && cells[(r + dr) * COLUMNS + c + dc])
                return 1;
    return 0;
}

/* The share (0-100) of the inked cells of model and page that find ink in the other. */
static int Score(const Page *model, const Page *page)
{
    int rows = model->width > 0 ? (int)((long)COLUMNS * model->height / model->width) : 0;
    if (rows < 1 || page->width < COLUMNS || page->height < rows || model->width < COLUMNS || model->height < rows)
        return 0;
    unsigned char *m = Cells(model, rows), *p = Cells(page, rows);
    long inked = 0, agreeing = 0;
    for (int r = 0; r < rows; r++)
        for (int c = 0; c < COLUMNS; c++)
        {
            if (m[r * COLUMNS + c]) { inked++; agreeing += Near(p, rows, r, c); }
            if (p[r * COLUMNS + c]) { inked++; agreeing += Near(m, rows, r, c); }
        }
    free(m);
    free(p);
    return inked == 0 ? 0 : (int)(100 * agreeing / inked);
}

EXPORT int WorkerIdentificationProcessor_Identify(Satellite *s, Satellite *unknown, Satellite *result, Satellite *registration, ErrorInfo *error)
{
    CHECK(s); CHECK(unknown); CHECK(result); CHECK(registration);
    if (unknown->page.ink == NULL)
        return Fail(error, NullImage, "The unknown image holds no image data.");
    free(result->confidences);
    result->confidences = calloc(s->modelCount + 1, sizeof(int));
    result->modelCount = s->modelCount;
    int best = -1;
    for (int i = 0; i < s->modelCount; i++)
    {
        if (s->models[i] == NULL || s->models[i]->page.ink == NULL)
            return Fail(error, NullImage, "A form model holds no image data.");
        result->confidences[i] = Score(&s->models[i]->page, &unknown->page);
        if (best < 0 || result->confidences[i] > result->confidences[best])
            best = i;
    }
    if (best >= 0 && result->confidences[best] < s->minimumConfidence)
        best = -1;
    result->modelIndex = best;
    registration->state = best >= 0 ? 0 : 2;
    return 0;
}

EXPORT int WorkerIdentificationResult_Constructor(Workspace *worker, Satellite **object, ErrorInfo *error)
{
    return Construct(worker, object, IdentificationResult, error);
}

EXPORT int WorkerIdentificationResult_GetFormModelIndex(Satellite *s, int *value, ErrorInfo *error)
{
    CHECK(s);
    *value = s->modelIndex;
    return 0;
}

EXPORT int WorkerIdentificationResult_GetCountOfBestMatches(Satellite *s, int *value, ErrorInfo *error)
{
    CHECK(s);
    *value = s->modelIndex >= 0 ? 1 : 0;
    return 0;
}

EXPORT int WorkerIdentificationResult_GetBestMatch(Satellite *s, int index, int *modelIndex, int *orientation, ErrorInfo *error)
{
    CHECK(s);
    if (index != 0 || s->modelIndex < 0)
        return Fail(error, ParmRange, "There is no best match with this index.");
    *modelIndex = s->modelIndex;
    *orientation = 0;
    return 0;
}

EXPORT int WorkerIdentificationResult_GetDetectedOrientation(Satellite *s, int *value, ErrorInfo *error)
{
    CHECK(s);
    *value = 0; /* only the page as it lies is compared */
    return 0;
}

EXPORT int WorkerIdentificationResult_GetConfidence(Satellite *s, int *value, int modelIndex, int orientation, ErrorInfo *error)
{
    CHECK(s);
    if (modelIndex < 0 || modelIndex >= s->modelCount)
        return Fail(error, ParmRange, "The form model index is out of range.");
    *value = orientation == 0 ? s->confidences[modelIndex] : 0;
    return 0;
}

/* ---- registration ---- */

EXPORT int WorkerRegistrationResult_Constructor(Workspace *worker, Satellite **object, ErrorInfo *error)
{
    return Construct(worker, object, RegistrationResult, error);
}

EXPORT int WorkerRegistrationResult_GetState(Satellite *s, int *value, ErrorInfo *error)
{
    CHECK(s);
    *value = s->state;
    return 0;
}

/* The page is taken as it lies: copied onto a canvas of the model's size (cut or padded white). */
EXPORT int WorkerRegistrationResult_AlignImage(Satellite *s, Satellite *aligned, Satellite *unaligned, int width, int height, ErrorInfo *error)
{
    CHECK(s); CHECK(aligned); CHECK(unaligned);
    if (unaligned->page.ink == NULL)
        return Fail(error, NullImage, "The unaligned image holds no image data.");
    if (width <= 0 || height <= 0)
        return Fail(error, ParmRange, "The model size is empty.");
    Page from = unaligned->page;
    unsigned char *ink = calloc((size_t)width * height, 1);
    for (int y = 0; y < height && y < from.height; y++)
        for (int x = 0; x < width && x < from.width; x++)
            ink[(long)y * width + x] = from.ink[(long)y * from.width + x];
    /* the unaligned image keeps its own pixels unless it is aligned in place */
    free(aligned == unaligned ? from.ink : aligned->page.ink);
    aligned->page = from;
    aligned->page.ink = ink;
    aligned->page.width = width;
    aligned->page.height = height;
    return 0;
}
