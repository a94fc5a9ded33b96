-- Package p_IndexSource: where documents come from (010 IndexSourceDataAccess), schema p_indexsource.
create schema if not exists p_indexsource;

-- spGetIndexSource / spGetIndexSourceDetails: the sources by id, name, default flag and event (id or name), with the
-- event's name and TOTALRECORDS, rows startRow..endRow.
create function p_indexsource.spgetindexsourcedetails(indexsourceid integer default null, indexsourcename varchar default null,
    indexsourcedefault boolean default null, eventid integer default null, eventname varchar default null,
    startrow integer default null, endrow integer default null)
returns table (idxsrc_id integer, idxsrc_name varchar, idxsrc_alias varchar, idxsrc_details varchar, idxsrc_insertdate timestamp,
    idxsrc_updatedate timestamp, event_id integer, event_name varchar, totalrecords bigint)
language plpgsql stable as $$
begin
    return query
    select q.idxsrc_id, q.idxsrc_name, q.idxsrc_alias, q.idxsrc_details, q.idxsrc_insertdate, q.idxsrc_updatedate, q.event_id,
           q.event_name, q.total
      from (select s.*, e.event_name, count(*) over () as total, row_number() over (order by s.idxsrc_id) as rn
              from indexsource s left join event e on e.event_id = s.event_id
             where (indexsourceid is null or s.idxsrc_id = indexsourceid) and (indexsourcename is null or upper(s.idxsrc_name) = upper(indexsourcename))
               and (indexsourcedefault is null or s.idxsrc_default = indexsourcedefault) and (eventid is null or s.event_id = eventid)
               and (eventname is null or upper(e.event_name) = upper(eventname))) q
     where (startrow is null or q.rn >= startrow) and (endrow is null or q.rn <= endrow) order by q.rn;
end $$;
create function p_indexsource.spgetindexsource(indexsourceid integer default null, indexsourcename varchar default null,
    indexsourcedefault boolean default null, eventid integer default null, eventname varchar default null,
    startrow integer default null, endrow integer default null)
returns table (idxsrc_id integer, idxsrc_name varchar, idxsrc_alias varchar, totalrecords bigint)
language sql stable as $$
    select d.idxsrc_id, d.idxsrc_name, d.idxsrc_alias, d.totalrecords
      from p_indexsource.spgetindexsourcedetails(indexsourceid, indexsourcename, indexsourcedefault, eventid, eventname, startrow, endrow) d;
$$;

-- spSaveIndexSource: a source (by name) added or its alias, details and event changed.
create function p_indexsource.spsaveindexsource(name varchar default null, alias varchar default null, details varchar default null,
    eventid integer default null)
returns void language plpgsql as $$
begin
    update indexsource s set idxsrc_alias = coalesce(alias, s.idxsrc_alias), idxsrc_details = details, event_id = eventid,
           idxsrc_updatedate = now() where upper(s.idxsrc_name) = upper(name);
    if not found then
        insert into indexsource (idxsrc_name, idxsrc_alias, idxsrc_details, event_id) values (name, coalesce(alias, name), details, eventid);
    end if;
end $$;
