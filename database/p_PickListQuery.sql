-- Package p_PickListQuery: the advanced queries of a picklist (012 PickListQueryDataAccess), schema p_picklistquery.
create schema p_picklistquery;

create type p_picklistquery.tid as (id integer);

-- spGetPickListQuery: one query (pickListQueryId) or those of a picklist (pickListId).
create function p_picklistquery.spgetpicklistquery(picklistqueryid integer default null, picklistid integer default null)
returns table (advquery_id integer, pick_id integer, advquery_name varchar, advquery_alias varchar)
language plpgsql stable as $$
begin
    return query
    select q.advquery_id, q.pick_id, q.advquery_name, q.advquery_alias
      from picklistadvancedquery q
     where (picklistqueryid is null or q.advquery_id = picklistqueryid)
       and (picklistid is null or q.pick_id = picklistid)
     order by q.advquery_id;
end $$;

-- spGetPickListQueryDetails: as spGetPickListQuery, with details and dates.
create function p_picklistquery.spgetpicklistquerydetails(picklistqueryid integer default null, picklistid integer default null)
returns table (advquery_id integer, pick_id integer, advquery_name varchar, advquery_alias varchar,
    advquery_details varchar, advquery_insertdate timestamp, advquery_updatedate timestamp)
language plpgsql stable as $$
begin
    return query
    select q.advquery_id, q.pick_id, q.advquery_name, q.advquery_alias, q.advquery_details,
           q.advquery_insertdate, q.advquery_updatedate
      from picklistadvancedquery q
     where (picklistqueryid is null or q.advquery_id = picklistqueryid)
       and (picklistid is null or q.pick_id = picklistid)
     order by q.advquery_id;
end $$;

-- spSavePickListAdvancedQuery: inserts (id null or 0) or updates a query; gives its key in id.
create function p_picklistquery.spsavepicklistadvancedquery(id integer, pickid integer, name varchar, alias varchar,
    details varchar default null)
returns setof p_picklistquery.tid
language plpgsql as $$
declare
    newid integer := spsavepicklistadvancedquery.id;
begin
    if newid is null or newid = 0 then
        insert into picklistadvancedquery (pick_id, advquery_name, advquery_alias, advquery_details)
        values (pickid, name, alias, details)
        returning picklistadvancedquery.advquery_id into newid;
    else
        update picklistadvancedquery q
           set pick_id = pickid, advquery_name = name, advquery_alias = alias, advquery_details = details,
               advquery_updatedate = now()
         where q.advquery_id = newid;
    end if;
    return query select newid;
end $$;

-- spDeletePickListAdvancedQuery: removes a query and its fields.
create function p_picklistquery.spdeletepicklistadvancedquery(advancedqueryid integer)
returns integer
language plpgsql as $$
begin
    delete from picklistadvancedqueryfield where advquery_id = advancedqueryid;
    delete from picklistadvancedquery where advquery_id = advancedqueryid;
    return advancedqueryid;
end $$;
