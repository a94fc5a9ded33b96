-- Package p_Storage: storage locations (folders where the documents' files are kept), their order per application
-- and their file counts (007 StorageDataAccess), schema p_storage. plpgsql, so the tables (tables_application.sql)
-- are read at call time.
create schema p_storage;

create type p_storage.tid as (id integer);
create type p_storage.tdetails as (str_id integer, str_name varchar, str_alias varchar, str_parentpath varchar,
    str_description varchar, str_childpath varchar, str_childlevels integer, str_folderlimit integer,
    str_filecount bigint, str_size double precision, str_allowinsert boolean, str_insertdate timestamp,
    str_updatedate timestamp, str_groupdate boolean, str_mirrorpath varchar);

-- spGetStorageDetails: the storages by id, application and parent path (null matches any).
create function p_storage.spgetstoragedetails(
    storageid integer default null, applicationid integer default null, parentpath varchar default null)
returns setof p_storage.tdetails
language plpgsql stable as $$
begin
    return query
    select s.str_id, s.str_name, s.str_alias, s.str_parentpath, s.str_description, s.str_childpath, s.str_childlevels,
           s.str_folderlimit, s.str_filecount, s.str_size, s.str_allowinsert, s.str_insertdate, s.str_updatedate,
           s.str_groupdate, s.str_mirrorpath
      from storage s
     where (storageid is null or s.str_id = storageid)
       and (parentpath is null or s.str_parentpath = parentpath)
       and (applicationid is null or exists (select 1 from storage_application k
                                              where k.str_id = s.str_id and k.app_id = applicationid))
     order by s.str_id;
end $$;

-- spGetStorage: as spGetStorageDetails, the basic columns.
create function p_storage.spgetstorage(
    storageid integer default null, applicationid integer default null, parentpath varchar default null)
returns table (str_id integer, str_name varchar, str_alias varchar, str_parentpath varchar, str_allowinsert boolean)
language plpgsql stable as $$
begin
    return query
    select d.str_id, d.str_name, d.str_alias, d.str_parentpath, d.str_allowinsert
      from p_storage.spgetstoragedetails(storageid, applicationid, parentpath) d;
end $$;

-- spGetStoragesPaged: the storages (one by id), rows startRow..endRow; the count before paging as TOTALRECORDS.
create function p_storage.spgetstoragespaged(
    storageid integer default null, startrow integer default null, endrow integer default null)
returns table (str_id integer, str_name varchar, str_alias varchar, str_parentpath varchar, str_allowinsert boolean,
    totalrecords bigint)
language plpgsql stable as $$
begin
    return query
    select l.str_id, l.str_name, l.str_alias, l.str_parentpath, l.str_allowinsert, l.totalrecords
      from (select s.*, count(*) over () as totalrecords, row_number() over (order by s.str_id) as rn
              from storage s where storageid is null or s.str_id = storageid) l
     where (startrow is null or l.rn >= startrow)
       and (endrow is null or l.rn <= endrow)
     order by l.rn;
end $$;

-- spGetStorageApplication: the storages with the applications they serve and their order (of a storage or an
-- application), rows startRow..endRow; TOTALRECORDS before paging.
create function p_storage.spgetstorageapplication(
    storageid integer default null, applicationid integer default null, startrow integer default null,
    endrow integer default null)
returns table (str_id integer, str_name varchar, str_alias varchar, str_parentpath varchar, str_allowinsert boolean,
    strapp_order integer, app_id integer, totalrecords bigint)
language plpgsql stable as $$
begin
    return query
    select l.str_id, l.str_name, l.str_alias, l.str_parentpath, l.str_allowinsert, l.strapp_order, l.app_id, l.totalrecords
      from (select s.str_id, s.str_name, s.str_alias, s.str_parentpath, s.str_allowinsert, k.strapp_order, k.app_id,
                   count(*) over () as totalrecords, row_number() over (order by k.app_id, k.strapp_order) as rn
              from storage s join storage_application k on k.str_id = s.str_id
             where (storageid is null or s.str_id = storageid)
               and (applicationid is null or k.app_id = applicationid)) l
     where (startrow is null or l.rn >= startrow)
       and (endrow is null or l.rn <= endrow)
     order by l.rn;
end $$;

-- spGetLastStorageApplication: the storage an application writes to now: its last one (highest order) that takes files.
create function p_storage.spgetlaststorageapplication(applicationid integer default null)
returns setof p_storage.tdetails
language plpgsql stable as $$
begin
    return query
    select d.* from p_storage.spgetstoragedetails(applicationid => applicationid) d
      join storage_application k on k.str_id = d.str_id and k.app_id = applicationid
     where d.str_allowinsert
     order by k.strapp_order desc
     limit 1;
end $$;

-- spUpdStorageChildPath: the folder (below the parent path) that a storage writes to now.
create function p_storage.spupdstoragechildpath(id bigint default null, childpath varchar default null)
returns void language plpgsql as $$
begin
    update storage s set str_childpath = childpath, str_updatedate = now() where s.str_id = spupdstoragechildpath.id;
end $$;

-- spUpdStorageFiles: adds fileCount files and size bytes to a storage's counts (negative when files go).
create function p_storage.spupdstoragefiles(id bigint default null, filecount bigint default 0, psize double precision default 0)
returns void language plpgsql as $$
begin
    update storage s set str_filecount = s.str_filecount + filecount, str_size = s.str_size + psize, str_updatedate = now()
     where s.str_id = spupdstoragefiles.id;
end $$;

-- spSaveStorage: inserts (id null) or updates a storage and links it to the application (after its other storages);
-- the id comes back as "id".
create function p_storage.spsavestorage(
    id integer default null, name varchar default null, alias varchar default null, description varchar default null,
    parentpath varchar default null, childpath varchar default null, childlevel integer default 0,
    folderlimit integer default 0, filecount integer default 0, psize double precision default 0,
    allowinsert boolean default true, groupdate boolean default false, mirrorpath varchar default null,
    applicationid integer default null)
returns setof p_storage.tid
language plpgsql as $$
declare
    newid integer := id;
begin
    if newid is null then
        insert into storage (str_name, str_alias, str_description, str_parentpath, str_childpath, str_childlevels,
                             str_folderlimit, str_filecount, str_size, str_allowinsert, str_groupdate, str_mirrorpath)
        values (name, alias, description, parentpath, childpath, childlevel, folderlimit, filecount, psize, allowinsert,
                groupdate, mirrorpath)
        returning str_id into newid;
    else
        update storage s
           set str_name = name, str_alias = alias, str_description = description, str_parentpath = parentpath,
               str_childpath = childpath, str_childlevels = childlevel, str_folderlimit = folderlimit,
               str_filecount = filecount, str_size = psize, str_allowinsert = allowinsert, str_groupdate = groupdate,
               str_mirrorpath = mirrorpath, str_updatedate = now()
         where s.str_id = newid;
    end if;
    if applicationid is not null then
        insert into storage_application (str_id, app_id, strapp_order)
        select newid, applicationid, coalesce(max(k.strapp_order), 0) + 1 from storage_application k where k.app_id = applicationid
        on conflict do nothing;
    end if;
    return query select newid;
end $$;
