/* Stand-in for the Windows host's MCI (winmm.dll: mciSendString, mciGetErrorString),
 * so that CSMP_Library's player runs under Mono. It plays no sound: for each alias
 * that open names it keeps the file's real length (read with libsndfile) and a position
 * that moves with the clock while playing. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <sndfile.h>

enum { ERR_COMMAND = 261, ERR_ALIAS = 262, ERR_ALREADY_OPEN = 263, ERR_NOT_AUDIO = 264, ERR_RANGE = 277 };

typedef struct device {
    char alias[64];
    long length;     /* milliseconds */
    long position;   /* milliseconds, at the last play, pause or seek */
    double started;  /* clock at the last play */
    int playing;
    struct device *next;
} device;

static device *devices = NULL;

static double now(void)
{
    struct timespec t;
    clock_gettime(CLOCK_MONOTONIC, &t);
    return t.tv_sec * 1000.0 + t.tv_nsec / 1000000.0;
}

static device **find(const char *alias)
{
    device **d = &devices;
    while (*d && strcmp((*d)->alias, alias) != 0)
        d = &(*d)->next;
    return d;
}

static long position(const device *d)
{
    long pos = d->position;
    if (d->playing)
        pos += (long)(now() - d->started);
    return pos < d->length ? pos : d->length;
}

static int open_device(const char *file, const char *alias)
{
    SF_INFO info;
    SNDFILE *sound;
    device *d;

    if (*find(alias))
        return ERR_ALREADY_OPEN;
    memset(&info, 0, sizeof info);
    sound = sf_open(file, SFM_READ, &info);
    if (!sound)
        return ERR_NOT_AUDIO;
    sf_close(sound);
    d = calloc(1, sizeof *d);
    snprintf(d->alias, sizeof d->alias, "%s", alias);
    d->length = info.samplerate > 0 ? (long)(info.frames * 1000 / info.samplerate) : 0;
    d->next = devices;
    devices = d;
    return 0;
}

int mciSendString(const char *command, char *buffer, int size, void *callback)
{
    char verb[16], alias[64], file[4096], rest[64] = "";
    const char *end;
    device **link, *d;
    long n = 0;

    (void)callback;
    if (strncmp(command, "open \"", 6) == 0) {
        end = strchr(command + 6, '"');
        if (!end || sscanf(end + 1, " alias %63s", alias) != 1)
            return ERR_COMMAND;
        snprintf(file, sizeof file, "%.*s", (int)(end - command - 6), command + 6);
        return open_device(file, alias);
    }
    if (sscanf(command, "%15s %63s %63[^\n]", verb, alias, rest) < 2)
        return ERR_COMMAND;
    link = find(alias);
    if (!(d = *link))
        return ERR_ALIAS;

    if (!strcmp(verb, "close") && !*rest) {
        *link = d->next;
        free(d);
    } else if (!strcmp(verb, "play") && !*rest) {
        if (!d->playing) {
            d->started = now();
            d->playing = 1;
        }
    } else if (!strcmp(verb, "pause") && !*rest) {
        d->position = position(d);
        d->playing = 0;
    } else if (!strcmp(verb, "seek") && (!strcmp(rest, "to start") || sscanf(rest, "to %ld", &n) == 1)) {
        if (n < 0 || n > d->length)
            return ERR_RANGE;
        d->position = n;
        d->started = now();
    } else if (!strcmp(verb, "set") && (!strcmp(rest, "time format milliseconds") || !strcmp(rest, "seek exactly on"))) {
        /* milliseconds and exact seeks are all this stand-in knows */
    } else if (!strcmp(verb, "setaudio") && (!strcmp(rest, "off") || !strcmp(rest, "on"))) {
        /* no sound is played, so there is nothing to turn off or on */
    } else if (!strcmp(verb, "setaudio") && sscanf(rest, "volume to %ld", &n) == 1) {
        if (n < 0 || n > 1000)
            return ERR_RANGE;
    } else if (!strcmp(verb, "status") && buffer && (!strcmp(rest, "length") || !strcmp(rest, "position"))) {
        snprintf(buffer, size, "%ld", !strcmp(rest, "length") ? d->length : position(d));
    } else {
        return ERR_COMMAND;
    }
    return 0;
}

int mciGetErrorString(int code, char *buffer, int size)
{
    const char *text;
    int known = 1;

    switch (code) {
    case ERR_COMMAND: text = "The command is not known."; break;
    case ERR_ALIAS: text = "No file is open under this alias."; break;
    case ERR_ALREADY_OPEN: text = "A file is already open under this alias."; break;
    case ERR_NOT_AUDIO: text = "The file cannot be read as audio."; break;
    case ERR_RANGE: text = "The value is out of range."; break;
    default: text = "Unknown error."; known = 0; break;
    }
    snprintf(buffer, size, "%s", text);
    return known;
}
