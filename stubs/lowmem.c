/*
 * Stands in for the 32-bit address space that WrapperClickJ2534.cs assumes: it passes every
 * pointer to the driver as a uint and computes message addresses with (int)IntPtr. Under a
 * 64-bit Mono, LD_PRELOAD this allocator: malloc and its kin (and so Marshal.AllocHGlobal) then
 * serve memory from mappings below 2 GiB, which such casts keep intact. Build with -fno-builtin,
 * or GCC turns the malloc + memset in calloc back into a call to calloc.
 *
 * Blocks up to 1 MiB come from power-of-two classes (16 B .. 1 MiB) cut from 64 MiB arenas and
 * kept on free lists; larger ones get a mapping of their own. A 16-byte header before each block
 * holds its capacity and its class (or LARGE, or ALIGNED with the offset to the real block).
 */
#define _GNU_SOURCE
#include <errno.h>
#include <pthread.h>
#include <stddef.h>
#include <stdint.h>
#include <string.h>
#include <sys/mman.h>
#include <unistd.h>

#ifndef MAP_FIXED_NOREPLACE
#define MAP_FIXED_NOREPLACE 0x100000
#endif

#define LIMIT 0x80000000UL
#define ARENA (64UL << 20)
#define NCLASS 17
#define LARGE 0x100
#define ALIGNED 0x200

typedef struct { size_t cap, tag; } hdr;

static pthread_mutex_t mu = PTHREAD_MUTEX_INITIALIZER;
static void *free_list[NCLASS];
static char *bump, *bump_end;
static uintptr_t hint = 0x10000000;

/* A fresh mapping of len bytes that ends below 2 GiB, or NULL. Called with mu held. */
static void *low_map(size_t len)
{
#if defined(__x86_64__)
    void *p = mmap(NULL, len, PROT_READ | PROT_WRITE, MAP_PRIVATE | MAP_ANONYMOUS | MAP_32BIT, -1, 0);
    if (p != MAP_FAILED && (uintptr_t)p + len <= LIMIT)
        return p;
    if (p != MAP_FAILED)
        munmap(p, len);
#endif
    /* Elsewhere (and when the 32-bit window is full) try addresses below 2 GiB one by one;
     * a kernel without MAP_FIXED_NOREPLACE takes the address as a hint and may map elsewhere. */
    for (int pass = 0; pass < 2; pass++, hint = 0x1000000) {
        for (; hint + len <= LIMIT; hint += 1UL << 20) {
            void *q = mmap((void *)hint, len, PROT_READ | PROT_WRITE,
                           MAP_PRIVATE | MAP_ANONYMOUS | MAP_FIXED_NOREPLACE, -1, 0);
            if (q == (void *)hint) {
                hint += len;
                return q;
            }
            if (q != MAP_FAILED)
                munmap(q, len);
        }
    }
    errno = ENOMEM;
    return NULL;
}

/* A fork taken while another thread holds mu (Mono's Process.Start forks a threaded process)
 * would leave the child's first malloc waiting forever: mu is held across fork instead. */
static void lock_mu(void) { pthread_mutex_lock(&mu); }
static void unlock_mu(void) { pthread_mutex_unlock(&mu); }
__attribute__((constructor)) static void hold_mu_across_fork(void)
{
    pthread_atfork(lock_mu, unlock_mu, unlock_mu);
}

static size_t page_round(size_t n)
{
    size_t pg = (size_t)sysconf(_SC_PAGESIZE);
    return (n + pg - 1) & ~(pg - 1);
}

void *malloc(size_t n)
{
    hdr *h;
    pthread_mutex_lock(&mu);
    if (n > (16UL << (NCLASS - 1))) {
        size_t len = n > LIMIT ? 0 : page_round(n + sizeof(hdr));
        h = len ? low_map(len) : NULL;
        if (h) {
            h->cap = len - sizeof(hdr);
            h->tag = LARGE;
        }
    } else {
        size_t k = 0;
        while ((16UL << k) < n)
            k++;
        h = free_list[k] ? (hdr *)free_list[k] - 1 : NULL;
        if (h) {
            free_list[k] = *(void **)(h + 1);
        } else {
            size_t need = sizeof(hdr) + (16UL << k);
            if (bump == NULL || (size_t)(bump_end - bump) < need) {
                bump = low_map(ARENA);
                bump_end = bump ? bump + ARENA : NULL;
            }
            if (bump) {
                h = (hdr *)bump;
                bump += need;
                h->cap = 16UL << k;
                h->tag = k;
            }
        }
    }
    pthread_mutex_unlock(&mu);
    if (!h)
        errno = ENOMEM;
    return h ? h + 1 : NULL;
}

/* Pointers at or above 2 GiB were not made here (the loader's own early blocks): left alone. */
static int ours(void *p)
{
    return p && (uintptr_t)p < LIMIT;
}

void free(void *p)
{
    if (!ours(p))
        return;
    hdr *h = (hdr *)p - 1;
    if (h->tag == ALIGNED) {
        p = (char *)p - h->cap;
        h = (hdr *)p - 1;
    }
    if (h->tag == LARGE) {
        munmap(h, h->cap + sizeof(hdr));
        return;
    }
    pthread_mutex_lock(&mu);
    *(void **)p = free_list[h->tag];
    free_list[h->tag] = p;
    pthread_mutex_unlock(&mu);
}

size_t malloc_usable_size(void *p)
{
    if (!ours(p))
        return 0;
    hdr *h = (hdr *)p - 1;
    if (h->tag == ALIGNED)
        return ((hdr *)((char *)p - h->cap) - 1)->cap - h->cap;
    return h->cap;
}

void *calloc(size_t a, size_t b)
{
    size_t n;
    if (__builtin_mul_overflow(a, b, &n)) {
        errno = ENOMEM;
        return NULL;
    }
    void *p = malloc(n);
    if (p)
        memset(p, 0, n);
    return p;
}

void *realloc(void *p, size_t n)
{
    if (!p)
        return malloc(n);
    if (n == 0) {
        free(p);
        return NULL;
    }
    size_t have = ours(p) ? malloc_usable_size(p) : n;
    if (ours(p) && n <= have)
        return p;
    void *q = malloc(n);
    if (q) {
        memcpy(q, p, have < n ? have : n);
        free(p);
    }
    return q;
}

void *memalign(size_t al, size_t n)
{
    if (al <= sizeof(hdr))
        return malloc(n);
    if (al & (al - 1)) {
        errno = EINVAL;
        return NULL;
    }
    char *r = malloc(n + al + sizeof(hdr));
    if (!r)
        return NULL;
    char *p = (char *)(((uintptr_t)r + sizeof(hdr) + al - 1) & ~(uintptr_t)(al - 1));
    hdr *h = (hdr *)p - 1;
    h->cap = p - r;
    h->tag = ALIGNED;
    return p;
}

int posix_memalign(void **pp, size_t al, size_t n)
{
    if (al < sizeof(void *) || (al & (al - 1)))
        return EINVAL;
    void *p = memalign(al, n);
    if (!p)
        return ENOMEM;
    *pp = p;
    return 0;
}

void *aligned_alloc(size_t al, size_t n)
{
    return memalign(al, n);
}

void *valloc(size_t n)
{
    return memalign((size_t)sysconf(_SC_PAGESIZE), n);
}

void *pvalloc(size_t n)
{
    return memalign((size_t)sysconf(_SC_PAGESIZE), page_round(n));
}
