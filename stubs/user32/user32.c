/*
 * Stand-in for Windows' user32 window messaging, which Linux does not have. Only the calls that
 * MessageHelper (001) and WindowHelper (004) make are here.
 * A window is a file named by its title in the folder that USER32_WINDOWS_DIR names; a
 * WM_COPYDATA message to it is appended to that file, followed by a UTF-16LE newline.
 * Mono loads it as libUser32.so / libuser32.so (one a symlink to the other, so both share one
 * handle table) from the folder of the calling assembly.
 */
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define WM_COPYDATA 0x4A
#define MAX_WINDOWS 64

typedef struct { intptr_t dwData; int cbData; void *lpData; } COPYDATASTRUCT;
typedef struct { int length; int flags; int showCmd; } WINDOWPLACEMENT; /* leading fields only */

static char *titles[MAX_WINDOWS];
static int showCommands[MAX_WINDOWS];
static int count = 0;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

/* the window's file, or 0 when the variable is not set */
static int windowPath(const char *title, char *path, size_t size)
{
    const char *dir = getenv("USER32_WINDOWS_DIR");
    if (dir == NULL || title == NULL) return 0;
    snprintf(path, size, "%s/%s", dir, title);
    return 1;
}

/* the title behind a handle while its file exists, else NULL; call with lock held */
static const char *windowTitle(intptr_t hWnd)
{
    char path[4096];
    if (hWnd < 1 || hWnd > count) return NULL;
    if (!windowPath(titles[hWnd - 1], path, sizeof path) || access(path, F_OK) != 0) return NULL;
    return titles[hWnd - 1];
}

intptr_t FindWindow(const char *className, const char *windowName)
{
    char path[4096];
    intptr_t handle = 0;
    int i;
    if (!windowPath(windowName, path, sizeof path) || access(path, F_OK) != 0) return 0;
    pthread_mutex_lock(&lock);
    for (i = 0; i < count && handle == 0; i++)
        if (strcmp(titles[i], windowName) == 0) handle = i + 1;
    if (handle == 0 && count < MAX_WINDOWS)
    {
        titles[count] = strdup(windowName);
        handle = ++count;
    }
    pthread_mutex_unlock(&lock);
    return handle;
}

intptr_t SendMessage(intptr_t hWnd, int msg, intptr_t wParam, intptr_t lParam)
{
    static const char newline[2] = { '\n', 0 };
    const COPYDATASTRUCT *data = (const COPYDATASTRUCT *)lParam;
    const char *title;
    char path[4096];
    FILE *file;
    intptr_t result = 0;
    if (msg != WM_COPYDATA || data == NULL) return 0;
    pthread_mutex_lock(&lock);
    title = windowTitle(hWnd);
    if (title != NULL && windowPath(title, path, sizeof path) && (file = fopen(path, "ab")) != NULL)
    {
        fwrite(data->lpData, 1, (size_t)data->cbData, file);
        fwrite(newline, 1, sizeof newline, file);
        fclose(file);
        result = 1;
    }
    pthread_mutex_unlock(&lock);
    return result;
}

int ShowWindow(intptr_t hWnd, int showCommand)
{
    int found;
    pthread_mutex_lock(&lock);
    found = windowTitle(hWnd) != NULL;
    if (found) showCommands[hWnd - 1] = showCommand;
    pthread_mutex_unlock(&lock);
    return found;
}

int GetWindowPlacement(intptr_t hWnd, WINDOWPLACEMENT *placement)
{
    int found;
    pthread_mutex_lock(&lock);
    found = windowTitle(hWnd) != NULL;
    if (found) placement->showCmd = showCommands[hWnd - 1];
    pthread_mutex_unlock(&lock);
    return found;
}

int SetForegroundWindow(intptr_t hWnd)
{
    int found;
    pthread_mutex_lock(&lock);
    found = windowTitle(hWnd) != NULL;
    pthread_mutex_unlock(&lock);
    return found;
}

void keybd_event(unsigned char virtualKey, unsigned char scanCode, unsigned int flags, uintptr_t extraInfo)
{
}
