/* STAND-IN for the parallel-port display drivers n3900Native.dll and ks0108Native.dll (built as
 * libn3900Native.so and libks0108Native.so). No panel is attached here: each keeps the last screen it
 * was sent in a file, n3900.screen or ks0108.screen, in the folder named by STANDIN_DIR (default: the
 * current folder), and its settings beside it (.setup). Compiled once per library with -DN3900 or -DKS0108. */
#include <stdio.h>
#include <stdint.h>
#include <stdlib.h>

#ifdef N3900
#define NAME "n3900"
#pragma pack(push, 1)
typedef struct { uint32_t BaseAddr; uint8_t Bright; uint32_t Width; uint32_t Height; } Config; /* 13 bytes */
#pragma pack(pop)
#else
#define NAME "ks0108"
typedef struct { uint32_t BaseAddr; } Config;
#define SCREEN_SIZE 1024 /* 128 x 64 pixels, 8 rows a byte */
#endif

static void save(const char *suffix, const void *data, size_t size)
{
    char path[4096];
    const char *dir = getenv("STANDIN_DIR");
    snprintf(path, sizeof path, "%s/" NAME ".%s", dir ? dir : ".", suffix);
    FILE *f = fopen(path, "wb");
    if (!f) return;
    fwrite(data, 1, size, f);
    fclose(f);
}

int Initialize(void) { return 1; }

int Setup(const Config *config)
{
#ifdef N3900
    char text[128];
    int n = snprintf(text, sizeof text, "port=%x width=%u height=%u bright=%u\n", config->BaseAddr, config->Width, config->Height, config->Bright);
#else
    char text[64];
    int n = snprintf(text, sizeof text, "port=%x\n", config->BaseAddr);
#endif
    save("setup", text, n);
    return 1;
}

#ifdef N3900
int SetScreen(const uint8_t *data, int size) { save("screen", data, size); return 1; }
#else
void SetScreen(const uint8_t *data) { save("screen", data, SCREEN_SIZE); }
#endif

void Shutdown(void) { }
