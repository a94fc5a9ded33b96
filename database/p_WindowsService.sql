-- Package p_WindowsService: the eContent Windows services (013 WindowsServiceDataAccess), schema p_windowsservice.
-- plpgsql, so the tables (tables_process.sql, loaded later) are read at call time.
create schema p_windowsservice;

-- spGetWindowsServiceDetails: one service (windowsServiceId) or all; onlyPoolSuported keeps those that run in a pool.
create function p_windowsservice.spgetwindowsservicedetails(windowsserviceid integer default null, onlypoolsuported boolean default null)
returns table (winsrv_id integer, winsrv_name varchar, winsrv_alias varchar, winsrv_namespace varchar,
    winsrv_description varchar, winsrv_insertdate timestamp, winsrv_updatedate timestamp, winsrv_appsupported boolean,
    user_login varchar)
language plpgsql stable as $$
begin
    return query
    select w.winsrv_id, w.winsrv_name, w.winsrv_alias, w.winsrv_namespace, w.winsrv_description, w.winsrv_insertdate,
           w.winsrv_updatedate, w.winsrv_appsupported, w.user_login
      from winservice w
     where (windowsserviceid is null or w.winsrv_id = windowsserviceid)
       and (not coalesce(onlypoolsuported, false) or w.winsrv_poolsupported)
     order by w.winsrv_id;
end $$;

-- spGetWindowsService: as spGetWindowsServiceDetails, the id, name, alias and namespace only.
create function p_windowsservice.spgetwindowsservice(windowsserviceid integer default null, onlypoolsuported boolean default null)
returns table (winsrv_id integer, winsrv_name varchar, winsrv_alias varchar, winsrv_namespace varchar)
language plpgsql stable as $$
begin
    return query
    select d.winsrv_id, d.winsrv_name, d.winsrv_alias, d.winsrv_namespace
      from p_windowsservice.spgetwindowsservicedetails(windowsserviceid, onlypoolsuported) d;
end $$;

-- spGetWindowsServicePaged: the services, rows startRow..endRow; TOTALRECORDS before paging.
create function p_windowsservice.spgetwindowsservicepaged(startrow integer default null, endrow integer default null)
returns table (winsrv_id integer, winsrv_name varchar, winsrv_alias varchar, winsrv_namespace varchar, totalrecords bigint)
language plpgsql stable as $$
begin
    return query
    select l.winsrv_id, l.winsrv_name, l.winsrv_alias, l.winsrv_namespace, l.totalrecords
      from (select w.winsrv_id, w.winsrv_name, w.winsrv_alias, w.winsrv_namespace, count(*) over () as totalrecords,
                   row_number() over (order by w.winsrv_id) as rn
              from winservice w) l
     where (startrow is null or l.rn >= startrow) and (endrow is null or l.rn <= endrow)
     order by l.rn;
end $$;
