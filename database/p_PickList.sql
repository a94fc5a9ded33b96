-- Package p_PickList: its procedures as functions of the schema p_picklist (012 PickListDataAccess,
-- PickListAutoFilterDataAccess). plpgsql, so the tables (tables_picklist.sql, loaded later) are read at call time.
create schema p_picklist;

-- The "id" output of the save procedures comes back as the column id.
create type p_picklist.tid as (id integer);

-- spGetPickList: one picklist (pickListId) or a filtered, paged list; TOTALRECORDS = rows before paging.
-- The details columns are filled when detailed. Of a user (userId), the picklists of the companies where the user
-- holds the permission (permissionName; any when null) (user_granted, tables_user.sql).
create function p_picklist.spgetpicklist(
    picklistid integer default null, name varchar default null, alias varchar default null,
    compid integer default null, compalias varchar default null, userid integer default null,
    permissionname varchar default null, startrow integer default null, endrow integer default null,
    detailed boolean default false, orderby varchar default null, sortdir varchar default null,
    isactive boolean default null)
returns table (pick_id integer, pick_name varchar, pick_alias varchar, pick_idfield varchar,
    pick_dispfield varchar, pick_controltype integer, pick_multiselect boolean, pick_active boolean,
    pick_type integer, pick_details varchar, comp_id integer, comp_alias varchar,
    pick_insertdate timestamp, pick_updatedate timestamp, totalrecords bigint)
language plpgsql stable as $$
begin
    return query
    select l.pick_id, l.pick_name, l.pick_alias, l.pick_idfield, l.pick_dispfield, l.pick_controltype,
           l.pick_multiselect, l.pick_active, l.pick_type, l.pick_details, l.comp_id, l.comp_alias,
           l.pick_insertdate, l.pick_updatedate, l.totalrecords
      from (select p.pick_id, p.pick_name, p.pick_alias, p.pick_idfield, p.pick_dispfield, p.pick_controltype,
                   p.pick_multiselect, p.pick_active, p.pick_type,
                   case when detailed then p.pick_details end as pick_details,
                   p.comp_id, case when detailed then c.comp_alias end as comp_alias,
                   case when detailed then p.pick_insertdate end as pick_insertdate,
                   case when detailed then p.pick_updatedate end as pick_updatedate,
                   count(*) over () as totalrecords,
                   row_number() over (order by
                       case when upper(sortdir) = 'DESC' then
                           case lower(orderby) when 'pick_alias' then p.pick_alias
                                               when 'pick_id' then lpad(p.pick_id::text, 10, '0')
                                               else p.pick_name end end desc,
                       case when coalesce(upper(sortdir), 'ASC') <> 'DESC' then
                           case lower(orderby) when 'pick_alias' then p.pick_alias
                                               when 'pick_id' then lpad(p.pick_id::text, 10, '0')
                                               else p.pick_name end end,
                       p.pick_id) as rn
              from picklist p
              left join company c on c.comp_id = p.comp_id
             where (picklistid is null or p.pick_id = picklistid)
               and (spgetpicklist.name is null or p.pick_name ilike '%' || spgetpicklist.name || '%')
               and (spgetpicklist.alias is null or p.pick_alias ilike '%' || spgetpicklist.alias || '%')
               and (compid is null or p.comp_id = compid)
               and (compalias is null or c.comp_alias = compalias)
               and (isactive is null or p.pick_active = isactive)
               and user_granted(userid, 'p', permissionname, p.comp_id, null, null)) l
     where (startrow is null or l.rn >= startrow)
       and (endrow is null or l.rn <= endrow)
     order by l.rn;
end $$;

-- spGetPickListSettings: what PickListSettingsEntity binds, to run the picklist.
create function p_picklist.spgetpicklistsettings(picklistid integer)
returns table (pick_id integer, pick_name varchar, pick_alias varchar, pick_idfield varchar,
    pick_dispfield varchar, pick_controltype integer, pick_multiselect boolean,
    pick_idfield_datagroup integer, pick_connectionstring varchar, pick_databasetype integer,
    pick_username varchar, pick_password varchar, pick_selecttype integer, pick_selectstring text,
    pick_package varchar, pick_convergeconnection boolean, comp_id integer, pick_active boolean,
    pick_type integer)
language plpgsql stable as $$
begin
    return query
    select p.pick_id, p.pick_name, p.pick_alias, p.pick_idfield, p.pick_dispfield, p.pick_controltype,
           p.pick_multiselect, p.pick_idfield_datagroup, p.pick_connectionstring, p.pick_databasetype,
           p.pick_username, p.pick_password, p.pick_selecttype, p.pick_selectstring, p.pick_package,
           p.pick_convergeconnection, p.comp_id, p.pick_active, p.pick_type
      from picklist p
     where p.pick_id = picklistid;
end $$;

-- spSavePickList: inserts (id null) or updates the picklist; gives its key in id.
create function p_picklist.spsavepicklist(
    id integer, name varchar, alias varchar, details varchar default null, compid integer default null,
    connectionstring varchar default null, databasetype integer default 0, selectstring text default null,
    package varchar default null, convergeconnection boolean default false, multiselection boolean default false,
    selecttype integer default 0, controltype integer default 0, pickidfield varchar default null,
    pickdisplayfield varchar default null, username varchar default null, password varchar default null,
    type integer default 0)
returns setof p_picklist.tid
language plpgsql as $$
declare
    newid integer := spsavepicklist.id;
begin
    if newid is null or newid = 0 then
        insert into picklist (pick_name, pick_alias, pick_details, comp_id, pick_connectionstring, pick_databasetype,
            pick_selectstring, pick_package, pick_convergeconnection, pick_multiselect, pick_selecttype,
            pick_controltype, pick_idfield, pick_dispfield, pick_username, pick_password, pick_type)
        values (name, alias, details, compid, connectionstring, databasetype, selectstring, package,
            coalesce(convergeconnection, false), multiselection, selecttype, controltype, pickidfield,
            pickdisplayfield, username, password, spsavepicklist.type)
        returning picklist.pick_id into newid;
    else
        update picklist p
           set pick_name = name, pick_alias = alias, pick_details = details, comp_id = compid,
               pick_connectionstring = connectionstring, pick_databasetype = databasetype,
               pick_selectstring = selectstring, pick_package = package,
               pick_convergeconnection = coalesce(convergeconnection, false), pick_multiselect = multiselection,
               pick_selecttype = selecttype, pick_controltype = controltype, pick_idfield = pickidfield,
               pick_dispfield = pickdisplayfield, pick_username = username, pick_password = password,
               pick_type = spsavepicklist.type, pick_updatedate = now()
         where p.pick_id = newid;
    end if;
    return query select newid;
end $$;

-- spActiveDeactivePicklist: sets PICK_ACTIVE.
create function p_picklist.spactivedeactivepicklist(picklistid integer, active boolean)
returns integer
language plpgsql as $$
begin
    update picklist set pick_active = active, pick_updatedate = now() where pick_id = picklistid;
    return picklistid;
end $$;

-- spGetPickListAutoFilter: the auto filters (system field -> data name) of a picklist.
create function p_picklist.spgetpicklistautofilter(picklistid integer default null,
    fieldname varchar default null, dataname varchar default null)
returns table (pick_id integer, pickflt_fieldname varchar, pickflt_dataname varchar)
language plpgsql stable as $$
begin
    return query
    select f.pick_id, f.pickflt_fieldname, f.pickflt_dataname
      from picklistautofilter f
     where (picklistid is null or f.pick_id = picklistid)
       and (fieldname is null or f.pickflt_fieldname = fieldname)
       and (dataname is null or f.pickflt_dataname = dataname)
     order by f.pickflt_id;
end $$;

-- spDelPickListAutoFilter: removes the auto filters of a picklist (before they are saved again).
create function p_picklist.spdelpicklistautofilter(picklistid integer)
returns integer
language plpgsql as $$
begin
    delete from picklistautofilter where pick_id = picklistid;
    return picklistid;
end $$;

-- spSavePickListAutoFilter: adds one auto filter.
create function p_picklist.spsavepicklistautofilter(picklistid integer, fieldname varchar, dataname varchar,
    userlogin varchar default null)
returns integer
language plpgsql as $$
begin
    insert into picklistautofilter (pick_id, pickflt_fieldname, pickflt_dataname, pickflt_userlogin)
    values (picklistid, fieldname, dataname, userlogin);
    return picklistid;
end $$;
