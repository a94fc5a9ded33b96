-- Package p_IndexType, schema p_indextype. plpgsql, so the tables are read at call time.
create schema if not exists p_indextype;

-- 007 Application (DBScriptLogDataAccess).
-- spSaveDBScriptLog: logs that a user ran a database script file for an application.
create function p_indextype.spsavedbscriptlog(userlogin varchar default null, appid integer default null, filename varchar default null)
returns void language plpgsql as $$
begin
    insert into dbscriptlog (app_id, user_login, dbslog_filename) values (appid, userlogin, filename);
end $$;
