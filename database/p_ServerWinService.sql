-- Package p_ServerWinService: the Windows services assigned to a server, with their settings
-- (013 WindowsServiceDataAccess), schema p_serverwinservice. plpgsql, so the tables (tables_process.sql,
-- loaded later) are read at call time.
create schema p_serverwinservice;

create type p_serverwinservice.tid as (id integer);

-- spGetServerWinServiceDetails: the assignments of a server and/or service, filtered by the settings entity's
-- [AllowFilter] names.
create function p_serverwinservice.spgetserverwinservicedetails(serverid integer default null, winserviceid integer default null,
    serverwinserviceid integer default null, winservicename varchar default null, winservicealias varchar default null,
    winservicenamespace varchar default null)
returns table (winsrv_id integer, winsrv_name varchar, winsrv_alias varchar, winsrv_namespace varchar, srvws_id integer,
    srvws_thread integer, srvws_interval integer, srvws_setting text, srv_id integer, srv_name varchar,
    srvws_insertdate timestamp, srvws_updatedate timestamp, user_login varchar)
language plpgsql stable as $$
begin
    return query
    select w.winsrv_id, w.winsrv_name, w.winsrv_alias, w.winsrv_namespace, sw.srvws_id, sw.srvws_thread,
           sw.srvws_interval, sw.srvws_setting, sw.srv_id, s.srv_name, sw.srvws_insertdate, sw.srvws_updatedate, sw.user_login
      from server_winservice sw
      join winservice w on w.winsrv_id = sw.winsrv_id
      join server s on s.srv_id = sw.srv_id
     where (serverid is null or sw.srv_id = serverid)
       and (winserviceid is null or sw.winsrv_id = winserviceid)
       and (serverwinserviceid is null or sw.srvws_id = serverwinserviceid)
       and (winservicename is null or upper(w.winsrv_name) = upper(winservicename))
       and (winservicealias is null or upper(w.winsrv_alias) = upper(winservicealias))
       and (winservicenamespace is null or w.winsrv_namespace = winservicenamespace)
     order by sw.srv_id, w.winsrv_id;
end $$;

-- spGetServerWinService: as spGetServerWinServiceDetails, without dates and login.
create function p_serverwinservice.spgetserverwinservice(serverid integer default null, winserviceid integer default null,
    serverwinserviceid integer default null, winservicename varchar default null, winservicealias varchar default null,
    winservicenamespace varchar default null)
returns table (winsrv_id integer, winsrv_name varchar, winsrv_alias varchar, winsrv_namespace varchar, srvws_id integer,
    srvws_thread integer, srvws_interval integer, srvws_setting text, srv_id integer)
language plpgsql stable as $$
begin
    return query
    select d.winsrv_id, d.winsrv_name, d.winsrv_alias, d.winsrv_namespace, d.srvws_id, d.srvws_thread, d.srvws_interval,
           d.srvws_setting, d.srv_id
      from p_serverwinservice.spgetserverwinservicedetails(serverid, winserviceid, serverwinserviceid, winservicename,
               winservicealias, winservicenamespace) d;
end $$;

-- spSaveServerWinService: assigns a service to a server with its thread count, interval and setting (or sets
-- them again when it is assigned already); gives the assignment's id.
create function p_serverwinservice.spsaveserverwinservice(id integer default null, serverid integer default null,
    winserviceid integer default null, thread integer default 1, "interval" integer default 30000,
    setting text default null, userlogin varchar default null)
returns setof p_serverwinservice.tid
language plpgsql as $$
begin
    return query
    insert into server_winservice as sw (srv_id, winsrv_id, srvws_thread, srvws_interval, srvws_setting, user_login)
    values (serverid, winserviceid, thread, spsaveserverwinservice."interval", setting, userlogin)
    on conflict (srv_id, winsrv_id) do update
       set srvws_thread = excluded.srvws_thread, srvws_interval = excluded.srvws_interval,
           srvws_setting = excluded.srvws_setting, user_login = excluded.user_login, srvws_updatedate = now()
    returning sw.srvws_id;
end $$;
