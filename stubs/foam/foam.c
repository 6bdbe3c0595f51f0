/* Stand-in for the native foam library (libfoam32.so; libfoam.so is a shim that loads the same one):
 * data units with typed, indexed members and sub-units, their text forms, and connections that carry
 * them over TCP ("tcp/<port>/<host>") or files ("file/<path>"). Written from the calls, comments and
 * FecErr codes of foam_cswrapper. Wire and file format are this library's own text form (mode 2),
 * sent as a 4-byte length plus the text; a length of 0 is a client break.
 * A listener calls its callback once per accepted connection on a thread of its own and closes that
 * connection when the callback returns. All units live in one table under one lock. */
#define _GNU_SOURCE
#include <arpa/inet.h>
#include <errno.h>
#include <fcntl.h>
#include <netdb.h>
#include <netinet/in.h>
#include <poll.h>
#include <pthread.h>
#include <search.h>
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <unistd.h>

enum { T_BOOL = 1, T_CHAR, T_UCHAR, T_SHORT, T_USHORT, T_LONG, T_ULONG, T_LONGLONG, T_ULONGLONG,
       T_FLOAT, T_DOUBLE, T_STRING, T_FILE, T_STRUCT, T_UNIT, T_BIN, T_STRINGCRYPT, T_BINCRYPT };
enum { E_ANSI = 1, E_NOMEM = 4096, E_HOST = 4100, E_NET = 4103, E_INVARG = 4107,
       E_INVCONNTYPE = 12288, E_INVCONN, E_CLOSED, E_INVDATA = 12296, E_INVTYPE, E_WRITE,
       E_SYNTAX, E_EOF, E_BREAK = 12302, E_BROKEN, E_SIZE, E_TIMEOUT = 12306 };
#define ESOCK_FLG_DOT_CONS 14847

typedef struct unit unit;
typedef struct elem { int idx; int64_t i; double d; char *s; size_t n; unit *sub; struct elem *next; } elem;
typedef struct member { char *name; int type; elem *el; struct member *next; } member;
struct unit { int enc; unit *parent; member *first; };
typedef struct { int code; union { int ansi; int snfs; unsigned win; } details; } FecErrInf;   /* E_ANSI: errno in ansi */

static pthread_mutex_t L;
static pthread_once_t once = PTHREAD_ONCE_INIT;
static void *live;                       /* tsearch set of every unit, sub-units included */
static __thread FecErrInf err;
static __thread char err_msg[256];
static int inited, write_mode;

static void init_lock(void)
{
    pthread_mutexattr_t a;
    pthread_mutexattr_init(&a);
    pthread_mutexattr_settype(&a, PTHREAD_MUTEX_RECURSIVE);
    pthread_mutex_init(&L, &a);
}
static void lock(void) { pthread_once(&once, init_lock); pthread_mutex_lock(&L); }
static void unlock(void) { pthread_mutex_unlock(&L); }

static int fail(int code, const char *fmt, ...)
{
    va_list ap;
    err.details.ansi = code == E_ANSI ? errno : 0;
    va_start(ap, fmt);
    vsnprintf(err_msg, sizeof err_msg, fmt, ap);
    va_end(ap);
    err.code = code;
    return 0;
}

static int cmp(const void *a, const void *b) { return a < b ? -1 : a > b; }
static unit *U(void *h) { return h && tfind(h, &live, cmp) ? h : NULL; }

static unit *unit_new(int enc, unit *parent)
{
    unit *u = calloc(1, sizeof *u);
    u->enc = enc ? enc : 1250;
    u->parent = parent;
    tsearch(u, &live, cmp);
    return u;
}

static void unit_free(unit *u);
static void elem_free(elem *e)
{
    free(e->s);
    if (e->sub) unit_free(e->sub);
    free(e);
}
static void member_free(member *m)
{
    for (elem *e = m->el, *n; e; e = n) { n = e->next; elem_free(e); }
    free(m->name);
    free(m);
}
static void unit_free(unit *u)
{
    for (member *m = u->first, *n; m; m = n) { n = m->next; member_free(m); }
    tdelete(u, &live, cmp);
    free(u);
}

static member *find(unit *u, const char *name)
{
    for (member *m = u ? u->first : NULL; m; m = m->next)
        if (!strcmp(m->name, name)) return m;
    return NULL;
}
static elem *at(member *m, int idx)
{
    for (elem *e = m ? m->el : NULL; e; e = e->next)
        if (e->idx == idx) return e;
    return NULL;
}

/* The element name[idx] of type t, created when missing; NULL when the member has another type. */
static elem *slot(unit *u, const char *name, int idx, int t)
{
    if (!u || !name) return fail(E_INVARG, "invalid unit or name"), NULL;
    member *m = find(u, name), **pm = &u->first;
    if (m && m->type != t) return fail(E_INVTYPE, "member %s has type %d, not %d", name, m->type, t), NULL;
    if (!m) {
        while (*pm) pm = &(*pm)->next;
        m = *pm = calloc(1, sizeof *m);
        m->name = strdup(name);
        m->type = t;
    }
    elem **pe = &m->el;
    if (idx < 0) { idx = 0; for (elem *e = m->el; e; e = e->next) idx = e->idx + 1; }
    while (*pe && (*pe)->idx < idx) pe = &(*pe)->next;
    if (*pe && (*pe)->idx == idx) {
        elem *e = *pe;
        free(e->s); e->s = NULL; e->n = 0;
        if (e->sub) { unit_free(e->sub); e->sub = NULL; }
        return e;
    }
    elem *e = calloc(1, sizeof *e);
    e->idx = idx;
    e->next = *pe;
    *pe = e;
    return e;
}

static int set_num(int t, int64_t i, double d, const char *name, int idx, void *h)
{
    lock();
    elem *e = slot(U(h), name, idx, t);
    if (e) e->i = i, e->d = d;
    unlock();
    return e != NULL;
}
#define set_int(t, v, n, i, h) set_num(t, v, 0, n, i, h)
#define set_dbl(t, v, n, i, h) set_num(t, 0, v, n, i, h)
static int set_bytes(int t, const void *p, size_t n, const char *name, int idx, void *h)
{
    lock();
    elem *e = slot(U(h), name, idx, t);
    if (e) {
        e->s = malloc(n + 1);
        if (n) memcpy(e->s, p, n);
        e->s[n] = 0;
        e->n = n;
    }
    unlock();
    return e != NULL;
}

int FoamSetBool(int v, const char *n, int i, void *h) { return set_int(T_BOOL, v != 0, n, i, h); }
int FoamSetChar(int v, const char *n, int i, void *h) { char c = (char)v; return set_bytes(T_CHAR, &c, 1, n, i, h); }
int FoamSetUChar(unsigned char v, const char *n, int i, void *h) { return set_int(T_UCHAR, v, n, i, h); }
int FoamSetShort(short v, const char *n, int i, void *h) { return set_int(T_SHORT, v, n, i, h); }
int FoamSetUShort(unsigned short v, const char *n, int i, void *h) { return set_int(T_USHORT, v, n, i, h); }
int FoamSetLong(int32_t v, const char *n, int i, void *h) { return set_int(T_LONG, v, n, i, h); }
int FoamSetULong(uint32_t v, const char *n, int i, void *h) { return set_int(T_ULONG, v, n, i, h); }
int FoamSetLongLong(int64_t v, const char *n, int i, void *h) { return set_int(T_LONGLONG, v, n, i, h); }
int FoamSetULongLong(uint64_t v, const char *n, int i, void *h) { return set_int(T_ULONGLONG, (int64_t)v, n, i, h); }
int FoamSetFloat(float v, const char *n, int i, void *h) { return set_dbl(T_FLOAT, v, n, i, h); }
int FoamSetDouble(double v, const char *n, int i, void *h) { return set_dbl(T_DOUBLE, v, n, i, h); }
int FoamSetString(const char *v, const char *n, int i, void *h) { return set_bytes(T_STRING, v ? v : "", v ? strlen(v) : 0, n, i, h); }
int FoamSetStringCrypt(const char *v, const char *n, int i, void *h) { return set_bytes(T_STRINGCRYPT, v ? v : "", v ? strlen(v) : 0, n, i, h); }
int FoamSetBin(const void *p, int len, const char *n, int i, void *h) { return len >= 0 && set_bytes(T_BIN, p, len, n, i, h); }
int FoamSetBinCrypt(const void *p, int len, const char *n, int i, void *h) { return len >= 0 && set_bytes(T_BINCRYPT, p, len, n, i, h); }

int FoamSetFileByName(const char *path, const char *n, int i, void *h)
{
    FILE *f = path ? fopen(path, "rb") : NULL;
    if (!f) return fail(path ? E_ANSI : E_INVARG, "cannot open %s", path ? path : "(null)");
    char *buf = NULL; size_t len = 0, cap = 0, r;
    do {
        if (len == cap) buf = realloc(buf, cap = cap ? cap * 2 : 65536);
        r = fread(buf + len, 1, cap - len, f);
        len += r;
    } while (r);
    fclose(f);
    int ok = set_bytes(T_FILE, buf, len, n, i, h);
    free(buf);
    return ok;
}

/* The element name[idx] of the first unit in the NULL-terminated list that holds the member.
 * The list ends as well at the first entry that is no unit of this library. */
static elem *pick(const char *name, int idx, void **units, int *type)
{
    for (; units && U(*units); units++) {
        member *m = find(*units, name);
        if (m) { *type = m->type; return at(m, idx); }
    }
    return NULL;
}

static int get_int(void *out, int t, const char *name, int idx, void **units)
{
    static const int64_t lo[] = { 0, 0, 0, 0, -32768, 0, INT32_MIN, 0, INT64_MIN, 0 };
    static const int64_t hi[] = { 0, 1, 0, 255, 32767, 65535, INT32_MAX, UINT32_MAX, INT64_MAX, INT64_MAX };
    int st, ok = 0;
    lock();
    elem *e = name ? pick(name, idx, units, &st) : NULL;
    if (e && st >= T_BOOL && st <= T_ULONGLONG && st != T_CHAR) {
        int64_t v = e->i;
        int big = st == T_ULONGLONG && v < 0;          /* above INT64_MAX */
        if (t == T_ULONGLONG ? (big || v >= 0) : (!big && v >= lo[t] && v <= hi[t])) {
            ok = 1;
            switch (t) {
            case T_BOOL: case T_LONG: *(int32_t *)out = (int32_t)v; break;
            case T_UCHAR: *(uint8_t *)out = (uint8_t)v; break;
            case T_SHORT: case T_USHORT: *(int16_t *)out = (int16_t)v; break;
            case T_ULONG: *(uint32_t *)out = (uint32_t)v; break;
            default: *(int64_t *)out = v;
            }
        }
    }
    unlock();
    return ok ? 1 : fail(e ? E_INVTYPE : E_INVARG, "%s[%d] not found as type %d", name ? name : "", idx, t);
}
static int get_dbl(void *out, int t, const char *name, int idx, void **units)
{
    int st, ok;
    lock();
    elem *e = name ? pick(name, idx, units, &st) : NULL;
    ok = e && (st == T_FLOAT || st == T_DOUBLE);
    if (ok && t == T_FLOAT) *(float *)out = (float)e->d;
    else if (ok) *(double *)out = e->d;
    unlock();
    return ok ? 1 : fail(E_INVARG, "%s[%d] not found as type %d", name ? name : "", idx, t);
}
static int get_str(const char **out, int t, const char *name, int idx, void **units)
{
    int st, ok;
    lock();
    elem *e = name ? pick(name, idx, units, &st) : NULL;
    ok = e && (st == t || (t != T_CHAR && (st == T_STRING || st == T_STRINGCRYPT)));
    if (ok) *out = e->s;
    unlock();
    return ok ? 1 : fail(E_INVARG, "%s[%d] not found as type %d", name ? name : "", idx, t);
}

#define GETI(F, T, CT) int F(CT *o, const char *n, int i, void **u) { return get_int(o, T, n, i, u); }
GETI(FoamArraySelectBool, T_BOOL, int32_t)
GETI(FoamArraySelectUChar, T_UCHAR, uint8_t)
GETI(FoamArraySelectShort, T_SHORT, int16_t)
GETI(FoamArraySelectUShort, T_USHORT, uint16_t)
GETI(FoamArraySelectLong, T_LONG, int32_t)
GETI(FoamArraySelectULong, T_ULONG, uint32_t)
GETI(FoamArraySelectLongLong, T_LONGLONG, int64_t)
GETI(FoamArraySelectULongLong, T_ULONGLONG, uint64_t)
int FoamArraySelectFloat(float *o, const char *n, int i, void **u) { return get_dbl(o, T_FLOAT, n, i, u); }
int FoamArraySelectDouble(double *o, const char *n, int i, void **u) { return get_dbl(o, T_DOUBLE, n, i, u); }
int FoamArraySelectChar(const char **o, const char *n, int i, void **u) { return get_str(o, T_CHAR, n, i, u); }
int FoamArraySelectString(const char **o, const char *n, int i, void **u) { return get_str(o, T_STRING, n, i, u); }
int FoamArraySelectStringCrypt(const char **o, const char *n, int i, void **u) { return get_str(o, T_STRINGCRYPT, n, i, u); }

int FoamArraySelectFileByName(const char *path, const char *name, int idx, void **units)
{
    int st, ok = 0;
    lock();
    elem *e = name ? pick(name, idx, units, &st) : NULL;
    if (e && (st == T_FILE || st == T_BIN || st == T_BINCRYPT)) {
        FILE *f = path ? fopen(path, "wb") : NULL;
        ok = f && fwrite(e->s, 1, e->n, f) == e->n;
        if (f && fclose(f)) ok = 0;
        if (!ok) fail(E_WRITE, "cannot write %s", path ? path : "(null)");
    } else fail(E_INVARG, "%s[%d] holds no file", name ? name : "", idx);
    unlock();
    return ok;
}

void *FoamArraySelectSubUnit(const char *name, int idx, void **units)
{
    int st;
    lock();
    elem *e = name ? pick(name, idx, units, &st) : NULL;
    unit *r = e ? e->sub : NULL;
    unlock();
    if (!r) fail(E_INVARG, "%s[%d] holds no sub-unit", name ? name : "", idx);
    return r;
}

static unit *dup_unit(unit *src, unit *parent)
{
    unit *u = unit_new(src->enc, parent);
    member **pm = &u->first;
    for (member *m = src->first; m; m = m->next, pm = &(*pm)->next) {
        *pm = calloc(1, sizeof **pm);
        (*pm)->name = strdup(m->name);
        (*pm)->type = m->type;
        elem **pe = &(*pm)->el;
        for (elem *e = m->el; e; e = e->next, pe = &(*pe)->next) {
            *pe = malloc(sizeof **pe);
            **pe = *e;
            (*pe)->next = NULL;
            if (e->s) { (*pe)->s = malloc(e->n + 1); memcpy((*pe)->s, e->s, e->n + 1); }
            if (e->sub) (*pe)->sub = dup_unit(e->sub, u);
        }
    }
    return u;
}

void *FoamCreateDataUnitWithEncoding(int cp) { lock(); unit *u = unit_new(cp, NULL); unlock(); return u; }
void *FoamCreateDataUnit(void) { return FoamCreateDataUnitWithEncoding(0); }
void *FoamDupDataUnit(void *h)
{
    lock();
    unit *u = U(h), *r = u ? dup_unit(u, NULL) : NULL;
    unlock();
    return r;
}
/* Frees a top-level unit with all it holds; a sub-unit belongs to its parent and is left alone. */
void FoamFreeDataUnit(void *h)
{
    lock();
    unit *u = U(h);
    if (u && !u->parent) unit_free(u);
    unlock();
}
void FoamSetEncoding(void *h, int cp) { lock(); unit *u = U(h); if (u) u->enc = cp; unlock(); }
int FoamGetEncoding(void *h) { lock(); unit *u = U(h); int cp = u ? u->enc : 0; unlock(); return cp; }

void *FoamCreateSubUnit(const char *name, int idx, void *h)
{
    lock();
    unit *u = U(h), *r = NULL;
    elem *e = slot(u, name, idx, T_UNIT);
    if (e) r = e->sub = unit_new(u->enc, u);
    unlock();
    return r;
}
/* Puts add into dest as name[idx]: a top-level unit is taken over as it is, a sub-unit is copied. */
void *FoamInsertAsSubUnit(const char *name, int idx, void *dest, void *add)
{
    lock();
    unit *u = U(dest), *a = U(add), *r = NULL;
    for (unit *p = u; a && p; p = p->parent)
        if (p == a) a = NULL;                          /* a unit cannot hold itself */
    elem *e = a ? slot(u, name, idx, T_UNIT) : NULL;
    if (e) {
        if (a->parent) r = dup_unit(a, u);
        else (r = a)->parent = u;
        e->sub = r;
    } else if (!a) fail(E_INVARG, "invalid unit to insert");
    unlock();
    return r;
}

int FoamRemove(const char *name, int idx, void *h)
{
    int ok = 0;
    lock();
    unit *u = U(h);
    member **pm = u && name ? &u->first : NULL;
    while (pm && *pm && strcmp((*pm)->name, name)) pm = &(*pm)->next;
    if (pm && *pm) {
        for (elem **pe = &(*pm)->el; *pe; pe = &(*pe)->next)
            if (idx < 0 || (*pe)->idx == idx) {
                elem *e = *pe;
                *pe = e->next;
                elem_free(e);
                ok = 1;
                break;
            }
        if (idx < 0 || !(*pm)->el) { member *m = *pm; *pm = m->next; member_free(m); ok = 1; }
    }
    unlock();
    return ok ? 1 : fail(E_INVARG, "%s[%d] not found", name ? name : "", idx);
}

int FoamGetElementType(void *h, const char *name)
{
    lock();
    member *m = name ? find(U(h), name) : NULL;
    int t = m ? m->type : 0;
    unlock();
    return t;
}
int FoamPackArray(void *h, const char *name)
{
    int n = 0;
    lock();
    member *m = name ? find(U(h), name) : NULL;
    for (elem *e = m ? m->el : NULL; e; e = e->next) e->idx = n++;
    unlock();
    return n;
}

/* Cursors point at the current member or element; nothing is allocated, so a loop may stop anywhere. */
int FoamGetFirstElement(void *h, const char **name, void **cur)
{
    lock();
    unit *u = U(h);
    member *m = u ? u->first : NULL;
    *cur = m;
    if (m) *name = m->name;
    unlock();
    return m ? m->type : 0;
}
int FoamGetNextElement(const char **name, void **cur)
{
    member *m = *cur ? ((member *)*cur)->next : NULL;
    *cur = m;
    if (m) *name = m->name;
    return m ? m->type : 0;
}
int FoamGetFirstIndex(void *h, const char *name, void **cur)
{
    lock();
    member *m = name ? find(U(h), name) : NULL;
    elem *e = m ? m->el : NULL;
    *cur = e;
    unlock();
    return e ? e->idx : -1;
}
int FoamGetNextIndex(void **cur)
{
    elem *e = *cur ? ((elem *)*cur)->next : NULL;
    *cur = e;
    return e ? e->idx : -1;
}

/* ---- text: mode 0 indented Foam, 1 JSON, 2 Foam ---- */
typedef struct { char *p; size_t n, cap; } buf;
static void put(buf *b, const char *s, size_t n)
{
    if (b->n + n + 1 > b->cap) b->p = realloc(b->p, b->cap = (b->n + n + 1) * 2);
    memcpy(b->p + b->n, s, n);
    b->p[b->n += n] = 0;
}
static void puts_(buf *b, const char *s) { put(b, s, strlen(s)); }
static void putf(buf *b, const char *fmt, ...)
{
    char t[64];
    va_list ap;
    va_start(ap, fmt);
    vsnprintf(t, sizeof t, fmt, ap);
    va_end(ap);
    puts_(b, t);
}
static void indent(buf *b, int depth) { puts_(b, "\n"); while (depth-- > 0) puts_(b, "\t"); }
static void quoted(buf *b, const char *s, size_t n, char q)
{
    put(b, &q, 1);
    for (size_t i = 0; i < n; i++) {
        unsigned char c = s[i];
        if (c == q || c == '\\') { put(b, "\\", 1); put(b, s + i, 1); }
        else if (c < 0x20 || c == 0x7f) putf(b, q == '"' && c < 0x20 ? "\\u%04x" : "\\x%02x", c);
        else put(b, s + i, 1);
    }
    put(b, &q, 1);
}
static void hex(buf *b, const char *s, size_t n)
{
    static const char d[] = "0123456789abcdef";
    size_t at = b->n;
    put(b, "", 0);
    if (b->n + 2 * n + 1 > b->cap) b->p = realloc(b->p, b->cap = b->n + 2 * n + 64);
    for (size_t i = 0; i < n; i++) {
        b->p[at++] = d[(unsigned char)s[i] >> 4];
        b->p[at++] = d[s[i] & 15];
    }
    b->p[b->n = at] = 0;
}

static void write_unit(buf *b, unit *u, int mode, int depth);
static void write_value(buf *b, int t, elem *e, int mode, int depth)
{
    int json = mode == 1;
    switch (t) {
    case T_BOOL: puts_(b, e->i ? "true" : "false"); break;
    case T_CHAR: quoted(b, e->s, 1, json ? '"' : '\''); break;
    case T_UCHAR: putf(b, json ? "%d" : "%duc", (int)e->i); break;
    case T_SHORT: putf(b, json ? "%d" : "%ds", (int)e->i); break;
    case T_USHORT: putf(b, json ? "%d" : "%dus", (int)e->i); break;
    case T_LONG: putf(b, "%d", (int)e->i); break;
    case T_ULONG: putf(b, json ? "%u" : "%uu", (unsigned)e->i); break;
    case T_LONGLONG: putf(b, json ? "%lld" : "%lldll", (long long)e->i); break;
    case T_ULONGLONG: putf(b, json ? "%llu" : "%lluull", (unsigned long long)e->i); break;
    case T_FLOAT: putf(b, json ? "%.9g" : "%.9gf", e->d); break;
    case T_DOUBLE: {
        char t2[40];
        snprintf(t2, sizeof t2, "%.17g", e->d);
        puts_(b, t2);
        if (!json && !strpbrk(t2, ".en")) puts_(b, ".0");
        break;
    }
    case T_STRINGCRYPT: if (!json) puts_(b, "~");  /* fall through */
    case T_STRING: quoted(b, e->s, e->n, '"'); break;
    case T_STRUCT: case T_UNIT: write_unit(b, e->sub, mode, depth); break;
    default:
        puts_(b, json ? "\"" : t == T_FILE ? "@<" : t == T_BINCRYPT ? "~<" : "<");
        hex(b, e->s, e->n);
        puts_(b, json ? "\"" : ">");
    }
}
static void write_unit(buf *b, unit *u, int mode, int depth)
{
    int json = mode == 1;
    puts_(b, json ? "{" : "(");
    for (member *m = u ? u->first : NULL; m; m = m->next) {
        if (m != u->first) puts_(b, json ? "," : mode == 2 ? " " : "");
        if (!mode) indent(b, depth + 1);
        int arr = m->el && (m->el->next || m->el->idx);
        if (json) { quoted(b, m->name, strlen(m->name), '"'); puts_(b, arr ? ":[" : ":"); }
        else { puts_(b, m->name); puts_(b, arr ? "[]:(" : ":("); }
        int want = 0;
        for (elem *e = m->el; e; e = e->next) {
            if (e != m->el) puts_(b, ",");
            if (e->idx != want && !json) putf(b, "[%d]", e->idx);
            want = e->idx + 1;
            write_value(b, m->type, e, mode, depth + 1);
        }
        puts_(b, json ? (arr ? "]" : "") : ")");
    }
    if (!mode) indent(b, depth);
    puts_(b, json ? "}" : ")");
}

char *Foam2String(void *h, int mode)
{
    buf b = { 0 };
    lock();
    unit *u = U(h);
    if (u) write_unit(&b, u, mode, 0);
    unlock();
    return b.p;
}
void Foam2StringFree(char *s) { free(s); }

/* Parser for the Foam modes; on success *end is the first character after the unit. */
static const char *ws(const char *s) { while (*s == ' ' || *s == '\t' || *s == '\r' || *s == '\n') s++; return s; }
static int unq(const char **ps, char q, buf *out)
{
    const char *s = *ps + 1;
    while (*s && *s != q) {
        if (*s == '\\') {
            s++;
            if (*s == 'x' || *s == 'u') {
                char t[5] = { 0 };
                int w = *s == 'x' ? 2 : 4;
                memcpy(t, s + 1, w);
                char c = (char)strtol(t, NULL, 16);
                put(out, &c, 1);
                s += w + 1;
                continue;
            }
            if (!*s) break;
        }
        put(out, s++, 1);
    }
    if (*s != q) return 0;
    *ps = s + 1;
    return 1;
}
static int unhex(const char **ps, buf *out)
{
    const char *s = *ps + 1, *e = strchr(s, '>');
    if (!e || (e - s) % 2) return 0;
    put(out, "", 0);
    out->p = realloc(out->p, out->cap = (e - s) / 2 + 1);
    for (; s < e; s += 2) {
        char t[3] = { s[0], s[1], 0 };
        out->p[out->n++] = (char)strtol(t, NULL, 16);
    }
    out->p[out->n] = 0;
    *ps = e + 1;
    return 1;
}

static unit *parse_unit(const char **ps, unit *parent, int enc);
static int parse_value(const char **ps, unit *u, const char *name, int idx)
{
    const char *s = *ps;
    buf b = { 0 };
    int t = 0, ok = 1;
    elem *e;
    if (*s == '(') {
        unit *sub = parse_unit(&s, NULL, u->enc);
        if (!sub) return 0;
        if (!(e = slot(u, name, idx, T_UNIT))) { unit_free(sub); return 0; }
        (e->sub = sub)->parent = u;
        *ps = s;
        return 1;
    }
    if (!strncmp(s, "true", 4) || !strncmp(s, "false", 5)) {
        ok = set_int(T_BOOL, *s == 't', name, idx, u);
        *ps = s + (*s == 't' ? 4 : 5);
        return ok;
    }
    if (*s == '\'') t = T_CHAR, ok = unq(&s, '\'', &b) && b.n == 1;
    else if (*s == '"') t = T_STRING, ok = unq(&s, '"', &b);
    else if (s[0] == '~' && s[1] == '"') t = T_STRINGCRYPT, s++, ok = unq(&s, '"', &b);
    else if (*s == '<') t = T_BIN, ok = unhex(&s, &b);
    else if ((s[0] == '~' || s[0] == '@') && s[1] == '<') t = *s == '~' ? T_BINCRYPT : T_FILE, s++, ok = unhex(&s, &b);
    if (t) {
        ok = ok && set_bytes(t, b.p ? b.p : "", b.n, name, idx, u);
        free(b.p);
        *ps = s;
        return ok;
    }
    size_t n = strspn(s, "+-0123456789.eE");
    if (!n) return 0;
    size_t k = strspn(s + n, "ulsfc");
    char num[64], suf[8] = { 0 };
    if (n >= sizeof num || k >= sizeof suf) return 0;
    memcpy(num, s, n); num[n] = 0;
    memcpy(suf, s + n, k);
    *ps = s + n + k;
    static const char *sufs[] = { "uc", "s", "us", "", "u", "ll", "ull", "f" };
    for (int i = 0; i < 8; i++)
        if (!strcmp(suf, sufs[i])) {
            t = i + T_UCHAR;
            if (t == T_LONG && strpbrk(num, ".eE")) t = T_DOUBLE;
            if (t == T_FLOAT || t == T_DOUBLE) return set_dbl(t, strtod(num, NULL), name, idx, u);
            return set_int(t, t == T_ULONGLONG ? (int64_t)strtoull(num, NULL, 10) : strtoll(num, NULL, 10), name, idx, u);
        }
    return 0;
}
static unit *parse_unit(const char **ps, unit *parent, int enc)
{
    const char *s = ws(*ps);
    if (*s != '(') return NULL;
    unit *u = unit_new(enc, parent);
    for (s = ws(s + 1); *s != ')'; s = ws(s)) {
        size_t n = strcspn(s, "[:() \t\r\n\"");
        char *name = strndup(s, n);
        s += n;
        if (s[0] == '[' && s[1] == ']') s += 2;
        int ok = n && s[0] == ':' && s[1] == '(', idx = 0;
        for (s += 2; ok; idx++) {
            s = ws(s);
            if (*s == '[') idx = (int)strtol(s + 1, (char **)&s, 10), ok = *s++ == ']';
            ok = ok && parse_value(&s, u, name, idx);
            s = ws(s);
            if (ok && *s == ')') break;
            ok = ok && *s++ == ',';
        }
        free(name);
        if (!ok) { unit_free(u); return NULL; }
        s++;
    }
    *ps = s + 1;
    return u;
}
static unit *parse_text(const char *text, int enc, const char **end)
{
    const char *s = text ? text : "";
    lock();
    unit *u = parse_unit(&s, NULL, enc);
    unlock();
    if (!u) fail(E_SYNTAX, "syntax error in unit text");
    if (end) *end = s;
    return u;
}
void *FoamReadBufferWithEncoding(const char *text, int cp) { return parse_text(text, cp, NULL); }
void *FoamReadBuffer(const char *text) { return parse_text(text, 0, NULL); }

/* ---- init and errors ---- */
int FoamInit(char **err)
{
    if (err) *err = NULL;
    return __sync_lock_test_and_set(&inited, 1) ? ESOCK_FLG_DOT_CONS : 0;
}
int FoamReInit(char **err, void *lib) { (void)lib; if (err) *err = NULL; inited = 1; return 0; }
int FoamUseSnfs(char **err, void *lib) { (void)lib; if (err) *err = NULL; return 0; }
void FoamSetWriteMode(int mode) { write_mode = mode; }

FecErrInf FecGetErr(void) { return err; }
const char *FecGetErrMsg(void) { return err_msg; }
const char *FecGetErrText(FecErrInf e)
{
    switch (e.code) {
    case 0: return "success";
    case E_NOMEM: return "out of memory";
    case E_HOST: return "host undefined";
    case E_NET: return "network error";
    case E_INVARG: return "invalid argument";
    case E_ANSI: return strerror(e.details.ansi);
    case E_INVCONNTYPE: return "invalid connection type";
    case E_INVCONN: return "invalid connection handle";
    case E_CLOSED: return "connection closed";
    case E_INVDATA: return "invalid data";
    case E_INVTYPE: return "invalid type";
    case E_WRITE: return "write error";
    case E_SYNTAX: return "syntax error";
    case E_EOF: return "end of file";
    case E_BREAK: return "break requested";
    case E_BROKEN: return "connection broken";
    case E_SIZE: return "message size";
    case E_TIMEOUT: return "timeout";
    default: return "unknown error";
    }
}

/* ---- connections ---- */
typedef struct conn {
    intptr_t id;
    int fd, refs, closed, listening, stop;
    char *path;                 /* file connection */
    char *text; size_t off;     /* file contents read so far */
    char name[64];
    int (*cb)(char **, void *, void *);
    void *arg;
    pthread_t thread;
    struct conn *next;
} conn;
static conn *conns;
static intptr_t next_id = 0x100;

static conn *conn_new(int fd, const char *path)
{
    conn *c = calloc(1, sizeof *c);
    c->fd = fd;
    c->path = path ? strdup(path) : NULL;
    c->refs = 1;
    lock();
    c->id = next_id++;
    c->next = conns;
    conns = c;
    unlock();
    return c;
}
static conn *get(void *h)
{
    lock();
    conn *c = conns;
    while (c && (void *)c->id != h) c = c->next;
    if (c) c->refs++;
    unlock();
    if (!c) fail(E_INVCONN, "invalid connection handle");
    return c;
}
static void put_conn(conn *c)
{
    lock();
    int last = !--c->refs;
    unlock();
    if (!last) return;
    if (c->fd >= 0) close(c->fd);
    free(c->path);
    free(c->text);
    free(c);
}
/* Takes the handle out of the table and drops the table's reference. */
static int conn_close(void *h)
{
    lock();
    conn **pc = &conns;
    while (*pc && (void *)(*pc)->id != h) pc = &(*pc)->next;
    conn *c = *pc;
    if (c) { *pc = c->next; c->closed = 1; if (c->fd >= 0) shutdown(c->fd, SHUT_RDWR); }
    unlock();
    if (!c) return fail(E_INVCONN, "invalid connection handle");
    if (c->listening) { c->stop = 1; pthread_join(c->thread, NULL); }
    put_conn(c);
    return 1;
}

static void local_name(conn *c)
{
    struct sockaddr_in a;
    socklen_t l = sizeof a;
    if (!getsockname(c->fd, (struct sockaddr *)&a, &l)) inet_ntop(AF_INET, &a.sin_addr, c->name, sizeof c->name);
}

/* "tcp/<port>/<host>" or "file/<path>"; iface allows "tcp/<port>" and a plain port. */
static int tcp_addr(const char *dest, struct sockaddr_in *a, int need_host)
{
    const char *s = !strncmp(dest, "tcp/", 4) ? dest + 4 : dest;
    char *end;
    long port = strtol(s, &end, 10);
    memset(a, 0, sizeof *a);
    a->sin_family = AF_INET;
    a->sin_port = htons((unsigned short)port);
    if (end == s || port < 0 || port > 65535 || (*end && *end != '/')) return fail(E_INVCONNTYPE, "invalid destination %s", dest);
    if (!*end || !end[1]) return need_host ? fail(E_HOST, "no host in %s", dest) : 1;
    struct addrinfo hints = { .ai_family = AF_INET, .ai_socktype = SOCK_STREAM }, *r;
    if (getaddrinfo(end + 1, NULL, &hints, &r)) return fail(E_HOST, "unknown host %s", end + 1);
    a->sin_addr = ((struct sockaddr_in *)r->ai_addr)->sin_addr;
    freeaddrinfo(r);
    return 1;
}

static void *do_connect(const char *dest, int ms)
{
    if (!dest) return fail(E_INVARG, "no destination"), NULL;
    if (!strncmp(dest, "file/", 5)) return (void *)conn_new(-1, dest + 5)->id;
    if (strncmp(dest, "tcp/", 4)) return fail(E_INVCONNTYPE, "invalid connection type in %s", dest), NULL;
    struct sockaddr_in a;
    if (!tcp_addr(dest, &a, 1)) return NULL;
    int fd = socket(AF_INET, SOCK_STREAM | SOCK_CLOEXEC, 0), r;
    if (ms) fcntl(fd, F_SETFL, O_NONBLOCK);
    r = connect(fd, (struct sockaddr *)&a, sizeof a);
    if (r && errno == EINPROGRESS) {
        struct pollfd p = { fd, POLLOUT, 0 };
        socklen_t l = sizeof r;
        if (poll(&p, 1, ms) <= 0) { close(fd); return fail(E_TIMEOUT, "connect to %s timed out", dest), NULL; }
        getsockopt(fd, SOL_SOCKET, SO_ERROR, &r, &l);
        errno = r;
    }
    if (r) { int e = errno; close(fd); return fail(E_NET, "connect to %s: %s", dest, strerror(e)), NULL; }
    fcntl(fd, F_SETFL, 0);
    conn *c = conn_new(fd, NULL);
    local_name(c);
    return (void *)c->id;
}
void *FoamConnect(const char *dest) { return do_connect(dest, 0); }
void *FoamConnectTcpTimeout(const char *dest, unsigned ms) { return do_connect(dest, ms ? (int)ms : -1); }

unsigned short FoamGetLocalPort(void *h)
{
    conn *c = get(h);
    struct sockaddr_in a;
    socklen_t l = sizeof a;
    unsigned short port = c && c->fd >= 0 && !getsockname(c->fd, (struct sockaddr *)&a, &l) ? ntohs(a.sin_port) : 0;
    if (c) put_conn(c);
    return port;
}
const char *FoamGetLocalName(void *h)
{
    conn *c = get(h);
    const char *n = c ? c->name : NULL;     /* the struct lives as long as the handle */
    if (c) put_conn(c);
    return n;
}

static int send_all(int fd, const void *p, size_t n)
{
    for (ssize_t r; n; n -= r, p = (const char *)p + r)
        if ((r = send(fd, p, n, MSG_NOSIGNAL)) <= 0) return 0;
    return 1;
}
static int send_frame(conn *c, const char *text, uint32_t n)
{
    uint32_t len = htonl(n);
    int ok = send_all(c->fd, &len, 4) && send_all(c->fd, text, n);
    return ok ? 1 : fail(E_BROKEN, "send: %s", strerror(errno));
}

int FoamSend(void *h, void *data)
{
    conn *c = get(h);
    if (!c) return 0;
    int ok = 0;
    char *text = Foam2String(data, c->path && write_mode == 1 ? 1 : 2);
    if (!text) fail(E_INVARG, "invalid unit");
    else if (c->path) {
        FILE *f = fopen(c->path, "ab");
        ok = f && fprintf(f, "%s\n", text) > 0;
        if (f && fclose(f)) ok = 0;
        if (!ok) fail(E_WRITE, "cannot write %s", c->path);
    } else ok = send_frame(c, text, (uint32_t)strlen(text));
    free(text);
    put_conn(c);
    return ok;
}
int FoamClientBreak(void *h)
{
    conn *c = get(h);
    int ok = c && !c->path && !c->listening && send_frame(c, "", 0);
    if (c) put_conn(c);
    return ok;
}

/* Waits up to secs (-1: for ever) for data, then reads n bytes. */
static int recv_all(conn *c, void *p, size_t n, int secs)
{
    while (n) {
        struct pollfd pf = { c->fd, POLLIN, 0 };
        int r = poll(&pf, 1, secs < 0 ? -1 : secs * 1000);
        if (r == 0) return fail(E_TIMEOUT, "receive timed out after %d s", secs);
        ssize_t k = r < 0 ? -1 : recv(c->fd, p, n, 0);
        if (k == 0 || c->closed) return fail(E_CLOSED, "connection closed");
        if (k < 0) { if (errno == EINTR) continue; return fail(E_BROKEN, "receive: %s", strerror(errno)); }
        p = (char *)p + k;
        n -= k;
    }
    return 1;
}

static void *do_receive(void *h, int secs, int cp)
{
    conn *c = get(h);
    if (!c) return NULL;
    unit *u = NULL;
    if (c->path) {
        if (!c->text) {
            FILE *f = fopen(c->path, "rb");
            buf b = { 0 };
            char t[65536];
            for (size_t r; f && (r = fread(t, 1, sizeof t, f));) put(&b, t, r);
            if (f) fclose(f);
            c->text = b.p ? b.p : strdup("");
        }
        const char *end;
        if (!*ws(c->text + c->off)) fail(E_EOF, "end of file %s", c->path);
        else if ((u = parse_text(c->text + c->off, cp, &end))) c->off = end - c->text;
    } else {
        uint32_t len;
        if (recv_all(c, &len, 4, secs)) {
            len = ntohl(len);
            char *text = len ? malloc(len + 1) : NULL;
            if (!len) fail(E_BREAK, "break requested by peer");
            else if (!text) fail(E_NOMEM, "out of memory");
            else if (recv_all(c, text, len, secs)) { text[len] = 0; u = parse_text(text, cp, NULL); }
            free(text);
        }
    }
    put_conn(c);
    return u;
}
void *FoamReceive(void *h) { return do_receive(h, -1, 0); }
void *FoamReceiveWithEnconding(void *h, int cp) { return do_receive(h, -1, cp); }
void *FoamReceiveTimeout(void *h, unsigned secs) { return do_receive(h, (int)secs, 0); }
void *FoamReceiveTimeoutWithEncoding(void *h, unsigned secs, int cp) { return do_receive(h, (int)secs, cp); }

int FoamDisconnect(void *h) { return conn_close(h); }

typedef struct { conn *l; int fd; struct sockaddr_in peer; } accepted;
static void *serve(void *p)
{
    accepted *a = p;
    conn *c = conn_new(a->fd, NULL);
    local_name(c);
    char peer[80], ip[32];
    inet_ntop(AF_INET, &a->peer.sin_addr, ip, sizeof ip);
    snprintf(peer, sizeof peer, "tcp/%d/%s", ntohs(a->peer.sin_port), ip);
    char *sz = peer;
    a->l->cb(&sz, (void *)c->id, a->l->arg);
    conn_close((void *)c->id);
    put_conn(a->l);
    free(a);
    return NULL;
}
static void *accept_loop(void *p)
{
    conn *l = p;
    while (!l->stop) {
        struct pollfd pf = { l->fd, POLLIN, 0 };
        if (poll(&pf, 1, 200) <= 0) continue;
        accepted *a = calloc(1, sizeof *a);
        socklen_t len = sizeof a->peer;
        a->l = l;
        a->fd = accept4(l->fd, (struct sockaddr *)&a->peer, &len, SOCK_CLOEXEC);
        if (a->fd < 0 || l->stop) { if (a->fd >= 0) close(a->fd); free(a); continue; }
        lock(); l->refs++; unlock();
        pthread_t t;
        if (pthread_create(&t, NULL, serve, a)) { close(a->fd); free(a); put_conn(l); }
        else pthread_detach(t);
    }
    return NULL;
}
void *FoamListen(const char *iface, int (*cb)(char **, void *, void *), void *arg, int flags)
{
    (void)flags;
    struct sockaddr_in a;
    if (!iface || !cb) return fail(E_INVARG, "no interface or callback"), NULL;
    if (!tcp_addr(iface, &a, 0)) return NULL;
    int fd = socket(AF_INET, SOCK_STREAM | SOCK_CLOEXEC, 0), one = 1;
    setsockopt(fd, SOL_SOCKET, SO_REUSEADDR, &one, sizeof one);
    if (bind(fd, (struct sockaddr *)&a, sizeof a) || listen(fd, 16)) {
        int e = errno;
        close(fd);
        return fail(E_NET, "listen on %s: %s", iface, strerror(e)), NULL;
    }
    conn *c = conn_new(fd, NULL);
    local_name(c);
    c->listening = 1;
    c->cb = cb;
    c->arg = arg;
    if (pthread_create(&c->thread, NULL, accept_loop, c)) { c->listening = 0; conn_close((void *)c->id); return fail(E_NOMEM, "no thread"), NULL; }
    return (void *)c->id;
}
