/* Stand-in for kernel32's profile functions (stubs/kernel32): GetPrivateProfileString and WritePrivateProfileString on Linux, for Mono. */
/* Build: gcc -shared -fPIC -O2 -o libkernel32.so kernel32.c   (Mono resolves DllImport("kernel32") to libkernel32.so) */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

#define EXPORT __attribute__((visibility("default")))

static int blank(char c) { return c == ' ' || c == '\t' || c == '\r'; }

/* Copy of a Windows path with '\\' turned into '/'; the caller frees it. */
static char *unixpath(const char *path)
{
    char *s = path ? strdup(path) : NULL, *q;
    for (q = s; q && *q; q++)
        if (*q == '\\') *q = '/';
    return s;
}

/* The whole file as a NUL-terminated buffer, or NULL if it can't be read. */
static char *load(const char *path, size_t *len)
{
    char *p = unixpath(path), *buf = NULL;
    FILE *f = p ? fopen(p, "rb") : NULL;
    long n;
    if (f && fseek(f, 0, SEEK_END) == 0 && (n = ftell(f)) >= 0 && fseek(f, 0, SEEK_SET) == 0
        && (buf = malloc(n + 1)) != NULL)
        buf[*len = fread(buf, 1, n, f)] = 0;
    if (f) fclose(f);
    free(p);
    return buf;
}

/* Does [s,e), without surrounding blanks, equal name, ignoring case? */
static int same(const char *s, const char *e, const char *name)
{
    while (s < e && blank(*s)) s++;
    while (e > s && blank(e[-1])) e--;
    return (size_t)(e - s) == strlen(name) && strncasecmp(s, name, e - s) == 0;
}

/* Where the (first) section and its key sit in buf: byte offsets, -1 when absent. */
typedef struct {
    long sec, sec_end, next;  /* header line start; end of its last key line; start of next section */
    long key, key_end;        /* key line start and end (newline included) */
    const char *val, *val_end; /* the value without surrounding blanks */
} hit;

static void find(const char *buf, size_t len, const char *section, const char *key, hit *h)
{
    const char *p = buf, *end = buf + len, *le, *s, *eq;
    h->sec = h->key = -1;
    h->next = (long)len;
    if (len >= 3 && memcmp(buf, "\xEF\xBB\xBF", 3) == 0) p += 3; /* UTF-8 BOM */
    for (; p < end; p = le < end ? le + 1 : end) {
        if (!(le = memchr(p, '\n', end - p))) le = end;
        for (s = p; s < le && blank(*s); s++) ;
        if (s == le || *s == ';') continue;                        /* blank line or comment */
        if (*s == '[') {
            const char *rb = memchr(s, ']', le - s);
            if (h->sec >= 0) { h->next = p - buf; break; }         /* our section has ended */
            if (rb && same(s + 1, rb, section)) h->sec = p - buf, h->sec_end = (le < end ? le + 1 : end) - buf;
            continue;
        }
        if (h->sec < 0) continue;
        h->sec_end = (le < end ? le + 1 : end) - buf;
        if (h->key < 0 && key && (eq = memchr(s, '=', le - s)) && same(s, eq, key)) {
            h->key = p - buf;
            h->key_end = h->sec_end;
            for (h->val = eq + 1; h->val < le && blank(*h->val); h->val++) ;
            for (h->val_end = le; h->val_end > h->val && blank(h->val_end[-1]); h->val_end--) ;
        }
    }
}

EXPORT int GetPrivateProfileString(const char *section, const char *key, const char *def,
                                   char *ret, int size, const char *path)
{
    size_t len = 0;
    char *buf = load(path, &len);
    const char *s = def ? def : "", *e = s + strlen(s);
    int n = 0;
    hit h;
    while (e > s && blank(e[-1])) e--;                             /* default loses trailing blanks */
    if (buf && section && key) {
        find(buf, len, section, key, &h);
        if (h.key >= 0) {
            s = h.val, e = h.val_end;
            if (e - s >= 2 && *s == '"' && e[-1] == '"') s++, e--; /* "quoted value" */
        }
    }
    if (ret && size > 0) {
        n = e - s < size ? (int)(e - s) : size - 1;
        memcpy(ret, s, n);
        ret[n] = 0;
    }
    free(buf);
    return n;
}

EXPORT long WritePrivateProfileString(const char *section, const char *key, const char *val, const char *path)
{
    size_t len = 0, a, b, tl;
    char *buf, *text, *p;
    const char *nl;
    FILE *f;
    hit h;
    int ok;
    if (!section || !path) return 0;
    if (!(buf = load(path, &len)) && !(buf = calloc(1, 1))) return 0; /* a missing file is empty */
    nl = strstr(buf, "\r\n") ? "\r\n" : "\n";                      /* keep the file's line ends */
    find(buf, len, section, key, &h);
    text = malloc(strlen(section) + (key ? strlen(key) : 0) + (val ? strlen(val) : 0) + 16);
    if (!text) { free(buf); return 0; }
    text[0] = 0;
    if (!key) {                                                    /* NULL key: drop the section */
        a = h.sec >= 0 ? (size_t)h.sec : len, b = h.sec >= 0 ? (size_t)h.next : len;
    } else if (h.key >= 0) {                                       /* existing key: new value or drop line */
        a = val ? (size_t)(h.val - buf) : (size_t)h.key, b = val ? (size_t)(h.val_end - buf) : (size_t)h.key_end;
        if (val) strcpy(text, val);
    } else if (val && h.sec >= 0) {                                /* new key at the end of its section */
        a = b = h.sec_end;
        sprintf(text, "%s%s=%s%s", a && buf[a - 1] != '\n' ? nl : "", key, val, nl);
    } else if (val) {                                              /* new section at the end of the file */
        a = b = len;
        sprintf(text, "%s%s[%s]%s%s=%s%s", len && buf[len - 1] != '\n' ? nl : "", len ? nl : "",
                section, nl, key, val, nl);
    } else a = b = len;                                            /* nothing to delete */
    tl = strlen(text);
    ok = 1;
    if (a != b || tl) {
        p = unixpath(path);
        f = p ? fopen(p, "wb") : NULL;
        ok = f && fwrite(buf, 1, a, f) == a && fwrite(text, 1, tl, f) == tl
               && fwrite(buf + b, 1, len - b, f) == len - b;
        if (f && fclose(f) != 0) ok = 0;
        free(p);
    }
    free(text);
    free(buf);
    return ok;
}
