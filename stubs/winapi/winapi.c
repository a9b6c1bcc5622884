/* Stand-in for the Windows APIs that CL.CyvaVio.Util imports, which only Windows has.
 * kernel32 GetPrivateProfileString reads the INI file for real (the path may use '\').
 * user32 FindWindow looks for the top-most X11 window (on DISPLAY) whose title is the one given, and
 * SendMessage(WM_CLOSE) sends it WM_DELETE_WINDOW, as its close box does; other messages do nothing.
 * Built with gcc (-lX11) as libhrwinapi.so; CL.CyvaVio.Util.dll.config maps kernel32.dll and user32.dll to it. */
#include <X11/Xatom.h>
#include <X11/Xlib.h>
#include <ctype.h>
#include <stdio.h>
#include <string.h>
#include <strings.h>

static char *trim(char *s)
{
    char *end;
    while (isspace((unsigned char)*s)) s++;
    end = s + strlen(s);
    while (end > s && isspace((unsigned char)end[-1])) *--end = '\0';
    return s;
}

static int copy(char *out, int size, const char *value)
{
    int n = (int)strlen(value);
    if (size <= 0) return 0;
    if (n > size - 1) n = size - 1;
    memcpy(out, value, n);
    out[n] = '\0';
    return n;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def, char *out, int size, const char *file)
{
    char path[4096], line[4096], *p, *eq;
    int inSection = 0;
    FILE *f;
    snprintf(path, sizeof path, "%s", file);
    for (p = path; *p; p++) if (*p == '\\') *p = '/';
    f = fopen(path, "r");
    if (f) {
        while (fgets(line, sizeof line, f)) {
            p = trim(line);
            if (*p == '[') {
                char *close = strchr(p, ']');
                if (close) *close = '\0';
                inSection = strcasecmp(trim(p + 1), section) == 0;
            } else if (inSection && (eq = strchr(p, '=')) != NULL) {
                *eq = '\0';
                if (strcasecmp(trim(p), key) == 0) {
                    fclose(f);
                    return copy(out, size, trim(eq + 1));
                }
            }
        }
        fclose(f);
    }
    return copy(out, size, def ? def : "");
}

static int ignoreError(Display *display, XErrorEvent *error)
{
    return 0;
}

static int hasTitle(Display *display, Window window, Atom property, const char *title)
{
    Atom actualType;
    int format, same = 0;
    unsigned long count, after;
    unsigned char *value = NULL;
    if (XGetWindowProperty(display, window, property, 0, 4096, False, AnyPropertyType, &actualType, &format, &count, &after, &value) == Success && value) {
        same = strlen(title) == count && memcmp(value, title, count) == 0;
        XFree(value);
    }
    return same;
}

static Window findTitle(Display *display, Window window, Atom netName, const char *title)
{
    Window root, parent, *children = NULL, found = 0;
    unsigned int count, i;
    if (hasTitle(display, window, netName, title) || hasTitle(display, window, XA_WM_NAME, title)) return window;
    if (!XQueryTree(display, window, &root, &parent, &children, &count)) return 0;
    for (i = count; i > 0 && !found; i--) found = findTitle(display, children[i - 1], netName, title); /* X lists the top-most last */
    if (children) XFree(children);
    return found;
}

void *FindWindow(const char *className, const char *windowName)
{
    Display *display;
    Window found;
    XErrorHandler previous;
    if (!windowName || !(display = XOpenDisplay(NULL))) return NULL;
    previous = XSetErrorHandler(ignoreError); /* a window may close while the tree is walked */
    found = findTitle(display, DefaultRootWindow(display), XInternAtom(display, "_NET_WM_NAME", False), windowName);
    XSync(display, False);
    XSetErrorHandler(previous);
    XCloseDisplay(display);
    return (void *)found;
}

void *SendMessage(void *hWnd, unsigned int msg, void *wParam, void *lParam)
{
    Display *display;
    XEvent event;
    XErrorHandler previous;
    if (msg != 0x0010 || !hWnd || !(display = XOpenDisplay(NULL))) return NULL;
    memset(&event, 0, sizeof event);
    event.xclient.type = ClientMessage;
    event.xclient.window = (Window)hWnd;
    event.xclient.message_type = XInternAtom(display, "WM_PROTOCOLS", False);
    event.xclient.format = 32;
    event.xclient.data.l[0] = XInternAtom(display, "WM_DELETE_WINDOW", False);
    event.xclient.data.l[1] = CurrentTime;
    previous = XSetErrorHandler(ignoreError); /* the window may have closed already */
    XSendEvent(display, (Window)hWnd, False, NoEventMask, &event);
    XSync(display, False);
    XSetErrorHandler(previous);
    XCloseDisplay(display);
    return NULL;
}
