/* Stand-in for the two functions of Windows' user32.dll that InstallToolbar calls, built into
   libuser32.so for Mono on X11: FindWindow finds an X window by its exact name, and SendMessage
   turns WM_SYSCOMMAND SC_CLOSE into WM_DELETE_WINDOW, which Mono's Windows Forms takes as a close. */
#include <string.h>
#include <X11/Xlib.h>

#define WM_SYSCOMMAND 0x0112
#define SC_CLOSE 0xF060

/* a window may go away while the tree is walked */
static int ignore(Display *display, XErrorEvent *error)
{
    return 0;
}

static Window find(Display *display, Window window, const char *title)
{
    char *name = NULL;
    Window root, parent, *children = NULL, found = 0;
    unsigned int count = 0, i;
    if (XFetchName(display, window, &name) && name)
    {
        int same = strcmp(name, title) == 0;
        XFree(name);
        if (same)
            return window;
    }
    if (!XQueryTree(display, window, &root, &parent, &children, &count))
        return 0;
    for (i = 0; i < count && !found; i++)
        found = find(display, children[i], title);
    if (children)
        XFree(children);
    return found;
}

int FindWindow(const char *className, const char *title)
{
    Display *display;
    Window found;
    if (!title || !(display = XOpenDisplay(NULL)))
        return 0;
    XSetErrorHandler(ignore);
    found = find(display, DefaultRootWindow(display), title);
    XCloseDisplay(display);
    return (int)found;
}

int SendMessage(int hWnd, unsigned int msg, int wParam, int lParam)
{
    Display *display;
    XEvent event;
    if (msg != WM_SYSCOMMAND || wParam != SC_CLOSE || !(display = XOpenDisplay(NULL)))
        return 0;
    memset(&event, 0, sizeof event);
    event.xclient.type = ClientMessage;
    event.xclient.window = hWnd;
    event.xclient.message_type = XInternAtom(display, "WM_PROTOCOLS", False);
    event.xclient.format = 32;
    event.xclient.data.l[0] = XInternAtom(display, "WM_DELETE_WINDOW", False);
    event.xclient.data.l[1] = CurrentTime;
    XSendEvent(display, hWnd, False, NoEventMask, &event);
    XCloseDisplay(display);
    return 0;
}
