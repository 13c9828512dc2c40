/*
 * Stand-in for the Windows credential store (not a rebuild of it): the three functions of
 * Advapi32.dll that WindowsVaultHelper calls, on the Win32 contract, built as libAdvapi32.so so that
 * Mono loads it for "Advapi32.dll". The store is a plain text file, $CREDENTIAL_STORE or else
 * $HOME/.credential-store, one credential a line: target name, type number and user name,
 * separated by tabs, in UTF-8. Strings cross the boundary in UTF-16, and a failure's error code is
 * left in errno, where Mono reads the last error on Linux.
 */
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <uchar.h>

#define ERROR_NOT_FOUND 1168
#define MAX_LINE 4096

/* Laid out as CREDENTIALW, and so as WindowsVaultHelper.NATIVECREDENTIAL. */
typedef struct {
    uint32_t Flags;
    uint32_t Type;
    char16_t *TargetName;
    char16_t *Comment;
    uint32_t LastWritten[2];
    uint32_t CredentialBlobSize;
    unsigned char *CredentialBlob;
    uint32_t Persist;
    uint32_t AttributeCount;
    void *Attributes;
    char16_t *TargetAlias;
    char16_t *UserName;
} CREDENTIALW;

typedef struct {
    char target[MAX_LINE];
    unsigned type;
    char user[MAX_LINE];
} entry;

static void store_path(char *path, size_t size)
{
    const char *store = getenv("CREDENTIAL_STORE");
    if (store != NULL && *store != '\0')
        snprintf(path, size, "%s", store);
    else
        snprintf(path, size, "%s/.credential-store", getenv("HOME") ? getenv("HOME") : ".");
}

/* Reads every well-formed line of the store; returns the count, *entries to be freed. */
static size_t read_store(entry **entries)
{
    char path[MAX_LINE], line[MAX_LINE];
    size_t count = 0;
    FILE *file;
    *entries = NULL;
    store_path(path, sizeof path);
    file = fopen(path, "r");
    if (file == NULL)
        return 0;
    while (fgets(line, sizeof line, file) != NULL) {
        char *type = strchr(line, '\t'), *user = type ? strchr(type + 1, '\t') : NULL;
        if (user == NULL)
            continue;
        *type++ = '\0';
        *user++ = '\0';
        user[strcspn(user, "\r\n")] = '\0';
        *entries = realloc(*entries, (count + 1) * sizeof(entry));
        snprintf((*entries)[count].target, MAX_LINE, "%s", line);
        (*entries)[count].type = (unsigned)strtoul(type, NULL, 10);
        snprintf((*entries)[count].user, MAX_LINE, "%s", user);
        count++;
    }
    fclose(file);
    return count;
}

/* UTF-8 to UTF-16; with out NULL, only counts the code units, terminator included. */
static size_t to_utf16(const char *in, char16_t *out)
{
    const unsigned char *s = (const unsigned char *)in;
    size_t n = 0;
    while (*s) {
        uint32_t c = *s++;
        int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        c &= more == 3 ? 0x07 : more == 2 ? 0x0F : more == 1 ? 0x1F : 0x7F;
        while (more-- > 0 && (*s & 0xC0) == 0x80)
            c = (c << 6) | (*s++ & 0x3F);
        if (c >= 0x10000) {
            if (out) {
                out[n] = (char16_t)(0xD800 + ((c - 0x10000) >> 10));
                out[n + 1] = (char16_t)(0xDC00 + ((c - 0x10000) & 0x3FF));
            }
            n += 2;
        } else {
            if (out)
                out[n] = (char16_t)c;
            n++;
        }
    }
    if (out)
        out[n] = 0;
    return n + 1;
}

/* UTF-16 to UTF-8, cut at size. */
static void to_utf8(const char16_t *in, char *out, size_t size)
{
    size_t n = 0;
    while (in != NULL && *in && n + 5 < size) {
        uint32_t c = *in++;
        if (c >= 0xD800 && c < 0xDC00 && *in >= 0xDC00 && *in < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (*in++ - 0xDC00);
        if (c < 0x80) {
            out[n++] = (char)c;
        } else if (c < 0x800) {
            out[n++] = (char)(0xC0 | (c >> 6));
            out[n++] = (char)(0x80 | (c & 0x3F));
        } else if (c < 0x10000) {
            out[n++] = (char)(0xE0 | (c >> 12));
            out[n++] = (char)(0x80 | ((c >> 6) & 0x3F));
            out[n++] = (char)(0x80 | (c & 0x3F));
        } else {
            out[n++] = (char)(0xF0 | (c >> 18));
            out[n++] = (char)(0x80 | ((c >> 12) & 0x3F));
            out[n++] = (char)(0x80 | ((c >> 6) & 0x3F));
            out[n++] = (char)(0x80 | (c & 0x3F));
        }
    }
    out[n] = '\0';
}

/* A filter of NULL or "*" takes every credential; "prefix*" those whose target starts so. */
static int matches(const char *filter, const char *target)
{
    size_t length = strcspn(filter, "*");
    return filter[length] == '*' ? strncmp(filter, target, length) == 0 : strcmp(filter, target) == 0;
}

int CredEnumerateW(const char16_t *filter, uint32_t flags, uint32_t *count, CREDENTIALW ***credentials)
{
    char wanted[MAX_LINE];
    entry *entries;
    size_t total = read_store(&entries), found = 0, size = 0, i;
    char *block;
    (void)flags;
    to_utf8(filter, wanted, sizeof wanted);
    for (i = 0; i < total; i++) {
        if (filter == NULL || matches(wanted, entries[i].target)) {
            entries[found++] = entries[i];
            size += sizeof(CREDENTIALW *) + sizeof(CREDENTIALW)
                + (to_utf16(entries[i].target, NULL) + to_utf16(entries[i].user, NULL)) * sizeof(char16_t);
        }
    }
    if (found == 0) {
        free(entries);
        errno = ERROR_NOT_FOUND;
        return 0;
    }
    /* One block, freed whole by CredFree: the pointers, then the structures, then the strings. */
    block = calloc(1, size);
    *credentials = (CREDENTIALW **)block;
    {
        CREDENTIALW *credential = (CREDENTIALW *)(block + found * sizeof(CREDENTIALW *));
        char16_t *text = (char16_t *)(credential + found);
        for (i = 0; i < found; i++, credential++) {
            (*credentials)[i] = credential;
            credential->Type = entries[i].type;
            credential->Persist = 2;
            credential->TargetName = text;
            text += to_utf16(entries[i].target, text);
            credential->UserName = text;
            text += to_utf16(entries[i].user, text);
        }
    }
    *count = (uint32_t)found;
    free(entries);
    return 1;
}

void CredFree(void *buffer)
{
    free(buffer);
}

int CredDeleteW(const char16_t *targetName, uint32_t type, uint32_t flags)
{
    char target[MAX_LINE], path[MAX_LINE];
    entry *entries;
    size_t total = read_store(&entries), i;
    int deleted = 0;
    FILE *file;
    (void)flags;
    to_utf8(targetName, target, sizeof target);
    store_path(path, sizeof path);
    for (i = 0; i < total && !deleted; i++)
        deleted = strcmp(entries[i].target, target) == 0 && entries[i].type == type;
    if (deleted && (file = fopen(path, "w")) != NULL) {
        for (i = 0; i < total; i++)
            if (strcmp(entries[i].target, target) != 0 || entries[i].type != type)
                fprintf(file, "%s\t%u\t%s\n", entries[i].target, entries[i].type, entries[i].user);
        fclose(file);
    }
    free(entries);
    if (!deleted) {
        errno = ERROR_NOT_FOUND;
        return 0;
    }
    return 1;
}
