-- Package p_PickListQueryField: the fields of the advanced queries (012 PickListQueryFieldDataAccess),
-- schema p_picklistqueryfield.
create schema p_picklistqueryfield;

-- spGetPickListQueryField: the fields of a query (pickListQueryId) or the fields of that name.
create function p_picklistqueryfield.spgetpicklistqueryfield(picklistqueryfieldname varchar default null,
    picklistqueryid integer default null)
returns table (advquery_id integer, aqf_field varchar, aqf_operator varchar, aqf_criteriatype integer,
    aqf_criteria varchar, aqf_sorttype integer, aqf_union integer, aqf_mask varchar, aqf_requerid boolean,
    aqf_visible boolean, aqf_order integer)
language plpgsql stable as $$
begin
    return query
    select f.advquery_id, f.aqf_field, f.aqf_operator, f.aqf_criteriatype, f.aqf_criteria, f.aqf_sorttype,
           f.aqf_union, f.aqf_mask, f.aqf_requerid, f.aqf_visible, f.aqf_order
      from picklistadvancedqueryfield f
     where (picklistqueryfieldname is null or f.aqf_field = picklistqueryfieldname)
       and (picklistqueryid is null or f.advquery_id = picklistqueryid)
     order by f.advquery_id, f.aqf_order, f.aqf_field;
end $$;

-- spSavePickListAdvancedQueryFields (the caller's name cut to 30 characters, as OracleBuilder sends it):
-- inserts or updates the field of that name in the query. "order" arrives as pOrder.
create function p_picklistqueryfield.spsavepicklistadvancedqueryfie(advancedqueryid integer, name varchar,
    "operator" varchar default null, criteriatype integer default null, criteria varchar default null,
    sorttype integer default 9, "union" integer default null, mask varchar default null,
    required boolean default false, visible boolean default true, porder integer default null)
returns integer
language plpgsql as $$
begin
    insert into picklistadvancedqueryfield (advquery_id, aqf_field, aqf_operator, aqf_criteriatype, aqf_criteria,
        aqf_sorttype, aqf_union, aqf_mask, aqf_requerid, aqf_visible, aqf_order)
    values (advancedqueryid, name, $3, criteriatype, criteria, sorttype, $7, mask,
        coalesce(required, false), coalesce(visible, true), porder)
    on conflict (advquery_id, aqf_field) do update
       set aqf_operator = excluded.aqf_operator, aqf_criteriatype = excluded.aqf_criteriatype,
           aqf_criteria = excluded.aqf_criteria, aqf_sorttype = excluded.aqf_sorttype,
           aqf_union = excluded.aqf_union, aqf_mask = excluded.aqf_mask, aqf_requerid = excluded.aqf_requerid,
           aqf_visible = excluded.aqf_visible, aqf_order = excluded.aqf_order;
    return advancedqueryid;
end $$;
