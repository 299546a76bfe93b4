/* Stand-in for the USC speech library (libusc.dll), with the calls that UscASR makes: a
   handle per service keeps its options and the fed audio, which is recognised at stop with
   pocketsphinx (recognize.c). */
#include <stdlib.h>
#include <string.h>

char *stub_recognize(const short *pcm, size_t samples);

enum { USC_ASR_OK = 0, USC_ASR_NO_HANDLE_INPUT = -91138, OPTIONS = 16 };

struct service {
    int ids[OPTIONS];
    char *values[OPTIONS];
    int options;
    char *audio, *text;
    size_t bytes;
};

int usc_create_service(long *handle)
{
    *handle = (long)calloc(1, sizeof(struct service));
    return *handle ? USC_ASR_OK : USC_ASR_NO_HANDLE_INPUT;
}

int usc_login_service(long handle)
{
    return handle ? USC_ASR_OK : USC_ASR_NO_HANDLE_INPUT;
}

int usc_set_option(long handle, int id, const char *value)
{
    struct service *s = (struct service *)handle;
    int i;
    if (!s)
        return USC_ASR_NO_HANDLE_INPUT;
    for (i = 0; i < s->options && s->ids[i] != id; i++)
        ;
    if (i == OPTIONS)
        return USC_ASR_NO_HANDLE_INPUT;
    if (i == s->options)
        s->options++;
    free(s->values[i]);
    s->ids[i] = id;
    s->values[i] = strdup(value ? value : "");
    return USC_ASR_OK;
}

int usc_start_recognizer(long handle)
{
    struct service *s = (struct service *)handle;
    if (!s)
        return USC_ASR_NO_HANDLE_INPUT;
    s->bytes = 0;
    return USC_ASR_OK;
}

int usc_feed_buffer(long handle, const char *buffer, int length)
{
    struct service *s = (struct service *)handle;
    if (!s)
        return USC_ASR_NO_HANDLE_INPUT;
    s->audio = realloc(s->audio, s->bytes + length);
    memcpy(s->audio + s->bytes, buffer, length);
    s->bytes += length;
    return USC_ASR_OK;
}

int usc_stop_recognizer(long handle)
{
    struct service *s = (struct service *)handle;
    if (!s)
        return USC_ASR_NO_HANDLE_INPUT;
    free(s->text);
    s->text = stub_recognize((const short *)s->audio, s->bytes / 2);
    return USC_ASR_OK;
}

/* The result stays the service's own until it is released. */
const char *usc_get_result(long handle)
{
    struct service *s = (struct service *)handle;
    return s && s->text ? s->text : "";
}

void usc_release_service(long handle)
{
    struct service *s = (struct service *)handle;
    int i;
    if (!s)
        return;
    for (i = 0; i < s->options; i++)
        free(s->values[i]);
    free(s->audio);
    free(s->text);
    free(s);
}
