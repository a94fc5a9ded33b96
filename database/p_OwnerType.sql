-- Package p_OwnerType: the owner types (007 OwnerTypeDataAccess), schema p_ownertype; seeded in tables_application.sql.
create schema p_ownertype;

-- spGetOwnerType: the owner types, by id, name or alias (null matches any).
create function p_ownertype.spgetownertype(id integer default null, name varchar default null, alias varchar default null)
returns table (ownrtype_id integer, ownrtype_name varchar, ownrtype_alias varchar)
language plpgsql stable as $$
begin
    return query
    select t.ownrtype_id, t.ownrtype_name, t.ownrtype_alias from ownertype t
     where (spgetownertype.id is null or t.ownrtype_id = spgetownertype.id)
       and (spgetownertype.name is null or upper(t.ownrtype_name) = upper(spgetownertype.name))
       and (spgetownertype.alias is null or upper(t.ownrtype_alias) = upper(spgetownertype.alias))
     order by t.ownrtype_id;
end $$;
