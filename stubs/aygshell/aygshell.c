/* Stand-in for aygshell.dll's sound calls (SndOpen, SndPlayAsync, SndPlaySync, SndStop,
 * SndClose, SndGetWaitHandle) on Windows Mobile, as libaygshell.so. There is no sound device:
 * a sound "plays" for the length of its file (WAV from its header, MP3 from its first frame)
 * and writes one line on stderr when it is played or stopped. The wait handle of a sound is
 * the shared event of ../coredll/waithandle.h, signalled when the sound ends or is stopped,
 * which coredll's WaitForSingleObject waits on. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>
#include "waithandle.h"

#define S_OK 0
#define E_INVALIDARG 0x80070057u
#define HRESULT_FILE_NOT_FOUND 0x80070002u

typedef struct sound {
	waithandle done; /* first, so the sound handle is its own wait handle */
	char *path;
	long ms;
	struct sound *next;
} sound;

static pthread_mutex_t sounds_lock = PTHREAD_MUTEX_INITIALIZER;
static sound *sounds;

static uint32_t le32(const unsigned char *p) { return p[0] | p[1] << 8 | p[2] << 16 | (uint32_t)p[3] << 24; }

/* The playing time of a WAV file (data bytes over bytes per second) or of a constant bit
 * rate MP3 (bytes after the ID3 tag over the first frame's bit rate); -1 when unreadable. */
static long sound_ms(const char *path)
{
	static const int kbps[2][16] = {
		{ 0, 32, 40, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320, 0 }, /* MPEG 1 layer III */
		{ 0, 8, 16, 24, 32, 40, 48, 56, 64, 80, 96, 112, 128, 144, 160, 0 }      /* MPEG 2/2.5 layer III */
	};
	unsigned char h[4096];
	long len, ms = -1, pos = 0;
	size_t n;
	FILE *f = fopen(path, "rb");
	if (!f)
		return -1;
	n = fread(h, 1, sizeof h, f);
	fseek(f, 0, SEEK_END);
	len = ftell(f);
	fclose(f);
	if (n >= 12 && !memcmp(h, "RIFF", 4) && !memcmp(h + 8, "WAVE", 4)) {
		uint32_t bytesPerSec = 0;
		for (pos = 12; pos + 8 <= (long)n; pos += 8 + le32(h + pos + 4) + (le32(h + pos + 4) & 1)) {
			if (!memcmp(h + pos, "fmt ", 4) && pos + 20 <= (long)n)
				bytesPerSec = le32(h + pos + 16);
			else if (!memcmp(h + pos, "data", 4) && bytesPerSec)
				return (long)((uint64_t)le32(h + pos + 4) * 1000 / bytesPerSec);
		}
		return -1;
	}
	if (n >= 10 && !memcmp(h, "ID3", 3))
		pos = 10 + ((h[6] & 0x7F) << 21 | (h[7] & 0x7F) << 14 | (h[8] & 0x7F) << 7 | (h[9] & 0x7F));
	for (; pos + 4 <= (long)n; pos++) {
		if (h[pos] == 0xFF && (h[pos + 1] & 0xE6) == 0xE2) { /* frame sync, layer III */
			int rate = kbps[(h[pos + 1] & 0x18) != 0x18][h[pos + 2] >> 4];
			if (rate)
				ms = (long)((uint64_t)(len - pos) * 8 / rate);
			break;
		}
	}
	return ms;
}

static int playing(sound *s, struct timespec *now)
{
	return s->done.has_deadline && timespec_before(now, &s->done.deadline);
}

uint32_t SndOpen(const char *file, void **phSound)
{
	sound *s;
	long ms = file ? sound_ms(file) : -1;
	if (ms < 0)
		return HRESULT_FILE_NOT_FOUND;
	s = calloc(1, sizeof *s);
	waithandle_init(&s->done);
	s->path = strdup(file);
	s->ms = ms;
	pthread_mutex_lock(&sounds_lock);
	s->next = sounds;
	sounds = s;
	pthread_mutex_unlock(&sounds_lock);
	*phSound = s;
	return S_OK;
}

/* Starts the sound; its wait handle is signalled when its playing time has passed. */
uint32_t SndPlayAsync(void *hSound, uint32_t flags)
{
	sound *s = hSound;
	if (!s || s->done.magic != WAITHANDLE_MAGIC)
		return E_INVALIDARG;
	fprintf(stderr, "aygshell: play %s (%ld ms)\n", s->path, s->ms);
	pthread_mutex_lock(&s->done.lock);
	s->done.signaled = 0;
	s->done.has_deadline = 1;
	clock_gettime(CLOCK_REALTIME, &s->done.deadline);
	timespec_add_ns(&s->done.deadline, (unsigned long long)s->ms * 1000000ull);
	pthread_cond_broadcast(&s->done.cond);
	pthread_mutex_unlock(&s->done.lock);
	return S_OK;
}

/* Plays the file to its end before returning. */
uint32_t SndPlaySync(const char *file, uint32_t flags)
{
	long ms = file ? sound_ms(file) : -1;
	if (ms < 0)
		return HRESULT_FILE_NOT_FOUND;
	fprintf(stderr, "aygshell: play %s (%ld ms)\n", file, ms);
	usleep((useconds_t)ms * 1000);
	return S_OK;
}

static void stop(sound *s, struct timespec *now)
{
	pthread_mutex_lock(&s->done.lock);
	if (playing(s, now))
		fprintf(stderr, "aygshell: stop %s\n", s->path);
	s->done.has_deadline = 0;
	s->done.signaled = 1;
	pthread_cond_broadcast(&s->done.cond);
	pthread_mutex_unlock(&s->done.lock);
}

/* Stops one sound, or with a null handle every sound of the process. */
uint32_t SndStop(int scope, void *hSound)
{
	struct timespec now;
	sound *s;
	clock_gettime(CLOCK_REALTIME, &now);
	pthread_mutex_lock(&sounds_lock);
	for (s = sounds; s; s = s->next)
		if (!hSound || s == hSound)
			stop(s, &now);
	pthread_mutex_unlock(&sounds_lock);
	return S_OK;
}

uint32_t SndClose(void *hSound)
{
	struct timespec now;
	sound **p;
	clock_gettime(CLOCK_REALTIME, &now);
	pthread_mutex_lock(&sounds_lock);
	for (p = &sounds; *p && *p != hSound; p = &(*p)->next)
		;
	if (!*p) {
		pthread_mutex_unlock(&sounds_lock);
		return E_INVALIDARG;
	}
	*p = ((sound *)hSound)->next;
	pthread_mutex_unlock(&sounds_lock);
	stop(hSound, &now);
	((sound *)hSound)->done.magic = 0;
	free(((sound *)hSound)->path);
	free(hSound);
	return S_OK;
}

uint32_t SndGetWaitHandle(void *hSound, void **phDoneEvent)
{
	sound *s = hSound;
	if (!s || s->done.magic != WAITHANDLE_MAGIC)
		return E_INVALIDARG;
	*phDoneEvent = &s->done;
	return S_OK;
}
