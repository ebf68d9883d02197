/*
 * Stand-in for the Windows DLLs (user32, shell32, shlwapi, kernel32) that FF Player calls
 * through DllImport. Mono maps those DLL names to this library (App.config, dllmap).
 * Window functions with no meaning here return plain success values; StrCmpLogicalW does
 * the real comparison; GetForegroundWindow asks the X server which top-level window has focus,
 * ShowCursor hides the X pointer (XFixes) while its display count is below zero,
 * SystemParametersInfo keeps the screensaver's on/off flag.
 */
#include <stdint.h>
#include <stddef.h>
#include <X11/Xlib.h>
#include <X11/extensions/Xfixes.h>

typedef uint16_t WCHAR;

static WCHAR fold(WCHAR c)
{
	if (c >= 'A' && c <= 'Z')
		return c + ('a' - 'A');
	return c;
}

static int is_digit(WCHAR c)
{
	return c >= '0' && c <= '9';
}

/* shlwapi: digit runs compare as numbers, the rest case-insensitively ("a2" < "a10"). */
int StrCmpLogicalW(const WCHAR *x, const WCHAR *y)
{
	if (x == NULL || y == NULL)
		return x == y ? 0 : (x == NULL ? -1 : 1);
	while (*x && *y) {
		if (is_digit(*x) && is_digit(*y)) {
			const WCHAR *xs, *ys;
			size_t xl = 0, yl = 0, i;
			while (*x == '0') x++;
			while (*y == '0') y++;
			xs = x;
			ys = y;
			while (is_digit(x[xl])) xl++;
			while (is_digit(y[yl])) yl++;
			if (xl != yl)
				return xl < yl ? -1 : 1;
			for (i = 0; i < xl; i++)
				if (xs[i] != ys[i])
					return xs[i] < ys[i] ? -1 : 1;
			x += xl;
			y += yl;
		} else {
			WCHAR a = fold(*x), b = fold(*y);
			if (a != b)
				return a < b ? -1 : 1;
			x++;
			y++;
		}
	}
	if (*x)
		return 1;
	if (*y)
		return -1;
	return 0;
}

/* user32 */
int SetForegroundWindow(void *hWnd) { return 1; }
int ShowWindow(void *hWnd, int nCmdShow) { return 1; }
int IsIconic(void *hWnd) { return 0; }
int GetWindowLongA(void *hWnd, int nIndex) { return 0; }

/* SPI_GETSCREENSAVERACTIVE (16) reads the flag, SPI_SETSCREENSAVERACTIVE (17) sets it to param */
static unsigned int screensaver_active = 1;

int SystemParametersInfo(unsigned int action, unsigned int param, unsigned int *value, unsigned int flags)
{
	if (action == 16)
		*value = screensaver_active;
	else if (action == 17)
		screensaver_active = param;
	return 1;
}

static Display *open_display(void)
{
	static Display *display;

	if (display == NULL) {
		XInitThreads();
		display = XOpenDisplay(NULL);
	}
	return display;
}

/* The display count of the pointer: shown while it is zero or more, as on Windows. */
int ShowCursor(int show)
{
	static int count;
	Display *display = open_display();
	int before = count;

	count += show ? 1 : -1;
	if (display != NULL && (before < 0) != (count < 0)) {
		if (count < 0)
			XFixesHideCursor(display, DefaultRootWindow(display));
		else
			XFixesShowCursor(display, DefaultRootWindow(display));
		XFlush(display);
	}
	return count;
}

/*
 * The window that holds the X input focus, as the handle WinForms gives a top-level form (Mono's
 * handle is the client window, the child of the top-level frame), or 0. With no window manager
 * the focus follows the pointer (PointerRoot): then it is the window under the pointer.
 */
void *GetForegroundWindow(void)
{
	Display *display = open_display();
	Window focus, below = None, root, parent, *children;
	unsigned int count, mask;
	int revert, x, y;

	if (display == NULL)
		return NULL;
	XGetInputFocus(display, &focus, &revert);
	if (focus == PointerRoot) {
		XQueryPointer(display, DefaultRootWindow(display), &root, &focus, &x, &y, &x, &y, &mask);
		if (focus != None)
			XQueryPointer(display, focus, &root, &below, &x, &y, &x, &y, &mask);
		return (void *)(below != None ? below : focus);
	}
	while (focus != None) {
		if (!XQueryTree(display, focus, &root, &parent, &children, &count))
			return NULL;
		if (children)
			XFree(children);
		if (parent == root)
			return (void *)(below != None ? below : focus);
		below = focus;
		focus = parent;
	}
	return NULL;
}

/* shell32 */
void SHChangeNotify(int eventId, unsigned int flags, void *item1, void *item2) { }

/* kernel32 */
unsigned int SetThreadExecutionState(unsigned int flags) { return 0x80000000u; }
