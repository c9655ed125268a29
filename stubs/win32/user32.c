/*
 * Stand-in for the Windows entry points of user32 and Kernel32 that dotNETSpy calls, for WinForms
 * under Mono's X11 driver. A control's handle is its X "client" window; that window's X parent is
 * the control's "whole" window, whose parent is the parent control's client window. A top-level
 * form's whole window is a child of the X root.
 */
#include "win32.h"

#include <stdlib.h>
#include <string.h>
#include <unistd.h>
#include <X11/extensions/XRes.h>

#define GWL_STYLE	(-16)
#define WS_CHILD	(1L << 30)
#define WS_CAPTION	((1L << 22) | (1L << 23))
#define WS_VISIBLE	(1L << 28)

static pthread_mutex_t g_lock = PTHREAD_MUTEX_INITIALIZER;
static Display *g_dpy;
static XErrorHandler g_prevHandler;

/* A bad window makes the call that met it fail; errors of other connections go on as before. */
static int OnXError(Display *dpy, XErrorEvent *ev)
{
	if (dpy == g_dpy || IsMonitorDisplay(dpy) || g_prevHandler == NULL)
		return 0;
	return g_prevHandler(dpy, ev);
}

void InstallErrorHandler(void)
{
	XErrorHandler prev = XSetErrorHandler(OnXError);
	if (prev != OnXError)
		g_prevHandler = prev;
}

/* Takes the lock and hands back the shared connection, or NULL (lock released) without X. */
static Display *LockDisplay(void)
{
	pthread_mutex_lock(&g_lock);
	if (g_dpy == NULL)
		g_dpy = XOpenDisplay(NULL);
	if (g_dpy == NULL)
	{
		pthread_mutex_unlock(&g_lock);
		return NULL;
	}
	InstallErrorHandler();
	return g_dpy;
}

static void UnlockDisplay(void)
{
	pthread_mutex_unlock(&g_lock);
}

/* The X parent of w, 0 for a bad window. */
static Window XParent(Display *dpy, Window w)
{
	Window root, parent, *kids = NULL;
	unsigned int n = 0;
	if (!XQueryTree(dpy, w, &root, &parent, &kids, &n))
		return 0;
	if (kids != NULL)
		XFree(kids);
	return parent;
}

static Window ControlParent(Display *dpy, Window w)
{
	Window root = DefaultRootWindow(dpy);
	Window whole = XParent(dpy, w);
	if (whole == 0 || whole == root)
		return 0;
	Window parent = XParent(dpy, whole);
	return parent == root ? 0 : parent;
}

/* ---------------------------------------------------------------- window properties */

typedef struct Prop
{
	Window hWnd;
	char *name;
	void *data;
	struct Prop *next;
} Prop;

static pthread_mutex_t g_propLock = PTHREAD_MUTEX_INITIALIZER;
static Prop *g_props;

static Prop **FindProp(Window hWnd, const char *name)
{
	Prop **p = &g_props;
	while (*p != NULL && ((*p)->hWnd != hWnd || strcmp((*p)->name, name) != 0))
		p = &(*p)->next;
	return p;
}

int SetProp(void *hWnd, const char *name, void *data)
{
	pthread_mutex_lock(&g_propLock);
	Prop **p = FindProp((Window)hWnd, name);
	if (*p == NULL)
	{
		*p = calloc(1, sizeof(Prop));
		(*p)->hWnd = (Window)hWnd;
		(*p)->name = strdup(name);
	}
	(*p)->data = data;
	pthread_mutex_unlock(&g_propLock);
	return 1;
}

void *GetProp(void *hWnd, const char *name)
{
	pthread_mutex_lock(&g_propLock);
	Prop *p = *FindProp((Window)hWnd, name);
	void *data = p != NULL ? p->data : NULL;
	pthread_mutex_unlock(&g_propLock);
	return data;
}

void *RemoveProp(void *hWnd, const char *name)
{
	pthread_mutex_lock(&g_propLock);
	Prop **p = FindProp((Window)hWnd, name);
	void *data = NULL;
	if (*p != NULL)
	{
		Prop *gone = *p;
		data = gone->data;
		*p = gone->next;
		free(gone->name);
		free(gone);
	}
	pthread_mutex_unlock(&g_propLock);
	return data;
}

/* ---------------------------------------------------------------- window tree */

void *GetParent(void *hWnd)
{
	Display *dpy = LockDisplay();
	if (dpy == NULL)
		return NULL;
	Window parent = ControlParent(dpy, (Window)hWnd);
	UnlockDisplay();
	return (void *)parent;
}

int GetWindowLong(void *hWnd, int offset)
{
	Display *dpy = LockDisplay();
	if (dpy == NULL)
		return 0;
	long style = 0;
	XWindowAttributes attr;
	if (offset == GWL_STYLE && XGetWindowAttributes(dpy, (Window)hWnd, &attr))
	{
		style = attr.map_state == IsViewable ? WS_VISIBLE : 0;
		style |= ControlParent(dpy, (Window)hWnd) == 0 ? WS_CAPTION : WS_CHILD;
	}
	UnlockDisplay();
	return (int)style;
}

typedef struct
{
	Window *items;
	unsigned int count, size;
} WindowList;

static void Append(WindowList *list, Window w)
{
	if (list->count == list->size)
	{
		list->size = list->size ? list->size * 2 : 16;
		list->items = realloc(list->items, list->size * sizeof(Window));
	}
	list->items[list->count++] = w;
}

/* Adds the client windows of the controls under the client window w, topmost first. */
static void CollectClients(Display *dpy, Window w, int deep, WindowList *list)
{
	Window root, parent, *wholes = NULL, *clients = NULL;
	unsigned int nWholes = 0, nClients = 0;
	if (!XQueryTree(dpy, w, &root, &parent, &wholes, &nWholes))
		return;
	for (unsigned int i = nWholes; i-- > 0;)
	{
		if (!XQueryTree(dpy, wholes[i], &root, &parent, &clients, &nClients))
			continue;
		for (unsigned int j = nClients; j-- > 0;)
		{
			Append(list, clients[j]);
			if (deep)
				CollectClients(dpy, clients[j], deep, list);
		}
		if (clients != NULL)
			XFree(clients);
		clients = NULL;
	}
	if (wholes != NULL)
		XFree(wholes);
}

/* Calls back with no lock held, since the callback re-enters this library. */
static int Enumerate(Window parent, int deep, EnumWindowsProc proc, void *lParam)
{
	WindowList list = { NULL, 0, 0 };
	Display *dpy = LockDisplay();
	if (dpy == NULL)
		return 0;
	CollectClients(dpy, parent ? parent : DefaultRootWindow(dpy), deep, &list);
	UnlockDisplay();
	for (unsigned int i = 0; i < list.count; i++)
		if (!proc((void *)list.items[i], lParam))
			break;
	free(list.items);
	return 1;
}

int EnumWindows(EnumWindowsProc proc, void *lParam)
{
	return Enumerate(0, 0, proc, lParam);
}

int EnumChildWindows(void *hWndParent, EnumWindowsProc proc, void *lParam)
{
	return hWndParent ? Enumerate((Window)hWndParent, 1, proc, lParam) : 0;
}

/* ---------------------------------------------------------------- processes */

int WindowProcessId(Display *dpy, Window w)
{
	XResClientIdSpec spec = { w, XRES_CLIENT_ID_PID_MASK };
	XResClientIdValue *ids = NULL;
	long count = 0;
	int pid = 0;
	if (XResQueryClientIds(dpy, 1, &spec, &count, &ids) != Success)
		return 0;
	for (long i = 0; i < count && pid <= 0; i++)
		pid = XResGetClientPid(&ids[i]);
	XResClientIdsDestroy(count, ids);
	return pid > 0 ? pid : 0;
}

/* There are no threads to name here: the owner's process id is returned as well. */
int GetWindowThreadProcessId(void *hWnd, int *procId)
{
	Display *dpy = LockDisplay();
	if (dpy == NULL)
		return 0;
	int pid = WindowProcessId(dpy, (Window)hWnd);
	UnlockDisplay();
	if (procId != NULL)
		*procId = pid;
	return pid;
}

int GetCurrentProcessId(void)
{
	return (int)getpid();
}

/* Windows' common controls are not here and nothing else answers: the output stays zeroed. */
long SendMessage(void *hWnd, unsigned int msg, unsigned int wParam, void *lParam)
{
	(void)hWnd; (void)msg; (void)wParam; (void)lParam;
	return 0;
}
