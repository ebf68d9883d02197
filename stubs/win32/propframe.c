/*
 * Stand-in for oleaut32's OleCreatePropertyFrame (the DirectShow filters' property pages).
 * Shows an X11 window titled "<caption> Properties" that lists the pages' CLSIDs; a key press
 * or a click closes it. The pages themselves are not shown. The window runs on its own thread
 * and the call returns at once: the caller's menu may still hold the pointer grab.
 */
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <X11/Xlib.h>

typedef struct {
	uint32_t Data1;
	uint16_t Data2, Data3;
	uint8_t Data4[8];
} CLSID;

struct frame {
	char title[256];
	char lines[8][64];
	unsigned count;
};

static void *show_frame(void *arg)
{
	struct frame *f = arg;
	Display *display = XOpenDisplay(NULL);
	Window window;
	Atom close;
	XEvent event;
	unsigned i;

	if (display == NULL) {
		free(f);
		return NULL;
	}
	window = XCreateSimpleWindow(display, DefaultRootWindow(display), 100, 100, 380, 40 + 20 * f->count, 1,
		BlackPixel(display, 0), WhitePixel(display, 0));
	XStoreName(display, window, f->title);
	close = XInternAtom(display, "WM_DELETE_WINDOW", False);
	XSetWMProtocols(display, window, &close, 1);
	XSelectInput(display, window, ExposureMask | KeyPressMask | ButtonPressMask);
	XMapRaised(display, window);
	for (;;) {
		XNextEvent(display, &event);
		if (event.type == Expose) {
			XDrawString(display, window, DefaultGC(display, 0), 10, 20, f->title, strlen(f->title));
			for (i = 0; i < f->count; i++)
				XDrawString(display, window, DefaultGC(display, 0), 10, 40 + 20 * i, f->lines[i], strlen(f->lines[i]));
		} else if (event.type == KeyPress || event.type == ButtonPress || event.type == ClientMessage) {
			break;
		}
	}
	XDestroyWindow(display, window);
	XCloseDisplay(display);
	free(f);
	return NULL;
}

int OleCreatePropertyFrame(void *owner, unsigned x, unsigned y, const uint16_t *caption, unsigned objects,
	void **unknowns, unsigned pages, const CLSID *ids, unsigned lcid, unsigned reserved, void *reserved2)
{
	struct frame *f = calloc(1, sizeof *f);
	pthread_t thread;
	unsigned n;

	for (n = 0; caption[n] && n < 200; n++)
		f->title[n] = caption[n] < 128 ? (char)caption[n] : '?';
	strcpy(f->title + n, " Properties");
	for (f->count = 0; f->count < pages && f->count < 8; f->count++) {
		const CLSID *c = &ids[f->count];
		snprintf(f->lines[f->count], sizeof f->lines[0], "Page {%08X-%04X-%04X-%02X%02X-%02X%02X%02X%02X%02X%02X}",
			c->Data1, c->Data2, c->Data3, c->Data4[0], c->Data4[1], c->Data4[2], c->Data4[3], c->Data4[4], c->Data4[5], c->Data4[6], c->Data4[7]);
	}
	if (pthread_create(&thread, NULL, show_frame, f) != 0) {
		free(f);
		return (int)0x80004005; /* E_FAIL */
	}
	pthread_detach(thread);
	return 0;
}
