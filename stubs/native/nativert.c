/*
 * Stand-in for the native half of the mixed-mode images of 001 and 006: the C/C++ runtime
 * functions their bridges call through DllImport("nativert"). Built by the build into
 * libnativert.so beside the assemblies. Only the functions a job calls are here.
 *
 * The bridges keep native pointers in 4-byte fields, as a 32-bit process does, so every block
 * handed out lies below 4 GiB and is given back to the system when freed.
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
#define LOW_END 0x100000000UL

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
