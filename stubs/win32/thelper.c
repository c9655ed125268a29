/*
 * Stand-in for the native helper THelper: a thread with its own X connection watches the root
 * window and reports the top-level windows of this process as they are mapped and destroyed,
 * each by its client window (the handle of the Form).
 */
#include "win32.h"

#include <poll.h>
#include <stdlib.h>
#include <unistd.h>

typedef int (*WindowCallBack)(void *hWnd);

typedef struct Watched
{
	Window whole, client;
	struct Watched *next;
} Watched;

static pthread_mutex_t g_lock = PTHREAD_MUTEX_INITIALIZER;
static Display *g_monitorDpy;
static pthread_t g_thread;
static int g_wake[2] = { -1, -1 };
static WindowCallBack g_create, g_destroy;
static Watched *g_watched;

int IsMonitorDisplay(Display *dpy)
{
	return dpy != NULL && dpy == g_monitorDpy;
}

static void Call(WindowCallBack *which, Window client)
{
	pthread_mutex_lock(&g_lock);
	WindowCallBack cb = *which;
	pthread_mutex_unlock(&g_lock);
	if (cb != NULL)
		cb((void *)client);
}

static void OnMapped(Display *dpy, Window whole)
{
	Window root, parent, *kids = NULL;
	unsigned int n = 0;
	if (!XQueryTree(dpy, whole, &root, &parent, &kids, &n) || n == 0
		|| WindowProcessId(dpy, whole) != getpid())
	{
		if (kids != NULL)
			XFree(kids);
		return;
	}
	Watched *w = calloc(1, sizeof(Watched));
	w->whole = whole;
	w->client = kids[0];
	XFree(kids);
	w->next = g_watched;
	g_watched = w;
	Call(&g_create, w->client);
}

static void OnDestroyed(Window whole)
{
	for (Watched **p = &g_watched; *p != NULL;)
	{
		Watched *w = *p;
		if (w->whole != whole)
		{
			p = &w->next;
			continue;
		}
		*p = w->next;
		Call(&g_destroy, w->client);
		free(w);
	}
}

static void *Monitor(void *arg)
{
	Display *dpy = arg;
	struct pollfd fds[2] = { { ConnectionNumber(dpy), POLLIN, 0 }, { g_wake[0], POLLIN, 0 } };
	for (;;)
	{
		while (XPending(dpy))
		{
			XEvent ev;
			XNextEvent(dpy, &ev);
			if (ev.type == MapNotify)
				OnMapped(dpy, ev.xmap.window);
			else if (ev.type == DestroyNotify)
				OnDestroyed(ev.xdestroywindow.window);
		}
		if (poll(fds, 2, -1) < 0 || fds[1].revents)
			break;
	}
	while (g_watched != NULL)
	{
		Watched *w = g_watched;
		g_watched = w->next;
		free(w);
	}
	return NULL;
}

/* 0 when watching (a running monitor takes the new callbacks), -1 when it cannot start. */
int StartMonitor(WindowCallBack create, WindowCallBack destroy)
{
	pthread_mutex_lock(&g_lock);
	g_create = create;
	g_destroy = destroy;
	int ret = 0;
	if (g_monitorDpy == NULL)
	{
		ret = -1;
		g_monitorDpy = XOpenDisplay(NULL);
		if (g_monitorDpy != NULL && pipe(g_wake) == 0)
		{
			InstallErrorHandler();
			XSelectInput(g_monitorDpy, DefaultRootWindow(g_monitorDpy), SubstructureNotifyMask);
			XFlush(g_monitorDpy);
			ret = pthread_create(&g_thread, NULL, Monitor, g_monitorDpy) == 0 ? 0 : -1;
		}
		if (ret != 0 && g_monitorDpy != NULL)
		{
			XCloseDisplay(g_monitorDpy);
			g_monitorDpy = NULL;
		}
	}
	pthread_mutex_unlock(&g_lock);
	return ret;
}

/* Ends the thread; no callback runs after this returns. -1 when no monitor was running. */
int StopMonitor(void)
{
	pthread_mutex_lock(&g_lock);
	Display *dpy = g_monitorDpy;
	g_create = g_destroy = NULL;
	pthread_mutex_unlock(&g_lock);
	if (dpy == NULL)
		return -1;
	if (write(g_wake[1], "", 1) != 1)
		return -1;
	pthread_join(g_thread, NULL);
	close(g_wake[0]);
	close(g_wake[1]);
	pthread_mutex_lock(&g_lock);
	g_monitorDpy = NULL;
	pthread_mutex_unlock(&g_lock);
	XCloseDisplay(dpy);
	return 0;
}
