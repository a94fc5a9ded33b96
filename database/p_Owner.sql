-- Package p_Owner: owners (departments, clients, ...) of a company and their log (007 OwnerDataAccess,
-- OwnerLogDataAccess), schema p_owner. plpgsql, so the tables (tables_application.sql) are read at call time.
create schema p_owner;

create type p_owner.tid as (id integer);

-- spGetOwners: one owner (ownerId) or those of a company, active only (showActive true), disabled only (false)
-- or all, ordered by orderBy (a column name) and sortDir, rows startRow..endRow; TOTALRECORDS before paging; of a
-- user (currentUserId), those where the user holds the permission (permissionId; any when null) (user_granted).
create function p_owner.spgetowners(
    ownerid integer default null, companyid integer default null, startrow integer default null,
    endrow integer default null, detailed integer default null, showactive boolean default null,
    currentuserid integer default null, permissionid integer default null, orderby varchar default null,
    sortdir varchar default null)
returns table (ownr_id integer, ownr_name varchar, ownr_alias varchar, comp_id integer, comp_name varchar,
    comp_alias varchar, ownr_disabled boolean, ownr_registration varchar, ownrtype_id integer, ownrtype_alias varchar,
    ownr_insertdate timestamp, ownr_updatedate timestamp, totalrecords bigint)
language plpgsql stable as $$
begin
    return query
    select l.ownr_id, l.ownr_name, l.ownr_alias, l.comp_id, l.comp_name, l.comp_alias, l.ownr_disabled,
           l.ownr_registration, l.ownrtype_id, l.ownrtype_alias, l.ownr_insertdate, l.ownr_updatedate, l.totalrecords
      from (select o.ownr_id, o.ownr_name, o.ownr_alias, o.comp_id, c.comp_name, c.comp_alias, o.ownr_disabled,
                   o.ownr_registration, o.ownrtype_id, t.ownrtype_alias, o.ownr_insertdate, o.ownr_updatedate,
                   count(*) over () as totalrecords,
                   row_number() over (order by
                       case when upper(sortdir) = 'DESC' then
                           case lower(orderby) when 'ownr_alias' then o.ownr_alias when 'comp_name' then c.comp_name
                               else o.ownr_name end end desc,
                       case when coalesce(upper(sortdir), 'ASC') <> 'DESC' then
                           case lower(orderby) when 'ownr_alias' then o.ownr_alias when 'comp_name' then c.comp_name
                               else o.ownr_name end end, o.ownr_id) as rn
              from owner o
              join company c on c.comp_id = o.comp_id
              left join ownertype t on t.ownrtype_id = o.ownrtype_id
             where (ownerid is null or o.ownr_id = ownerid)
               and (companyid is null or o.comp_id = companyid)
               and (showactive is null or o.ownr_disabled = not showactive)
               and user_granted(currentuserid, 'p', permissionid::varchar, o.comp_id, o.ownr_id, null)) l
     where (startrow is null or l.rn >= startrow)
       and (endrow is null or l.rn <= endrow)
     order by l.rn;
end $$;

-- spGetOwnerRelationCount: the applications of an owner.
create function p_owner.spgetownerrelationcount(ownerid integer default null)
returns table (applications bigint)
language plpgsql stable as $$
begin
    return query select count(*) from application a where a.ownr_id = ownerid;
end $$;

-- spSaveOwner: inserts (id null) or updates an owner; its id comes back as "id".
create function p_owner.spsaveowner(
    id integer default null, compid integer default null, name varchar default null, alias varchar default null,
    registration varchar default null, typeid integer default null)
returns setof p_owner.tid
language plpgsql as $$
begin
    if id is null then
        return query
        insert into owner (comp_id, ownr_name, ownr_alias, ownr_registration, ownrtype_id)
        values (compid, name, alias, registration, typeid) returning ownr_id;
    else
        return query
        update owner o set comp_id = compid, ownr_name = name, ownr_alias = alias, ownr_registration = registration,
                           ownrtype_id = typeid, ownr_updatedate = now()
         where o.ownr_id = spsaveowner.id returning o.ownr_id;
    end if;
end $$;

-- spDelOwner: deletes an owner.
create function p_owner.spdelowner(id integer default null)
returns void language plpgsql as $$
begin
    delete from owner o where o.ownr_id = spdelowner.id;
end $$;

-- spSaveOwnerLog: one line of an owner's log (ownrLgtId = the OwnerLogType); the new log id is the first column.
create function p_owner.spsaveownerlog(
    ownrlgtid integer default null, ownerid integer default null, userid integer default null, isssl boolean default null,
    machineclient varchar default null, ipclient varchar default null, servername varchar default null,
    ipserver varchar default null, xml text default null, url varchar default null)
returns table (ownrlog_id bigint)
language plpgsql as $$
begin
    return query
    insert into owner_log as l (ownrlgt_id, ownr_id, user_id, ownrlog_isssl, ownrlog_machineclient, ownrlog_ipclient,
                                ownrlog_servername, ownrlog_ipserver, ownrlog_xml, ownrlog_url)
    values (ownrlgtid, ownerid, userid, isssl, machineclient, ipclient, servername, ipserver, xml, url)
    returning l.ownrlog_id;
end $$;
