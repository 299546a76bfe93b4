/* Stand-in for the iFlyTek MSC SDK (msc.dll), with the calls that Zimu makes: one dictation
   session at a time, an endpoint detector on the written audio, and recognition of the
   session's audio with pocketsphinx (recognize.c) once its last sample has been written. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

char *stub_recognize(const short *pcm, size_t samples);

enum { EP_LOOKING_FOR_SPEECH = 0, EP_IN_SPEECH = 1, EP_AFTER_SPEECH = 3 };
enum { REC_SUCCESS = 0, REC_INCOMPLETE = 2, REC_SPEECH_COMPLETE = 5 };
enum { SAMPLE_LAST = 4 };
enum { MSP_ERROR_INVALID_HANDLE = 10108, LOUD_RMS = 500 };

static struct {
    char id[32];
    char *audio, *text;
    size_t bytes;
    int ep, tail_ms, quiet_ms, last, fetched;
} session;
static int sessions;

static void end_session(void)
{
    free(session.audio);
    free(session.text);
    memset(&session, 0, sizeof session);
}

int MSPLogin(const char *user, const char *password, const char *configs)
{
    return 0;
}

int MSPLogout(void)
{
    end_session();
    return 0;
}

const char *QISRSessionBegin(const char *grammar, const char *params, int *error)
{
    const char *tail = params ? strstr(params, "vad_speech_tail") : NULL;
    end_session();
    session.tail_ms = 1000;
    if (tail && (tail = strchr(tail, '=')))
        session.tail_ms = atoi(tail + 1);
    snprintf(session.id, sizeof session.id, "stub-session-%d", ++sessions);
    *error = 0;
    return session.id;
}

int QISRAudioWrite(const char *id, const void *data, unsigned length, int status, int *ep, int *rec)
{
    const short *pcm = data;
    double sum = 0;
    unsigned i, samples = length / 2;
    if (!id || strcmp(id, session.id))
        return MSP_ERROR_INVALID_HANDLE;
    if (status == SAMPLE_LAST)
        session.last = 1;
    if (length) {
        session.audio = realloc(session.audio, session.bytes + length);
        memcpy(session.audio + session.bytes, data, length);
        session.bytes += length;
    }
    for (i = 0; i < samples; i++)
        sum += (double)pcm[i] * pcm[i];
    if (samples && sum / samples > (double)LOUD_RMS * LOUD_RMS) {
        session.ep = EP_IN_SPEECH;
        session.quiet_ms = 0;
    } else if (session.ep == EP_IN_SPEECH) {
        session.quiet_ms += samples / 16;
        if (session.quiet_ms >= session.tail_ms)
            session.ep = EP_AFTER_SPEECH;
    }
    *ep = session.ep;
    *rec = REC_SUCCESS;
    return 0;
}

const char *QISRGetResult(const char *id, int *status, int wait, int *error)
{
    if (!id || strcmp(id, session.id)) {
        *error = MSP_ERROR_INVALID_HANDLE;
        return NULL;
    }
    *error = 0;
    *status = session.last ? REC_SPEECH_COMPLETE : REC_INCOMPLETE;
    if (!session.last)
        return NULL;
    if (session.fetched++)
        return NULL;
    session.text = stub_recognize((const short *)session.audio, session.bytes / 2);
    return session.text;
}

int QISRSessionEnd(const char *id, const char *hints)
{
    if (!id || strcmp(id, session.id))
        return MSP_ERROR_INVALID_HANDLE;
    end_session();
    return 0;
}
