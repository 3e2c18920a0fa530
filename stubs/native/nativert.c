/*
 * Stand-in for the native half of the mixed-mode images of 001 and 006: the C/C++ runtime
 * functions their bridges call through DllImport("nativert"). Built by the build into
 * libnativert.so beside the assemblies. Only the functions the bridges reach are here.
 *
 * The bridges keep native pointers in 4-byte fields, as a 32-bit process does, so every block
 * handed out lies below 2 GiB, where a 32-bit process's heap lies, and is given back to the
 * system when freed. Below 2 GiB such a field read as a signed int still gives the address.
 */
#define _GNU_SOURCE
#include <stddef.h>
#include <stdint.h>
#include <string.h>
#include <sys/mman.h>
#include <unistd.h>

#ifndef MAP_FIXED_NOREPLACE
#define MAP_FIXED_NOREPLACE 0x100000
#endif

#define LOW_START 0x10000000UL
#define LOW_END 0x80000000UL

/* Where the search for a free low range starts next. */
static uintptr_t low_cursor = LOW_START;

/* Each block is preceded by a 16-byte header holding the length of its mapping. */
static void *low_alloc(size_t size)
{
    size_t page = (size_t)sysconf(_SC_PAGESIZE);
    size_t total = (size + 16 + page - 1) / page * page;
    void *map = MAP_FAILED;
    /* Two passes over the low range, the second from its start, so freed ranges are reused. */
    for (int pass = 0; pass < 2 && map == MAP_FAILED; pass++) {
        if (pass == 1)
            low_cursor = LOW_START;
        while (low_cursor + total <= LOW_END) {
            map = mmap((void *)low_cursor, total, PROT_READ | PROT_WRITE,
                       MAP_PRIVATE | MAP_ANONYMOUS | MAP_FIXED_NOREPLACE, -1, 0);
            if (map != MAP_FAILED && (uintptr_t)map != low_cursor) {
                munmap(map, total); /* a kernel that took the address as a hint only */
                map = MAP_FAILED;
            }
            low_cursor += total;
            if (map != MAP_FAILED)
                break;
        }
    }
    if (map == MAP_FAILED)
        return NULL;
    *(size_t *)map = total;
    return (char *)map + 16;
}

static void low_free(void *memory)
{
    if (memory == NULL)
        return;
    char *map = (char *)memory - 16;
    munmap(map, *(size_t *)map);
}

/* operator new: size bytes, or null when none are left. */
void *AllocateNative(uint32_t size)
{
    return low_alloc(size);
}

/* operator delete. */
void FreeNativeRaw(void *memory)
{
    low_free(memory);
}

/* 006: operator new and operator delete. */
void *AllocateBlock(uint32_t size)
{
    return low_alloc(size);
}

void ReleaseMemory(void *memory)
{
    low_free(memory);
}

/*
 * 006: the 4-byte shared-text wrapper. Its field holds the address (below 2 GiB) of a record
 * shared by every copy, whose first 4 bytes count those copies; the last release frees it.
 */
static uint32_t *shared_record(uint32_t *wrapper)
{
    return (uint32_t *)(uintptr_t)*wrapper;
}

/* Copy constructor. */
uint32_t *AddObject(uint32_t *self, uint32_t *other)
{
    *self = *other;
    if (*self != 0)
        ++*shared_record(self);
    return self;
}

/* Destructor. */
void ReleaseObject(uint32_t *self)
{
    uint32_t *record = shared_record(self);
    if (record != NULL && --*record == 0)
        low_free(record);
    *self = 0;
}

/* Assignment. */
uint32_t *MergeObjects(uint32_t *self, uint32_t *other)
{
    if (self != other) {
        uint32_t kept = *other;
        if (kept != 0)
            ++*(uint32_t *)(uintptr_t)kept;
        ReleaseObject(self);
        *self = kept;
    }
    return self;
}

/*
 * 006: the runtime's narrow string (28 bytes): text of up to 15 characters in place at +4,
 * longer text in a block whose address is at +4; the length at +20, the capacity at +24.
 */
char *GetTextBuffer(char *text)
{
    if (*(uint32_t *)(text + 24) >= 16)
        return (char *)(uintptr_t)*(uint32_t *)(text + 4);
    return text + 4;
}

/* 006: pointer encoding; this platform's encoding leaves a pointer as it is. */
void *DuplicateBlock(void *pointer)
{
    return pointer;
}

/*
 * 006: the process's native context, which the bridge's init blocks enter and leave: one 4-byte
 * value below 2 GiB, made on the first CreateContext. The status is nonzero once it is made, and
 * a new session starts it again from 0.
 */
static uint32_t *process_context;

void *CreateContext(void)
{
    if (process_context == NULL) {
        process_context = low_alloc(4);
        if (process_context != NULL)
            *process_context = 0;
    }
    return process_context;
}

int GetContextStatus(void)
{
    return process_context != NULL;
}

void StartSession(void)
{
    if (process_context != NULL)
        *process_context = 0;
}

/* 006: the narrow string's append of zero-ended text; the text moves to a block once it no longer
 * fits its place. */
char *AppendText(char *text, const char *more)
{
    uint32_t size = *(uint32_t *)(text + 20), capacity = *(uint32_t *)(text + 24);
    size_t length = strlen(more);
    if (size + length > capacity) {
        char *block = low_alloc(size + length + 1);
        if (block == NULL)
            return text;
        memcpy(block, GetTextBuffer(text), size);
        if (capacity >= 16)
            low_free((void *)(uintptr_t)*(uint32_t *)(text + 4));
        *(uint32_t *)(text + 4) = (uint32_t)(uintptr_t)block;
        *(uint32_t *)(text + 24) = size + length;
    }
    memcpy(GetTextBuffer(text) + size, more, length + 1);
    *(uint32_t *)(text + 20) = size + length;
    return text;
}

/* 006: the narrow string's destructor: a block is freed and the string left empty. */
void DisposeText(char *text)
{
    if (*(uint32_t *)(text + 24) >= 16)
        low_free((void *)(uintptr_t)*(uint32_t *)(text + 4));
    *(uint32_t *)(text + 20) = 0;
    *(uint32_t *)(text + 24) = 15;
    text[4] = 0;
}
