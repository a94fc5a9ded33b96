-- Package p_AccessGroup (014 AccessGroupDataAccess, AccessGroupLogDataAccess), schema p_accessgroup.
create schema if not exists p_accessgroup;

-- The "id" outputs of the save procedures come back as the column of that name.
create type p_accessgroup.tid as (id integer);
create type p_accessgroup.tlogid as (id bigint);

-- Items of a grant list ("id", "c|comp|id", "o|owner|id", "a|app|id", comma-separated) as rows.
create function p_accessgroup.fgrants(list varchar)
returns table (item_id integer, comp_id integer, ownr_id integer, app_id integer)
language sql immutable as $$
    select reverse(split_part(reverse(trim(i)), '|', 1))::integer,
           case when i like 'c|%' then split_part(i, '|', 2)::integer end,
           case when i like 'o|%' then split_part(i, '|', 2)::integer end,
           case when i like 'a|%' then split_part(i, '|', 2)::integer end
      from unnest(string_to_array(list, ',')) i where trim(i) <> '';
$$;

-- spGetAccessGroup: the groups by the AccessGroupEntity filters, those of a user (userId), paged and ordered; of a logged
-- user, those of the companies where he holds the permission (permissionName; any when null) (user_granted).
create function p_accessgroup.spgetaccessgroup(groupid integer default null, groupname varchar default null,
    userlogin varchar default null, groupdisabled boolean default null, compid integer default null,
    compalias varchar default null, userid integer default null, loggeduserid integer default null,
    permissionname varchar default null, startrow integer default null, endrow integer default null,
    orderby varchar default null, sortdir varchar default null)
returns table (accgrp_id integer, accgrp_name varchar, accgrp_description varchar, user_login varchar,
    accgrp_disabled boolean, comp_id integer, comp_alias varchar, accgrp_insertdate timestamp, accgrp_updatedate timestamp,
    accgrp_integration boolean, accgrp_web boolean, totalrecords bigint)
language plpgsql stable as $$
begin
    return query
    select l.accgrp_id, l.accgrp_name, l.accgrp_description, l.user_login, l.accgrp_disabled, l.comp_id, l.comp_alias,
           l.accgrp_insertdate, l.accgrp_updatedate, l.accgrp_integration, l.accgrp_web, l.total
      from (select g.*, c.comp_alias, count(*) over () as total,
                   row_number() over (order by
                       case when upper(sortdir) = 'DESC' then to_jsonb(g) ->> lower(coalesce(orderby, 'accgrp_name')) end desc,
                       to_jsonb(g) ->> lower(coalesce(orderby, 'accgrp_name')), g.accgrp_id) as rn
              from access_group g left join company c on c.comp_id = g.comp_id
             where (groupid is null or g.accgrp_id = groupid)
               and (groupname is null or g.accgrp_name ilike '%' || groupname || '%')
               and (userlogin is null or upper(g.user_login) = upper(userlogin))
               and (groupdisabled is null or g.accgrp_disabled = groupdisabled)
               and (compid is null or g.comp_id = compid)
               and (compalias is null or upper(c.comp_alias) = upper(compalias))
               and (userid is null or exists (select 1 from accessgroup_users gu where gu.accgrp_id = g.accgrp_id and gu.user_id = userid))
               and user_granted(loggeduserid, 'p', permissionname, g.comp_id, null, null)) l
     where l.rn >= coalesce(startrow, 1) and l.rn <= coalesce(endrow, l.rn)
     order by l.rn;
end $$;

-- spSaveAccessGroup: inserts (id null) or updates a group; the id comes back as the column id.
create function p_accessgroup.spsaveaccessgroup(id integer default null, name varchar default null, description varchar default null,
    userlogin varchar default null, disabled boolean default false, compid integer default null,
    isintegration boolean default false, isweb boolean default true)
returns p_accessgroup.tid
language plpgsql as $$
declare
    newid integer := spsaveaccessgroup.id;
begin
    if newid is null then
        insert into access_group (accgrp_name, accgrp_description, user_login, accgrp_disabled, comp_id, accgrp_integration, accgrp_web)
        values (name, description, userlogin, disabled, compid, isintegration, isweb) returning accgrp_id into newid;
    else
        update access_group set accgrp_name = name, accgrp_description = description, user_login = userlogin,
               accgrp_disabled = disabled, comp_id = compid, accgrp_integration = isintegration, accgrp_web = isweb,
               accgrp_updatedate = now()
         where accgrp_id = newid;
        delete from accgrp_permission where accgrp_id = newid;
        delete from accgrp_queue where accgrp_id = newid;
        delete from accgrp_doctype where accgrp_id = newid;
    end if;
    return row(newid);
end $$;

-- spUpdUserUpdateToken: marks (updateToken) the tokens of a group's members, or of one user, for recalculation.
create function p_accessgroup.spupduserupdatetoken(accgrpid integer default null, userid integer default null, updatetoken boolean default true)
returns void
language plpgsql as $$
begin
    update users u set user_updatetoken = updatetoken
     where (userid is not null and u.user_id = userid)
        or (accgrpid is not null and u.user_id in (select gu.user_id from accessgroup_users gu where gu.accgrp_id = accgrpid));
end $$;

-- spGetAccessGroupRelationCount: the members of the group (a group with members is not deleted).
create function p_accessgroup.spgetaccessgrouprelationcount(accessgroupid integer default null)
returns table (total bigint)
language plpgsql stable as $$
begin
    return query select count(*) from accessgroup_users gu where gu.accgrp_id = accessgroupid;
end $$;

create function p_accessgroup.spdelaccessgroup(id integer default null)
returns void
language plpgsql as $$
begin
    delete from accgrp_permission where accgrp_id = spdelaccessgroup.id;
    delete from accgrp_queue where accgrp_id = spdelaccessgroup.id;
    delete from accgrp_doctype where accgrp_id = spdelaccessgroup.id;
    delete from accessgroup_users where accgrp_id = spdelaccessgroup.id;
    delete from access_group where accgrp_id = spdelaccessgroup.id;
end $$;

create function p_accessgroup.spactiveaccessgroup(accessgroupid integer default null, accessgroupdisabled boolean default false)
returns void
language plpgsql as $$
begin
    update access_group set accgrp_disabled = accessgroupdisabled, accgrp_updatedate = now() where accgrp_id = accessgroupid;
end $$;

-- Members: every pair of the comma lists of groups and users.
create function p_accessgroup.spsaveaccessgroupuser(accessgroupids varchar default null, userids varchar default null)
returns void
language plpgsql as $$
begin
    insert into accessgroup_users (accgrp_id, user_id)
    select g::integer, u::integer
      from unnest(string_to_array(accessgroupids, ',')) g, unnest(string_to_array(userids, ',')) u
     where trim(g) <> '' and trim(u) <> ''
    on conflict do nothing;
    update users set user_updatetoken = true where user_id::text = any (string_to_array(userids, ','));
end $$;

create function p_accessgroup.spdeleteaccessgroupuser(accessgroupids varchar default null, userids varchar default null)
returns void
language plpgsql as $$
begin
    delete from accessgroup_users
     where (accessgroupids is null or accgrp_id::text = any (string_to_array(accessgroupids, ',')))
       and (userids is null or user_id::text = any (string_to_array(userids, ',')));
    update users set user_updatetoken = true where user_id::text = any (string_to_array(userids, ','));
end $$;

create function p_accessgroup.spgetaccessgroupuser(accessgroupid integer default null, username varchar default null,
    active boolean default null, startrow integer default null, endrow integer default null)
returns table (user_id integer, user_login varchar, user_name varchar, user_mail varchar, user_active boolean,
    comp_alias varchar, totalrecords bigint)
language plpgsql stable as $$
begin
    return query
    select u.user_id, u.user_login, u.user_name, u.user_mail, u.user_active, c.comp_alias, count(*) over ()
      from accessgroup_users gu join users u on u.user_id = gu.user_id left join company c on c.comp_id = u.comp_id
     where gu.accgrp_id = accessgroupid and (username is null or u.user_name ilike '%' || username || '%')
       and (active is null or u.user_active = active)
     order by u.user_name, u.user_id
    offset coalesce(startrow, 1) - 1 limit coalesce(endrow - coalesce(startrow, 1) + 1, null);
end $$;

-- Grants of permissions, queues and document types.
create function p_accessgroup.spsaveaccessgrouppermission(accessgroupid integer default null, permissions varchar default null)
returns void
language plpgsql as $$
begin
    insert into accgrp_permission (accgrp_id, prm_id, comp_id, ownr_id, app_id)
    select accessgroupid, g.item_id, g.comp_id, g.ownr_id, g.app_id from p_accessgroup.fgrants(permissions) g;
end $$;

create function p_accessgroup.spsaveaccessgroupqueue(accessgroupid integer default null, queues varchar default null)
returns void
language plpgsql as $$
begin
    insert into accgrp_queue (accgrp_id, idxqueue_id, comp_id, ownr_id, app_id)
    select accessgroupid, g.item_id, g.comp_id, g.ownr_id, g.app_id from p_accessgroup.fgrants(queues) g;
end $$;

create function p_accessgroup.spsaveaccessgroupdoctype(accessgroupid integer default null, doctypes varchar default null)
returns void
language plpgsql as $$
begin
    insert into accgrp_doctype (accgrp_id, doctype_id, comp_id, ownr_id, app_id)
    select accessgroupid, g.item_id, g.comp_id, g.ownr_id, g.app_id from p_accessgroup.fgrants(doctypes) g;
end $$;

create function p_accessgroup.spdeleteaccessgrouppermission(accessgroupid integer default null)
returns void language plpgsql as $$ begin delete from accgrp_permission where accgrp_id = accessgroupid; end $$;

create function p_accessgroup.spdeleteaccessgroupqueue(accessgroupid integer default null)
returns void language plpgsql as $$ begin delete from accgrp_queue where accgrp_id = accessgroupid; end $$;

create function p_accessgroup.spdeleteaccessgroupdoctypes(accessgroupid integer default null)
returns void language plpgsql as $$ begin delete from accgrp_doctype where accgrp_id = accessgroupid; end $$;

-- spGetAccessGroupFunction: the permissions granted to the group, with their level.
create function p_accessgroup.spgetaccessgroupfunction(accessgroupid integer default null)
returns table (prm_id integer, prm_name varchar, prm_alias varchar, prm_group varchar, prm_position integer,
    comp_id integer, ownr_id integer, app_id integer)
language plpgsql stable as $$
begin
    return query
    select p.prm_id, p.prm_name, p.prm_alias, p.prm_group, p.prm_position, gp.comp_id, gp.ownr_id, gp.app_id
      from accgrp_permission gp join permission p on p.prm_id = gp.prm_id
     where gp.accgrp_id = accessgroupid order by p.prmgrp_id, p.prm_order;
end $$;

-- The group's grants in the form they were given ("id", "c|comp|id", ...).
create function p_accessgroup.fgrantkey(comp_id integer, ownr_id integer, app_id integer, item_id integer)
returns varchar language sql immutable as $$
    select case when app_id is not null then 'a|' || app_id || '|' when ownr_id is not null then 'o|' || ownr_id || '|'
                when comp_id is not null then 'c|' || comp_id || '|' else '' end || item_id;
$$;

create function p_accessgroup.spgetaccessgroupqueuelist(groupid integer default null)
returns table (idxqueue_id integer, comp_id integer, ownr_id integer, app_id integer, grant_key varchar)
language plpgsql stable as $$
begin
    return query select q.idxqueue_id, q.comp_id, q.ownr_id, q.app_id, p_accessgroup.fgrantkey(q.comp_id, q.ownr_id, q.app_id, q.idxqueue_id)
      from accgrp_queue q where q.accgrp_id = groupid;
end $$;

create function p_accessgroup.spgetaccessgroupdoctypelist(groupid integer default null)
returns table (doctype_id integer, comp_id integer, ownr_id integer, app_id integer, grant_key varchar)
language plpgsql stable as $$
begin
    return query select d.doctype_id, d.comp_id, d.ownr_id, d.app_id, p_accessgroup.fgrantkey(d.comp_id, d.ownr_id, d.app_id, d.doctype_id)
      from accgrp_doctype d where d.accgrp_id = groupid;
end $$;

create function p_accessgroup.spgetaccessgrouppermissionlist(groupid integer default null)
returns table (prm_id integer, comp_id integer, ownr_id integer, app_id integer, grant_key varchar)
language plpgsql stable as $$
begin
    return query select p.prm_id, p.comp_id, p.ownr_id, p.app_id, p_accessgroup.fgrantkey(p.comp_id, p.ownr_id, p.app_id, p.prm_id)
      from accgrp_permission p where p.accgrp_id = groupid;
end $$;

-- The group audit: entry (id comes back as the column id), its XML detail, the permissions it left, the list.
create function p_accessgroup.spsaveaccessgrouplog(id bigint default null, groupid integer default null, userid integer default null,
    logtypeid integer default null, machineclient varchar default null, isssl boolean default null, ipclient varchar default null,
    ipserver varchar default null, servername varchar default null)
returns p_accessgroup.tlogid
language plpgsql as $$
declare
    newid bigint;
begin
    insert into accgrp_log (accgrp_id, user_id, accgrplogtype_id, accgrplog_machineclient, accgrplog_isssl, accgrplog_ipclient,
        accgrplog_ipserver, accgrplog_servername)
    values (groupid, userid, logtypeid, machineclient, isssl, ipclient, ipserver, servername)
    returning accgrplog_id into newid;
    return row(newid);
end $$;

create function p_accessgroup.spsaveaccessgrouplogdetail(acessgrouplogid bigint default null, fields text default null,
    url varchar default null, hashcode integer default null)
returns void
language plpgsql as $$
begin
    insert into accgrp_logdetail (accgrplog_id, accgrplogdet_fields, accgrplogdet_url, accgrplogdet_hashcode)
    values (acessgrouplogid, fields, url, hashcode);
end $$;

create function p_accessgroup.spsaveaccessgrouplogpermission(acessgrouplogid bigint default null, companyid integer default null,
    ownerid integer default null, applicationid integer default null, token varchar default null, queue text default null,
    doctype text default null, tokenhashcode integer default null, queuehashcode integer default null, doctypehashcode integer default null)
returns void
language plpgsql as $$
begin
    insert into accgrp_logpermission (accgrplog_id, comp_id, ownr_id, app_id, accgrplogprm_token, accgrplogprm_queue,
        accgrplogprm_doctype, accgrplogprm_tokenhashcode, accgrplogprm_queuehashcode, accgrplogprm_doctypehashcode)
    values (acessgrouplogid, companyid, ownerid, applicationid, token, queue, doctype, tokenhashcode, queuehashcode, doctypehashcode);
end $$;

-- spGetGroupedPermissionLog: the permissions the group grants, per level, as AccessGroupLogDataAccess groups them.
create function p_accessgroup.spgetgroupedpermissionlog(groupid integer default null)
returns table (comp_id integer, ownr_id integer, app_id integer, prm_group varchar, prm_position integer,
    accgrp_integration integer, accgrp_web integer)
language plpgsql stable as $$
begin
    return query
    select distinct coalesce(gp.comp_id, o.comp_id), coalesce(gp.ownr_id, a.ownr_id), gp.app_id, p.prm_group, p.prm_position,
           g.accgrp_integration::integer, g.accgrp_web::integer
      from access_group g
      join accgrp_permission gp on gp.accgrp_id = g.accgrp_id
      join permission p on p.prm_id = gp.prm_id
      left join application a on a.app_id = gp.app_id
      left join owner o on o.ownr_id = coalesce(gp.ownr_id, a.ownr_id)
     where g.accgrp_id = groupid;
end $$;

create function p_accessgroup.spgetaccessgrouplog(startdate timestamp default null, enddate timestamp default null,
    groupname varchar default null, userlogon varchar default null, logtypeid integer default null,
    startrow integer default null, endrow integer default null)
returns table (accgrplog_id bigint, accgrp_id integer, accgrp_name varchar, user_id integer, user_login varchar,
    accgrplogtype_id integer, accgrplogdet_fields text, accgrplog_ipclient varchar, accgrplog_insertdate timestamp, totalrecords bigint)
language plpgsql stable as $$
begin
    return query
    select l.accgrplog_id, l.accgrp_id, g.accgrp_name, l.user_id, u.user_login, l.accgrplogtype_id, d.accgrplogdet_fields,
           l.accgrplog_ipclient, l.accgrplog_insertdate, count(*) over ()
      from accgrp_log l left join access_group g on g.accgrp_id = l.accgrp_id left join users u on u.user_id = l.user_id
      left join accgrp_logdetail d on d.accgrplog_id = l.accgrplog_id
     where (startdate is null or l.accgrplog_insertdate >= startdate) and (enddate is null or l.accgrplog_insertdate <= enddate)
       and (groupname is null or g.accgrp_name ilike '%' || groupname || '%')
       and (userlogon is null or upper(u.user_login) = upper(userlogon))
       and (logtypeid is null or l.accgrplogtype_id = logtypeid)
     order by l.accgrplog_id desc
    offset coalesce(startrow, 1) - 1 limit coalesce(endrow - coalesce(startrow, 1) + 1, null);
end $$;
