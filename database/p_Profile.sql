-- Package p_Profile (014 ProfileDataAccess): the process profiles of a company, schema p_profile.
create schema if not exists p_profile;

create type p_profile.tid as (id integer);
create type p_profile.tprofile as (prf_id integer, prf_name varchar, prf_description varchar, comp_id integer, comp_alias varchar,
    prf_insertdate timestamp, prf_updatedate timestamp, user_login varchar, prf_disabled boolean, totalrecords bigint);

-- The profiles that match (names match a part, ignoring case), ordered by orderBy and sortDir, rows startRow..endRow;
-- of a user (userId), those of the companies where the user holds the permission (any when null) (user_granted).
create function p_profile.fprofiles(id integer, name varchar, companyalias varchar, disabled boolean, companyid integer,
    processid integer, orderby varchar, sortdir varchar, startrow integer, endrow integer, userid integer default null,
    permissionname varchar default null)
returns setof p_profile.tprofile
language plpgsql stable as $$
begin
    return query
    select (jsonb_populate_record(null::p_profile.tprofile, l.r || jsonb_build_object('totalrecords', l.total))).*
      from (select to_jsonb(p) || jsonb_build_object('comp_alias', c.comp_alias) as r, count(*) over () as total,
                   row_number() over (order by
                       case when upper(sortdir) = 'DESC' then to_jsonb(p) ->> lower(coalesce(orderby, 'prf_name')) end desc,
                       to_jsonb(p) ->> lower(coalesce(orderby, 'prf_name')), p.prf_id) as rn
              from profile p left join company c on c.comp_id = p.comp_id
             where (id is null or p.prf_id = id) and (name is null or p.prf_name ilike '%' || name || '%')
               and (companyalias is null or upper(c.comp_alias) = upper(companyalias))
               and (disabled is null or p.prf_disabled = disabled) and (companyid is null or p.comp_id = companyid)
               and (processid is null or exists (select 1 from process_profile pp where pp.prf_id = p.prf_id and pp.proc_id = processid))
               and user_granted(userid, 'p', permissionname, p.comp_id, null, null)) l
     where l.rn >= coalesce(startrow, 1) and l.rn <= coalesce(endrow, l.rn)
     order by l.rn;
end $$;

-- spGetProfile / spGetProfileByPermission / spGetProfileByProcess: of the user (currentUserId) that holds the
-- permission (permissionName; any when null).
create function p_profile.spgetprofile(id integer default null, name varchar default null, companyalias varchar default null,
    disabled boolean default null, companyid integer default null, currentuserid integer default null,
    startrow integer default null, endrow integer default null)
returns setof p_profile.tprofile
language plpgsql stable as $$
begin
    return query select * from p_profile.fprofiles(id, name, companyalias, disabled, companyid, null, null, null, startrow, endrow, currentuserid);
end $$;

create function p_profile.spgetprofilebypermission(name varchar default null, companyalias varchar default null,
    currentuserid integer default null, permissionname varchar default null, companyid integer default null,
    startrow integer default null, endrow integer default null, orderby varchar default null, sortdir varchar default null)
returns setof p_profile.tprofile
language plpgsql stable as $$
begin
    return query select * from p_profile.fprofiles(null, name, companyalias, null, companyid, null, orderby, sortdir, startrow, endrow,
        currentuserid, permissionname);
end $$;

create function p_profile.spgetprofilebyprocess(processid integer default null, currentuserid integer default null,
    permissionname varchar default null, companyid integer default null)
returns setof p_profile.tprofile
language plpgsql stable as $$
begin
    return query select * from p_profile.fprofiles(null, null, null, null, companyid, processid, null, null, null, null,
        currentuserid, permissionname);
end $$;

create function p_profile.spsaveprofile(id integer default null, name varchar default null, description varchar default null,
    companyid integer default null, userlogin varchar default null)
returns p_profile.tid
language plpgsql as $$
declare
    newid integer := spsaveprofile.id;
begin
    if newid is null then
        insert into profile (prf_name, prf_description, comp_id, user_login) values (name, description, companyid, userlogin)
        returning prf_id into newid;
    else
        update profile set prf_name = name, prf_description = description, comp_id = companyid, user_login = userlogin,
               prf_updatedate = now()
         where prf_id = newid;
    end if;
    return row(newid);
end $$;

create function p_profile.spdisableprofile(id integer default null, disabled boolean default null, userlogin varchar default null)
returns void
language plpgsql as $$
begin
    update profile set prf_disabled = disabled, user_login = userlogin, prf_updatedate = now() where prf_id = spdisableprofile.id;
end $$;

create function p_profile.spdeleteprofile(id integer default null)
returns void
language plpgsql as $$
begin
    delete from user_profile where prf_id = spdeleteprofile.id;
    delete from process_profile where prf_id = spdeleteprofile.id;
    delete from profile where prf_id = spdeleteprofile.id;
end $$;
