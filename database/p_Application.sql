-- Package p_Application: its procedures as functions of the schema p_application.
create schema p_application;

-- spGetCountries (007 CountryDataAccess.Get): the rows of cCursor.
create function p_application.spgetcountries()
returns table (cnt_id integer, cnt_name varchar)
language sql stable as $$
    select c.cnt_id, c.cnt_name from country c order by c.cnt_name;
$$;

-- 014 User
-- spGetApplicationPool (014 UserDataAccess): the code and alias of a user's application pool.
create function p_application.spgetapplicationpool(applicationid integer default null, userid integer default null)
returns table (app_id integer, app_code varchar, app_alias varchar)
language plpgsql stable as $$
begin
    return query select a.app_id, a.app_code, a.app_alias from application a where a.app_id = applicationid;
end $$;

-- spGetUserByDomain: the users of an authentication domain (the UserEntity columns).
create function p_application.spgetuserbydomain(domainid integer default null, loggeduserid integer default null,
    permissionid integer default null)
returns table (user_id integer, user_name varchar, user_login varchar, attdmn_name varchar, user_mail varchar,
    comp_alias varchar, user_password varchar, user_password_hash varchar, authentication_type integer,
    user_active boolean, apppool_id integer)
language plpgsql stable as $$
begin
    return query
    select v.user_id, v.user_name::varchar, v.user_login::varchar, v.attdmn_name::varchar, v.user_mail::varchar, v.comp_alias::varchar,
           v.user_password::varchar, v.user_password_hash::varchar, v.authentication_type, v.user_active, v.apppool_id
      from vuser v where v.attdmn_id = domainid order by v.user_name;
end $$;

-- spGetCountUserRelationDomain: how many users the domain holds (column COUNT).
create function p_application.spgetcountuserrelationdomain(domainid integer default null)
returns table (count bigint)
language plpgsql stable as $$
begin
    return query select count(*) from users u where u.attdmn_id = domainid;
end $$;
