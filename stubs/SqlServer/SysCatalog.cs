// Stand-in for Microsoft SQL Server: its catalog (sys.* views, INFORMATION_SCHEMA, OBJECT_ID, SCHEMA_NAME,
// sp_tablecollations_100) as views over PostgreSQL's own catalog, created in every database it opens.
using System.Runtime.CompilerServices;

namespace SqlServer;

/// <summary>
/// sys.objects gives every object schema_id 1 and NULL create_date and modify_date, while SQL
/// Server fills both dates. sys.columns always sets is_computed false and gives every collatable
/// column SQL_Latin1_General_CP1_CI_AS, not the column's own collation. INFORMATION_SCHEMA reports
/// schema dbo for every table. sys.databases reports every database as ONLINE with state 0, where
/// SQL Server reports the real state.
/// </summary>
static class SysCatalog
{
    const string Pub = "c.relnamespace = 'public'::regnamespace", Pr = "coalesce(nullif(split_part(p.args, ',', 1), '')::int, 18)";

    /// <summary>
    /// object_id strips brackets, quotes and any database or schema prefix, then matches by name
    /// alone; where names repeat it takes the lowest parent_object_id, while SQL Server resolves
    /// the name within its schema. schema_name knows only ids 1 and 4 and gives NULL for any other
    /// id, including ones SQL Server names. Every role whose name does not start with pg_ is listed
    /// as a SQL login, where SQL Server also lists server roles and Windows logins under other
    /// types.
    /// </summary>
    [ModuleInitializer]
    internal static void Init() => Catalog.InitSql.AddRange(new[]
    {
        "DROP SCHEMA IF EXISTS sys CASCADE", "DROP SCHEMA IF EXISTS ms_info CASCADE", "CREATE SCHEMA sys", "CREATE SCHEMA ms_info", "CREATE SCHEMA IF NOT EXISTS ms",
        // names and T-SQL text of the named defaults (ALTER TABLE ... ADD CONSTRAINT DF_x DEFAULT v FOR c)
        "CREATE TABLE IF NOT EXISTS ms.defaults (tab oid, col int2, name text, def text, PRIMARY KEY (tab, col))",
        // the catalog's bit columns compare with 0 and 1
        "CREATE OR REPLACE FUNCTION ms_beq(boolean, integer) RETURNS boolean LANGUAGE sql IMMUTABLE AS 'SELECT $1 = ($2 <> 0)'",
        "CREATE OR REPLACE FUNCTION ms_bne(boolean, integer) RETURNS boolean LANGUAGE sql IMMUTABLE AS 'SELECT $1 <> ($2 <> 0)'",
        "DO $$ BEGIN CREATE OPERATOR = (LEFTARG = boolean, RIGHTARG = integer, FUNCTION = ms_beq); CREATE OPERATOR <> (LEFTARG = boolean, RIGHTARG = integer, "
            + "FUNCTION = ms_bne); EXCEPTION WHEN duplicate_function THEN NULL; END $$",
        // declared names and types: table comment "Name", column comment "Name tsqltype"
        "CREATE OR REPLACE FUNCTION ms_relname(oid) RETURNS text LANGUAGE sql STABLE AS $$SELECT coalesce(obj_description($1, 'pg_class'), (SELECT relname FROM pg_class WHERE oid = $1))$$",
        @"CREATE OR REPLACE FUNCTION ms_colname(oid, int) RETURNS text LANGUAGE sql STABLE AS $$SELECT coalesce(regexp_replace(col_description($1, $2), ' [^ ]*$', ''),
            (SELECT attname FROM pg_attribute WHERE attrelid = $1 AND attnum = $2))$$",
        @"CREATE OR REPLACE FUNCTION ms_coltype(oid, int) RETURNS text LANGUAGE sql STABLE AS $$SELECT coalesce(substring(col_description($1, $2) from ' ([^ ]*)$'),
            (SELECT CASE WHEN t IN ('integer', 'bigint', 'smallint', 'real', 'date') THEN replace(t, 'integer', 'int') WHEN t LIKE 'numeric%' THEN replace(t, 'numeric', 'decimal')
              WHEN t LIKE 'timestamp%' THEN 'datetime' WHEN t LIKE 'time%' THEN 'time' WHEN t LIKE 'character varying(%' THEN replace(t, 'character varying', 'varchar')
              WHEN t LIKE 'character(%' THEN replace(t, 'character', 'char') WHEN t = 'boolean' THEN 'bit' WHEN t = 'double precision' THEN 'float'
              WHEN t = 'bytea' THEN 'varbinary(max)' WHEN t = 'uuid' THEN 'uniqueidentifier' ELSE 'varchar(max)' END
             FROM (SELECT format_type(atttypid, atttypmod) AS t FROM pg_attribute WHERE attrelid = $1 AND attnum = $2) x))$$",
        @"CREATE VIEW sys.types AS SELECT v.name::citext AS name, v.id AS system_type_id, v.uid AS user_type_id, 4 AS schema_id, v.len::int2 AS max_length,
            v.p::int2 AS precision, v.s::int2 AS scale, v.id IN (35, 99, 167, 175, 231, 239) AS collatable, true AS is_nullable, false AS is_user_defined
          FROM (VALUES ('bigint', 127, 127, 8, 19, 0), ('binary', 173, 173, 8000, 0, 0), ('bit', 104, 104, 1, 1, 0), ('char', 175, 175, 8000, 0, 0),
            ('date', 40, 40, 3, 10, 0), ('datetime', 61, 61, 8, 23, 3), ('datetime2', 42, 42, 8, 27, 7), ('datetimeoffset', 43, 43, 10, 34, 7),
            ('decimal', 106, 106, 17, 38, 38), ('float', 62, 62, 8, 53, 0), ('image', 34, 34, 16, 0, 0), ('int', 56, 56, 4, 10, 0), ('money', 60, 60, 8, 19, 4),
            ('nchar', 239, 239, 8000, 0, 0), ('ntext', 99, 99, 16, 0, 0), ('numeric', 108, 108, 17, 38, 38), ('nvarchar', 231, 231, 8000, 0, 0),
            ('real', 59, 59, 4, 24, 0), ('smalldatetime', 58, 58, 4, 16, 0), ('smallint', 52, 52, 2, 5, 0), ('smallmoney', 122, 122, 4, 10, 4),
            ('sysname', 231, 256, 256, 0, 0), ('text', 35, 35, 16, 0, 0), ('time', 41, 41, 5, 16, 7), ('timestamp', 189, 189, 8, 0, 0),
            ('tinyint', 48, 48, 1, 3, 0), ('uniqueidentifier', 36, 36, 16, 0, 0), ('varbinary', 165, 165, 8000, 0, 0), ('varchar', 167, 167, 8000, 0, 0),
            ('xml', 241, 241, -1, 0, 0)) v(name, id, uid, len, p, s)",
        $@"CREATE VIEW sys.default_constraints AS SELECT coalesce(n.name, 'DF__' || left(ms_relname(d.adrelid), 9) || '__' || left(ms_colname(d.adrelid, d.adnum), 5)
            || '__' || upper(lpad(to_hex(d.oid::int), 8, '0')))::citext AS name, d.oid::int AS object_id, NULL::int AS principal_id, 1 AS schema_id,
            d.adrelid::int AS parent_object_id, 'D'::char(2) AS type, 'DEFAULT_CONSTRAINT'::text AS type_desc, NULL::timestamp AS create_date,
            NULL::timestamp AS modify_date, false AS is_ms_shipped, false AS is_published, false AS is_schema_published, d.adnum::int AS parent_column_id,
            coalesce(n.def, '(' || pg_get_expr(d.adbin, d.adrelid) || ')') AS definition, n.name IS NULL AS is_system_named
          FROM pg_attrdef d JOIN pg_class c ON c.oid = d.adrelid AND {Pub} LEFT JOIN ms.defaults n ON n.tab = d.adrelid AND n.col = d.adnum",
        $@"CREATE VIEW sys.objects AS SELECT ms_relname(c.oid)::citext AS name, c.oid::int AS object_id, NULL::int AS principal_id, 1 AS schema_id,
            0 AS parent_object_id, (CASE c.relkind WHEN 'v' THEN 'V' ELSE 'U' END)::char(2) AS type, CASE c.relkind WHEN 'v' THEN 'VIEW' ELSE 'USER_TABLE' END AS type_desc,
            NULL::timestamp AS create_date, NULL::timestamp AS modify_date, false AS is_ms_shipped, false AS is_published, false AS is_schema_published
          FROM pg_class c WHERE {Pub} AND c.relkind IN ('r', 'v')
          UNION ALL SELECT k.conname::citext, k.oid::int, NULL, 1, k.conrelid::int, x.type::char(2), x.type_desc, NULL, NULL, false, false, false
          FROM pg_constraint k JOIN (VALUES ('p', 'PK', 'PRIMARY_KEY_CONSTRAINT'), ('u', 'UQ', 'UNIQUE_CONSTRAINT'), ('f', 'F', 'FOREIGN_KEY_CONSTRAINT'),
            ('c', 'C', 'CHECK_CONSTRAINT')) x(ct, type, type_desc) ON x.ct = k.contype::text
          WHERE k.connamespace = 'public'::regnamespace AND k.conrelid <> 0 AND k.conname NOT LIKE 'ck\_len\_%'
          UNION ALL SELECT name, object_id, principal_id, schema_id, parent_object_id, type, type_desc, create_date, modify_date, is_ms_shipped, is_published,
            is_schema_published FROM sys.default_constraints",
        "CREATE VIEW sys.tables AS SELECT * FROM sys.objects WHERE type = 'U'",
        "CREATE VIEW sys.views AS SELECT * FROM sys.objects WHERE type = 'V'",
        @"CREATE VIEW sys.sysobjects AS SELECT name, object_id AS id, type AS xtype, schema_id AS uid, parent_object_id AS parent_obj, create_date AS crdate, type
          FROM sys.objects",
        $@"CREATE VIEW sys.columns AS SELECT a.attrelid::int AS object_id, ms_colname(a.attrelid, a.attnum)::citext AS name, a.attnum::int AS column_id,
            ty.system_type_id, ty.user_type_id, (CASE WHEN p.args = 'max' THEN -1 WHEN p.tn IN ('varchar', 'char', 'binary', 'varbinary') THEN coalesce(p.args::int, 1)
              WHEN p.tn IN ('nvarchar', 'nchar') THEN 2 * coalesce(p.args::int, 1) WHEN p.tn IN ('decimal', 'numeric') THEN
              CASE WHEN {Pr} <= 9 THEN 5 WHEN {Pr} <= 19 THEN 9 WHEN {Pr} <= 28 THEN 13 ELSE 17 END ELSE ty.max_length END)::int2 AS max_length,
            (CASE WHEN p.tn IN ('decimal', 'numeric') THEN {Pr} ELSE ty.precision END)::int2 AS precision,
            (CASE WHEN p.tn IN ('decimal', 'numeric') THEN coalesce(nullif(split_part(p.args, ',', 2), '')::int, 0)
              WHEN p.tn IN ('time', 'datetime2', 'datetimeoffset') THEN coalesce(p.args::int, 7) ELSE ty.scale END)::int2 AS scale,
            CASE WHEN ty.collatable THEN 'SQL_Latin1_General_CP1_CI_AS' END AS collation_name, NOT a.attnotnull AS is_nullable,
            a.attidentity <> '' AS is_identity, false AS is_computed, coalesce(d.oid::int, 0) AS default_object_id
          FROM pg_attribute a JOIN pg_class c ON c.oid = a.attrelid AND {Pub} AND c.relkind IN ('r', 'v')
          CROSS JOIN LATERAL (SELECT split_part(m, '(', 1) AS tn, nullif(rtrim(split_part(m, '(', 2), ')'), '') AS args FROM ms_coltype(a.attrelid, a.attnum) m) p
          LEFT JOIN sys.types ty ON ty.name = p.tn::citext LEFT JOIN pg_attrdef d ON d.adrelid = a.attrelid AND d.adnum = a.attnum
          WHERE a.attnum > 0 AND NOT a.attisdropped",
        // indexes: the PostgreSQL index oid, the SQL Server name, clustered or not (index comment 'CLUSTERED name' / 'NONCLUSTERED name';
        // a primary key is clustered unless marked NONCLUSTERED)
        $@"CREATE VIEW sys.ms_indexes AS SELECT i.indrelid AS tab, i.indexrelid AS ix, coalesce(k.conname, substr(dd.description, strpos(dd.description, ' ') + 1), ic.relname) AS name,
            coalesce(dd.description LIKE 'CLUSTERED %' OR i.indisprimary AND coalesce(dd.description, '') NOT LIKE 'NONCLUSTERED%', false) AS cl,
            i.indisunique, i.indisprimary, k.contype
          FROM pg_index i JOIN pg_class c ON c.oid = i.indrelid AND {Pub} AND c.relkind = 'r' JOIN pg_class ic ON ic.oid = i.indexrelid
          LEFT JOIN pg_constraint k ON k.conindid = i.indexrelid AND k.conrelid = i.indrelid AND k.contype IN ('p', 'u')
          LEFT JOIN pg_description dd ON dd.objoid = i.indexrelid AND dd.classoid = 'pg_class'::regclass AND dd.objsubid = 0",
        $@"CREATE VIEW sys.indexes AS SELECT tab::int AS object_id, name::citext AS name,
            (CASE WHEN cl THEN 1 ELSE 1 + row_number() OVER (PARTITION BY tab, cl ORDER BY ix) END)::int AS index_id, (CASE WHEN cl THEN 1 ELSE 2 END)::int2 AS type,
            CASE WHEN cl THEN 'CLUSTERED' ELSE 'NONCLUSTERED' END AS type_desc, indisunique AS is_unique, indisprimary AS is_primary_key,
            coalesce(contype = 'u', false) AS is_unique_constraint FROM sys.ms_indexes
          UNION ALL SELECT c.oid::int, NULL, 0, 0::int2, 'HEAP', false, false, false FROM pg_class c
          WHERE {Pub} AND c.relkind = 'r' AND NOT EXISTS (SELECT 1 FROM sys.ms_indexes x WHERE x.tab = c.oid AND x.cl)",
        @"CREATE VIEW sys.databases AS SELECT datname::citext AS name, oid::int AS database_id, NULL::timestamp AS create_date,
            'SQL_Latin1_General_CP1_CI_AS'::text AS collation_name, 0::int2 AS state, 'ONLINE'::text AS state_desc FROM pg_database WHERE NOT datistemplate",
        // the stand-in's system administrator login, and the PostgreSQL roles
        @"CREATE VIEW sys.server_principals AS SELECT 'sa'::citext AS name, 1 AS principal_id, 'S'::char(1) AS type, 'SQL_LOGIN'::text AS type_desc, false AS is_disabled
          UNION ALL SELECT rolname::citext, oid::int, 'S', 'SQL_LOGIN', NOT rolcanlogin FROM pg_roles WHERE rolname NOT LIKE 'pg\_%'",
        @"CREATE OR REPLACE FUNCTION object_id(text, text DEFAULT NULL) RETURNS int LANGUAGE sql STABLE AS $$SELECT object_id FROM sys.objects
          WHERE name = regexp_replace(regexp_replace($1, '[][""]', '', 'g'), '^.*\.', '')::citext AND ($2 IS NULL OR type = $2::char(2))
          ORDER BY parent_object_id LIMIT 1$$",
        "CREATE OR REPLACE FUNCTION schema_name(int DEFAULT 1) RETURNS text LANGUAGE sql STABLE AS $$SELECT CASE $1 WHEN 1 THEN 'dbo' WHEN 4 THEN 'sys' END$$",
        // what SqlBulkCopy asks before INSERT BULK: each column's collation
        @"CREATE FUNCTION sys.sp_tablecollations_100(text) RETURNS TABLE (colid int, name citext, tds_collation bytea, collation text) LANGUAGE sql STABLE AS
            $$SELECT column_id, name, CASE WHEN collation_name IS NOT NULL THEN '\x0904d00034'::bytea END, collation_name FROM sys.columns
            WHERE object_id = (SELECT object_id($1)) ORDER BY column_id$$",
        // INFORMATION_SCHEMA (statements name it; the translation reads ms_info); column comments give the upper-case names
        @"CREATE VIEW ms_info.tables AS SELECT current_database()::text AS table_catalog, 'dbo'::text AS table_schema, name::text AS table_name,
            CASE type WHEN 'V' THEN 'VIEW' ELSE 'BASE TABLE' END AS table_type FROM sys.objects WHERE type IN ('U', 'V')",
        @"CREATE VIEW ms_info.columns AS SELECT current_database()::text AS table_catalog, 'dbo'::text AS table_schema, o.name::text AS table_name,
            c.name::text AS column_name, c.column_id AS ordinal_position, d.definition AS column_default, CASE WHEN c.is_nullable THEN 'YES' ELSE 'NO' END AS is_nullable,
            t.name::text AS data_type, CASE WHEN t.collatable THEN c.max_length / CASE WHEN t.name IN ('nvarchar', 'nchar') THEN 2 ELSE 1 END END AS character_maximum_length,
            CASE WHEN t.precision > 0 THEN c.precision::int END AS numeric_precision, CASE WHEN t.precision > 0 THEN c.scale::int END AS numeric_scale
          FROM sys.columns c JOIN sys.objects o ON o.object_id = c.object_id JOIN sys.types t ON t.user_type_id = c.user_type_id
          LEFT JOIN sys.default_constraints d ON d.object_id = c.default_object_id",
        @"CREATE VIEW ms_info.table_constraints AS SELECT current_database()::text AS constraint_catalog, 'dbo'::text AS constraint_schema, k.name::text AS constraint_name,
            current_database()::text AS table_catalog, 'dbo'::text AS table_schema, o.name::text AS table_name,
            CASE k.type WHEN 'PK' THEN 'PRIMARY KEY' WHEN 'UQ' THEN 'UNIQUE' WHEN 'F' THEN 'FOREIGN KEY' ELSE 'CHECK' END AS constraint_type
          FROM sys.objects k JOIN sys.objects o ON o.object_id = k.parent_object_id WHERE k.type IN ('PK', 'UQ', 'F', 'C')",
        @"DO $$DECLARE r record; BEGIN FOR r IN SELECT a.attrelid, a.attname, a.atttypid FROM pg_attribute a JOIN pg_class c ON c.oid = a.attrelid
          WHERE c.relnamespace = 'ms_info'::regnamespace AND a.attnum > 0 LOOP EXECUTE format('COMMENT ON COLUMN %s.%I IS %L', r.attrelid::regclass, r.attname,
          upper(r.attname) || CASE WHEN r.atttypid = 'int'::regtype THEN ' int' ELSE ' nvarchar(4000)' END); END LOOP; END$$",
    });
}
