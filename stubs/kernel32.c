/*
 * Stand-in for kernel32.dll on Linux: the seven functions that IniFile and MemoryScanner import,
 * built into stubs/libkernel32.so and preloaded into Mono (see the README). The profile functions
 * keep a real INI text file, as Windows does. Under Mono a Process.Handle is a runtime pointer that
 * names no process, so VirtualQueryEx and ReadProcessMemory ignore it and answer for the calling
 * process itself, from /proc/self/maps and with process_vm_readv.
 */
#define _GNU_SOURCE
#include <inttypes.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/uio.h>
#include <unistd.h>

/* The file's lines, without their line ends. */
typedef struct
{
	char **line;
	int count;
} Ini;

static void ini_insert(Ini *ini, int at, char *line)
{
	ini->line = realloc(ini->line, (ini->count + 1) * sizeof(char *));
	memmove(ini->line + at + 1, ini->line + at, (ini->count - at) * sizeof(char *));
	ini->line[at] = line;
	ini->count++;
}

static void ini_remove(Ini *ini, int from, int to)
{
	for (int i = from; i < to; i++)
		free(ini->line[i]);
	memmove(ini->line + from, ini->line + to, (ini->count - to) * sizeof(char *));
	ini->count -= to - from;
}

/* A missing file reads as an empty one. */
static void ini_load(Ini *ini, const char *path)
{
	char *text = NULL;
	size_t capacity = 0;
	ssize_t length;
	FILE *file = fopen(path, "r");

	ini->line = NULL;
	ini->count = 0;
	while (file && (length = getline(&text, &capacity, file)) >= 0)
	{
		while (length > 0 && (text[length - 1] == '\n' || text[length - 1] == '\r'))
			text[--length] = 0;
		ini_insert(ini, ini->count, strdup(text));
	}
	free(text);
	if (file)
		fclose(file);
}

static void ini_free(Ini *ini)
{
	ini_remove(ini, 0, ini->count);
	free(ini->line);
}

/* Writes the lines back and frees them; nonzero on success. */
static int ini_save(Ini *ini, const char *path)
{
	FILE *file = fopen(path, "w");
	int ok = file != NULL;

	for (int i = 0; ok && i < ini->count; i++)
		ok = fprintf(file, "%s\n", ini->line[i]) >= 0;
	if (file && fclose(file) != 0)
		ok = 0;
	ini_free(ini);
	return ok;
}

static const char *skip_blanks(const char *s)
{
	while (*s == ' ' || *s == '\t')
		s++;
	return s;
}

/* Finds the name that starts s and ends at stop, without its blanks; its length, or -1. */
static int name_at(const char **s, char stop)
{
	const char *end;

	*s = skip_blanks(*s);
	end = strchr(*s, stop);
	if (!end)
		return -1;
	while (end > *s && (end[-1] == ' ' || end[-1] == '\t'))
		end--;
	return end - *s;
}

static int is_header(const char *line)
{
	return *skip_blanks(line) == '[';
}

static int name_is(const char *s, char stop, const char *name)
{
	int length = name_at(&s, stop);
	return length == (int)strlen(name) && strncasecmp(s, name, length) == 0;
}

/* The index of the section's header, or -1. */
static int find_section(Ini *ini, const char *section)
{
	for (int i = 0; i < ini->count; i++)
		if (is_header(ini->line[i]) && name_is(skip_blanks(ini->line[i]) + 1, ']', section))
			return i;
	return -1;
}

/* The index of the line after the section that starts at header. */
static int section_end(Ini *ini, int header)
{
	int i = header + 1;
	while (i < ini->count && !is_header(ini->line[i]))
		i++;
	return i;
}

/* The index of the key's line in the section that starts at header, or -1. */
static int find_key(Ini *ini, int header, const char *key)
{
	if (header < 0)
		return -1;
	for (int i = header + 1, end = section_end(ini, header); i < end; i++)
		if (name_is(ini->line[i], '=', key))
			return i;
	return -1;
}

/* Copies the key's value, or the default when the key is missing; returns the count copied. */
uint32_t GetPrivateProfileStringA(const char *section, const char *key, const char *defaultValue, char *buffer, uint32_t size, const char *path)
{
	Ini ini;
	int k;
	const char *value = defaultValue ? defaultValue : "";
	size_t length;

	ini_load(&ini, path);
	k = find_key(&ini, find_section(&ini, section), key);
	if (k >= 0)
		value = skip_blanks(strchr(ini.line[k], '=') + 1);
	length = strlen(value);
	while (k >= 0 && length > 0 && (value[length - 1] == ' ' || value[length - 1] == '\t'))
		length--;
	if (length >= size)
		length = size ? size - 1 : 0;
	if (size)
	{
		memcpy(buffer, value, length);
		buffer[length] = 0;
	}
	ini_free(&ini);
	return length;
}

/* The value's leading integer, or defaultValue when the key is missing. */
uint32_t GetPrivateProfileIntA(const char *section, const char *key, int32_t defaultValue, const char *path)
{
	Ini ini;
	int k;
	int32_t value = defaultValue;

	ini_load(&ini, path);
	k = find_key(&ini, find_section(&ini, section), key);
	if (k >= 0)
		value = (int32_t)strtol(strchr(ini.line[k], '=') + 1, NULL, 10);
	ini_free(&ini);
	return value;
}

static char *key_line(const char *key, const char *value)
{
	char *line = malloc(strlen(key) + strlen(value) + 2);
	sprintf(line, "%s=%s", key, value);
	return line;
}

/* The header of the section, added at the file's end when it is missing. */
static int add_section(Ini *ini, const char *section)
{
	int header = find_section(ini, section);
	char *line;

	if (header >= 0)
		return header;
	line = malloc(strlen(section) + 3);
	sprintf(line, "[%s]", section);
	ini_insert(ini, ini->count, line);
	return ini->count - 1;
}

/* A NULL key removes the section; a NULL value removes the key. */
int32_t WritePrivateProfileStringA(const char *section, const char *key, const char *value, const char *path)
{
	Ini ini;
	int header, k;

	ini_load(&ini, path);
	header = find_section(&ini, section);
	k = key ? find_key(&ini, header, key) : -1;
	if (!key)
	{
		if (header >= 0)
			ini_remove(&ini, header, section_end(&ini, header));
	}
	else if (!value)
	{
		if (k >= 0)
			ini_remove(&ini, k, k + 1);
	}
	else if (k >= 0)
	{
		free(ini.line[k]);
		ini.line[k] = key_line(key, value);
	}
	else
	{
		header = add_section(&ini, section);
		ini_insert(&ini, section_end(&ini, header), key_line(key, value));
	}
	return ini_save(&ini, path);
}

/* data holds "key=value" strings, each null-terminated, then one more null; NULL data removes
 * the section. */
int32_t WritePrivateProfileSectionA(const char *section, const char *data, const char *path)
{
	Ini ini;
	int header, end;

	ini_load(&ini, path);
	header = find_section(&ini, section);
	if (header >= 0)
		ini_remove(&ini, data ? header + 1 : header, section_end(&ini, header));
	if (data)
	{
		header = add_section(&ini, section);
		for (end = header + 1; *data; data += strlen(data) + 1)
			ini_insert(&ini, end++, strdup(data));
	}
	return ini_save(&ini, path);
}

/* Each name null-terminated, then one more null; returns the count without that last null. */
uint32_t GetPrivateProfileSectionNamesA(char *buffer, uint32_t size, const char *path)
{
	Ini ini;
	uint32_t used = 0;

	ini_load(&ini, path);
	for (int i = 0; i < ini.count; i++)
	{
		const char *name = skip_blanks(ini.line[i]) + 1;
		int length;

		if (!is_header(ini.line[i]) || (length = name_at(&name, ']')) < 0)
			continue;
		if (used + length + 2 > size)
			break;
		memcpy(buffer + used, name, length);
		used += length;
		buffer[used++] = 0;
	}
	if (size)
		buffer[used] = 0;
	ini_free(&ini);
	return used;
}

/* Win32's MEMORY_BASIC_INFORMATION64, as MemoryScanner.MemoryRegion lays it out. */
typedef struct
{
	uint64_t BaseAddress;
	uint64_t AllocationBase;
	uint32_t AllocationProtect;
	uint32_t PartitionId;
	uint64_t RegionSize;
	uint32_t State;
	uint32_t Protect;
	uint32_t Type;
	uint32_t Reserved;
} MemoryRegion;

static uint32_t protection(const char *perms)
{
	if (perms[2] == 'x')
		return perms[1] == 'w' ? 0x40 : 0x20;
	if (perms[1] == 'w')
		return 0x04;
	return perms[0] == 'r' ? 0x02 : 0x01;
}

/* Describes the mapping that holds the address, or the gap before the next one; 0 past the last
 * mapping. */
int32_t VirtualQueryEx(void *process, uint64_t address, MemoryRegion *region, int32_t length)
{
	FILE *maps = fopen("/proc/self/maps", "r");
	char *line = NULL, perms[5];
	size_t capacity = 0;
	uint64_t start, end, base = address & ~(uint64_t)(sysconf(_SC_PAGESIZE) - 1);
	int found = 0;

	while (maps && !found && getline(&line, &capacity, maps) >= 0)
		found = sscanf(line, "%" SCNx64 "-%" SCNx64 " %4s", &start, &end, perms) == 3 && end > base;
	free(line);
	if (maps)
		fclose(maps);
	if (!found)
		return 0;

	memset(region, 0, sizeof *region);
	region->BaseAddress = base;
	if (start > base)
	{
		region->RegionSize = start - base;
		region->State = 0x10000;
		region->Protect = 0x01;
	}
	else
	{
		region->AllocationBase = start;
		region->RegionSize = end - base;
		region->State = 0x1000;
		region->Protect = region->AllocationProtect = protection(perms);
	}
	return sizeof *region;
}

/* Nonzero only when every byte was read; MemoryScanner passes 0 for the count's address. */
int32_t ReadProcessMemory(void *process, uint64_t address, void *buffer, uint64_t size, int32_t bytesRead)
{
	struct iovec local = { buffer, size }, remote = { (void *)(uintptr_t)address, size };
	return process_vm_readv(getpid(), &local, 1, &remote, 1, 0) == (ssize_t)size;
}
