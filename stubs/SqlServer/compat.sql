-- SQL Server compatibility objects. Runs once as superuser with search_path tds (schemas tds and msdb exist).
CREATE EXTENSION IF NOT EXISTS citext SCHEMA tds;

DO $$ BEGIN EXECUTE format('ALTER DATABASE %I SET datestyle = %L', current_database(), 'ISO, DMY'); END $$;
SET datestyle = 'ISO, DMY';

-- a text parameter typed citext (see Translator: "@p IS NULL") may be compared with a datetime
CREATE CAST (tds.citext AS timestamp) WITH INOUT AS IMPLICIT;

-- bit columns are boolean: inserting 1/0 and comparing with 1/0 must work
UPDATE pg_cast SET castcontext = 'a' WHERE castsource = 'int4'::regtype AND casttarget = 'bool'::regtype;
CREATE FUNCTION tds.booleq(boolean, integer) RETURNS boolean LANGUAGE sql IMMUTABLE AS 'SELECT $1 = ($2 <> 0)';
CREATE FUNCTION tds.boolne(boolean, integer) RETURNS boolean LANGUAGE sql IMMUTABLE AS 'SELECT $1 <> ($2 <> 0)';
CREATE FUNCTION tds.intbooleq(integer, boolean) RETURNS boolean LANGUAGE sql IMMUTABLE AS 'SELECT ($1 <> 0) = $2';
CREATE OPERATOR tds.= (LEFTARG = boolean, RIGHTARG = integer, FUNCTION = tds.booleq);
CREATE OPERATOR tds.<> (LEFTARG = boolean, RIGHTARG = integer, FUNCTION = tds.boolne);
CREATE OPERATOR tds.= (LEFTARG = integer, RIGHTARG = boolean, FUNCTION = tds.intbooleq);

-- string + string
CREATE FUNCTION tds.strcat(text, text) RETURNS text LANGUAGE sql IMMUTABLE AS 'SELECT $1 || $2';
CREATE FUNCTION tds.strcat(tds.citext, tds.citext) RETURNS tds.citext LANGUAGE sql IMMUTABLE AS 'SELECT ($1::text || $2::text)::tds.citext';
CREATE OPERATOR tds.+ (LEFTARG = text, RIGHTARG = text, FUNCTION = tds.strcat);
CREATE FUNCTION tds.strcat(tds.citext, text) RETURNS tds.citext LANGUAGE sql IMMUTABLE AS 'SELECT ($1::text || $2)::tds.citext';
CREATE FUNCTION tds.strcat(text, tds.citext) RETURNS tds.citext LANGUAGE sql IMMUTABLE AS 'SELECT ($1 || $2::text)::tds.citext';
CREATE OPERATOR tds.+ (LEFTARG = tds.citext, RIGHTARG = tds.citext, FUNCTION = tds.strcat);
CREATE OPERATOR tds.+ (LEFTARG = tds.citext, RIGHTARG = text, FUNCTION = tds.strcat);
CREATE OPERATOR tds.+ (LEFTARG = text, RIGHTARG = tds.citext, FUNCTION = tds.strcat);

-- datetime +/- int (days)
CREATE FUNCTION tds.ts_minus_days(timestamp, integer) RETURNS timestamp LANGUAGE sql IMMUTABLE AS 'SELECT $1 - $2 * interval ''1 day''';
CREATE FUNCTION tds.ts_plus_days(timestamp, integer) RETURNS timestamp LANGUAGE sql IMMUTABLE AS 'SELECT $1 + $2 * interval ''1 day''';
CREATE OPERATOR tds.- (LEFTARG = timestamp, RIGHTARG = integer, FUNCTION = tds.ts_minus_days);
CREATE OPERATOR tds.+ (LEFTARG = timestamp, RIGHTARG = integer, FUNCTION = tds.ts_plus_days);

-- functions
CREATE FUNCTION tds.getdate() RETURNS timestamp LANGUAGE sql STABLE AS 'SELECT statement_timestamp()::timestamp(2)';
CREATE FUNCTION tds.isnull(anycompatible, anycompatible) RETURNS anycompatible LANGUAGE sql IMMUTABLE AS 'SELECT coalesce($1, $2)';
CREATE FUNCTION tds.len(text) RETURNS integer LANGUAGE sql IMMUTABLE AS 'SELECT length(rtrim($1))';
CREATE FUNCTION tds.str(float8, integer DEFAULT 10, integer DEFAULT 0) RETURNS text LANGUAGE sql IMMUTABLE AS $f$
	SELECT CASE WHEN length(s) > $2 THEN repeat('*', $2) ELSE lpad(s, $2) END
	FROM (SELECT round($1::numeric, $3)::text AS s) x $f$;
-- CONVERT(varchar, x, style) / CAST(x AS varchar)
CREATE FUNCTION tds.tovarchar(timestamp, integer DEFAULT 0) RETURNS text LANGUAGE sql STABLE AS $f$
	SELECT CASE $2
		WHEN 120 THEN to_char($1, 'YYYY-MM-DD HH24:MI:SS')
		WHEN 20 THEN to_char($1, 'YYYY-MM-DD HH24:MI:SS')
		WHEN 121 THEN to_char($1, 'YYYY-MM-DD HH24:MI:SS.MS')
		WHEN 103 THEN to_char($1, 'DD/MM/YYYY')
		WHEN 101 THEN to_char($1, 'MM/DD/YYYY')
		WHEN 112 THEN to_char($1, 'YYYYMMDD')
		WHEN 108 THEN to_char($1, 'HH24:MI:SS')
		ELSE to_char($1, 'Mon ') || lpad(to_char($1, 'FMDD'), 2) || to_char($1, ' YYYY ')
			|| lpad(to_char($1, 'FMHH12'), 2) || to_char($1, ':MIAM') END $f$;
CREATE FUNCTION tds.tovarchar(text, integer DEFAULT 0) RETURNS text LANGUAGE sql IMMUTABLE AS 'SELECT $1';
CREATE FUNCTION tds.tovarchar(boolean, integer DEFAULT 0) RETURNS text LANGUAGE sql IMMUTABLE AS 'SELECT CASE WHEN $1 THEN ''1'' ELSE ''0'' END';
CREATE FUNCTION tds.tovarchar(anynonarray, integer DEFAULT 0) RETURNS text LANGUAGE sql STABLE AS 'SELECT $1::text';

-- system objects
CREATE VIEW tds.sys_databases AS
	SELECT n.nspname::tds.citext AS name, n.oid::integer AS database_id, false AS is_broker_enabled,
		'ONLINE'::tds.citext AS state_desc
	FROM pg_namespace n
	WHERE n.nspname NOT LIKE 'pg\_%' AND n.nspname NOT IN ('information_schema', 'tds', 'public');

CREATE FUNCTION tds.databasepropertyex(tds.citext, tds.citext) RETURNS tds.citext LANGUAGE sql STABLE AS $f$
	SELECT CASE WHEN $2 = 'STATUS' AND EXISTS (SELECT 1 FROM tds.sys_databases d WHERE d.name = $1)
		THEN 'ONLINE'::tds.citext END $f$;

CREATE VIEW tds.sysobjects AS
	SELECT c.relname::tds.citext AS name, c.oid::integer AS id,
		(CASE c.relkind WHEN 'v' THEN 'V' ELSE 'U' END)::tds.citext AS xtype,
		(CASE c.relkind WHEN 'v' THEN 'V' ELSE 'U' END)::tds.citext AS type
	FROM pg_class c JOIN pg_namespace n ON n.oid = c.relnamespace
	WHERE n.nspname = current_schema() AND c.relkind IN ('r', 'v', 'p');

CREATE VIEW tds.syscolumns AS
	SELECT a.attname::tds.citext AS name, c.oid::integer AS id, a.attnum::integer AS colid
	FROM pg_attribute a JOIN pg_class c ON c.oid = a.attrelid JOIN pg_namespace n ON n.oid = c.relnamespace
	WHERE n.nspname = current_schema() AND c.relkind IN ('r', 'v', 'p') AND a.attnum > 0 AND NOT a.attisdropped;

CREATE VIEW tds.information_schema_table_constraints AS
	SELECT current_schema()::tds.citext AS constraint_catalog, 'dbo'::tds.citext AS constraint_schema,
		k.conname::tds.citext AS constraint_name, current_schema()::tds.citext AS table_catalog,
		'dbo'::tds.citext AS table_schema, c.relname::tds.citext AS table_name,
		(CASE k.contype WHEN 'p' THEN 'PRIMARY KEY' WHEN 'u' THEN 'UNIQUE' WHEN 'f' THEN 'FOREIGN KEY' ELSE 'CHECK' END)::tds.citext
			AS constraint_type
	FROM pg_constraint k JOIN pg_class c ON c.oid = k.conrelid JOIN pg_namespace n ON n.oid = c.relnamespace
	WHERE n.nspname = current_schema() AND k.contype IN ('p', 'u', 'f', 'c');

CREATE TABLE IF NOT EXISTS msdb.backupset (
	backup_set_id integer GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY,
	backup_finish_date timestamp, type tds.citext, database_name tds.citext);
