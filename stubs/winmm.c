/* Device stand-in for winmm.dll's wave input, as NAudio's WaveIn calls it: the microphone
   (device 0) plays the 16 kHz 16-bit mono wav file named by MIC_WAV at its real pace, a
   buffer per buffer's duration, and stops giving buffers at the file's end. Each full
   buffer reaches the callback window as MM_WIM_DATA, posted the way Mono's X11 driver
   dispatches PostMessage. */
#define _GNU_SOURCE
#include <X11/Xlib.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/mman.h>
#include <time.h>

typedef struct wavehdr {
    char *data;
    uint32_t length, recorded;
    uintptr_t user;
    uint32_t flags, loops;
    struct wavehdr *next;
    uintptr_t reserved;
} WAVEHDR;

enum { MMSYSERR_NOERROR = 0, MMSYSERR_BADDEVICEID = 2, MMSYSERR_INVALHANDLE = 5 };
enum { MM_WIM_DATA = 0x3C0, WHDR_DONE = 1, QUEUE = 64, BYTES_PER_MS = 32 };

struct mic {
    FILE *wav;
    Display *display;
    Window window;
    Atom post;
    WAVEHDR *queue[QUEUE], copies[QUEUE];
    int head, count, slot, running;
    pthread_t thread;
    pthread_mutex_t lock;
};

/* Leaves the file at the start of its data chunk. */
static FILE *open_wav(const char *path)
{
    char id[4];
    uint32_t size;
    FILE *f = path ? fopen(path, "rb") : NULL;
    if (!f || fseek(f, 12, SEEK_SET))
        goto fail;
    while (fread(id, 4, 1, f) == 1 && fread(&size, 4, 1, f) == 1) {
        if (!memcmp(id, "data", 4))
            return f;
        fseek(f, size + (size & 1), SEEK_CUR);
    }
fail:
    if (f)
        fclose(f);
    return NULL;
}

/* The X protocol carries wParam and lParam in 32 bits, so the device lies below 2 GB and NAudio
   is handed a copy of the header kept there; it reads it only to find its buffer. */
static void post(struct mic *mic, WAVEHDR *header)
{
    XEvent event;
    WAVEHDR *copy = &mic->copies[mic->slot++ % QUEUE];
    *copy = *header;
    memset(&event, 0, sizeof event);
    event.xclient.type = ClientMessage;
    event.xclient.window = mic->window;
    event.xclient.message_type = mic->post;
    event.xclient.format = 32;
    event.xclient.data.l[0] = mic->window;
    event.xclient.data.l[1] = MM_WIM_DATA;
    event.xclient.data.l[2] = (long)(uintptr_t)mic;
    event.xclient.data.l[3] = (long)(uintptr_t)copy;
    XSendEvent(mic->display, mic->window, False, NoEventMask, &event);
    XFlush(mic->display);
}

static void *record(void *arg)
{
    struct mic *mic = arg;
    struct timespec due;
    clock_gettime(CLOCK_MONOTONIC, &due);
    while (mic->running) {
        WAVEHDR *header = NULL;
        pthread_mutex_lock(&mic->lock);
        if (mic->count) {
            header = mic->queue[mic->head];
            mic->head = (mic->head + 1) % QUEUE;
            mic->count--;
        }
        pthread_mutex_unlock(&mic->lock);
        if (!header) {
            struct timespec pause = { 0, 5000000 };
            nanosleep(&pause, NULL);
            continue;
        }
        header->recorded = fread(header->data, 1, header->length, mic->wav);
        if (!header->recorded)
            break;
        due.tv_nsec += (long)header->recorded * 1000000L / BYTES_PER_MS;
        due.tv_sec += due.tv_nsec / 1000000000L;
        due.tv_nsec %= 1000000000L;
        clock_nanosleep(CLOCK_MONOTONIC, TIMER_ABSTIME, &due, NULL);
        header->flags |= WHDR_DONE;
        post(mic, header);
    }
    return NULL;
}

static void halt(struct mic *mic)
{
    if (mic->running) {
        mic->running = 0;
        pthread_join(mic->thread, NULL);
    }
}

/* Each open of device 0 is a microphone of its own, with its own reading of the file. */
int waveInOpen(struct mic **handle, uintptr_t device, const void *format, uintptr_t callback, uintptr_t instance, uint32_t flags)
{
    struct mic *mic;
    FILE *wav = device == 0 ? open_wav(getenv("MIC_WAV")) : NULL;
    if (!wav)
        return MMSYSERR_BADDEVICEID;
    mic = mmap(NULL, sizeof *mic, PROT_READ | PROT_WRITE, MAP_PRIVATE | MAP_ANONYMOUS | MAP_32BIT, -1, 0);
    if (mic == MAP_FAILED || !(mic->display = XOpenDisplay(NULL))) {
        fclose(wav);
        if (mic != MAP_FAILED)
            munmap(mic, sizeof *mic);
        return MMSYSERR_BADDEVICEID;
    }
    mic->wav = wav;
    pthread_mutex_init(&mic->lock, NULL);
    mic->window = callback;
    mic->post = XInternAtom(mic->display, "_SWF_PostMessageAtom", False);
    *handle = mic;
    return MMSYSERR_NOERROR;
}

int waveInPrepareHeader(struct mic *mic, WAVEHDR *header, unsigned size)
{
    return MMSYSERR_NOERROR;
}

int waveInUnprepareHeader(struct mic *mic, WAVEHDR *header, unsigned size)
{
    return MMSYSERR_NOERROR;
}

int waveInAddBuffer(struct mic *mic, WAVEHDR *header, unsigned size)
{
    if (mic->count == QUEUE)
        return MMSYSERR_INVALHANDLE;
    pthread_mutex_lock(&mic->lock);
    header->flags &= ~WHDR_DONE;
    mic->queue[(mic->head + mic->count++) % QUEUE] = header;
    pthread_mutex_unlock(&mic->lock);
    return MMSYSERR_NOERROR;
}

int waveInStart(struct mic *mic)
{
    if (!mic->running) {
        mic->running = 1;
        pthread_create(&mic->thread, NULL, record, mic);
    }
    return MMSYSERR_NOERROR;
}

int waveInStop(struct mic *mic)
{
    halt(mic);
    return MMSYSERR_NOERROR;
}

int waveInReset(struct mic *mic)
{
    halt(mic);
    mic->count = 0;
    return MMSYSERR_NOERROR;
}

int waveInClose(struct mic *mic)
{
    halt(mic);
    fclose(mic->wav);
    XCloseDisplay(mic->display);
    munmap(mic, sizeof *mic);
    return MMSYSERR_NOERROR;
}
