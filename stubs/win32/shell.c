/*
 * Stand-in for the shell32, user32 and kernel32 parts that the shell extension
 * (src/ContextMenuExtension) and its host (examples/ShellHost, in Explorer's place) call:
 * global memory with 32-bit handles, the CF_HDROP block read by DragQueryFile, popup menus,
 * and folder item id lists. Wide strings are UTF-16.
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

typedef uint16_t WCHAR;

#define MAX_PATH 260
#define MIIM_STATE 0x1
#define MIIM_ID 0x2
#define MIIM_TYPE 0x10
#define MFT_SEPARATOR 0x800

static size_t wlen(const WCHAR *s)
{
	size_t n = 0;
	while (s[n])
		n++;
	return n;
}

/* kernel32: a handle is the block's index + 1, so it fits in 32 bits. */
static void **blocks;
static uint32_t block_count;

uint32_t GlobalAlloc(uint32_t flags, size_t bytes)
{
	blocks = realloc(blocks, (block_count + 1) * sizeof *blocks);
	blocks[block_count] = calloc(1, bytes);
	return ++block_count;
}

void *GlobalLock(uint32_t hMem)
{
	return hMem == 0 || hMem > block_count ? NULL : blocks[hMem - 1];
}

int GlobalUnlock(uint32_t hMem)
{
	return 0;
}

/* shell32: CF_HDROP is a DROPFILES header, then the names from pFiles on, each ended by a
 * null, the list ended by a second null. */
typedef struct {
	uint32_t pFiles;
	int32_t x, y;
	int32_t fNC;
	int32_t fWide;
} DROPFILES;

/* iFile 0xFFFFFFFF: the count; a null buffer: the name's length; else the name, cut to cch - 1. */
uint32_t DragQueryFileW(uint32_t hDrop, uint32_t iFile, WCHAR *buffer, int cch)
{
	const DROPFILES *df = GlobalLock(hDrop);
	const WCHAR *name;
	uint32_t i = 0;
	size_t len;

	if (df == NULL)
		return 0;
	name = (const WCHAR *)((const char *)df + df->pFiles);
	while (*name && i != iFile) {
		name += wlen(name) + 1;
		i++;
	}
	if (iFile == 0xFFFFFFFFu)
		return i;
	len = wlen(name);
	if (buffer == NULL || len == 0)
		return len;
	if (cch <= 0)
		return 0;
	if (len > (size_t)cch - 1)
		len = cch - 1;
	memcpy(buffer, name, len * sizeof(WCHAR));
	buffer[len] = 0;
	return len;
}

/* An item id list here holds one SHITEMID per path component: cb (2 bytes, itself included),
 * then the component in UTF-16; a cb of 0 ends the list. */
void *ILCreateFromPathW(const WCHAR *path)
{
	size_t n = wlen(path), at = 0, i = 0;
	uint8_t *pidl = calloc(1, n * sizeof(WCHAR) + n * 2 + 4);

	while (i < n) {
		size_t start;
		uint16_t cb;
		while (i < n && path[i] == '/')
			i++;
		start = i;
		while (i < n && path[i] != '/')
			i++;
		if (i == start)
			break;
		cb = 2 + (i - start) * sizeof(WCHAR);
		memcpy(pidl + at, &cb, 2);
		memcpy(pidl + at + 2, path + start, cb - 2);
		at += cb;
	}
	return pidl;
}

/* The components joined by '/', from the root; the buffer holds MAX_PATH characters. */
int SHGetPathFromIDListW(const uint8_t *pidl, WCHAR *path)
{
	size_t at = 0;
	uint16_t cb;

	path[0] = '/';
	path[1] = 0;
	while (memcpy(&cb, pidl, 2), cb != 0) {
		size_t n = (cb - 2) / sizeof(WCHAR);
		if (at + 1 + n >= MAX_PATH)
			return 0;
		path[at++] = '/';
		memcpy(path + at, pidl + 2, n * sizeof(WCHAR));
		at += n;
		path[at] = 0;
		pidl += cb;
	}
	return 1;
}

/* user32: a menu keeps its items in order; handles are the menu's index + 1. */
typedef struct {
	uint32_t cbSize, fMask, fType, fState, wID;
	void *hSubMenu, *hbmpChecked, *hbmpUnchecked;
	uintptr_t dwItemData;
	WCHAR *dwTypeData;
	uint32_t cch;
	void *hbmpItem;
} MENUITEMINFOW;

struct menu_item {
	uint32_t type, state, id;
	WCHAR *text;
};

struct menu {
	uint32_t count;
	struct menu_item *items;
};

static struct menu *menus;
static uint32_t menu_count;

uint32_t CreatePopupMenu(void)
{
	menus = realloc(menus, (menu_count + 1) * sizeof *menus);
	memset(&menus[menu_count], 0, sizeof *menus);
	return ++menu_count;
}

/* Inserts before the item at position uItem (fByPosition, as the callers use it); past the end appends. */
int InsertMenuItemW(uint32_t hMenu, uint32_t uItem, int fByPosition, const MENUITEMINFOW *mii)
{
	struct menu *m;
	struct menu_item it = { 0, 0, 0, NULL };

	if (hMenu == 0 || hMenu > menu_count)
		return 0;
	m = &menus[hMenu - 1];
	if (mii->fMask & MIIM_TYPE) {
		it.type = mii->fType;
		if (!(it.type & MFT_SEPARATOR) && mii->dwTypeData != NULL) {
			it.text = calloc(mii->cch + 1, sizeof(WCHAR));
			memcpy(it.text, mii->dwTypeData, mii->cch * sizeof(WCHAR));
		}
	}
	if (mii->fMask & MIIM_ID)
		it.id = mii->wID;
	if (mii->fMask & MIIM_STATE)
		it.state = mii->fState;
	if (uItem > m->count)
		uItem = m->count;
	m->items = realloc(m->items, (m->count + 1) * sizeof *m->items);
	memmove(m->items + uItem + 1, m->items + uItem, (m->count - uItem) * sizeof *m->items);
	m->items[uItem] = it;
	m->count++;
	return 1;
}
