/* Stand-in for coredll.dll, the Windows Mobile kernel library, as libcoredll.so: only the calls
 * the program makes. A named mutex (one running instance), WaitForSingleObject on the handles
 * the stand-ins hand out, the local heap, and the waveOut/waveIn sound calls. There is no
 * sound device: a buffer written to waveOut is done at once, and the microphone records the
 * WAV file named by the environment variable MIC_WAV (looping; silence when unset) in real
 * time. Each sound played and each recording started or stopped writes one line on stderr.
 * Win32 BOOL is a 4-byte int; Mono reads errno as the last error after a SetLastError call. */
#include <errno.h>
#include <fcntl.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/file.h>
#include <unistd.h>
#include "waithandle.h"

#define ERROR_ALREADY_EXISTS 183
#define ERROR_NOT_OWNER 288
#define WAIT_OBJECT_0 0
#define WAIT_TIMEOUT 0x102
#define WAIT_FAILED 0xFFFFFFFFu
#define INFINITE 0xFFFFFFFFu
#define LMEM_ZEROINIT 0x40

#define MMSYSERR_NOERROR 0
#define MMSYSERR_BADDEVICEID 2
#define MMSYSERR_INVALHANDLE 5
#define MMSYSERR_NOMEM 7
#define WAVERR_BADFORMAT 32
#define WAVERR_STILLPLAYING 33
#define WAVERR_UNPREPARED 34
#define WAVE_MAPPER 0xFFFFFFFFu
#define WHDR_DONE 0x01
#define WHDR_PREPARED 0x02
#define WHDR_INQUEUE 0x10

/* ---- named mutex: a lock file under $TMPDIR (or /tmp) held with flock while the process runs ---- */

#define MUTEX_MAGIC 0x4D555458u /* "MUTX" */

typedef struct {
	unsigned magic;
	int fd;
	int owner;
} mutex_handle;

void *CreateMutex(void *attributes, int initialOwner, const char *name)
{
	char path[512];
	const char *dir = getenv("TMPDIR") ? getenv("TMPDIR") : "/tmp";
	mutex_handle *m = calloc(1, sizeof *m);
	int i, n = snprintf(path, sizeof path, "%s/coredll-mutex-%s.lock", dir, name ? name : "");
	for (i = (int)strlen(dir) + 1; i < n && path[i]; i++)
		if (path[i] == '/')
			path[i] = '_';
	m->magic = MUTEX_MAGIC;
	m->fd = open(path, O_RDWR | O_CREAT | O_CLOEXEC, 0666);
	m->owner = m->fd >= 0 && flock(m->fd, LOCK_EX | LOCK_NB) == 0;
	/* the lock is busy while another running process holds the name */
	errno = !m->owner && errno == EWOULDBLOCK ? ERROR_ALREADY_EXISTS : 0;
	return m;
}

int ReleaseMutex(void *handle)
{
	mutex_handle *m = handle;
	if (!m || m->magic != MUTEX_MAGIC || !m->owner) {
		errno = ERROR_NOT_OWNER;
		return 0;
	}
	flock(m->fd, LOCK_UN);
	m->owner = 0;
	errno = 0;
	return 1;
}

/* ---- waiting on the event handles of waithandle.h ---- */

uint32_t WaitForSingleObject(void *handle, uint32_t ms)
{
	waithandle *w = handle;
	struct timespec now, until;
	int result = WAIT_TIMEOUT;
	if (!w || w->magic != WAITHANDLE_MAGIC)
		return WAIT_FAILED;
	clock_gettime(CLOCK_REALTIME, &until);
	timespec_add_ns(&until, (ms == INFINITE ? 100000000ull : ms) * 1000000ull);
	pthread_mutex_lock(&w->lock);
	for (;;) {
		clock_gettime(CLOCK_REALTIME, &now);
		if (w->has_deadline && !timespec_before(&now, &w->deadline)) {
			w->has_deadline = 0;
			w->signaled = 1;
		}
		if (w->signaled) {
			result = WAIT_OBJECT_0;
			break;
		}
		if (!timespec_before(&now, &until))
			break;
		pthread_cond_timedwait(&w->cond, &w->lock,
			w->has_deadline && timespec_before(&w->deadline, &until) ? &w->deadline : &until);
	}
	pthread_mutex_unlock(&w->lock);
	return result;
}

/* ---- local heap ---- */

void *LocalAlloc(int flags, uint32_t size)
{
	return (flags & LMEM_ZEROINIT) ? calloc(1, size ? size : 1) : malloc(size ? size : 1);
}

void *LocalFree(void *p)
{
	free(p);
	return NULL;
}

/* ---- wave devices ---- */

/* Field for field the layout Marshal gives MSound.Wave.WAVEHDR (Wave.cs): uint, not
 * DWORD_PTR, for dwUser and reserved. */
typedef struct {
	char *lpData;
	uint32_t dwBufferLength;
	uint32_t dwBytesRecorded;
	uint32_t dwUser;
	uint32_t dwFlags;
	uint32_t dwLoops;
	void *lpNext;
	uint32_t reserved;
} WAVEHDR;

/* The first 16 bytes of WAVEFORMATEX, as MSound.Wave.WAVEFORMATEX marshals them. */
typedef struct {
	uint16_t wFormatTag;
	uint16_t nChannels;
	uint32_t nSamplesPerSec;
	uint32_t nAvgBytesPerSec;
	uint16_t nBlockAlign;
	uint16_t wBitsPerSample;
} WAVEFORMAT;

#define WAVEOUT_MAGIC 0x574F5554u /* "WOUT" */
#define WAVEIN_MAGIC 0x57494E21u  /* "WIN!" */

typedef struct bufnode {
	WAVEHDR *hdr;
	struct bufnode *next;
} bufnode;

typedef struct {
	unsigned magic;
	WAVEFORMAT fmt;
	/* waveIn only: the queue of buffers to fill, the thread filling them, the microphone */
	pthread_mutex_t lock;
	pthread_cond_t cond;
	bufnode *head, *tail;
	int started, quit;
	pthread_t thread;
	struct timespec clock; /* when the buffer being recorded is full */
	int16_t *mic;
	size_t micLen, micPos;
} wavedev;

static wavedev *wave_dev(void *h, unsigned magic)
{
	wavedev *d = h;
	return d && d->magic == magic ? d : NULL;
}

static uint32_t wave_open(void **phandle, uint32_t device, const WAVEFORMAT *fmt, unsigned magic)
{
	wavedev *d;
	if (device != 0 && device != WAVE_MAPPER)
		return MMSYSERR_BADDEVICEID;
	if (!(d = calloc(1, sizeof *d)))
		return MMSYSERR_NOMEM;
	d->magic = magic;
	d->fmt = *fmt;
	pthread_mutex_init(&d->lock, NULL);
	pthread_cond_init(&d->cond, NULL);
	*phandle = d;
	return MMSYSERR_NOERROR;
}

static uint32_t prepare(WAVEHDR *h)
{
	h->dwFlags = (h->dwFlags | WHDR_PREPARED) & ~(uint32_t)(WHDR_DONE | WHDR_INQUEUE);
	return MMSYSERR_NOERROR;
}

static uint32_t unprepare(WAVEHDR *h)
{
	if (h->dwFlags & WHDR_INQUEUE)
		return WAVERR_STILLPLAYING;
	h->dwFlags &= ~(uint32_t)WHDR_PREPARED;
	return MMSYSERR_NOERROR;
}

uint32_t waveOutOpen(void **phwo, uint32_t device, const WAVEFORMAT *fmt, void *callback, void *instance, int flags)
{
	return wave_open(phwo, device, fmt, WAVEOUT_MAGIC);
}

uint32_t waveOutPrepareHeader(void *hwo, WAVEHDR *h, int size)
{
	return wave_dev(hwo, WAVEOUT_MAGIC) ? prepare(h) : MMSYSERR_INVALHANDLE;
}

uint32_t waveOutUnprepareHeader(void *hwo, WAVEHDR *h, int size)
{
	return wave_dev(hwo, WAVEOUT_MAGIC) ? unprepare(h) : MMSYSERR_INVALHANDLE;
}

/* No device to play on: the buffer is done as soon as it is written. */
uint32_t waveOutWrite(void *hwo, WAVEHDR *h, int size)
{
	wavedev *d = wave_dev(hwo, WAVEOUT_MAGIC);
	if (!d)
		return MMSYSERR_INVALHANDLE;
	if (!(h->dwFlags & WHDR_PREPARED))
		return WAVERR_UNPREPARED;
	fprintf(stderr, "coredll: waveOut play %u bytes (%u ms)\n", h->dwBufferLength,
		d->fmt.nAvgBytesPerSec ? (unsigned)((uint64_t)h->dwBufferLength * 1000 / d->fmt.nAvgBytesPerSec) : 0);
	h->dwFlags = (h->dwFlags | WHDR_DONE) & ~(uint32_t)WHDR_INQUEUE;
	return MMSYSERR_NOERROR;
}

uint32_t waveOutReset(void *hwo)
{
	return wave_dev(hwo, WAVEOUT_MAGIC) ? MMSYSERR_NOERROR : MMSYSERR_INVALHANDLE;
}

uint32_t waveOutPause(void *hwo)
{
	return wave_dev(hwo, WAVEOUT_MAGIC) ? MMSYSERR_NOERROR : MMSYSERR_INVALHANDLE;
}

uint32_t waveOutRestart(void *hwo)
{
	return wave_dev(hwo, WAVEOUT_MAGIC) ? MMSYSERR_NOERROR : MMSYSERR_INVALHANDLE;
}

uint32_t waveOutSetVolume(void *hwo, uint32_t volume)
{
	return wave_dev(hwo, WAVEOUT_MAGIC) ? MMSYSERR_NOERROR : MMSYSERR_INVALHANDLE;
}

uint32_t waveOutClose(void *hwo)
{
	wavedev *d = wave_dev(hwo, WAVEOUT_MAGIC);
	if (!d)
		return MMSYSERR_INVALHANDLE;
	d->magic = 0;
	free(d);
	return MMSYSERR_NOERROR;
}

static uint16_t rd16(const unsigned char *p) { return (uint16_t)(p[0] | p[1] << 8); }
static uint32_t rd32(const unsigned char *p) { return rd16(p) | (uint32_t)rd16(p + 2) << 16; }

/* Reads the PCM WAV file MIC_WAV as 16-bit mono samples at the device's rate. */
static void load_mic(wavedev *d)
{
	const char *name = getenv("MIC_WAV");
	unsigned char *buf = NULL, *data = NULL;
	uint32_t channels = 0, rate = 0, bits = 0, dataLen = 0, pos = 12;
	long len;
	size_t frames, i, c;
	FILE *f;
	if (!name || !*name)
		return;
	if ((f = fopen(name, "rb")) && fseek(f, 0, SEEK_END) == 0 && (len = ftell(f)) > 12
		&& (buf = malloc(len)) && fseek(f, 0, SEEK_SET) == 0 && fread(buf, 1, len, f) == (size_t)len
		&& !memcmp(buf, "RIFF", 4) && !memcmp(buf + 8, "WAVE", 4)) {
		while (pos + 8 <= (uint32_t)len) {
			uint32_t size = rd32(buf + pos + 4);
			if (size > len - pos - 8)
				size = len - pos - 8;
			if (!memcmp(buf + pos, "fmt ", 4) && size >= 16) {
				channels = rd16(buf + pos + 10);
				rate = rd32(buf + pos + 12);
				bits = rd16(buf + pos + 22);
			} else if (!memcmp(buf + pos, "data", 4)) {
				data = buf + pos + 8;
				dataLen = size;
			}
			pos += 8 + size + (size & 1);
		}
	}
	if (f)
		fclose(f);
	if (data && channels && rate && (bits == 8 || bits == 16)) {
		frames = dataLen / (channels * bits / 8);
		d->micLen = (size_t)((uint64_t)frames * d->fmt.nSamplesPerSec / rate);
		d->mic = malloc((d->micLen ? d->micLen : 1) * sizeof(int16_t));
		for (i = 0; i < d->micLen; i++) {
			const unsigned char *frame = data + (size_t)((uint64_t)i * rate / d->fmt.nSamplesPerSec) * channels * bits / 8;
			long sum = 0;
			for (c = 0; c < channels; c++)
				sum += bits == 16 ? (int16_t)rd16(frame + c * 2) : (frame[c] - 128) * 256;
			d->mic[i] = (int16_t)(sum / (long)channels);
		}
	} else {
		fprintf(stderr, "coredll: MIC_WAV %s is not a readable 8- or 16-bit PCM WAV file: recording silence\n", name);
	}
	free(buf);
}

static void fill(wavedev *d, WAVEHDR *h, uint32_t bytes)
{
	int16_t *out = (int16_t *)h->lpData;
	uint32_t i;
	for (i = 0; i < bytes / 2; i++) {
		out[i] = d->micLen ? d->mic[d->micPos] : 0;
		if (d->micLen && ++d->micPos == d->micLen)
			d->micPos = 0;
	}
	h->dwBytesRecorded = bytes;
}

/* Takes the queued buffers in turn while recording, each done when the time it holds has
 * passed. */
static void *record(void *arg)
{
	wavedev *d = arg;
	pthread_mutex_lock(&d->lock);
	while (!d->quit) {
		bufnode *n = d->head;
		uint32_t bytes;
		if (!n || !d->started) {
			pthread_cond_wait(&d->cond, &d->lock);
			continue;
		}
		bytes = n->hdr->dwBufferLength / 2 * 2;
		timespec_add_ns(&d->clock, (uint64_t)bytes * 1000000000ull / d->fmt.nAvgBytesPerSec);
		while (!d->quit && d->started && d->head == n
			&& pthread_cond_timedwait(&d->cond, &d->lock, &d->clock) != ETIMEDOUT)
			;
		if (d->quit || !d->started || d->head != n)
			continue;
		fill(d, n->hdr, bytes);
		n->hdr->dwFlags = (n->hdr->dwFlags | WHDR_DONE) & ~(uint32_t)WHDR_INQUEUE;
		d->head = n->next;
		if (!d->head)
			d->tail = NULL;
		free(n);
	}
	pthread_mutex_unlock(&d->lock);
	return NULL;
}

uint32_t waveInOpen(void **phwi, uint32_t device, const WAVEFORMAT *fmt, void *callback, void *instance, int flags)
{
	uint32_t rc;
	wavedev *d;
	if (fmt->wFormatTag != 1 || fmt->nChannels != 1 || fmt->wBitsPerSample != 16 || !fmt->nAvgBytesPerSec)
		return WAVERR_BADFORMAT; /* the microphone records 16-bit mono PCM */
	if ((rc = wave_open(phwi, device, fmt, WAVEIN_MAGIC)) != MMSYSERR_NOERROR)
		return rc;
	d = *phwi;
	load_mic(d);
	if (pthread_create(&d->thread, NULL, record, d) != 0) {
		free(d->mic);
		free(d);
		return MMSYSERR_NOMEM;
	}
	return MMSYSERR_NOERROR;
}

uint32_t waveInPrepareHeader(void *hwi, WAVEHDR *h, int size)
{
	return wave_dev(hwi, WAVEIN_MAGIC) ? prepare(h) : MMSYSERR_INVALHANDLE;
}

uint32_t waveInUnprepareHeader(void *hwi, WAVEHDR *h, int size)
{
	wavedev *d = wave_dev(hwi, WAVEIN_MAGIC);
	uint32_t rc;
	if (!d)
		return MMSYSERR_INVALHANDLE;
	pthread_mutex_lock(&d->lock);
	rc = unprepare(h);
	pthread_mutex_unlock(&d->lock);
	return rc;
}

uint32_t waveInAddBuffer(void *hwi, WAVEHDR *h, int size)
{
	wavedev *d = wave_dev(hwi, WAVEIN_MAGIC);
	bufnode *n;
	if (!d)
		return MMSYSERR_INVALHANDLE;
	if (!(h->dwFlags & WHDR_PREPARED))
		return WAVERR_UNPREPARED;
	if (!(n = calloc(1, sizeof *n)))
		return MMSYSERR_NOMEM;
	n->hdr = h;
	pthread_mutex_lock(&d->lock);
	h->dwFlags = (h->dwFlags | WHDR_INQUEUE) & ~(uint32_t)WHDR_DONE;
	h->dwBytesRecorded = 0;
	if (d->tail)
		d->tail->next = n;
	else
		d->head = n;
	d->tail = n;
	pthread_cond_broadcast(&d->cond);
	pthread_mutex_unlock(&d->lock);
	return MMSYSERR_NOERROR;
}

uint32_t waveInStart(void *hwi)
{
	wavedev *d = wave_dev(hwi, WAVEIN_MAGIC);
	if (!d)
		return MMSYSERR_INVALHANDLE;
	pthread_mutex_lock(&d->lock);
	if (!d->started) {
		d->started = 1;
		clock_gettime(CLOCK_REALTIME, &d->clock);
		fprintf(stderr, "coredll: waveIn start, %u Hz, from %s\n", d->fmt.nSamplesPerSec,
			d->micLen ? getenv("MIC_WAV") : "silence");
		pthread_cond_broadcast(&d->cond);
	}
	pthread_mutex_unlock(&d->lock);
	return MMSYSERR_NOERROR;
}

/* Stops recording and hands every queued buffer back, done with what it holds. */
uint32_t waveInReset(void *hwi)
{
	wavedev *d = wave_dev(hwi, WAVEIN_MAGIC);
	if (!d)
		return MMSYSERR_INVALHANDLE;
	pthread_mutex_lock(&d->lock);
	if (d->started)
		fprintf(stderr, "coredll: waveIn stop\n");
	d->started = 0;
	while (d->head) {
		bufnode *n = d->head;
		n->hdr->dwFlags = (n->hdr->dwFlags | WHDR_DONE) & ~(uint32_t)WHDR_INQUEUE;
		d->head = n->next;
		free(n);
	}
	d->tail = NULL;
	pthread_cond_broadcast(&d->cond);
	pthread_mutex_unlock(&d->lock);
	return MMSYSERR_NOERROR;
}

uint32_t waveInClose(void *hwi)
{
	wavedev *d = wave_dev(hwi, WAVEIN_MAGIC);
	if (!d)
		return MMSYSERR_INVALHANDLE;
	pthread_mutex_lock(&d->lock);
	d->quit = 1;
	pthread_cond_broadcast(&d->cond);
	pthread_mutex_unlock(&d->lock);
	pthread_join(d->thread, NULL);
	d->magic = 0;
	free(d->mic);
	free(d);
	return MMSYSERR_NOERROR;
}
