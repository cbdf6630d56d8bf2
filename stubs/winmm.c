/*
 * Stand-in for winmm.dll's mciSendString (the Windows microphone through MCI), which this
 * machine does not have. A plain stand-in, not the real thing: it understands only the
 * commands the program sends and "records" by writing, on "save", a copy of the WAV named by
 * the environment variable STUB_MIC (what the microphone heard) or, when that is unset,
 * silence (8000 Hz, mono, 16-bit) as long as the time between "record" and "stop".
 * Build: gcc -shared -fPIC -o libwinmm.so stubs/winmm.c (beside NewConcept.exe).
 */
#include <ctype.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <time.h>

#define MCIERR_UNRECOGNIZED_COMMAND 261
#define MCIERR_INVALID_DEVICE_NAME 263
#define MCIERR_FILE_NOT_FOUND 275
#define MCIERR_FILE_NOT_SAVED 286
#define MCIERR_DUPLICATE_ALIAS 289

static char openAlias[64];    /* alias of the open recording; empty when none is open */
static int recording;         /* 1 between "record" and "stop" */
static double recordStart;    /* seconds, monotonic clock */
static double recorded;       /* seconds of the last record..stop */

static double now(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return ts.tv_sec + ts.tv_nsec / 1e9;
}

static void put32(unsigned char *p, uint32_t v)
{
    p[0] = v & 0xff; p[1] = (v >> 8) & 0xff; p[2] = (v >> 16) & 0xff; p[3] = (v >> 24) & 0xff;
}

static void put16(unsigned char *p, uint16_t v)
{
    p[0] = v & 0xff; p[1] = (v >> 8) & 0xff;
}

/* Copies the file named by STUB_MIC to path. */
static int copyMic(const char *mic, const char *path)
{
    char buffer[8192];
    size_t n;
    int result = 0;
    FILE *in = fopen(mic, "rb");
    FILE *out;
    if (in == NULL)
        return MCIERR_FILE_NOT_FOUND;
    out = fopen(path, "wb");
    if (out == NULL)
    {
        fclose(in);
        return MCIERR_FILE_NOT_SAVED;
    }
    while ((n = fread(buffer, 1, sizeof buffer, in)) > 0)
    {
        if (fwrite(buffer, 1, n, out) != n)
        {
            result = MCIERR_FILE_NOT_SAVED;
            break;
        }
    }
    fclose(in);
    if (fclose(out) != 0)
        result = MCIERR_FILE_NOT_SAVED;
    return result;
}

/* Writes seconds of silence, 8000 Hz mono 16-bit PCM, to path. */
static int writeSilence(double seconds, const char *path)
{
    unsigned char header[44];
    static const unsigned char zeros[8000];
    uint32_t dataBytes = (uint32_t)(seconds * 8000 + 0.5) * 2;
    uint32_t left = dataBytes;
    int result = 0;
    FILE *out = fopen(path, "wb");
    if (out == NULL)
        return MCIERR_FILE_NOT_SAVED;
    memcpy(header, "RIFF", 4);
    put32(header + 4, 36 + dataBytes);
    memcpy(header + 8, "WAVEfmt ", 8);
    put32(header + 16, 16);
    put16(header + 20, 1);          /* PCM */
    put16(header + 22, 1);          /* mono */
    put32(header + 24, 8000);       /* samples per second */
    put32(header + 28, 16000);      /* bytes per second */
    put16(header + 32, 2);          /* block align */
    put16(header + 34, 16);         /* bits per sample */
    memcpy(header + 36, "data", 4);
    put32(header + 40, dataBytes);
    if (fwrite(header, 1, sizeof header, out) != sizeof header)
        result = MCIERR_FILE_NOT_SAVED;
    while (result == 0 && left > 0)
    {
        size_t n = left < sizeof zeros ? left : sizeof zeros;
        if (fwrite(zeros, 1, n, out) != n)
            result = MCIERR_FILE_NOT_SAVED;
        left -= n;
    }
    if (fclose(out) != 0)
        result = MCIERR_FILE_NOT_SAVED;
    return result;
}

/* Reads the next blank-separated word of *p into word (lower case); returns its length. */
static size_t nextWord(const char **p, char *word, size_t size)
{
    size_t n = 0;
    while (isspace((unsigned char)**p))
        (*p)++;
    while (**p != '\0' && !isspace((unsigned char)**p))
    {
        if (n + 1 < size)
            word[n++] = (char)tolower((unsigned char)**p);
        (*p)++;
    }
    word[n] = '\0';
    return n;
}

static int isOpen(const char *alias)
{
    return openAlias[0] != '\0' && strcmp(openAlias, alias) == 0;
}

int mciSendString(const char *cmd, char *ret, int retLen, void *hwnd)
{
    char verb[32], alias[64], word[64];
    const char *p = cmd;
    (void)hwnd;
    if (ret != NULL && retLen > 0)
        ret[0] = '\0';
    if (cmd == NULL)
        return MCIERR_UNRECOGNIZED_COMMAND;
    nextWord(&p, verb, sizeof verb);

    /* set <alias> bitspersample|samplespersec|channels|format tag ... : accepted once opened */
    if (strcmp(verb, "set") == 0)
    {
        nextWord(&p, word, sizeof word);
        return isOpen(word) ? 0 : MCIERR_INVALID_DEVICE_NAME;
    }

    /* open new type WAVEAudio alias <alias> */
    if (strcmp(verb, "open") == 0)
    {
        char type[32];
        nextWord(&p, word, sizeof word);
        if (strcmp(word, "new") != 0)
            return MCIERR_UNRECOGNIZED_COMMAND;
        nextWord(&p, word, sizeof word);
        nextWord(&p, type, sizeof type);
        if (strcmp(word, "type") != 0 || strcmp(type, "waveaudio") != 0)
            return MCIERR_UNRECOGNIZED_COMMAND;
        nextWord(&p, word, sizeof word);
        if (strcmp(word, "alias") != 0 || nextWord(&p, alias, sizeof alias) == 0)
            return MCIERR_UNRECOGNIZED_COMMAND;
        if (openAlias[0] != '\0')
            return MCIERR_DUPLICATE_ALIAS;
        strcpy(openAlias, alias);
        recording = 0;
        recorded = 0;
        return 0;
    }

    if (strcmp(verb, "record") != 0 && strcmp(verb, "stop") != 0
        && strcmp(verb, "save") != 0 && strcmp(verb, "close") != 0)
        return MCIERR_UNRECOGNIZED_COMMAND;
    nextWord(&p, alias, sizeof alias);
    if (!isOpen(alias))
        return MCIERR_INVALID_DEVICE_NAME;

    if (strcmp(verb, "record") == 0)
    {
        recording = 1;
        recordStart = now();
        return 0;
    }
    if (strcmp(verb, "stop") == 0)
    {
        if (recording)
            recorded = now() - recordStart;
        recording = 0;
        return 0;
    }
    if (strcmp(verb, "close") == 0)
    {
        openAlias[0] = '\0';
        recording = 0;
        return 0;
    }

    /* save <alias> <path>: the rest of the command is the path ('\' taken as '/') */
    {
        char path[4096];
        size_t n;
        const char *mic = getenv("STUB_MIC");
        while (isspace((unsigned char)*p))
            p++;
        n = strlen(p);
        while (n > 0 && isspace((unsigned char)p[n - 1]))
            n--;
        if (n == 0 || n >= sizeof path)
            return MCIERR_FILE_NOT_SAVED;
        memcpy(path, p, n);
        path[n] = '\0';
        for (char *c = path; *c != '\0'; c++)
            if (*c == '\\')
                *c = '/';
        if (mic != NULL && mic[0] != '\0')
            return copyMic(mic, path);
        return writeSilence(recording ? now() - recordStart : recorded, path);
    }
}
