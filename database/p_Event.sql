-- Package p_Event: the events a process runs on (013 EventDataAccess), schema p_event.
-- plpgsql, so the tables (tables_process.sql, loaded later) are read at call time.
create schema p_event;

-- spGetEventDetails: one event (eventId or name) or all; onlyPoolSuported keeps those a service pool runs.
create function p_event.spgeteventdetails(eventid integer default null, name varchar default null, onlypoolsuported boolean default null)
returns table (event_id integer, event_name varchar, event_alias varchar, event_description varchar,
    event_insertdate timestamp, event_updatedate timestamp, user_login varchar)
language plpgsql stable as $$
begin
    return query
    select e.event_id, e.event_name, e.event_alias, e.event_description, e.event_insertdate, e.event_updatedate, e.user_login
      from event e
     where (eventid is null or e.event_id = eventid)
       and (name is null or upper(e.event_name) = upper(name))
       and (not coalesce(onlypoolsuported, false) or e.event_poolsupported)
     order by e.event_id;
end $$;

-- spGetEvent: as spGetEventDetails, the id, name and alias only.
create function p_event.spgetevent(eventid integer default null, name varchar default null, onlypoolsuported boolean default null)
returns table (event_id integer, event_name varchar, event_alias varchar)
language plpgsql stable as $$
begin
    return query select d.event_id, d.event_name, d.event_alias from p_event.spgeteventdetails(eventid, name, onlypoolsuported) d;
end $$;

-- spGetEventPaged: the events, rows startRow..endRow; TOTALRECORDS before paging.
create function p_event.spgeteventpaged(startrow integer default null, endrow integer default null)
returns table (event_id integer, event_name varchar, event_alias varchar, totalrecords bigint)
language plpgsql stable as $$
begin
    return query
    select l.event_id, l.event_name, l.event_alias, l.totalrecords
      from (select e.event_id, e.event_name, e.event_alias, count(*) over () as totalrecords,
                   row_number() over (order by e.event_id) as rn
              from event e) l
     where (startrow is null or l.rn >= startrow) and (endrow is null or l.rn <= endrow)
     order by l.rn;
end $$;
