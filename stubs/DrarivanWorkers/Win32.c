/* Stand-in for the Windows system calls that the imaging SDK's wrappers make (kernel32
 * GetNativeSystemInfo and GetSystemDirectory in Drarivan.FormDirector3.Net's WorkerLoader, gdi32 DeleteObject in Drarivan.FormFix5.Net and
 * Drarivan.FormDirector3.Net), which Mono does not provide; the wrappers' dllmaps send them here. GetSystemDirectory gives
 * the folder of this library, where the loader's own PicWorkerLoaderDebug.txt switch lies, so the
 * loader skips extracting and loading the (absent) embedded workers and the DllImports resolve by
 * name. DeleteObject releases the libgdiplus bitmap that stands for an HBITMAP under Mono. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <libgen.h>
#include <unistd.h>
#include "Worker.h"

typedef struct
{
    uint16_t processorArchitecture, reserved;
    uint32_t pageSize;
    void *minimumApplicationAddress, *maximumApplicationAddress;
    uintptr_t activeProcessorMask;
    uint32_t numberOfProcessors, processorType, allocationGranularity;
    uint16_t processorLevel, processorRevision;
} SystemInfo;

EXPORT void GetNativeSystemInfo(SystemInfo *info)
{
    memset(info, 0, sizeof *info);
#if defined(__x86_64__)
    info->processorArchitecture = 9;      /* AMD64 */
#elif defined(__i386__)
    info->processorArchitecture = 0;      /* INTEL */
#else
    info->processorArchitecture = 0xFFFF; /* unknown to the SDK */
#endif
    info->pageSize = (uint32_t)sysconf(_SC_PAGESIZE);
    info->allocationGranularity = info->pageSize;
    info->numberOfProcessors = (uint32_t)sysconf(_SC_NPROCESSORS_ONLN);
}

/* As Windows: the length written, or the size needed when the buffer is too small. */
EXPORT uint32_t GetSystemDirectory(char *buffer, uint32_t size)
{
    Dl_info self;
    if (dladdr((void *)GetSystemDirectory, &self) == 0 || self.dli_fname == NULL)
        return 0;
    char *path = strdup(self.dli_fname);
    const char *folder = dirname(path);
    uint32_t length = (uint32_t)strlen(folder);
    if (length + 1 > size)
        length += 1;
    else
        memcpy(buffer, folder, length + 1);
    free(path);
    return length;
}

EXPORT int DeleteObject(void *object)
{
    return object != NULL && GdipDisposeImage(object) == 0;
}
