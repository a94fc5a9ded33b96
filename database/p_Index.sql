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

-- GetLastDocumentsAccessed: the documents last opened, over the applications, that the user sees (on an application
-- where he holds the permission, of his kind, their queue and type granted: user_granted, user_sees_document), the
-- last first, at most rowsAmount.
create function p_index.getlastdocumentsaccessed(currentuserid integer default null, permissionname varchar default null,
    rowsamount integer default null, integration boolean default null, web boolean default null)
returns table (app_id integer, app_code varchar, app_alias varchar, ind_id bigint, ind_lastaccess timestamp)
language plpgsql stable as $$
declare
    q text;
begin
    select string_agg(format('select %s, %L::varchar, %L::varchar, s.ind_id, s.ind_lastaccess from %I s where s.ind_lastaccess is not null
            and not s.ind_deleted and user_sees_document($1, %1$s, s.idxqueue_id, s.doctype_id)', ap.app_id, ap.app_code, ap.app_alias,
            lower(ap.app_code) || '_system'), ' union all ') into q
      from application ap where to_regclass(lower(ap.app_code) || '_system') is not null
       and user_granted(currentuserid, 'p', permissionname, null, null, ap.app_id, integration, web);
    if q is not null then
        return query execute q || ' order by 5 desc, 4 limit nullif($2, 0)' using currentuserid, rowsamount;
    end if;
end $$;

-- spSaveTransmissionLog: an upload of a captured document (by its protocol) recorded or brought up to date; each
-- status it takes is kept in its history.
create function p_index.spsavetransmissionlog(protocol uuid default null, indexid bigint default null, identifier varchar default null,
    applicationid integer default null, workstation varchar default null, closingdate timestamp default null,
    filesize bigint default null, attempts integer default null, server varchar default null, userlogin varchar default null,
    transstatusid integer default null, error text default null, endpath varchar default null)
returns void language plpgsql as $$
begin
    insert into transmissionlog as t (trnlog_protocol, ind_id, trnlog_identifier, app_id, trnlog_workstation, trnlog_closingdate,
        trnlog_filesize, trnlog_attempts, trnlog_server, user_login, trnstt_id, trnlog_error, trnlog_endpath, trnlog_initdate)
    values (protocol, indexid, identifier, applicationid, workstation, closingdate, filesize, coalesce(attempts, 0), server,
        userlogin, transstatusid, error, endpath, now())
    on conflict (trnlog_protocol) do update set ind_id = coalesce(excluded.ind_id, t.ind_id), trnlog_attempts = excluded.trnlog_attempts,
        trnlog_server = excluded.trnlog_server, trnstt_id = excluded.trnstt_id, trnlog_error = excluded.trnlog_error,
        trnlog_endpath = excluded.trnlog_endpath,
        trnlog_enddate = case when excluded.trnstt_id in (3, 4, 8) then now() else t.trnlog_enddate end;
    insert into transmissionlog_history (trnlog_protocol, trnstt_id) values (protocol, transstatusid);
end $$;

-- spChangeTransmissionLogStatus / spDeleteTransmissionLog.
create function p_index.spchangetransmissionlogstatus(protocol uuid default null, transstatusid integer default null)
returns void language plpgsql as $$
begin
    update transmissionlog set trnstt_id = transstatusid where trnlog_protocol = protocol;
    insert into transmissionlog_history (trnlog_protocol, trnstt_id) values (protocol, transstatusid);
end $$;
create function p_index.spdeletetransmissionlog(protocol uuid default null)
returns void language plpgsql as $$
begin
    delete from transmissionlog_history h where h.trnlog_protocol = protocol;
    delete from transmissionlog t where t.trnlog_protocol = protocol;
end $$;

-- spGetTransmissionLog: the uploads by protocol, document, identifier, application, workstation, dates and status,
-- with the status's name, its last change, SUCCESS and TOTALRECORDS, rows startRow..endRow; of a user (currentUserId),
-- those of the applications where he holds a permission (user_granted, tables_user.sql).
create function p_index.spgettransmissionlog(protocol uuid default null, indexid bigint default null, identifier varchar default null,
    applicationid integer default null, workstation varchar default null, startclosingdate timestamp default null,
    endclosingdate timestamp default null, transstatusid integer default null, startdate timestamp default null,
    enddate timestamp default null, currentuserid bigint default null, startrow integer default null, endrow integer default null)
returns table (trnlog_protocol uuid, ind_id bigint, trnlog_identifier varchar, app_alias varchar, trnlog_workstation varchar,
    trnlog_closingdate timestamp, trnlog_filesize bigint, trnlog_attempts integer, trnlog_initdate timestamp, trnlog_enddate timestamp,
    trnlog_server varchar, user_login varchar, trnstt_alias varchar, trnlog_error text, trnloghst_insertdate timestamp,
    trnlog_endpath varchar, success integer, totalrecords bigint)
language plpgsql stable as $$
begin
    return query
    select q.trnlog_protocol, q.ind_id, q.trnlog_identifier, q.app_alias, q.trnlog_workstation, q.trnlog_closingdate, q.trnlog_filesize,
           q.trnlog_attempts, q.trnlog_initdate, q.trnlog_enddate, q.trnlog_server, q.user_login, q.trnstt_alias, q.trnlog_error,
           q.lastchange, q.trnlog_endpath, q.success, q.total
      from (select t.*, a.app_alias, s.trnstt_alias,
                   (select max(h.trnloghst_insertdate) from transmissionlog_history h where h.trnlog_protocol = t.trnlog_protocol) as lastchange,
                   case when t.trnstt_id = 3 then 1 else 0 end as success, count(*) over () as total,
                   row_number() over (order by t.trnlog_closingdate desc, t.trnlog_protocol) as rn
              from transmissionlog t left join application a on a.app_id = t.app_id left join transmissionstatus s on s.trnstt_id = t.trnstt_id
             where (protocol is null or t.trnlog_protocol = protocol) and (indexid is null or t.ind_id = indexid)
               and (identifier is null or t.trnlog_identifier ilike '%' || identifier || '%') and (applicationid is null or t.app_id = applicationid)
               and (workstation is null or t.trnlog_workstation = workstation)
               and (startclosingdate is null or t.trnlog_closingdate >= startclosingdate) and (endclosingdate is null or t.trnlog_closingdate <= endclosingdate)
               and (transstatusid is null or t.trnstt_id = transstatusid)
               and (startdate is null or t.trnlog_initdate >= startdate) and (enddate is null or t.trnlog_initdate <= enddate)
               and user_granted(currentuserid::integer, 'p', null, null, null, t.app_id)) q
     where (startrow is null or q.rn >= startrow) and (endrow is null or q.rn <= endrow) order by q.rn;
end $$;

-- spGetPendingTransmissionActions (cut to 30 characters): the uploads of a workstation waiting for an action (retransmit, exclude).
create function p_index.spgetpendingtransmissionaction(workstation varchar default null)
returns table (trnlog_protocol uuid, trnlog_identifier varchar, trnstt_id integer, trnlog_endpath varchar)
language plpgsql stable as $$
begin
    return query select t.trnlog_protocol, t.trnlog_identifier, t.trnstt_id, t.trnlog_endpath from transmissionlog t
     where t.trnlog_workstation = workstation and t.trnstt_id in (6, 7) order by t.trnlog_closingdate;
end $$;

-- spInsertAnonymousAccess / spGetAnonymousAccess / spGetLastAnonymousAccessByIndexId: the anonymous links to a file.
create function p_index.spinsertanonymousaccess(token varchar default null, key uuid default null, appid integer default null,
    appcode varchar default null, indexid bigint default null, fileid bigint default null, fileorder integer default null,
    expiresdate timestamp default null, insertdate timestamp default null, userid integer default null)
returns void language plpgsql as $$
begin
    insert into anonymousaccess (anac_token, anac_key, app_id, app_code, ind_id, idximg_id, idximg_order, anac_expiresdate, anac_insertdate, user_id)
    values (token, key, appid, appcode, indexid, fileid, fileorder, expiresdate, date_trunc('second', coalesce(insertdate, now())), userid);
end $$;
create function p_index.spgetanonymousaccess(token varchar default null)
returns table (anac_id bigint, anac_token varchar, anac_key uuid, app_id integer, app_code varchar, ind_id bigint, idximg_id bigint,
    idximg_order integer, anac_expiresdate timestamp, anac_insertdate timestamp, user_id integer) language plpgsql stable as $$
begin
    return query select a.* from anonymousaccess a where a.anac_token = token order by a.anac_id desc limit 1;
end $$;
create function p_index.spgetlastanonymousaccessbyindexid(appid integer default null, indexids varchar default null)
returns table (anac_id bigint, anac_token varchar, anac_key uuid, app_id integer, app_code varchar, ind_id bigint, idximg_id bigint,
    idximg_order integer, anac_expiresdate timestamp, anac_insertdate timestamp, user_id integer) language plpgsql stable as $$
begin
    return query select distinct on (a.ind_id) a.* from anonymousaccess a
     where a.app_id = appid and a.ind_id::text = any (string_to_array(replace(indexids, ' ', ''), ','))
     order by a.ind_id, a.anac_id desc;
end $$;
