/* Stand-in for the programs' native start libraries (OfficeSuite.Documents/Sheets/Slides/PDF/Organizer.Bootstrapper.dll),
   written from their callers, the programs' Bootstrapper classes on 009's BootstrapperBase. Built once for each name.
   IsAnotherProcessInstanceRunning creates the named mutex for real and says whether it already existed; CloseMutex closes
   it. No splash image ships: ShowSplashScreen and HideSplashScreen show nothing. */
#ifdef _WIN32
#include <windows.h>
#define EXPORT __declspec(dllexport)

EXPORT BOOL IsAnotherProcessInstanceRunning(const wchar_t *name, HANDLE *mutexHandle)
{
    *mutexHandle = CreateMutexW(NULL, FALSE, name);
    return *mutexHandle != NULL && GetLastError() == ERROR_ALREADY_EXISTS;
}

EXPORT void CloseMutex(HANDLE mutexHandle)
{
    CloseHandle(mutexHandle);
}
#else
/* Linux, for the tests under Mono: the mutex is /tmp/NAME.lock, which each instance holds with a shared flock until it
   closes it (or ends); an exclusive try fails while another instance holds it. /tmp/NAME.lock.guard makes the try and
   the taking of the shared lock one step, as CreateMutexW is. */
#include <fcntl.h>
#include <stdint.h>
#include <string.h>
#include <sys/file.h>
#include <unistd.h>
#define EXPORT __attribute__((visibility("default")))

EXPORT int IsAnotherProcessInstanceRunning(const uint16_t *name, void **mutexHandle)
{
    char path[256] = "/tmp/";
    size_t length = strlen(path);
    for (; *name && length < sizeof path - 16; name++)
        path[length++] = *name < 128 && *name != '/' ? (char)*name : '_';
    strcpy(path + length, ".lock.guard");
    int guard = open(path, O_RDONLY | O_CREAT | O_CLOEXEC, 0666);
    path[length + 5] = '\0';
    int mutex = open(path, O_RDONLY | O_CREAT | O_CLOEXEC, 0666);
    int existed = 0;
    *mutexHandle = NULL;
    if (mutex >= 0)
    {
        flock(guard, LOCK_EX);
        existed = flock(mutex, LOCK_EX | LOCK_NB) != 0;
        flock(mutex, LOCK_SH);
        *mutexHandle = (void *)(intptr_t)(mutex + 1);
    }
    if (guard >= 0)
        close(guard);
    return existed;
}

EXPORT void CloseMutex(void *mutexHandle)
{
    close((int)(intptr_t)mutexHandle - 1);
}
#endif

EXPORT int ShowSplashScreen(void)
{
    return 0;
}

EXPORT int HideSplashScreen(void)
{
    return 0;
}
