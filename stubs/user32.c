/* Stand-in for user32.dll's IsWindow, the one Windows function OfficeTools calls.
   Here the caller's window is its process id: the window lives while that process does. */
#include <signal.h>
#include <sys/types.h>

int IsWindow(long hWnd)
{
    return hWnd > 0 && kill((pid_t)hWnd, 0) == 0;
}
