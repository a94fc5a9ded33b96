-- Package p_Server: the servers that run the eContent Windows services (013 ServerDataAccess), schema p_server.
-- plpgsql, so the tables (tables_process.sql, loaded later) are read at call time.
create schema p_server;

create type p_server.tid as (id integer);

-- spGetServer: one server (id or name) or all, rows startRow..endRow, ordered by orderBy (a column name) and
-- sortDir; TOTALRECORDS before paging. The details columns are filled when detailed.
create function p_server.spgetserver(id integer default null, name varchar default null, startrow integer default null,
    endrow integer default null, detailed boolean default false, orderby varchar default null, sortdir varchar default null)
returns table (srv_id integer, srv_name varchar, srv_logpath varchar, srv_temppath varchar, srv_completelog boolean,
    srv_description varchar, srv_insertdate timestamp, srv_updatedate timestamp, user_login varchar, totalrecords bigint)
language plpgsql stable as $$
begin
    return query
    select l.srv_id, l.srv_name, l.srv_logpath, l.srv_temppath, l.srv_completelog, l.srv_description,
           l.srv_insertdate, l.srv_updatedate, l.user_login, l.totalrecords
      from (select s.srv_id, s.srv_name, s.srv_logpath, s.srv_temppath, s.srv_completelog,
                   case when detailed then s.srv_description end as srv_description,
                   case when detailed then s.srv_insertdate end as srv_insertdate,
                   case when detailed then s.srv_updatedate end as srv_updatedate,
                   case when detailed then s.user_login end as user_login,
                   count(*) over () as totalrecords,
                   row_number() over (order by
                       case when upper(sortdir) = 'DESC' then
                           case lower(orderby) when 'srv_id' then lpad(s.srv_id::text, 10, '0') else s.srv_name end end desc,
                       case when coalesce(upper(sortdir), 'ASC') <> 'DESC' then
                           case lower(orderby) when 'srv_id' then lpad(s.srv_id::text, 10, '0') else s.srv_name end end) as rn
              from server s
             where (spgetserver.id is null or s.srv_id = spgetserver.id)
               and (name is null or upper(s.srv_name) = upper(name))) l
     where (startrow is null or l.rn >= startrow) and (endrow is null or l.rn <= endrow)
     order by l.rn;
end $$;

create function p_server.spgetserverbyname(name varchar default null)
returns table (srv_id integer, srv_name varchar, srv_logpath varchar, srv_temppath varchar, srv_completelog boolean,
    srv_description varchar, srv_insertdate timestamp, srv_updatedate timestamp, user_login varchar)
language plpgsql stable as $$
begin
    return query
    select s.srv_id, s.srv_name, s.srv_logpath, s.srv_temppath, s.srv_completelog, s.srv_description,
           s.srv_insertdate, s.srv_updatedate, s.user_login
      from server s where upper(s.srv_name) = upper(name);
end $$;

-- spSaveServer: inserts (id null) or updates a server; gives its id.
create function p_server.spsaveserver(id integer default null, name varchar default null, description varchar default null,
    logpath varchar default null, temppath varchar default null, completelog boolean default false, userlogin varchar default null)
returns setof p_server.tid
language plpgsql as $$
begin
    if id is null then
        return query
        insert into server (srv_name, srv_description, srv_logpath, srv_temppath, srv_completelog, user_login)
        values (name, description, logpath, temppath, completelog, userlogin)
        returning srv_id;
    else
        return query
        update server s
           set srv_name = name, srv_description = description, srv_logpath = logpath, srv_temppath = temppath,
               srv_completelog = completelog, user_login = userlogin, srv_updatedate = now()
         where s.srv_id = spsaveserver.id
        returning s.srv_id;
    end if;
end $$;

-- spDelServer: removes a server and its Windows-service assignments.
create function p_server.spdelserver(id integer default null)
returns void language plpgsql as $$
begin
    delete from server s where s.srv_id = spdelserver.id;
end $$;
