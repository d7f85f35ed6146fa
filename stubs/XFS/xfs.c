/*
 * Stand-in for XFS.Dll, the game's archive reader (a third-party native library that cannot be
 * had here). Built by the build into libXFS.Dll.so, where Mono finds it for DllImport("XFS.Dll").
 * Only the functions XData calls. It gives one virtual file tree over a game folder: the numbered
 * catalogues 01.cat/01.dat, 02.cat, ... (a later one overrides an earlier one), then the loose
 * files below the folder (they override the catalogues), then mods added by XFS_AppendCatalog.
 * A .cat is text ("dat name", then "folder\name.ext size" per file in .dat order) XORed with a
 * key that starts at 0xDB and grows by one per byte; every .dat byte is XORed with 0x33.
 * Virtual paths use backslashes and match without regard to case. A .pck is read unpacked.
 */
#include <dirent.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/stat.h>
#include <zlib.h>

typedef struct {
    char *path;     /* virtual path with extension, e.g. t\0001-L044.xml */
    char *source;   /* loose file, or the .dat holding it */
    long offset;    /* -1 for a loose file */
    long size;
} Entry;

static Entry *entries;
static int entryCount, entryCapacity;
static int *found;
static int foundCount, current = -1;
static unsigned char *data;
static long dataSize;

static void clearEntries(void)
{
    for (int i = 0; i < entryCount; i++) {
        free(entries[i].path);
        free(entries[i].source);
    }
    entryCount = 0;
}

static void addEntry(const char *path, const char *source, long offset, long size)
{
    for (int i = 0; i < entryCount; i++) {
        if (strcasecmp(entries[i].path, path) == 0) {
            free(entries[i].source);
            entries[i].source = strdup(source);
            entries[i].offset = offset;
            entries[i].size = size;
            return;
        }
    }
    if (entryCount == entryCapacity) {
        entryCapacity = entryCapacity ? entryCapacity * 2 : 64;
        entries = realloc(entries, entryCapacity * sizeof(Entry));
    }
    entries[entryCount].path = strdup(path);
    entries[entryCount].source = strdup(source);
    entries[entryCount].offset = offset;
    entries[entryCount].size = size;
    entryCount++;
}

static unsigned char *readWhole(const char *file, long *size)
{
    FILE *f = fopen(file, "rb");
    if (!f)
        return NULL;
    fseek(f, 0, SEEK_END);
    *size = ftell(f);
    fseek(f, 0, SEEK_SET);
    unsigned char *buf = malloc(*size + 1);
    if (fread(buf, 1, *size, f) != (size_t)*size) {
        free(buf);
        buf = NULL;
    }
    fclose(f);
    return buf;
}

static int addCatalogue(const char *catPath)
{
    long size;
    unsigned char *cat = readWhole(catPath, &size);
    if (!cat)
        return 0;
    for (long i = 0; i < size; i++)
        cat[i] ^= (unsigned char)(0xDB + i);
    cat[size] = 0;

    char dir[4096], datPath[4096];
    strncpy(dir, catPath, sizeof dir - 1);
    dir[sizeof dir - 1] = 0;
    char *slash = strrchr(dir, '/');
    if (slash)
        slash[1] = 0;
    else
        dir[0] = 0;

    char *save;
    char *line = strtok_r((char *)cat, "\r\n", &save);
    if (!line) {
        free(cat);
        return 0;
    }
    snprintf(datPath, sizeof datPath, "%s%s", dir, line);
    struct stat st;
    if (stat(datPath, &st) != 0) {
        free(cat);
        return 0;
    }
    long offset = 0;
    while ((line = strtok_r(NULL, "\r\n", &save)) != NULL) {
        char *space = strrchr(line, ' ');
        if (!space)
            continue;
        *space = 0;
        long fileSize = atol(space + 1);
        addEntry(line, datPath, offset, fileSize);
        offset += fileSize;
    }
    free(cat);
    return 1;
}

static void addLooseFiles(const char *dir, const char *virtualDir)
{
    DIR *d = opendir(dir);
    if (!d)
        return;
    struct dirent *e;
    while ((e = readdir(d)) != NULL) {
        if (e->d_name[0] == '.')
            continue;
        char full[4096], path[4096];
        snprintf(full, sizeof full, "%s/%s", dir, e->d_name);
        snprintf(path, sizeof path, "%s%s%s", virtualDir, *virtualDir ? "\\" : "", e->d_name);
        struct stat st;
        if (stat(full, &st) != 0)
            continue;
        if (S_ISDIR(st.st_mode))
            addLooseFiles(full, path);
        else {
            const char *ext = strrchr(e->d_name, '.');
            if (!*virtualDir && ext && (strcasecmp(ext, ".cat") == 0 || strcasecmp(ext, ".dat") == 0))
                continue;
            addEntry(path, full, -1, st.st_size);
        }
    }
    closedir(d);
}

int XFS_EndFind(void)
{
    free(found);
    found = NULL;
    foundCount = 0;
    current = -1;
    return 1;
}

int XFS_OpenXFS(const char *dir)
{
    XFS_EndFind();
    clearEntries();
    struct stat st;
    if (!dir || stat(dir, &st) != 0 || !S_ISDIR(st.st_mode))
        return 0;
    for (int i = 1; i < 100; i++) {
        char cat[4096];
        snprintf(cat, sizeof cat, "%s/%02d.cat", dir, i);
        if (stat(cat, &st) != 0)
            break;
        addCatalogue(cat);
    }
    addLooseFiles(dir, "");
    return 1;
}

int XFS_AppendCatalog(const char *catPath)
{
    return catPath ? addCatalogue(catPath) : 0;
}

static int compareFound(const void *a, const void *b)
{
    return strcasecmp(entries[*(const int *)a].path, entries[*(const int *)b].path);
}

int XFS_FindFirstFile(const char *filter)
{
    XFS_EndFind();
    if (!filter)
        return 0;
    size_t len = strlen(filter);
    int folder = len >= 2 && strcmp(filter + len - 2, "\\*") == 0;
    found = malloc((entryCount + 1) * sizeof(int));
    for (int i = 0; i < entryCount; i++) {
        const char *path = entries[i].path;
        const char *slash = strrchr(path, '\\');
        if (folder) {
            size_t dirLen = slash ? (size_t)(slash - path) : 0;
            if (dirLen == len - 2 && strncasecmp(path, filter, dirLen) == 0)
                found[foundCount++] = i;
        } else {
            const char *dot = strrchr(path, '.');
            size_t baseLen = dot && (!slash || dot > slash) ? (size_t)(dot - path) : strlen(path);
            if (baseLen == len && strncasecmp(path, filter, len) == 0)
                found[foundCount++] = i;
        }
    }
    qsort(found, foundCount, sizeof(int), compareFound);
    current = 0;
    return foundCount > 0;
}

int XFS_FindNextFile(void)
{
    if (current < 0 || current >= foundCount)
        return 0;
    current++;
    return current < foundCount;
}

static Entry *currentEntry(void)
{
    return current >= 0 && current < foundCount ? &entries[found[current]] : NULL;
}

char *XFS_RealFileName(void)
{
    Entry *e = currentEntry();
    if (!e)
        return NULL;
    const char *slash = strrchr(e->path, '\\');
    return strdup(slash ? slash + 1 : e->path);
}

char *XFS_FileName(void)
{
    char *name = XFS_RealFileName();
    if (name) {
        char *dot = strrchr(name, '.');
        if (dot)
            *dot = 0;
    }
    return name;
}

int XFS_FileState(void)
{
    Entry *e = currentEntry();
    if (!e)
        return 0;
    FILE *f = fopen(e->source, "rb");
    if (!f)
        return 0;
    fclose(f);
    return 1;
}

int XFS_CloseFile(void)
{
    free(data);
    data = NULL;
    dataSize = 0;
    return 1;
}

/* Unscrambles (unless it is plain gzip) and gunzips a .pck in place of the buffer. */
static void unpack(void)
{
    if (dataSize < 1)
        return;
    unsigned char *body = data;
    long bodySize = dataSize;
    if (!(dataSize >= 2 && data[0] == 0x1F && data[1] == 0x8B)) {
        unsigned char key = data[0] ^ 0xC8;
        body = data + 1;
        bodySize = dataSize - 1;
        for (long i = 0; i < bodySize; i++)
            body[i] ^= key;
    }
    z_stream z;
    memset(&z, 0, sizeof z);
    if (inflateInit2(&z, 16 + MAX_WBITS) != Z_OK)
        return;
    long capacity = bodySize * 4 + 1024, outSize = 0;
    unsigned char *out = malloc(capacity);
    z.next_in = body;
    z.avail_in = bodySize;
    int rc;
    do {
        if (outSize == capacity) {
            capacity *= 2;
            out = realloc(out, capacity);
        }
        z.next_out = out + outSize;
        z.avail_out = capacity - outSize;
        rc = inflate(&z, Z_NO_FLUSH);
        outSize = capacity - z.avail_out;
    } while (rc == Z_OK);
    inflateEnd(&z);
    if (rc != Z_STREAM_END) {
        free(out);
        return;
    }
    free(data);
    data = out;
    dataSize = outSize;
}

int XFS_OpenFile(void)
{
    XFS_CloseFile();
    Entry *e = currentEntry();
    if (!e)
        return 0;
    if (e->offset < 0) {
        data = readWhole(e->source, &dataSize);
    } else {
        FILE *f = fopen(e->source, "rb");
        if (!f)
            return 0;
        data = malloc(e->size + 1);
        fseek(f, e->offset, SEEK_SET);
        dataSize = (long)fread(data, 1, e->size, f);
        fclose(f);
        for (long i = 0; i < dataSize; i++)
            data[i] ^= 0x33;
    }
    if (!data)
        return 0;
    const char *dot = strrchr(e->path, '.');
    if (dot && strcasecmp(dot, ".pck") == 0)
        unpack();
    return 1;
}

int XFS_FileSize(void)
{
    return (int)dataSize;
}

int XFS_ReadFile(unsigned char *buffer, int size)
{
    int n = size < dataSize ? size : (int)dataSize;
    if (data && buffer && n > 0)
        memcpy(buffer, data, n);
    return n;
}
