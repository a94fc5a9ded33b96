-- Package p_Process: process definitions, their configuration log, snapshots and XML settings
-- (013 ProcessDataAccess, ProcessConfigurationLogDataAccess, XmlSettingDataAccess), schema p_process.
-- plpgsql, so the tables (tables_process.sql, loaded later) are read at call time.
create schema p_process;

-- The "id" / "xmlSettingId" outputs of the save procedures come back as the column of that name.
create type p_process.tid as (id integer);
create type p_process.txmlsettingid as (xmlsettingid bigint);

-- spGetProcessDetails: one process (processId) or those of an application, filtered by the entity's
-- [AllowFilter] names, ordered by orderBy (a column name) and sortDir.
create function p_process.spgetprocessdetails(
    processid integer default null, applicationid integer default null,
    processname varchar default null, processactive boolean default null, eventid integer default null,
    eventname varchar default null, serverwinserviceid integer default null, winservicenamespace varchar default null,
    servername varchar default null, winservicename varchar default null,
    orderby varchar default null, sortdir varchar default null)
returns table (proc_id integer, proc_name varchar, proc_alias varchar, proc_description varchar, proc_order smallint,
    proc_active boolean, idxqueue_id integer, idxsitdoc_id integer, pndrsn_id integer, okidxqueue_id integer,
    okidxsitdoc_id integer, okpndrsn_id integer, proc_priority smallint, erridxqueue_id integer, erridxsitdoc_id integer,
    errpndrsn_id integer, proc_setting text, app_id integer, app_code varchar, event_id integer, event_name varchar,
    event_alias varchar, doctype_id integer, user_login varchar, proc_insertdate timestamp, proc_updatedate timestamp,
    srvws_id integer, groupdoc_id integer, proc_publishedfile text, proc_hashcode integer, winsrv_name varchar,
    winsrv_namespace varchar, srv_name varchar)
language plpgsql stable as $$
begin
    return query
    select v.* from vprocess v
     where (processid is null or v.proc_id = processid)
       and (applicationid is null or v.app_id = applicationid)
       and (processname is null or upper(v.proc_name) like upper(processname))
       and (processactive is null or v.proc_active = processactive)
       and (eventid is null or v.event_id = eventid)
       and (eventname is null or upper(v.event_name) = upper(eventname))
       and (serverwinserviceid is null or v.srvws_id = serverwinserviceid)
       and (winservicenamespace is null or v.winsrv_namespace = winservicenamespace)
       and (servername is null or upper(v.srv_name) = upper(servername))
       and (winservicename is null or upper(v.winsrv_name) = upper(winservicename))
     order by
       case when upper(sortdir) = 'DESC' then
           case lower(orderby) when 'proc_alias' then v.proc_alias when 'proc_name' then v.proc_name
                               else lpad(v.proc_order::text, 5, '0') || v.proc_name end end desc,
       case when coalesce(upper(sortdir), 'ASC') <> 'DESC' then
           case lower(orderby) when 'proc_alias' then v.proc_alias when 'proc_name' then v.proc_name
                               else lpad(v.proc_order::text, 5, '0') || v.proc_name end end;
end $$;

-- spGetProcess: as spGetProcessDetails, the id, name and alias only.
create function p_process.spgetprocess(
    processid integer default null, applicationid integer default null,
    processname varchar default null, processactive boolean default null, eventid integer default null,
    eventname varchar default null, serverwinserviceid integer default null, winservicenamespace varchar default null,
    servername varchar default null, winservicename varchar default null,
    orderby varchar default null, sortdir varchar default null)
returns table (proc_id integer, proc_name varchar, proc_alias varchar)
language plpgsql stable as $$
begin
    return query
    select d.proc_id, d.proc_name, d.proc_alias
      from p_process.spgetprocessdetails(processid, applicationid, processname, processactive, eventid, eventname,
               serverwinserviceid, winservicenamespace, servername, winservicename, orderby, sortdir) d;
end $$;

-- spGetProcessPaged: the processes (of an application), rows startRow..endRow; TOTALRECORDS before paging.
create function p_process.spgetprocesspaged(applicationid integer default null, startrow integer default null, endrow integer default null)
returns table (proc_id integer, proc_name varchar, proc_alias varchar, app_id integer, event_name varchar, totalrecords bigint)
language plpgsql stable as $$
begin
    return query
    select l.proc_id, l.proc_name, l.proc_alias, l.app_id, l.event_name, l.totalrecords
      from (select v.proc_id, v.proc_name, v.proc_alias, v.app_id, v.event_name, count(*) over () as totalrecords,
                   row_number() over (order by v.proc_order, v.proc_name, v.proc_id) as rn
              from vprocess v
             where applicationid is null or v.app_id = applicationid) l
     where (startrow is null or l.rn >= startrow)
       and (endrow is null or l.rn <= endrow)
     order by l.rn;
end $$;

-- spGetProcessPublishedFile: the published file of an active process, found by id, by name, or by event and
-- application with its routing (queue, situation, pendency, document type and group; null matches any); of a user
-- (userId), only on an application where the user holds a permission (user_granted, tables_user.sql).
create function p_process.spgetprocesspublishedfile(
    id integer default null, name varchar default null, eventname varchar default null,
    applicationid integer default null, queueid integer default null, situationid integer default null,
    pendencyid integer default null, groupdocumentid integer default null, documenttypeid integer default null,
    userid integer default null)
returns table (proc_id integer, proc_name varchar, app_id integer, event_name varchar, proc_publishedfile text,
    proc_hashcode integer, proc_updatedate timestamp)
language plpgsql stable as $$
begin
    return query
    select v.proc_id, v.proc_name, v.app_id, v.event_name, v.proc_publishedfile, v.proc_hashcode, v.proc_updatedate
      from vprocess v
     where v.proc_active
       and (spgetprocesspublishedfile.id is null or v.proc_id = spgetprocesspublishedfile.id)
       and (name is null or upper(v.proc_name) = upper(name))
       and (eventname is null or upper(v.event_name) = upper(eventname))
       and (applicationid is null or v.app_id = applicationid)
       and (queueid is null or v.idxqueue_id is null or v.idxqueue_id = queueid)
       and (situationid is null or v.idxsitdoc_id is null or v.idxsitdoc_id = situationid)
       and (pendencyid is null or v.pndrsn_id is null or v.pndrsn_id = pendencyid)
       and (groupdocumentid is null or v.groupdoc_id is null or v.groupdoc_id = groupdocumentid)
       and (documenttypeid is null or v.doctype_id is null or v.doctype_id = documenttypeid)
       and user_granted(userid, 'p', null, null, null, v.app_id)
     order by v.idxqueue_id nulls last, v.doctype_id nulls last, v.proc_order, v.proc_id
     limit 1;
end $$;

-- spGetProcessSetting: the settings of a process.
create function p_process.spgetprocesssetting(processid integer default null, profileid integer default null)
returns table (proc_id integer, prf_id integer, proc_setting text, proc_publishedfile text, proc_hashcode integer)
language plpgsql stable as $$
begin
    return query
    select p.proc_id, profileid, p.proc_setting, p.proc_publishedfile, p.proc_hashcode
      from process p where p.proc_id = processid;
end $$;

-- spGetProcessGlobalScritpPublishedFile (cut to 30 characters): the active GlobalScript processes of an application
-- (on which the user holds a permission).
create function p_process.spgetprocessglobalscritppublis(applicationid integer default null, userid integer default null)
returns table (proc_id integer, proc_name varchar, proc_publishedfile text, proc_hashcode integer)
language plpgsql stable as $$
begin
    return query
    select v.proc_id, v.proc_name, v.proc_publishedfile, v.proc_hashcode
      from vprocess v
     where v.app_id = applicationid and v.event_name = 'GlobalScript' and v.proc_active
       and user_granted(userid, 'p', null, null, null, v.app_id)
     order by v.proc_order, v.proc_id;
end $$;

-- spGetLastExecutionDate: the last execution of a process that the watcher service logged (one row; null if none).
create function p_process.spgetlastexecutiondate(processid integer default null)
returns table (lastexecutiondate timestamp)
language plpgsql stable as $$
begin
    return query select max(l.swl_executedate) from service_watcherlog l where l.proc_id = processid;
end $$;

-- spSaveProcess: inserts (id null) or updates a process; active is kept when not sent.
create function p_process.spsaveprocess(
    id integer default null, name varchar default null, alias varchar default null, description varchar default null,
    porder integer default 0, priority integer default 0, appid integer default null, eventid integer default null,
    userlogin varchar default null, serverwinserviceid integer default null, publishedfile text default null,
    active boolean default null)
returns setof p_process.tid
language plpgsql as $$
begin
    if id is null then
        return query
        insert into process (proc_name, proc_alias, proc_description, proc_order, proc_priority, app_id, event_id,
                             user_login, srvws_id, proc_publishedfile, proc_active)
        values (name, alias, description, porder, priority, appid, eventid, userlogin, serverwinserviceid,
                publishedfile, coalesce(active, true))
        returning proc_id;
    else
        return query
        update process p
           set proc_name = name, proc_alias = alias, proc_description = description, proc_order = porder,
               proc_priority = priority, app_id = appid, event_id = eventid, user_login = userlogin,
               srvws_id = serverwinserviceid, proc_publishedfile = publishedfile,
               proc_active = coalesce(active, p.proc_active), proc_updatedate = now()
         where p.proc_id = spsaveprocess.id
        returning p.proc_id;
    end if;
end $$;

-- spUpdProcessActive: switches a process on or off.
create function p_process.spupdprocessactive(id integer default null, active boolean default null)
returns void language plpgsql as $$
begin
    update process p set proc_active = coalesce(active, p.proc_active), proc_updatedate = now()
     where p.proc_id = spupdprocessactive.id;
end $$;

-- spUpdProcessSettings: the routing of a process; pOption 1 = entry (with document group and type),
-- 2 = on success, 3 = on error.
create function p_process.spupdprocesssettings(
    id integer default null, poption integer default null, documentgroupid integer default null,
    documenttypeid integer default null, queueid integer default null, situationdocid integer default null,
    pendencyid integer default null)
returns void language plpgsql as $$
begin
    update process p
       set groupdoc_id = case when poption = 1 then documentgroupid else p.groupdoc_id end,
           doctype_id = case when poption = 1 then documenttypeid else p.doctype_id end,
           idxqueue_id = case when poption = 1 then queueid else p.idxqueue_id end,
           idxsitdoc_id = case when poption = 1 then situationdocid else p.idxsitdoc_id end,
           pndrsn_id = case when poption = 1 then pendencyid else p.pndrsn_id end,
           okidxqueue_id = case when poption = 2 then queueid else p.okidxqueue_id end,
           okidxsitdoc_id = case when poption = 2 then situationdocid else p.okidxsitdoc_id end,
           okpndrsn_id = case when poption = 2 then pendencyid else p.okpndrsn_id end,
           erridxqueue_id = case when poption = 3 then queueid else p.erridxqueue_id end,
           erridxsitdoc_id = case when poption = 3 then situationdocid else p.erridxsitdoc_id end,
           errpndrsn_id = case when poption = 3 then pendencyid else p.errpndrsn_id end,
           proc_updatedate = now()
     where p.proc_id = spupdprocesssettings.id;
end $$;

-- spUpdProcessXmlSettings: the settings XML of a process, its published file and the XML's hash code.
create function p_process.spupdprocessxmlsettings(id integer default null, xmlsettings text default null,
    publishedfile text default null, xmlhashcode integer default null)
returns void language plpgsql as $$
begin
    update process p
       set proc_setting = xmlsettings, proc_publishedfile = publishedfile, proc_hashcode = xmlhashcode,
           proc_updatedate = now()
     where p.proc_id = spupdprocessxmlsettings.id;
end $$;

-- spDelProcess: removes a process (its log and snapshots with it).
create function p_process.spdelprocess(id integer default null)
returns void language plpgsql as $$
begin
    delete from process p where p.proc_id = spdelprocess.id;
end $$;

-- spSaveSnapShot: a new scanner snapshot of a process and profile.
create function p_process.spsavesnapshot(id integer default null, procid integer default null, prfid integer default null,
    idxsrcid integer default null, snpsconfig text default null)
returns setof p_process.tid
language plpgsql as $$
begin
    return query
    insert into snapshot (proc_id, prf_id, idxsrc_id, snps_config) values (procid, prfid, idxsrcid, snpsconfig)
    returning snps_id;
end $$;

create function p_process.spupdsnapshot(snpsid integer default null, snpsconfig text default null)
returns void language plpgsql as $$
begin
    update snapshot set snps_config = snpsconfig where snps_id = snpsid;
end $$;

create function p_process.spdelsnapshot(snpsid integer default null)
returns void language plpgsql as $$
begin
    delete from snapshot where snps_id = snpsid;
end $$;

-- spGetSnapShotInfo: the snapshots by id, or by process, profile and scanner (null matches any).
create function p_process.spgetsnapshotinfo(snpsid integer default null, procid integer default null,
    prfid integer default null, idxsrcid integer default null)
returns table (snps_id integer, proc_id integer, prf_id integer, idxsrc_id integer, snps_config text)
language plpgsql stable as $$
begin
    return query
    select s.snps_id, s.proc_id, s.prf_id, s.idxsrc_id, s.snps_config
      from snapshot s
     where (coalesce(snpsid, 0) = 0 or s.snps_id = snpsid)
       and (procid is null or s.proc_id = procid)
       and (prfid is null or s.prf_id = prfid)
       and (idxsrcid is null or s.idxsrc_id = idxsrcid)
     order by s.snps_id;
end $$;

-- spGetSnapShot: the settings XML of a snapshot (by id, or by process, profile and scanner when id is 0).
create function p_process.spgetsnapshot(snpsid integer default null, procid integer default null,
    prfid integer default null, idxsrcid integer default null)
returns table (snps_config text)
language plpgsql stable as $$
begin
    return query select i.snps_config from p_process.spgetsnapshotinfo(snpsid, procid, prfid, idxsrcid) i limit 1;
end $$;

-- spInsertProcConfigLog: logs a change of a process's configuration (by a user, for a profile).
create function p_process.spinsertprocconfiglog(procid bigint default null, prf_id bigint default null, userid bigint default null)
returns void language plpgsql as $$
begin
    insert into process_configlog (proc_id, prf_id, user_id) values (procid, spinsertprocconfiglog.prf_id, userid);
end $$;

-- spSaveProcessConfigurationLog: inserts an entry (id null), updates one (id), or every entry of the process (id 0).
create function p_process.spsaveprocessconfigurationlog(id integer default null, processid integer default null,
    message varchar default null, active boolean default null)
returns void language plpgsql as $$
begin
    if id is null then
        insert into process_configlog (proc_id, proccfglog_message, proccfglog_active)
        values (processid, message, coalesce(active, true));
    else
        update process_configlog l
           set proccfglog_message = coalesce(message, l.proccfglog_message),
               proccfglog_active = coalesce(active, l.proccfglog_active), proccfglog_updatedate = now()
         where l.proc_id = processid and (spsaveprocessconfigurationlog.id = 0 or l.proccfglog_id = spsaveprocessconfigurationlog.id);
    end if;
end $$;

-- spGetProcessConfigurationLog: the entries of a process, the newest first.
create function p_process.spgetprocessconfigurationlog(processid integer default null)
returns table (proccfglog_id integer, proc_id integer, prf_id bigint, user_id bigint, proccfglog_message varchar,
    proccfglog_active boolean, proccfglog_insertdate timestamp, proccfglog_updatedate timestamp)
language plpgsql stable as $$
begin
    return query
    select l.proccfglog_id, l.proc_id, l.prf_id, l.user_id, l.proccfglog_message, l.proccfglog_active,
           l.proccfglog_insertdate, l.proccfglog_updatedate
      from process_configlog l where l.proc_id = processid order by l.proccfglog_id desc;
end $$;

-- spGetProcessConfigurationLogList (cut to 30 characters): the active entries of the processes in processIds ("1,2,3").
create function p_process.spgetprocessconfigurationlogli(processids varchar default null)
returns table (proccfglog_id integer, proc_id integer, prf_id bigint, user_id bigint, proccfglog_message varchar,
    proccfglog_active boolean, proccfglog_insertdate timestamp, proccfglog_updatedate timestamp)
language plpgsql stable as $$
begin
    return query
    select l.proccfglog_id, l.proc_id, l.prf_id, l.user_id, l.proccfglog_message, l.proccfglog_active,
           l.proccfglog_insertdate, l.proccfglog_updatedate
      from process_configlog l
     where l.proccfglog_active and l.proc_id::text = any (string_to_array(replace(processids, ' ', ''), ','))
     order by l.proc_id, l.proccfglog_id desc;
end $$;

-- spSaveXmlSetting: inserts or updates the XML setting of a key (and application); gives its id in xmlSettingId.
create function p_process.spsavexmlsetting(xmlsettingid bigint default null, xmlsettingkey varchar default null,
    appcode varchar default null, xmlsettingvalue text default null)
returns setof p_process.txmlsettingid
language plpgsql as $$
declare
    found_id bigint := xmlsettingid;
begin
    if found_id is null then
        select s.xmlsetting_id into found_id from xmlsetting s
         where s.xmlsetting_key = xmlsettingkey and s.app_code is not distinct from appcode;
    end if;
    if found_id is null then
        return query
        insert into xmlsetting (xmlsetting_key, app_code, xmlsettings_value) values (xmlsettingkey, appcode, xmlsettingvalue)
        returning xmlsetting_id;
    else
        return query
        update xmlsetting s set xmlsetting_key = xmlsettingkey, app_code = appcode, xmlsettings_value = xmlsettingvalue
         where s.xmlsetting_id = found_id
        returning s.xmlsetting_id;
    end if;
end $$;

create function p_process.spdelxmlsetting(xmlsettingid bigint default null)
returns void language plpgsql as $$
begin
    delete from xmlsetting s where s.xmlsetting_id = spdelxmlsetting.xmlsettingid;
end $$;

-- spGetXmlSetting: the XML setting of a key (and application).
create function p_process.spgetxmlsetting(xmlsettingkey varchar default null, appcode varchar default null)
returns table (xmlsetting_id bigint, xmlsetting_key varchar, app_code varchar, xmlsettings_value text)
language plpgsql stable as $$
begin
    return query
    select s.xmlsetting_id, s.xmlsetting_key, s.app_code, s.xmlsettings_value
      from xmlsetting s where s.xmlsetting_key = xmlsettingkey and s.app_code is not distinct from appcode;
end $$;
