/* Stands in for the MYOB AccountRight ODBC driver (MYOAU0901): a unixODBC driver that hands every call
   on to Debian's SQLite ODBC driver, opening the company file named by Database= as a SQLite database
   and rewriting MYOB's SQL dialect (MYOB. prefix, top n, VALUES ((..),(..)), UPDATE DUPLICATES). */
#include <dlfcn.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <ctype.h>
#include <sql.h>
#include <sqlext.h>

static void *sym(const char *n)
{
	static void *lib;
	if (!lib) lib = dlopen(SQLITEODBC, RTLD_NOW | RTLD_LOCAL);
	return lib ? dlsym(lib, n) : NULL;
}
#define REAL(n) static __typeof__(n) *f; if (!f) f = (__typeof__(n) *)sym(#n); if (!f) return SQL_ERROR;
#define F(n, p, a) SQLRETURN SQL_API n p { REAL(n) return f a; }

F(SQLAllocHandle, (SQLSMALLINT t, SQLHANDLE i, SQLHANDLE *o), (t, i, o))
F(SQLFreeHandle, (SQLSMALLINT t, SQLHANDLE h), (t, h))
F(SQLSetEnvAttr, (SQLHENV h, SQLINTEGER a, SQLPOINTER v, SQLINTEGER l), (h, a, v, l))
F(SQLGetEnvAttr, (SQLHENV h, SQLINTEGER a, SQLPOINTER v, SQLINTEGER l, SQLINTEGER *o), (h, a, v, l, o))
F(SQLSetConnectAttr, (SQLHDBC h, SQLINTEGER a, SQLPOINTER v, SQLINTEGER l), (h, a, v, l))
F(SQLGetConnectAttr, (SQLHDBC h, SQLINTEGER a, SQLPOINTER v, SQLINTEGER l, SQLINTEGER *o), (h, a, v, l, o))
F(SQLDisconnect, (SQLHDBC h), (h))
F(SQLGetInfo, (SQLHDBC h, SQLUSMALLINT t, SQLPOINTER v, SQLSMALLINT l, SQLSMALLINT *o), (h, t, v, l, o))
F(SQLGetFunctions, (SQLHDBC h, SQLUSMALLINT i, SQLUSMALLINT *o), (h, i, o))
F(SQLGetStmtAttr, (SQLHSTMT h, SQLINTEGER a, SQLPOINTER v, SQLINTEGER l, SQLINTEGER *o), (h, a, v, l, o))
F(SQLSetStmtAttr, (SQLHSTMT h, SQLINTEGER a, SQLPOINTER v, SQLINTEGER l), (h, a, v, l))
F(SQLRowCount, (SQLHSTMT h, SQLLEN *o), (h, o))
F(SQLNumResultCols, (SQLHSTMT h, SQLSMALLINT *o), (h, o))
F(SQLMoreResults, (SQLHSTMT h), (h))
F(SQLFreeStmt, (SQLHSTMT h, SQLUSMALLINT o), (h, o))
F(SQLBindParameter, (SQLHSTMT h, SQLUSMALLINT n, SQLSMALLINT io, SQLSMALLINT ct, SQLSMALLINT st, SQLULEN sz,
	SQLSMALLINT dd, SQLPOINTER v, SQLLEN l, SQLLEN *ind), (h, n, io, ct, st, sz, dd, v, l, ind))
F(SQLBindCol, (SQLHSTMT h, SQLUSMALLINT n, SQLSMALLINT t, SQLPOINTER v, SQLLEN l, SQLLEN *ind), (h, n, t, v, l, ind))
F(SQLFetch, (SQLHSTMT h), (h))
F(SQLColAttribute, (SQLHSTMT h, SQLUSMALLINT c, SQLUSMALLINT i, SQLPOINTER v, SQLSMALLINT l, SQLSMALLINT *o,
	SQLLEN *n), (h, c, i, v, l, o, n))
F(SQLDescribeCol, (SQLHSTMT h, SQLUSMALLINT c, SQLCHAR *nm, SQLSMALLINT l, SQLSMALLINT *nl, SQLSMALLINT *t,
	SQLULEN *sz, SQLSMALLINT *dd, SQLSMALLINT *nu), (h, c, nm, l, nl, t, sz, dd, nu))
F(SQLGetData, (SQLHSTMT h, SQLUSMALLINT c, SQLSMALLINT t, SQLPOINTER v, SQLLEN l, SQLLEN *ind), (h, c, t, v, l, ind))
F(SQLNumParams, (SQLHSTMT h, SQLSMALLINT *o), (h, o))
F(SQLExecute, (SQLHSTMT h), (h))
F(SQLCancel, (SQLHSTMT h), (h))
F(SQLCloseCursor, (SQLHSTMT h), (h))
F(SQLEndTran, (SQLSMALLINT t, SQLHANDLE h, SQLSMALLINT c), (t, h, c))
F(SQLError, (SQLHENV e, SQLHDBC d, SQLHSTMT s, SQLCHAR *st, SQLINTEGER *ne, SQLCHAR *m, SQLSMALLINT l,
	SQLSMALLINT *o), (e, d, s, st, ne, m, l, o))

/* Connection: keep only Database=<company file>; the file must exist (setup.sh creates it). */
SQLRETURN SQL_API SQLDriverConnect(SQLHDBC h, SQLHWND w, SQLCHAR *in, SQLSMALLINT il, SQLCHAR *out,
	SQLSMALLINT ol, SQLSMALLINT *oo, SQLUSMALLINT dc)
{
	REAL(SQLDriverConnect)
	const char *s = (const char *)in, *e = s + (il == SQL_NTS ? strlen(s) : (size_t)il), *db = "";
	int dl = 0;
	while (s < e) {
		const char *k = s, *v, *ve;
		while (s < e && *s != '=' && *s != ';') s++;
		int kl = s - k;
		if (s < e && *s == '=') s++;
		v = s;
		if (s < e && *s == '{') { v = ++s; while (s < e && *s != '}') s++; ve = s; while (s < e && *s != ';') s++; }
		else { while (s < e && *s != ';') s++; ve = s; }
		if (s < e) s++;
		while (kl && isspace((unsigned char)*k)) k++, kl--;
		if (kl == 8 && !strncasecmp(k, "Database", 8)) db = v, dl = ve - v;
	}
	char *cs = malloc(dl + 32);
	strcpy(cs, "NoCreat=1;Database=");
	strncat(cs, db, dl);
	SQLRETURN r = f(h, w, (SQLCHAR *)cs, SQL_NTS, out, ol, oo, SQL_DRIVER_NOPROMPT);
	free(cs);
	return r;
}

/* index just past the quoted part starting at s[i] ('..', "..", [..]) */
static size_t qend(const char *s, size_t i)
{
	char c = s[i] == '[' ? ']' : s[i];
	for (i++; s[i]; i++)
		if (s[i] == c) {
			if (c != ']' && s[i + 1] == c) i++;
			else return i + 1;
		}
	return i;
}
static int isq(char c) { return c == '\'' || c == '"' || c == '['; }
static int isid(char c) { return isalnum((unsigned char)c) || c == '_' || c == '.'; }
static size_t ws(const char *s, size_t i) { while (isspace((unsigned char)s[i])) i++; return i; }
/* word w at s[i], case-insensitive, followed by a non-identifier char */
static int word(const char *s, size_t i, const char *w)
{
	size_t n = strlen(w);
	return !strncasecmp(s + i, w, n) && !isid(s[i + n]) && (!i || !isid(s[i - 1]));
}

/* MYOB dialect -> SQLite */
static char *rw(SQLCHAR *q, SQLINTEGER n)
{
	size_t len = n == SQL_NTS ? strlen((char *)q) : (size_t)n, i, j, k, o = 0;
	char *t = malloc(len + 1), *s = malloc(len + 32);
	memcpy(t, q, len);
	t[len] = 0;
	/* drop the MYOB. table prefix */
	for (i = 0; i < len;) {
		if (isq(t[i])) { j = qend(t, i); memcpy(s + o, t + i, j - i); o += j - i; i = j; }
		else if (!strncasecmp(t + i, "MYOB.", 5) && (!i || !isid(t[i - 1]))) i += 5;
		else s[o++] = t[i++];
	}
	s[o] = 0;
	free(t);
	/* trailing UPDATE DUPLICATES (alone: a no-op) */
	while (o && (isspace((unsigned char)s[o - 1]) || s[o - 1] == ';')) s[--o] = 0;
	if (o >= 10 && !strcasecmp(s + o - 10, "DUPLICATES") && (i = o - 10) && isspace((unsigned char)s[i - 1])) {
		while (i && isspace((unsigned char)s[i - 1])) i--;
		if (i >= 6 && !strncasecmp(s + i - 6, "UPDATE", 6) && (i == 6 || !isid(s[i - 7]))) {
			s[o = i - 6] = 0;
			while (o && isspace((unsigned char)s[o - 1])) s[--o] = 0;
			if (!o) strcpy(s, "SELECT 0 WHERE 0");
		}
	}
	/* SELECT [DISTINCT] TOP n ... -> SELECT [DISTINCT] ... LIMIT n */
	i = ws(s, 0);
	if (word(s, i, "SELECT")) {
		i = ws(s, i + 6);
		if (word(s, i, "DISTINCT")) i = ws(s, i + 8);
		if (word(s, i, "TOP") && isdigit((unsigned char)s[j = ws(s, i + 3)])) {
			for (k = j; isdigit((unsigned char)s[k]); k++);
			if (k - j < 10 && !isid(s[k])) {
				char lim[20] = " LIMIT ";
				strncat(lim, s + j, k - j);
				memmove(s + i, s + k, strlen(s + k) + 1);
				strcat(s, lim);
			}
		}
	}
	/* VALUES ((..),(..)) -> VALUES (..),(..) */
	for (i = 0; s[i];) {
		if (isq(s[i])) { i = qend(s, i); continue; }
		if (word(s, i, "VALUES") && s[k = ws(s, i + 6)] == '(') {
			for (j = k + 1;;) {
				int d = 0;
				j = ws(s, j);
				if (s[j] != '(') break;
				while (s[j]) {
					if (isq(s[j])) { j = qend(s, j); continue; }
					d += s[j] == '(' ? 1 : s[j] == ')' ? -1 : 0;
					if (j++, !d) break;
				}
				j = ws(s, j);
				if (s[j] == ',') { j++; continue; }
				if (s[j] == ')') s[k] = s[j] = ' ';
				break;
			}
		}
		i++;
	}
	return s;
}

SQLRETURN SQL_API SQLExecDirect(SQLHSTMT h, SQLCHAR *q, SQLINTEGER n)
{
	REAL(SQLExecDirect)
	char *s = rw(q, n);
	SQLRETURN r = f(h, (SQLCHAR *)s, SQL_NTS);
	free(s);
	return r;
}

SQLRETURN SQL_API SQLPrepare(SQLHSTMT h, SQLCHAR *q, SQLINTEGER n)
{
	REAL(SQLPrepare)
	char *s = rw(q, n);
	SQLRETURN r = f(h, (SQLCHAR *)s, SQL_NTS);
	free(s);
	return r;
}
