/* Shared by the stand-ins for the speech services (msc, usc and server.py): recognises
   16 kHz 16-bit mono PCM with pocketsphinx and its US English model. */
#include <pocketsphinx.h>
#include <pthread.h>
#include <stdlib.h>
#include <string.h>

static ps_decoder_t *decoder;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

/* The recognised text, freshly allocated; "" when nothing is recognised. */
char *stub_recognize(const short *pcm, size_t samples)
{
    const char *hyp = NULL;
    char *text;
    pthread_mutex_lock(&lock);
    if (!decoder) {
        cmd_ln_t *config = cmd_ln_init(NULL, ps_args(), TRUE,
            "-hmm", MODELDIR "/en-us/en-us", "-lm", MODELDIR "/en-us/en-us.lm.bin",
            "-dict", MODELDIR "/en-us/cmudict-en-us.dict", "-logfn", "/dev/null", NULL);
        decoder = config ? ps_init(config) : NULL;
    }
    if (decoder && ps_start_utt(decoder) == 0) {
        ps_process_raw(decoder, pcm, samples, FALSE, TRUE);
        ps_end_utt(decoder);
        hyp = ps_get_hyp(decoder, NULL);
    }
    text = strdup(hyp ? hyp : "");
    pthread_mutex_unlock(&lock);
    return text;
}
