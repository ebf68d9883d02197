/*
 * Stand-in for user32's low-level keyboard hook (SetWindowsHookEx with WH_KEYBOARD_LL,
 * CallNextHookEx, UnhookWindowsHookEx). While a hook is set, the media keys XF86AudioPlay/Next/
 * Prev/Stop are grabbed on the X root window through a display connection of the stand-in's own;
 * a thread of its own reads their presses and calls the newest hook procedure with HC_ACTION,
 * WM_KEYDOWN and a KBDLLHOOKSTRUCT carrying the matching VK_MEDIA_* code, as Windows does.
 * CallNextHookEx hands the event to the hook set before it.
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

struct hook {
	HOOKPROC proc;
	struct hook *next;	/* set before this one */
};

static const KeySym media_syms[MEDIA_KEYS] = { XF86XK_AudioPlay, XF86XK_AudioNext, XF86XK_AudioPrev, XF86XK_AudioStop };
/* VK_MEDIA_PLAY_PAUSE, VK_MEDIA_NEXT_TRACK, VK_MEDIA_PREV_TRACK, VK_MEDIA_STOP */
static const uint32_t media_vks[MEDIA_KEYS] = { 0xB3, 0xB0, 0xB1, 0xB2 };

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static struct hook *chain;	/* newest first */
static Display *display;
static KeyCode keycodes[MEDIA_KEYS];
static int stop[2];	/* a byte written to this pipe ends the thread */
static pthread_t thread;

static void *hook_thread(void *arg)
{
	struct pollfd fds[2] = { { ConnectionNumber(display), POLLIN, 0 }, { stop[0], POLLIN, 0 } };
	XEvent ev;
	int i;

	for (;;) {
		while (XPending(display)) {
			XNextEvent(display, &ev);
			if (ev.type != KeyPress)
				continue;
			for (i = 0; i < MEDIA_KEYS; i++)
				if (keycodes[i] && keycodes[i] == ev.xkey.keycode) {
					KBDLLHOOKSTRUCT kb = { media_vks[i], ev.xkey.keycode, 0, ev.xkey.time, 0 };
					pthread_mutex_lock(&lock);
					if (chain)
						chain->proc(HC_ACTION, WM_KEYDOWN, (intptr_t)&kb);
					pthread_mutex_unlock(&lock);
				}
		}
		if (poll(fds, 2, -1) > 0 && fds[1].revents)
			return NULL;
	}
}

void *SetWindowsHookEx(int idHook, HOOKPROC proc, void *hMod, uint32_t threadId)
{
	struct hook *h;
	int i;

	if (idHook != WH_KEYBOARD_LL)
		return NULL;
	pthread_mutex_lock(&lock);
	if (chain == NULL) {
		XInitThreads();
		display = XOpenDisplay(NULL);
		if (display == NULL || pipe(stop) != 0) {
			if (display)
				XCloseDisplay(display);
			pthread_mutex_unlock(&lock);
			return NULL;
		}
		for (i = 0; i < MEDIA_KEYS; i++) {
			keycodes[i] = XKeysymToKeycode(display, media_syms[i]);
			if (keycodes[i])
				XGrabKey(display, keycodes[i], AnyModifier, DefaultRootWindow(display), True, GrabModeAsync, GrabModeAsync);
		}
		XSync(display, False);
		pthread_create(&thread, NULL, hook_thread, NULL);
	}
	h = malloc(sizeof *h);
	h->proc = proc;
	h->next = chain;
	chain = h;
	pthread_mutex_unlock(&lock);
	return h;
}

/* Called from inside a hook procedure, on the hook thread, which holds the lock. */
intptr_t CallNextHookEx(void *hhk, int code, uintptr_t wParam, intptr_t lParam)
{
	struct hook *h = hhk;

	if (h == NULL || h->next == NULL)
		return 0;
	return h->next->proc(code, wParam, lParam);
}

int UnhookWindowsHookEx(void *hhk)
{
	struct hook **p;
	int last;

	pthread_mutex_lock(&lock);
	for (p = &chain; *p && *p != hhk; p = &(*p)->next)
		;
	if (*p == NULL) {
		pthread_mutex_unlock(&lock);
		return 0;
	}
	*p = (*p)->next;
	free(hhk);
	last = chain == NULL;
	pthread_mutex_unlock(&lock);
	if (last) {
		/* the thread ends, and closing the connection releases the grabs */
		if (write(stop[1], "", 1) == 1)
			pthread_join(thread, NULL);
		XCloseDisplay(display);
		close(stop[0]);
		close(stop[1]);
	}
	return 1;
}
