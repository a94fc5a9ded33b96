-- Package p_AuthenticationDomain (014 AuthenticationDomainDataAccess), schema p_authenticationdomain.
create schema if not exists p_authenticationdomain;

create type p_authenticationdomain.tid as (id integer);

-- The domain's columns; the name is the second (UserBiz.Save reads ItemArray[1]).
create function p_authenticationdomain.spgetauthdomainbyid(id integer default null)
returns table (attdmn_id integer, attdmn_name varchar, attdmn_alias varchar, comp_id integer, attdmn_disabled boolean,
    attdmn_insertdate timestamp)
language plpgsql stable as $$
begin
    return query select d.attdmn_id, d.attdmn_name, d.attdmn_alias, d.comp_id, d.attdmn_disabled, d.attdmn_insertdate
      from authentication_domain d where d.attdmn_id = spgetauthdomainbyid.id;
end $$;

-- spGetAuthDomains: by name (exact, ignoring case) or findBy (part of name or alias), company, enabled (showActive), paged.
create function p_authenticationdomain.spgetauthdomains(name varchar default null, findby varchar default null,
    compid integer default null, showactive boolean default null, startrow integer default null, endrow integer default null,
    orderby varchar default null, sortdir varchar default null)
returns table (attdmn_id integer, attdmn_name varchar, attdmn_alias varchar, comp_id integer, attdmn_disabled boolean,
    attdmn_insertdate timestamp, totalrecords bigint)
language plpgsql stable as $$
begin
    return query
    select d.attdmn_id, d.attdmn_name, d.attdmn_alias, d.comp_id, d.attdmn_disabled, d.attdmn_insertdate, count(*) over ()
      from authentication_domain d
     where (name is null or upper(d.attdmn_name) = upper(name))
       and (findby is null or d.attdmn_name ilike '%' || findby || '%' or d.attdmn_alias ilike '%' || findby || '%')
       and (compid is null or d.comp_id = compid)
       and (showactive is null or not showactive or not d.attdmn_disabled)
     order by case when upper(sortdir) = 'DESC' then to_jsonb(d) ->> lower(coalesce(orderby, 'attdmn_name')) end desc,
              to_jsonb(d) ->> lower(coalesce(orderby, 'attdmn_name'))
    offset coalesce(startrow, 1) - 1 limit coalesce(endrow - coalesce(startrow, 1) + 1, null);
end $$;

create function p_authenticationdomain.spcheckauthdomainexists(domainname varchar default null)
returns table (attdmn_id integer)
language plpgsql stable as $$
begin
    return query select d.attdmn_id from authentication_domain d where upper(d.attdmn_name) = upper(domainname);
end $$;

create function p_authenticationdomain.spsaveauthdomain(id integer default null, name varchar default null, alias varchar default null,
    compid integer default null)
returns p_authenticationdomain.tid
language plpgsql as $$
declare
    newid integer := spsaveauthdomain.id;
begin
    if newid is null then
        insert into authentication_domain (attdmn_name, attdmn_alias, comp_id) values (name, alias, compid) returning attdmn_id into newid;
    else
        update authentication_domain set attdmn_name = name, attdmn_alias = alias, comp_id = compid where attdmn_id = newid;
    end if;
    return row(newid);
end $$;

create function p_authenticationdomain.spactivedeactiveauthdomain(id integer default null, disable boolean default null)
returns void
language plpgsql as $$
begin
    update authentication_domain set attdmn_disabled = disable where attdmn_id = spactivedeactiveauthdomain.id;
end $$;

create function p_authenticationdomain.spdeleteauthdomain(id integer default null)
returns void
language plpgsql as $$
begin
    delete from authentication_domain where attdmn_id = spdeleteauthdomain.id;
end $$;
