/*
 * Shared declarations of the Win32 stand-in (user32.c, Kernel32 there too, and thelper.c).
 */
#ifndef DOTNETSPY_WIN32_STANDIN_H
#define DOTNETSPY_WIN32_STANDIN_H

#include <pthread.h>
#include <X11/Xlib.h>

typedef int (*EnumWindowsProc)(void *hWnd, void *lParam);

/* Sends X errors of this library's connections to nothing, and others on as before. */
void InstallErrorHandler(void);
int IsMonitorDisplay(Display *dpy);
/* The process id of the X client that owns w, through the X-Resource extension; 0 if unknown. */
int WindowProcessId(Display *dpy, Window w);

#endif
