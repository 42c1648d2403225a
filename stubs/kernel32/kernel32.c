/* Stand-in for Windows kernel32's GetPrivateProfileString / WritePrivateProfileString (INI files),
   called by clsMisc.IniReadValue/IniWriteValue through [DllImport("kernel32")] (dllmap -> libkernel32.so).
   Build: gcc -shared -fPIC -O2 -o libkernel32.so kernel32.c */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <stdint.h>

static char *load(const char *path, size_t *n)
{
    FILE *f = fopen(path, "rb");
    char *b;
    long len;
    *n = 0;
    if (!f) return NULL;
    fseek(f, 0, SEEK_END); len = ftell(f); fseek(f, 0, SEEK_SET);
    if (len < 0 || !(b = malloc(len + 1))) { fclose(f); return NULL; }
    *n = fread(b, 1, len, f);
    b[*n] = 0;
    fclose(f);
    return b;
}

static int blank(char c) { return c == ' ' || c == '\t'; }

static void trim(const char **s, const char **e)
{
    while (*s < *e && blank(**s)) (*s)++;
    while (*e > *s && blank((*e)[-1])) (*e)--;
}

/* span [s,e) equals the NUL-terminated name (itself trimmed), ignoring ASCII case */
static int same(const char *s, const char *e, const char *name)
{
    const char *ne = name + strlen(name);
    trim(&name, &ne);
    return (size_t)(e - s) == (size_t)(ne - name) && strncasecmp(s, name, e - s) == 0;
}

typedef struct {
    int sec, key;              /* section found, key found */
    const char *ls, *le;       /* key line: start, end of its text (before CR/LF) */
    const char *ks, *ke;       /* key name as in the file */
    const char *vs, *ve;       /* value, trimmed */
    const char *ins;           /* where a new key goes: after the section's last key line */
} hit;

static void find(const char *b, size_t n, const char *sec, const char *key, hit *h)
{
    const char *p = b, *end = b + n, *s, *e, *le, *nl, *eq;
    int in = 0;
    memset(h, 0, sizeof *h);
    if (n >= 3 && memcmp(b, "\xEF\xBB\xBF", 3) == 0) p += 3;
    for (; p < end; p = nl) {
        for (nl = p; nl < end && *nl != '\n'; nl++) ;
        e = nl;
        if (nl < end) nl++;
        if (e > p && e[-1] == '\r') e--;
        le = e;
        s = p;
        trim(&s, &e);
        if (s < e && *s == '[') {
            const char *ns = s + 1, *ne = ns;
            if (in) return;
            while (ne < e && *ne != ']') ne++;
            trim(&ns, &ne);
            if (sec && same(ns, ne, sec)) { in = h->sec = 1; h->ins = nl; }
            continue;
        }
        if (!in || !(eq = memchr(s, '=', e - s))) continue;
        h->ins = nl;
        if (h->key || !key) continue;
        h->ks = s; h->ke = eq; trim(&h->ks, &h->ke);
        if (!same(h->ks, h->ke, key)) continue;
        h->key = 1; h->ls = p; h->le = le; h->vs = eq + 1; h->ve = e;
        trim(&h->vs, &h->ve);
    }
}

int GetPrivateProfileString(const char *sec, const char *key, const char *def,
                            char *ret, int size, const char *path)
{
    size_t n = 0, len;
    char *b = path ? load(path, &n) : NULL;
    const char *v = def ? def : "", *ve = v + strlen(v);
    hit h;
    if (b) {
        find(b, n, sec, key, &h);
        if (h.key) {
            v = h.vs; ve = h.ve;
            if (ve - v >= 2 && (*v == '"' || *v == '\'') && ve[-1] == *v) { v++; ve--; }
        }
    }
    if (!b || !h.key) while (ve > v && blank(ve[-1])) ve--;
    len = ve - v;
    if (!ret || size <= 0) { free(b); return 0; }
    if (len > (size_t)size - 1) {
        len = size - 1;
        while (len > 0 && ((unsigned char)v[len] & 0xC0) == 0x80) len--; /* whole UTF-8 chars only */
    }
    memcpy(ret, v, len);
    ret[len] = 0;
    free(b);
    return (int)len;
}

int64_t WritePrivateProfileString(const char *sec, const char *key, const char *val, const char *path)
{
    size_t n = 0;
    char *b, *nb;
    const char *cut, *rest;
    FILE *f;
    hit h;
    int r = 0, m = 0;
    if (!sec || !key || !val || !path) return 0;
    b = load(path, &n);
    if (!b && !(b = calloc(1, 1))) return 0;
    find(b, n, sec, key, &h);
    if (!(nb = malloc(strlen(sec) + strlen(key) + strlen(val) + 16))) { free(b); return 0; }
    if (h.key) {                         /* replace the value, keep the line's own ending */
        m = sprintf(nb, "%.*s=%s", (int)(h.ke - h.ks), h.ks, val);
        cut = h.ls; rest = h.le;
    } else if (h.sec) {                  /* new key at the end of the section */
        cut = rest = h.ins;
        if (cut == b + n && n && b[n - 1] != '\n') m = sprintf(nb, "\r\n");
        m += sprintf(nb + m, "%s=%s\r\n", key, val);
    } else {                             /* new section at the end of the file */
        cut = rest = b + n;
        if (n && b[n - 1] != '\n') m = sprintf(nb, "\r\n");
        m += sprintf(nb + m, "[%s]\r\n%s=%s\r\n", sec, key, val);
    }
    if ((f = fopen(path, "wb"))) {
        r = fwrite(b, 1, cut - b, f) == (size_t)(cut - b) && fwrite(nb, 1, m, f) == (size_t)m
            && fwrite(rest, 1, b + n - rest, f) == (size_t)(b + n - rest);
        r = (fclose(f) == 0) && r;
    }
    free(nb); free(b);
    return r;
}
