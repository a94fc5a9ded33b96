-- Package p_Company: companies, their start pages and log, and switching owners on/off
-- (007 CompanyDataAccess, CompanyLogDataAccess, OwnerDataAccess.Disabled), schema p_company.
-- plpgsql, so the tables (tables.sql, tables_application.sql) are read at call time.
create schema p_company;

create type p_company.tid as (id integer);
create type p_company.tcompany as (
    comp_id integer, comp_name varchar, comp_alias varchar, comp_registration varchar, comp_disabled boolean,
    comp_insertdate timestamp, comp_updatedate timestamp, fil_id integer, comp_passwordminlength integer,
    comp_passworddaystoexpire integer, comp_passwordmaxretries integer, comp_lastpasswordstocheck integer,
    comp_obligateuppercase boolean, comp_obligatelowercase boolean, comp_obligatenumbers boolean,
    comp_obligatespecial boolean, comp_passwordexpirewarningtime integer, totalrecords bigint);

-- spGetCompany: the companies filtered by the entity's [AllowFilter] names (id, name, alias, registration; names
-- match with LIKE), active only (showActive true), disabled only (false) or all, ordered by orderBy (a column name)
-- and sortDir, rows startRow..endRow; TOTALRECORDS before paging; of a user (currentUserId), those where the user
-- holds the permission (permissionId; any when null) globally or at the company (user_granted, tables_user.sql).
create function p_company.spgetcompany(
    companyid varchar default null, companyname varchar default null, companyalias varchar default null,
    companyregistration varchar default null, startrow integer default null, endrow integer default null,
    detailed integer default null, showactive boolean default null, currentuserid integer default null,
    permissionid integer default null, orderby varchar default null, sortdir varchar default null)
returns setof p_company.tcompany
language plpgsql stable as $$
begin
    return query
    select l.comp_id, l.comp_name, l.comp_alias, l.comp_registration, l.comp_disabled, l.comp_insertdate,
           l.comp_updatedate, l.fil_id, l.comp_passwordminlength, l.comp_passworddaystoexpire, l.comp_passwordmaxretries,
           l.comp_lastpasswordstocheck, l.comp_obligateuppercase, l.comp_obligatelowercase, l.comp_obligatenumbers,
           l.comp_obligatespecial, l.comp_passwordexpirewarningtime, l.totalrecords
      from (select c.*, count(*) over () as totalrecords,
                   row_number() over (order by
                       case when upper(sortdir) = 'DESC' then
                           case lower(orderby) when 'comp_alias' then c.comp_alias
                               when 'comp_registration' then c.comp_registration else c.comp_name end end desc,
                       case when coalesce(upper(sortdir), 'ASC') <> 'DESC' then
                           case lower(orderby) when 'comp_alias' then c.comp_alias
                               when 'comp_registration' then c.comp_registration else c.comp_name end end,
                       c.comp_id) as rn
              from company c
             where (companyid is null or c.comp_id = companyid::integer)
               and (companyname is null or upper(c.comp_name) like upper(companyname))
               and (companyalias is null or upper(c.comp_alias) like upper(companyalias))
               and (companyregistration is null or c.comp_registration = companyregistration)
               and (showactive is null or c.comp_disabled = not showactive)
               and user_granted(currentuserid, 'p', permissionid::varchar, c.comp_id, null, null)) l
     where (startrow is null or l.rn >= startrow)
       and (endrow is null or l.rn <= endrow)
     order by l.rn;
end $$;

-- spGetCompanyRelationCount: what hangs on a company (owners, applications, document groups and types, queues,
-- situations, pendency reasons, picklists), one column each.
create function p_company.spgetcompanyrelationcount(companyid integer default null)
returns table (owners bigint, applications bigint, documentgroups bigint, documenttypes bigint, queues bigint,
    situations bigint, pendencies bigint, picklists bigint)
language plpgsql stable as $$
begin
    return query
    select (select count(*) from owner o where o.comp_id = companyid),
           (select count(*) from application a join owner o on o.ownr_id = a.ownr_id where o.comp_id = companyid),
           (select count(*) from documentgroup g where g.comp_id = companyid),
           (select count(*) from documenttype t where t.comp_id = companyid),
           (select count(*) from idxqueue q where q.comp_id = companyid),
           (select count(*) from idxsituationdoc s where s.comp_id = companyid),
           (select count(*) from pendreason p where p.comp_id = companyid),
           (select count(*) from picklist k where k.comp_id = companyid);
end $$;

-- spSaveCompany: inserts (id null) or updates a company and its password policy; its id comes back as "id".
create function p_company.spsavecompany(
    id integer default null, name varchar default null, alias varchar default null, registration varchar default null,
    passwordminlength integer default 0, passworddaysexpire integer default 0, passwordmaxretries integer default 0,
    lastpasswordstocheck integer default 0, fileid integer default null, obligateuppercase boolean default false,
    obligatelowercase boolean default false, obligatenumber boolean default false, obligatespecial boolean default false,
    passwordexpirewarningtime integer default 0)
returns setof p_company.tid
language plpgsql as $$
begin
    if id is null then
        return query
        insert into company (comp_name, comp_alias, comp_registration, comp_passwordminlength, comp_passworddaystoexpire,
                             comp_passwordmaxretries, comp_lastpasswordstocheck, fil_id, comp_obligateuppercase,
                             comp_obligatelowercase, comp_obligatenumbers, comp_obligatespecial,
                             comp_passwordexpirewarningtime)
        values (name, alias, registration, passwordminlength, passworddaysexpire, passwordmaxretries, lastpasswordstocheck,
                fileid, obligateuppercase, obligatelowercase, obligatenumber, obligatespecial, passwordexpirewarningtime)
        returning comp_id;
    else
        return query
        update company c
           set comp_name = name, comp_alias = alias, comp_registration = registration,
               comp_passwordminlength = passwordminlength, comp_passworddaystoexpire = passworddaysexpire,
               comp_passwordmaxretries = passwordmaxretries, comp_lastpasswordstocheck = lastpasswordstocheck,
               fil_id = fileid, comp_obligateuppercase = obligateuppercase, comp_obligatelowercase = obligatelowercase,
               comp_obligatenumbers = obligatenumber, comp_obligatespecial = obligatespecial,
               comp_passwordexpirewarningtime = passwordexpirewarningtime, comp_updatedate = now()
         where c.comp_id = spsavecompany.id
        returning c.comp_id;
    end if;
end $$;

-- spDisabledCompany: switches a company off (disabled true) or on.
create function p_company.spdisabledcompany(id integer default null, disabled boolean default null)
returns void language plpgsql as $$
begin
    update company c set comp_disabled = disabled, comp_updatedate = now() where c.comp_id = spdisabledcompany.id;
end $$;

-- spDisabledOwner: switches an owner off (disabled true) or on.
create function p_company.spdisabledowner(id integer default null, disabled boolean default null)
returns void language plpgsql as $$
begin
    update owner o set ownr_disabled = disabled, ownr_updatedate = now() where o.ownr_id = spdisabledowner.id;
end $$;

-- spDelCompany: deletes a company with its start pages.
create function p_company.spdelcompany(id integer default null)
returns void language plpgsql as $$
begin
    delete from homepage h where h.comp_id = spdelcompany.id;
    delete from company c where c.comp_id = spdelcompany.id;
end $$;

create type p_company.thomepage as (hmp_id integer, hmp_name varchar, hmp_mdl_id integer, hmp_virtual_path varchar,
    comp_id integer, app_id integer);

-- spGetHomePage: one start page.
create function p_company.spgethomepage(id integer default null)
returns setof p_company.thomepage
language plpgsql stable as $$
begin
    return query select h.hmp_id, h.hmp_name, h.hmp_mdl_id, h.hmp_virtual_path, h.comp_id, h.app_id
                   from homepage h where h.hmp_id = spgethomepage.id;
end $$;

-- spGetHomePageByCompany: the start pages of a company.
create function p_company.spgethomepagebycompany(compid integer default null)
returns setof p_company.thomepage
language plpgsql stable as $$
begin
    return query select h.hmp_id, h.hmp_name, h.hmp_mdl_id, h.hmp_virtual_path, h.comp_id, h.app_id
                   from homepage h where h.comp_id = compid order by h.hmp_mdl_id, h.hmp_id;
end $$;

-- spSaveHomePage: inserts (id null) or updates a start page; its id comes back as "id".
create function p_company.spsavehomepage(
    id integer default null, name varchar default null, moduleid integer default null, virtualpath varchar default null,
    compid integer default null, appid integer default null)
returns setof p_company.tid
language plpgsql as $$
begin
    if id is null then
        return query
        insert into homepage (hmp_name, hmp_mdl_id, hmp_virtual_path, comp_id, app_id)
        values (name, moduleid, virtualpath, compid, appid) returning hmp_id;
    else
        return query
        update homepage h set hmp_name = name, hmp_mdl_id = moduleid, hmp_virtual_path = virtualpath, comp_id = compid,
                              app_id = appid
         where h.hmp_id = spsavehomepage.id returning h.hmp_id;
    end if;
end $$;

-- spDelHomePage: deletes a start page.
create function p_company.spdelhomepage(id integer default null)
returns void language plpgsql as $$
begin
    delete from homepage h where h.hmp_id = spdelhomepage.id;
end $$;

-- spSaveCompanyLog: one line of a company's log (compLgtId = the CompanyLogType); the new log id is the first column.
create function p_company.spsavecompanylog(
    complgtid integer default null, compid integer default null, userid integer default null, isssl boolean default null,
    machineclient varchar default null, ipclient varchar default null, servername varchar default null,
    ipserver varchar default null, xml text default null, url varchar default null)
returns table (complog_id bigint)
language plpgsql as $$
begin
    return query
    insert into company_log as l (complgt_id, comp_id, user_id, complog_isssl, complog_machineclient, complog_ipclient,
                                  complog_servername, complog_ipserver, complog_xml, complog_url)
    values (complgtid, compid, userid, isssl, machineclient, ipclient, servername, ipserver, xml, url)
    returning l.complog_id;
end $$;
