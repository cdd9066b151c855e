/*
 * Stand-in for the Windows DLLs that LogicNP.EZShellExtensions calls through DllImport
 * (shell32.dll, user32.dll, ole32.dll, propsys.dll), for running the library under Mono.
 * build.sh builds it into one shared object and copies it under each DLL name.
 * Only the functions that the extensions and their host reach are here.
 * Strings of CharSet.Auto imports are UTF-8 under Mono; LPWStr strings are UTF-16.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define S_OK 0
#define HRESULT_FILE_NOT_FOUND ((int32_t)0x80070002)
#define MF_BYPOSITION 0x400
#define TYMED_HGLOBAL 1
#define MAX_PATH 260

/* shell32: nothing to notify here. */
void SHChangeNotify(int32_t eventId, uint32_t flags, void *item1, void *item2)
{
}

/* shell32: an item id list of one item that holds the path (UTF-8), then the zero terminator. */
void *ILCreateFromPath(const char *path)
{
	size_t size = strlen(path) + 1;
	char *pidl = calloc(1, 2 + size + 2);
	*(uint16_t *)pidl = (uint16_t)(2 + size);
	memcpy(pidl + 2, path, size);
	return pidl;
}

void ILFree(void *pidl)
{
	free(pidl);
}

int32_t SHGetPathFromIDList(const uint16_t *pidl, char *path)
{
	path[0] = 0;
	if (!pidl || *pidl == 0)
		return 0;
	snprintf(path, MAX_PATH, "%s", (const char *)(pidl + 1));
	return 1;
}

/* Writes a UTF-16 string as UTF-8 (characters of the basic plane). */
static void utf16_to_utf8(const uint16_t *in, char *out, size_t size)
{
	size_t n = 0;
	for (; *in && n + 4 < size; in++) {
		uint16_t c = *in;
		if (c < 0x80) {
			out[n++] = (char)c;
		} else if (c < 0x800) {
			out[n++] = (char)(0xC0 | (c >> 6));
			out[n++] = (char)(0x80 | (c & 0x3F));
		} else {
			out[n++] = (char)(0xE0 | (c >> 12));
			out[n++] = (char)(0x80 | ((c >> 6) & 0x3F));
			out[n++] = (char)(0x80 | (c & 0x3F));
		}
	}
	out[n] = 0;
}

/* propsys: a schema is accepted when its file exists and can be read. */
static int32_t check_schema(const uint16_t *path)
{
	char name[4096];
	FILE *file;
	utf16_to_utf8(path, name, sizeof name);
	file = fopen(name, "rb");
	if (!file)
		return HRESULT_FILE_NOT_FOUND;
	fclose(file);
	return S_OK;
}

int32_t PSRegisterPropertySchema(const uint16_t *path)
{
	return check_schema(path);
}

int32_t PSUnregisterPropertySchema(const uint16_t *path)
{
	return check_schema(path);
}

/* user32: a small in-memory menu. */
typedef struct {
	int32_t id;
	char *text;
} menu_item;

typedef struct {
	int32_t count;
	menu_item *items;
} menu;

void *CreatePopupMenu(void)
{
	return calloc(1, sizeof(menu));
}

int32_t DestroyMenu(menu *m)
{
	int32_t i;
	for (i = 0; i < m->count; i++)
		free(m->items[i].text);
	free(m->items);
	free(m);
	return 1;
}

int32_t GetMenuItemCount(menu *m)
{
	return m->count;
}

static int32_t find_item(menu *m, int32_t item, int32_t flags)
{
	int32_t i;
	if (flags & MF_BYPOSITION)
		return item >= 0 && item < m->count ? item : -1;
	for (i = 0; i < m->count; i++)
		if (m->items[i].id == item)
			return i;
	return -1;
}

int64_t InsertMenu(menu *m, int32_t position, int32_t flags, int32_t id, const char *text)
{
	int32_t at = find_item(m, position, flags);
	if (at < 0)
		at = m->count;
	m->items = realloc(m->items, (m->count + 1) * sizeof(menu_item));
	memmove(&m->items[at + 1], &m->items[at], (m->count - at) * sizeof(menu_item));
	m->items[at].id = id;
	m->items[at].text = strdup(text ? text : "");
	m->count++;
	return 1;
}

int32_t GetMenuItemID(menu *m, int32_t position)
{
	return position >= 0 && position < m->count ? m->items[position].id : -1;
}

int32_t GetMenuString(menu *m, int32_t item, char *buffer, int32_t size, int32_t flags)
{
	int32_t at = find_item(m, item, flags);
	if (at < 0 || size <= 0)
		return 0;
	snprintf(buffer, size, "%s", m->items[at].text);
	return (int32_t)strlen(buffer);
}

/* shell32: the files of a DROPFILES block (file names of UTF-16, as the shell gives them). */
typedef struct {
	uint32_t pFiles;
	int32_t x, y;
	int32_t fNC;
	int32_t fWide;
} DROPFILES;

int32_t DragQueryFile(DROPFILES *drop, int32_t index, char *buffer, int32_t size)
{
	const uint16_t *name = (const uint16_t *)((const char *)drop + drop->pFiles);
	char file[4096];
	int32_t count = 0;
	while (*name) {
		if (count == index) {
			utf16_to_utf8(name, file, sizeof file);
			if (buffer && size > 0)
				snprintf(buffer, size, "%s", file);
			return (int32_t)strlen(file);
		}
		while (*name)
			name++;
		name++;
		count++;
	}
	return index == -1 ? count : 0;
}

/* ole32: frees the data of a storage medium, or hands it back to its owner. */
typedef struct {
	uint32_t (**vtbl)(void *);
} unknown;

typedef struct {
	int32_t tymed;
	void *data;
	unknown *pUnkForRelease;
} STGMEDIUM;

void ReleaseStgMedium(STGMEDIUM *medium)
{
	if (medium->pUnkForRelease)
		medium->pUnkForRelease->vtbl[2](medium->pUnkForRelease);
	else if (medium->tymed == TYMED_HGLOBAL)
		free(medium->data);
	medium->data = NULL;
	medium->pUnkForRelease = NULL;
}
