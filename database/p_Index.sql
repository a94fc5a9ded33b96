-- Package p_Index: its procedures as functions of the schema p_index.
create schema if not exists p_index;

-- 014 User
-- spInsertUserPasswordReset / spGetUserPasswordReset (014 UserPasswordResetDataAccess): password-reset tokens.
create function p_index.spinsertuserpasswordreset(token varchar default null, key uuid default null, userid integer default null,
    insertdate timestamp default null)
returns void
language plpgsql as $$
begin
    insert into user_password_reset (userpwrst_token, userpwrst_key, user_id, userpwrst_insertdate)
    values (token, key, userid, coalesce(insertdate, now()));
end $$;

create function p_index.spgetuserpasswordreset(token varchar default null)
returns table (userpwrst_id integer, userpwrst_token varchar, userpwrst_key uuid, user_id integer, userpwrst_insertdate timestamp)
language plpgsql stable as $$
begin
    return query
    select r.userpwrst_id, r.userpwrst_token, r.userpwrst_key, r.user_id, r.userpwrst_insertdate
      from user_password_reset r where r.userpwrst_token = token order by r.userpwrst_id desc limit 1;
end $$;

-- 010 Index
-- The fixed procedures of IndexDataAccess, TransmissionLogDataAccess and AnonymousAccessData; the per-application ones
-- (spGet_{APP}_Idx, spSave_{APP}_IdxSystem, ...) are made by create_index_application (tables_index.sql).
-- spDel_Idx: the document marked deleted, or (permanent) removed with its files, data, lock, log and flow.
create function p_index.spdel_idx(indexid bigint default null, permanent boolean default null, appcode varchar default null)
returns void language plpgsql as $$
declare
    app text := lower(appcode);
begin
    if permanent then
        execute format('delete from %I where ind_id = $1', app || '_files_version') using indexid;
        execute format('delete from %I where ind_id = $1', app || '_flow') using indexid;
        execute format('delete from %I where ind_id = $1', app || '_locked') using indexid;
        execute format('delete from %I where ind_id = $1', app || '_system') using indexid;
    else
        execute format('update %I set ind_deleted = true, ind_deletedate = now() where ind_id = $1', app || '_system') using indexid;
    end if;
end $$;

-- spRestore_Idx: a deleted document back.
create function p_index.sprestore_idx(indexid bigint default null, appcode varchar default null)
returns void language plpgsql as $$
begin
    execute format('update %I set ind_deleted = false, ind_deletedate = null, ind_updatedate = now() where ind_id = $1',
        lower(appcode) || '_system') using indexid;
end $$;

-- spUpdIdxUpdateDate: the document's update date set to now.
create function p_index.spupdidxupdatedate(indexid bigint default null, appcode varchar default null)
returns void language plpgsql as $$
begin
    execute format('update %I set ind_updatedate = now() where ind_id = $1', lower(appcode) || '_system') using indexid;
end $$;

-- spSaveIndexType: the document's index type (INDEXTYPE).
create function p_index.spsaveindextype(indexid bigint default null, indextypeid integer default null, appcode varchar default null)
returns void language plpgsql as $$
begin
    execute format('update %I set indtype_id = $2, ind_updatedate = now() where ind_id = $1', lower(appcode) || '_system')
        using indexid, indextypeid;
end $$;

-- spUpdateIndexDataSingleField: one field of the document's data table set to the value of the type pFieldTypeName names.
create function p_index.spupdateindexdatasinglefield(pindexid bigint default null, papplicationtablename varchar default null,
    pfieldname varchar default null, pfieldstring varchar default null, pfielddatetime timestamp default null,
    pfielddecimal numeric default null, pfieldboolean boolean default null, pfielddouble double precision default null,
    pfieldtypename varchar default null)
returns void language plpgsql as $$
begin
    execute format('update %I set %I = $2::%s where ind_id = $1', lower(papplicationtablename), lower(pfieldname),
        (select c.data_type from information_schema.columns c where c.table_name = lower(papplicationtablename)
            and c.column_name = lower(pfieldname)))
        using pindexid, case lower(pfieldtypename) when 'fielddatetime' then pfielddatetime::text when 'fielddecimal' then pfielddecimal::text
            when 'fieldboolean' then pfieldboolean::text when 'fielddouble' then pfielddouble::text else pfieldstring end;
end $$;

-- spInsertFullTextLog: one full-text search (its key, time, documents found, applications searched).
create function p_index.spinsertfulltextlog(searchkey varchar default null, elapsedtime integer default null,
    retrieved smallint default null, inapp varchar default null, userid integer default null, assumeuserid integer default null,
    isssl boolean default null, machineclient varchar default null, ipclient varchar default null,
    servername varchar default null, serverip varchar default null)
returns void language plpgsql as $$
begin
    insert into fulltextlog (ftlog_searchkey, ftlog_elapsedtime, ftlog_retrieved, ftlog_inapp, user_id, assume_user_id,
                             ftlog_isssl, ftlog_machine, ftlog_ip, ftlog_servername, ftlog_serverip)
    values (searchkey, elapsedtime, retrieved, inapp, userid, assumeuserid, isssl, machineclient, ipclient, servername, serverip);
end $$;

-- GetFieldValueByName: the value of one field of a document (column VALUE).
create function p_index.getfieldvaluebyname(appcode varchar default null, indid integer default null, fieldname varchar default null)
returns table (value text) language plpgsql stable as $$
begin
    return query execute format('select %I::text from %I where ind_id = $1', lower(fieldname), lower(appcode) || '_data') using indid;
end $$;

-- GetLastDocumentsAccessed: the documents last opened, over the applications (at most rowsAmount).
create function p_index.getlastdocumentsaccessed(currentuserid integer default null, permissionname varchar default null,
    rowsamount integer default null, integration boolean default null, web boolean default null)
returns table (app_id integer, app_code varchar, app_alias varchar, ind_id bigint, ind_lastaccess timestamp)
language plpgsql stable as $$
declare
    a record;
begin
    for a in select ap.app_id, ap.app_code, ap.app_alias from application ap where to_regclass(lower(ap.app_code) || '_system') is not null loop
        return query execute format('select $1, $2, $3, s.ind_id, s.ind_lastaccess from %I s where s.ind_lastaccess is not null
            and not s.ind_deleted', lower(a.app_code) || '_system') using a.app_id, a.app_code, a.app_alias;
    end loop;
end $$;
