/*
 * Stand-in for user32's low-level keyboard hook (SetWindowsHookEx with WH_KEYBOARD_LL,
 * CallNextHookEx, UnhookWindowsHookEx). The media keys XF86AudioPlay/Next/Prev/Stop are
 * grabbed on the X root window through a display connection of the hook's own; a thread
 * of its own reads their presses and calls the hook procedure with HC_ACTION, WM_KEYDOWN
 * and a KBDLLHOOKSTRUCT carrying the matching VK_MEDIA_* code, as Windows does.
 */
#include <stdint.h>
#include <stdlib.h>
#include <unistd.h>
#include <poll.h>
#include <pthread.h>
#include <X11/Xlib.h>
#include <X11/XF86keysym.h>

#define WH_KEYBOARD_LL 13
#define HC_ACTION 0
#define WM_KEYDOWN 0x0100
#define MEDIA_KEYS 4

typedef intptr_t (*HOOKPROC)(int code, uintptr_t wParam, intptr_t lParam);

typedef struct {
	uint32_t vkCode, scanCode, flags, time;
	uintptr_t dwExtraInfo;
} KBDLLHOOKSTRUCT;

static const KeySym media_syms[MEDIA_KEYS] = { XF86XK_AudioPlay, XF86XK_AudioNext, XF86XK_AudioPrev, XF86XK_AudioStop };
/* VK_MEDIA_PLAY_PAUSE, VK_MEDIA_NEXT_TRACK, VK_MEDIA_PREV_TRACK, VK_MEDIA_STOP */
static const uint32_t media_vks[MEDIA_KEYS] = { 0xB3, 0xB0, 0xB1, 0xB2 };

struct hook {
	HOOKPROC proc;
	Display *display;
	KeyCode keycodes[MEDIA_KEYS];
	int stop[2];	/* a byte written to this pipe ends the thread */
	pthread_t thread;
};

static void *hook_thread(void *arg)
{
	struct hook *h = arg;
	struct pollfd fds[2] = { { ConnectionNumber(h->display), POLLIN, 0 }, { h->stop[0], POLLIN, 0 } };
	XEvent ev;
	int i;

	for (;;) {
		while (XPending(h->display)) {
			XNextEvent(h->display, &ev);
			if (ev.type != KeyPress)
				continue;
			for (i = 0; i < MEDIA_KEYS; i++)
				if (h->keycodes[i] && h->keycodes[i] == ev.xkey.keycode) {
					KBDLLHOOKSTRUCT kb = { media_vks[i], ev.xkey.keycode, 0, ev.xkey.time, 0 };
					h->proc(HC_ACTION, WM_KEYDOWN, (intptr_t)&kb);
				}
		}
		if (poll(fds, 2, -1) > 0 && fds[1].revents)
			return NULL;
	}
}

void *SetWindowsHookEx(int idHook, HOOKPROC proc, void *hMod, uint32_t threadId)
{
	struct hook *h;
	Window root;
	int i;

	if (idHook != WH_KEYBOARD_LL)
		return NULL;
	XInitThreads();
	h = calloc(1, sizeof *h);
	h->proc = proc;
	h->display = XOpenDisplay(NULL);
	if (h->display == NULL || pipe(h->stop) != 0) {
		if (h->display)
			XCloseDisplay(h->display);
		free(h);
		return NULL;
	}
	root = DefaultRootWindow(h->display);
	for (i = 0; i < MEDIA_KEYS; i++) {
		h->keycodes[i] = XKeysymToKeycode(h->display, media_syms[i]);
		if (h->keycodes[i])
			XGrabKey(h->display, h->keycodes[i], AnyModifier, root, True, GrabModeAsync, GrabModeAsync);
	}
	XSync(h->display, False);
	pthread_create(&h->thread, NULL, hook_thread, h);
	return h;
}

/* There is one hook in the chain, so no next procedure to hand the event to. */
intptr_t CallNextHookEx(void *hhk, int code, uintptr_t wParam, intptr_t lParam)
{
	return 0;
}

int UnhookWindowsHookEx(void *hhk)
{
	struct hook *h = hhk;

	if (h == NULL || write(h->stop[1], "", 1) != 1)
		return 0;
	pthread_join(h->thread, NULL);
	XCloseDisplay(h->display);	/* releases the grabs */
	close(h->stop[0]);
	close(h->stop[1]);
	free(h);
	return 1;
}
