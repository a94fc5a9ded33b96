-- Package p_IndexType, schema p_indextype. plpgsql, so the tables are read at call time.
create schema if not exists p_indextype;

-- 007 Application (DBScriptLogDataAccess).
-- spSaveDBScriptLog: logs that a user ran a database script file for an application.
create function p_indextype.spsavedbscriptlog(userlogin varchar default null, appid integer default null, filename varchar default null)
returns void language plpgsql as $$
begin
    insert into dbscriptlog (app_id, user_login, dbslog_filename) values (appid, userlogin, filename);
end $$;

-- 010 Index (IndexTypeDataAccess)
-- spGetIndexType / spGetIndexTypeDetails: the index types (document, join, version), or one by id.
create function p_indextype.spgetindextypedetails(indextypeid integer default null)
returns table (indtype_id integer, indtype_name varchar, indtype_alias varchar, indtype_details varchar,
    indtype_insertdate timestamp, indtype_updatedate timestamp) language plpgsql stable as $$
begin
    return query select t.* from indextype t where indextypeid is null or t.indtype_id = indextypeid order by t.indtype_id;
end $$;
create function p_indextype.spgetindextype(indextypeid integer default null)
returns table (indtype_id integer, indtype_name varchar, indtype_alias varchar) language sql stable as $$
    select t.indtype_id, t.indtype_name, t.indtype_alias from p_indextype.spgetindextypedetails(indextypeid) t;
$$;
