/*
 * Stand-in for the Windows user32.dll, built as libuser32.so for Mono. It serves the six calls
 * the screen saver makes, working on the X display with libX11: SetParent, GetParent and
 * GetClientRect for the preview window, SetWindowLong and GetWindowLong for its style, and
 * EnumDisplayDevices listing the X screens with each screen's size.
 */
#include <X11/Xlib.h>
#include <stdio.h>
#include <string.h>

typedef struct {
    int cb;
    char DeviceName[32];
    char DeviceString[128];
    int StateFlags;
    char DeviceID[128];
    char DeviceKey[128];
} DISPLAY_DEVICE;

typedef struct {
    int left, top, right, bottom;
} RECT;

#define MAX_STYLES 64
static struct { Window window; long style; } styles[MAX_STYLES];
static int styleCount;
static Display *display;

/* Set around each call, so that a window that has gone (the preview host closed) only makes the
 * call fail instead of ending the process. */
static int ignoreErrors(Display *d, XErrorEvent *e) { return 0; }

/* The display is opened once, on first use. */
static Display *openDisplay(void)
{
    if (display == NULL) {
        display = XOpenDisplay(NULL);
    }
    return display;
}

static Window parentOf(Window window)
{
    Window root, parent = 0, *children = NULL;
    unsigned int count;
    XErrorHandler old = XSetErrorHandler(ignoreErrors);
    if (XQueryTree(openDisplay(), window, &root, &parent, &children, &count) == 0) {
        parent = 0;
    }
    XSetErrorHandler(old);
    if (children != NULL) {
        XFree(children);
    }
    return parent;
}

Window SetParent(Window child, Window newParent)
{
    Window oldParent = parentOf(child);
    XErrorHandler old = XSetErrorHandler(ignoreErrors);
    XReparentWindow(openDisplay(), child, newParent, 0, 0);
    XSync(display, False);
    XSetErrorHandler(old);
    return oldParent;
}

Window GetParent(Window window)
{
    return parentOf(window);
}

int GetClientRect(Window window, RECT *rect)
{
    XWindowAttributes attributes;
    XErrorHandler old = XSetErrorHandler(ignoreErrors);
    int ok = XGetWindowAttributes(openDisplay(), window, &attributes);
    XSetErrorHandler(old);
    if (!ok) {
        return 0;
    }
    rect->left = 0;
    rect->top = 0;
    rect->right = attributes.width;
    rect->bottom = attributes.height;
    return 1;
}

int GetWindowLong(Window window, int index)
{
    for (int i = 0; i < styleCount; i++) {
        if (styles[i].window == window) {
            return (int)styles[i].style;
        }
    }
    return 0;
}

int SetWindowLong(Window window, int index, long newLong)
{
    int previous = GetWindowLong(window, index);
    int i = 0;
    while (i < styleCount && styles[i].window != window) {
        i++;
    }
    if (i == MAX_STYLES) {
        return 0;
    }
    if (i == styleCount) {
        styleCount++;
    }
    styles[i].window = window;
    styles[i].style = newLong;
    return previous;
}

/* With no device, iDevNum picks an X screen (an adapter); with an adapter's name, device 0 is
 * its monitor, whose DeviceString gives the screen's size. */
int EnumDisplayDevices(const char *device, unsigned int iDevNum, DISPLAY_DEVICE *displayDevice, unsigned int flags)
{
    int screen;
    if (openDisplay() == NULL) {
        return 0;
    }
    if (device == NULL) {
        if (iDevNum >= (unsigned int)ScreenCount(display)) {
            return 0;
        }
        snprintf(displayDevice->DeviceName, sizeof displayDevice->DeviceName, "\\\\.\\DISPLAY%u", iDevNum + 1);
        snprintf(displayDevice->DeviceString, sizeof displayDevice->DeviceString, "X screen %u", iDevNum);
        displayDevice->StateFlags = 0x1 | (iDevNum == (unsigned int)DefaultScreen(display) ? 0x4 : 0);
        return 1;
    }
    if (iDevNum != 0 || sscanf(device, "\\\\.\\DISPLAY%d", &screen) != 1 || screen < 1 || screen > ScreenCount(display)) {
        return 0;
    }
    snprintf(displayDevice->DeviceName, sizeof displayDevice->DeviceName, "%s\\Monitor0", device);
    snprintf(displayDevice->DeviceString, sizeof displayDevice->DeviceString, "%dx%d",
             DisplayWidth(display, screen - 1), DisplayHeight(display, screen - 1));
    displayDevice->StateFlags = 0x1;
    return 1;
}
