/*
 * Stand-in for CommonNative.dll, the missing native helper of the game, built for this machine
 * (see 001 CommonNative.cs for the managed side). EntryPoint checks the caller's InitParam and
 * fills its FuncTable. Device parts are stand-ins: keys come from a queue fed by pushKey (the one
 * export added here), sounds are registered by name and played as no-ops, the idle hook counts
 * nothing. Data parts do real work:
 *   Filter(version 1 or 2, in, in_size, out, &out_size, save): a reversible byte transform that
 *     keeps the length. out == NULL: *out_size = in_size. Else *out_size must be >= in_size; out
 *     gets in_size bytes and *out_size = in_size. save encodes, !save decodes:
 *     c[i] = p[i] ^ k[i] ^ c[i-1] (c[-1] = 0), k = xorshift64 stream seeded by the version.
 *   getCheck(version 1 or 2, in, in_size, out, out_size): the first out_size (1..32) bytes of
 *     the SHA-256 of in.
 *   random(&n): splitmix64, seeded from the clock and process id at EntryPoint.
 * Every function returns 0 on success, else an error code.
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <unistd.h>
#include <pthread.h>

#define SIGNATURE 343342430
#define EXPORT __attribute__((visibility("default")))

typedef uint16_t wchar16; /* the LPWStr strings the managed side sends are UTF-16 */

typedef struct { int32_t size; int32_t signature; } InitParam;
typedef struct { int32_t VirtualKey; int32_t Pressed; } KeyData;

typedef struct {
    int32_t size;
    int64_t (*create)(void *wnd);
    void (*destroy)(void);
    int64_t (*soundCreate)(const wchar16 *name, const wchar16 *file, int32_t pan);
    int64_t (*soundPlay)(const wchar16 *name);
    int64_t (*soundStop)(const wchar16 *name);
    void (*soundDestroy)(const wchar16 *name);
    int64_t (*getKeyboard)(KeyData **keys, int32_t *size);
    int64_t (*Filter)(int32_t version, const uint8_t *in, int64_t in_size, uint8_t *out, int64_t *out_size, int32_t save);
    int64_t (*getCheck)(int32_t version, const uint8_t *in, int32_t in_size, uint8_t *out, int32_t out_size);
    int64_t (*random)(uint64_t *n);
    void (*hookidle)(void);
    void (*unhookidle)(void);
    int32_t (*getidle)(void);
} FuncTable;

/* Keys: pushKey appends to queue; getKeyboard moves the queue into handed, which stays valid
 * until the next getKeyboard. */
static pthread_mutex_t key_lock = PTHREAD_MUTEX_INITIALIZER;
static KeyData *queue, *handed;
static int32_t queue_count, queue_cap;

EXPORT void pushKey(int32_t vk, int32_t pressed)
{
    pthread_mutex_lock(&key_lock);
    if (queue_count == queue_cap) {
        queue_cap = queue_cap ? queue_cap * 2 : 64;
        queue = realloc(queue, sizeof(KeyData) * queue_cap);
    }
    queue[queue_count].VirtualKey = vk;
    queue[queue_count].Pressed = pressed != 0;
    queue_count++;
    pthread_mutex_unlock(&key_lock);
}

static int64_t getKeyboard(KeyData **keys, int32_t *size)
{
    pthread_mutex_lock(&key_lock);
    free(handed);
    handed = queue;
    *keys = handed;
    *size = queue_count;
    queue = NULL;
    queue_count = queue_cap = 0;
    pthread_mutex_unlock(&key_lock);
    return 0;
}

/* Sounds: a list of registered names. */
typedef struct Sound { struct Sound *next; wchar16 *name; } Sound;
static Sound *sounds;

static size_t wlen(const wchar16 *s) { size_t n = 0; while (s[n]) n++; return n; }

static Sound **findSound(const wchar16 *name)
{
    Sound **p = &sounds;
    size_t n = wlen(name);
    while (*p && (wlen((*p)->name) != n || memcmp((*p)->name, name, n * 2) != 0)) p = &(*p)->next;
    return p;
}

static int64_t soundCreate(const wchar16 *name, const wchar16 *file, int32_t pan)
{
    if (name == NULL || file == NULL) return 1;
    if (*findSound(name)) return 0;
    Sound *s = malloc(sizeof(Sound));
    size_t n = (wlen(name) + 1) * 2;
    s->name = memcpy(malloc(n), name, n);
    s->next = sounds;
    sounds = s;
    return 0;
}

static int64_t soundPlay(const wchar16 *name) { return name && *findSound(name) ? 0 : 1; }

static void soundDestroy(const wchar16 *name)
{
    Sound **p = name ? findSound(name) : NULL;
    if (p && *p) {
        Sound *s = *p;
        *p = s->next;
        free(s->name);
        free(s);
    }
}

static int64_t create(void *wnd) { return 0; }
static void destroy(void) { }
static void hookidle(void) { }
static int32_t getidle(void) { return 0; }

static int64_t Filter(int32_t version, const uint8_t *in, int64_t in_size, uint8_t *out, int64_t *out_size, int32_t save)
{
    if (version != 1 && version != 2) return 2;
    if (in_size < 0 || (in == NULL && in_size > 0) || out_size == NULL) return 1;
    if (out == NULL) {
        *out_size = in_size;
        return 0;
    }
    if (*out_size < in_size) return 3;
    uint64_t k = 0x9E3779B97F4A7C15ULL * (uint64_t)version;
    uint8_t prev = 0;
    for (int64_t i = 0; i < in_size; i++) {
        k ^= k << 13; k ^= k >> 7; k ^= k << 17;
        uint8_t c = in[i];
        out[i] = c ^ (uint8_t)k ^ prev;
        prev = save ? out[i] : c;
    }
    *out_size = in_size;
    return 0;
}

/* SHA-256 (FIPS 180-4). */
static const uint32_t K256[64] = {
    0x428a2f98, 0x71374491, 0xb5c0fbcf, 0xe9b5dba5, 0x3956c25b, 0x59f111f1, 0x923f82a4, 0xab1c5ed5,
    0xd807aa98, 0x12835b01, 0x243185be, 0x550c7dc3, 0x72be5d74, 0x80deb1fe, 0x9bdc06a7, 0xc19bf174,
    0xe49b69c1, 0xefbe4786, 0x0fc19dc6, 0x240ca1cc, 0x2de92c6f, 0x4a7484aa, 0x5cb0a9dc, 0x76f988da,
    0x983e5152, 0xa831c66d, 0xb00327c8, 0xbf597fc7, 0xc6e00bf3, 0xd5a79147, 0x06ca6351, 0x14292967,
    0x27b70a85, 0x2e1b2138, 0x4d2c6dfc, 0x53380d13, 0x650a7354, 0x766a0abb, 0x81c2c92e, 0x92722c85,
    0xa2bfe8a1, 0xa81a664b, 0xc24b8b70, 0xc76c51a3, 0xd192e819, 0xd6990624, 0xf40e3585, 0x106aa070,
    0x19a4c116, 0x1e376c08, 0x2748774c, 0x34b0bcb5, 0x391c0cb3, 0x4ed8aa4a, 0x5b9cca4f, 0x682e6ff3,
    0x748f82ee, 0x78a5636f, 0x84c87814, 0x8cc70208, 0x90befffa, 0xa4506ceb, 0xbef9a3f7, 0xc67178f2 };

#define ROR(x, n) (((x) >> (n)) | ((x) << (32 - (n))))

static void sha256Block(uint32_t h[8], const uint8_t *b)
{
    uint32_t w[64], v[8];
    for (int i = 0; i < 16; i++) w[i] = (uint32_t)b[i * 4] << 24 | (uint32_t)b[i * 4 + 1] << 16 | (uint32_t)b[i * 4 + 2] << 8 | b[i * 4 + 3];
    for (int i = 16; i < 64; i++)
        w[i] = w[i - 16] + (ROR(w[i - 15], 7) ^ ROR(w[i - 15], 18) ^ (w[i - 15] >> 3)) + w[i - 7] + (ROR(w[i - 2], 17) ^ ROR(w[i - 2], 19) ^ (w[i - 2] >> 10));
    memcpy(v, h, sizeof(v));
    for (int i = 0; i < 64; i++) {
        uint32_t t1 = v[7] + (ROR(v[4], 6) ^ ROR(v[4], 11) ^ ROR(v[4], 25)) + ((v[4] & v[5]) ^ (~v[4] & v[6])) + K256[i] + w[i];
        uint32_t t2 = (ROR(v[0], 2) ^ ROR(v[0], 13) ^ ROR(v[0], 22)) + ((v[0] & v[1]) ^ (v[0] & v[2]) ^ (v[1] & v[2]));
        memmove(v + 1, v, 7 * sizeof(uint32_t));
        v[4] += t1;
        v[0] = t1 + t2;
    }
    for (int i = 0; i < 8; i++) h[i] += v[i];
}

static void sha256(const uint8_t *in, size_t len, uint8_t out[32])
{
    uint32_t h[8] = { 0x6a09e667, 0xbb67ae85, 0x3c6ef372, 0xa54ff53a, 0x510e527f, 0x9b05688c, 0x1f83d9ab, 0x5be0cd19 };
    uint8_t last[128] = { 0 };
    size_t full = len & ~(size_t)63, rest = len - full, n = rest < 56 ? 64 : 128;
    for (size_t i = 0; i < full; i += 64) sha256Block(h, in + i);
    if (rest) memcpy(last, in + full, rest);
    last[rest] = 0x80;
    for (int i = 0; i < 8; i++) last[n - 1 - i] = (uint8_t)(((uint64_t)len * 8) >> (i * 8));
    for (size_t i = 0; i < n; i += 64) sha256Block(h, last + i);
    for (int i = 0; i < 32; i++) out[i] = (uint8_t)(h[i / 4] >> (24 - (i % 4) * 8));
}

static int64_t getCheck(int32_t version, const uint8_t *in, int32_t in_size, uint8_t *out, int32_t out_size)
{
    if (version != 1 && version != 2) return 2;
    if (in_size < 0 || (in == NULL && in_size > 0) || out == NULL || out_size < 1 || out_size > 32) return 1;
    uint8_t hash[32];
    sha256(in, (size_t)in_size, hash);
    memcpy(out, hash, (size_t)out_size);
    return 0;
}

static uint64_t seed;

static int64_t random_(uint64_t *n)
{
    uint64_t z = __atomic_add_fetch(&seed, 0x9E3779B97F4A7C15ULL, __ATOMIC_RELAXED);
    z = (z ^ (z >> 30)) * 0xBF58476D1CE4E5B9ULL;
    z = (z ^ (z >> 27)) * 0x94D049BB133111EBULL;
    *n = z ^ (z >> 31);
    return 0;
}

EXPORT int64_t EntryPoint(InitParam *init, FuncTable *table)
{
    if (init == NULL || table == NULL) return 1;
    if (init->size != (int32_t)sizeof(InitParam)) return 0x10;
    if (init->signature != SIGNATURE) return 0x11;
    if (table->size != (int32_t)sizeof(FuncTable)) return 0x12;
    if (seed == 0) {
        struct timespec ts;
        clock_gettime(CLOCK_REALTIME, &ts);
        seed = ((uint64_t)ts.tv_sec * 1000000000ULL + (uint64_t)ts.tv_nsec) ^ ((uint64_t)getpid() << 32);
    }
    table->create = create;
    table->destroy = destroy;
    table->soundCreate = soundCreate;
    table->soundPlay = soundPlay;
    table->soundStop = soundPlay;
    table->soundDestroy = soundDestroy;
    table->getKeyboard = getKeyboard;
    table->Filter = Filter;
    table->getCheck = getCheck;
    table->random = random_;
    table->hookidle = hookidle;
    table->unhookidle = hookidle;
    table->getidle = getidle;
    return 0;
}
