/* Stand-in for the native snfs client library and its file server together, written from the
 * calls of snfs_cswrapper/src/CsSnfsClient.cs. Nothing goes over the network: a mount of
 * "[host:port]/<export>" serves the folder $SNFS_EXPORTS/<export>, a mount of a local path
 * serves that path. Aliases are process-wide; paths are "<alias>/<rel>", "[host:port]/<export>/<rel>"
 * or plain host paths. Errors: snfs_errno() is the calling thread's last error code. */
#define _GNU_SOURCE
#include <dirent.h>
#include <errno.h>
#include <limits.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

#define EXPORT __attribute__((visibility("default")))
enum { E_NOEXPORTS = 10001, E_NOEXPORT, E_ALIAS };

typedef struct { uint16_t mode; int64_t size; uint64_t mtime, atime, ctime; } snfs_stat_t; /* 1 file, 2 dir */
_Static_assert(sizeof(snfs_stat_t) == 40, "snfs_stat is 40 bytes");

typedef struct mount { char *alias, *root; struct mount *next; } mount_t;
static mount_t *mounts;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static __thread int last_err;

static int fail(int e) { last_err = e; return -1; }

/* "[host:port]/<export>/<rel>" -> $SNFS_EXPORTS/<export>/<rel>; 0 and last_err set on failure */
static int remote_path(const char *spec, char *out)
{
    const char *p = strchr(spec, ']'), *root = getenv("SNFS_EXPORTS");
    if (!root || !*root) return !fail(E_NOEXPORTS);
    p = p[1] == '/' ? p + 2 : p + 1;
    snprintf(out, PATH_MAX, "%s/%s", root, p);
    return 1;
}

/* resolve a path to a host path: remote form, longest mounted alias prefix, else as given */
static int resolve(const char *spec, char *out)
{
    if (!spec) return !fail(EINVAL);
    if (strchr(spec, '[') && strchr(spec, ']')) return remote_path(spec, out);
    size_t best = 0;
    pthread_mutex_lock(&lock);
    snprintf(out, PATH_MAX, "%s", spec);
    for (mount_t *m = mounts; m; m = m->next) {
        size_t n = strlen(m->alias);
        if (n > best && !strncmp(spec, m->alias, n) && (spec[n] == '/' || !spec[n])) {
            best = n;
            snprintf(out, PATH_MAX, "%s%s", m->root, spec + n);
        }
    }
    pthread_mutex_unlock(&lock);
    return 1;
}

EXPORT int snfs_errno(void) { return last_err; }

EXPORT const char *snfs_strerror(int e)
{
    switch (e) {
    case 0: return "no error";
    case E_NOEXPORTS: return "no export folder set (SNFS_EXPORTS)";
    case E_NOEXPORT: return "no such export";
    case E_ALIAS: return "alias already mounted";
    default: return strerror(e);
    }
}

EXPORT int snfs_unset_logfunc(void) { return 0; }

EXPORT int snfs_mount_timeout(const char *pathspec, const char *alias, unsigned ms)
{
    char path[PATH_MAX], real[PATH_MAX];
    struct stat st;
    int remote = pathspec && strchr(pathspec, '[') && strchr(pathspec, ']');
    if (!alias || !*alias || !pathspec) return fail(EINVAL);
    if (!resolve(pathspec, path)) return -1;
    int found = realpath(path, real) && !stat(real, &st);
    if (!found || !S_ISDIR(st.st_mode))
        return fail(remote ? E_NOEXPORT : !found ? errno : ENOTDIR);
    pthread_mutex_lock(&lock);
    for (mount_t *m = mounts; m; m = m->next)
        if (!strcmp(m->alias, alias)) { pthread_mutex_unlock(&lock); return fail(E_ALIAS); }
    mount_t *m = malloc(sizeof *m);
    m->alias = strdup(alias);
    m->root = strdup(real);
    m->next = mounts;
    mounts = m;
    pthread_mutex_unlock(&lock);
    return 0;
}

EXPORT int snfs_umount(const char *alias)
{
    pthread_mutex_lock(&lock);
    for (mount_t **pm = &mounts; *pm; pm = &(*pm)->next) {
        mount_t *m = *pm;
        if (alias && !strcmp(m->alias, alias)) {
            *pm = m->next;
            pthread_mutex_unlock(&lock);
            free(m->alias); free(m->root); free(m);
            return 0;
        }
    }
    pthread_mutex_unlock(&lock);
    return fail(EINVAL);
}

EXPORT void *snfs_opendir_timeout(const char *spec, unsigned ms)
{
    char path[PATH_MAX];
    DIR *d = resolve(spec, path) ? opendir(path) : NULL;
    if (!d && errno) last_err = errno;
    return d;
}

/* an entry: 0 with *info > 0 (the name's length); the end: 0 with *info = 0 */
EXPORT int snfs_readdir(void *dir, char *buf, intptr_t *info)
{
    struct dirent *e;
    errno = 0;
    while ((e = readdir(dir)) && (!strcmp(e->d_name, ".") || !strcmp(e->d_name, "..")))
        ;
    *info = 0;
    if (!e) return errno ? fail(errno) : 0;
    snprintf(buf, 1024, "%s", e->d_name);
    *info = strlen(buf);
    return 0;
}

EXPORT int snfs_closedir(void *dir) { return closedir(dir); }

EXPORT int snfs_stat_timeout(const char *spec, snfs_stat_t *out, unsigned ms)
{
    char path[PATH_MAX];
    struct stat st;
    if (!resolve(spec, path)) return -1;
    if (stat(path, &st)) return fail(errno);
    out->mode = S_ISREG(st.st_mode) ? 1 : S_ISDIR(st.st_mode) ? 2 : 0;
    out->size = st.st_size;
    out->mtime = st.st_mtime; out->atime = st.st_atime; out->ctime = st.st_ctime;
    return 0;
}

EXPORT void *snfs_fopen_timeout(const char *spec, const char *mode, unsigned ms)
{
    char path[PATH_MAX], m[8];
    size_t n = 0;
    if (!resolve(spec, path) || !mode) return NULL;
    for (; *mode && n < sizeof m - 1; mode++)   /* "rt"/"wt": text is the host's plain mode */
        if (*mode != 't') m[n++] = *mode;
    m[n] = 0;
    FILE *f = fopen(path, m);
    if (!f) last_err = errno;
    return f;
}

EXPORT int snfs_fclose(void *f) { return fclose(f); }
EXPORT char *snfs_fgets(char *buf, int n, void *f) { return fgets(buf, n, f); }
/* C semantics: the result is the number of whole items read */
EXPORT unsigned snfs_fread(void *buf, unsigned size, unsigned n, void *f) { return fread(buf, size, n, f); }
EXPORT unsigned snfs_fwrite(const void *buf, unsigned size, unsigned n, void *f) { return fwrite(buf, size, n, f); }
/* 0 on success */
EXPORT int snfs_fputs(const char *s, void *f) { return fputs(s, f) < 0 ? fail(errno) : 0; }
EXPORT int snfs_fseek(void *f, int offset, int origin) { return fseeko(f, offset, origin) ? fail(errno) : 0; }
EXPORT int64_t snfs_ftello(void *f) { return ftello(f); }

EXPORT int snfs_copy_timeout(const char *src, const char *dst, unsigned ms)
{
    char sp[PATH_MAX], dp[PATH_MAX], buf[65536];
    size_t n;
    int rc = 0;
    if (!resolve(src, sp) || !resolve(dst, dp)) return -1;
    FILE *in = fopen(sp, "rb"), *out = in ? fopen(dp, "wb") : NULL;
    if (!out) { rc = fail(errno); if (in) fclose(in); return rc; }
    while ((n = fread(buf, 1, sizeof buf, in)) > 0)
        if (fwrite(buf, 1, n, out) != n) { rc = fail(errno); break; }
    if (ferror(in)) rc = fail(EIO);
    fclose(in);
    if (fclose(out)) rc = fail(errno);
    return rc;
}

EXPORT int snfs_rename_timeout(const char *src, const char *dst, unsigned ms)
{
    char sp[PATH_MAX], dp[PATH_MAX];
    if (!resolve(src, sp) || !resolve(dst, dp)) return -1;
    return rename(sp, dp) ? fail(errno) : 0;
}

EXPORT int snfs_remove_timeout(const char *spec, unsigned ms)
{
    char path[PATH_MAX];
    if (!resolve(spec, path)) return -1;
    return remove(path) ? fail(errno) : 0;
}
