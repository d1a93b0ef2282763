/* Stand-in for the phone's kernel event objects: the shape of a waitable handle that
 * libaygshell hands out (SndGetWaitHandle) and libcoredll's WaitForSingleObject waits on.
 * Both libraries include this header, so they agree on the layout.
 * A handle is signalled when `signaled` is set or when the time `deadline` has passed
 * (a sound that plays for a while signals its end without a thread). */
#ifndef STUB_WAITHANDLE_H
#define STUB_WAITHANDLE_H

#include <pthread.h>
#include <time.h>

#define WAITHANDLE_MAGIC 0x57414954u /* "WAIT" */

typedef struct waithandle {
	unsigned magic;
	pthread_mutex_t lock;
	pthread_cond_t cond;
	int signaled;
	int has_deadline;
	struct timespec deadline; /* CLOCK_REALTIME */
} waithandle;

static inline void waithandle_init(waithandle *w)
{
	w->magic = WAITHANDLE_MAGIC;
	pthread_mutex_init(&w->lock, NULL);
	pthread_cond_init(&w->cond, NULL);
	w->signaled = 0;
	w->has_deadline = 0;
}

static inline void timespec_add_ns(struct timespec *t, unsigned long long ns)
{
	ns += (unsigned long long)t->tv_nsec;
	t->tv_sec += (time_t)(ns / 1000000000ull);
	t->tv_nsec = (long)(ns % 1000000000ull);
}

static inline int timespec_before(const struct timespec *a, const struct timespec *b)
{
	return a->tv_sec < b->tv_sec || (a->tv_sec == b->tv_sec && a->tv_nsec < b->tv_nsec);
}

#endif
