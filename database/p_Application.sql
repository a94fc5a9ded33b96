-- Package p_Application: its procedures as functions of the schema p_application.
create schema p_application;

-- spGetCountries (007 CountryDataAccess.Get): the rows of cCursor.
create function p_application.spgetcountries()
returns table (cnt_id integer, cnt_name varchar)
language sql stable as $$
    select c.cnt_id, c.cnt_name from country c order by c.cnt_name;
$$;

-- 007 Application (ApplicationDataAccess): the applications, their structure and document types.
-- The user/permission parameters (userId, permissionName, integration, web) keep the applications on which the user
-- holds the permission (any one when none is named) through an access group of that kind (user_granted, tables_user.sql).
create type p_application.tapp as (
    app_id integer, app_code varchar, app_name varchar, app_alias varchar, ownr_id integer, ownr_name varchar,
    ownr_alias varchar, comp_id integer, comp_name varchar, comp_alias varchar, app_active boolean,
    app_description varchar, app_versioncontrol boolean, apptype_id integer, app_fulltext boolean, app_uid uuid,
    app_insertdate timestamp, app_updatedate timestamp);
create type p_application.tapppaged as (
    app_id integer, app_code varchar, app_name varchar, app_alias varchar, ownr_id integer, ownr_name varchar,
    ownr_alias varchar, comp_id integer, comp_name varchar, comp_alias varchar, app_active boolean,
    app_description varchar, app_versioncontrol boolean, apptype_id integer, app_fulltext boolean, app_uid uuid,
    app_insertdate timestamp, app_updatedate timestamp, totalrecords bigint);
create type p_application.tid as (id integer);

-- spGetApplicationDetails: one application by id, code or uid (of the user's).
create function p_application.spgetapplicationdetails(
    applicationid integer default null, applicationcode varchar default null, applicationuid varchar default null,
    userid integer default null, permissionname varchar default null, integration boolean default null,
    web boolean default null)
returns setof p_application.tapp
language plpgsql stable as $$
begin
    return query
    select v.* from vapplication v
     where (applicationid is null or v.app_id = applicationid)
       and (applicationcode is null or upper(v.app_code) = upper(applicationcode))
       and (applicationuid is null or v.app_uid::text = lower(applicationuid))
       and user_granted(userid, 'p', permissionname, null, null, v.app_id, integration, web)
     order by v.app_code;
end $$;

-- spGetApplication: as spGetApplicationDetails (ApplicationBiz binds the columns it needs).
create function p_application.spgetapplication(
    applicationid integer default null, applicationcode varchar default null, applicationuid varchar default null,
    userid integer default null, permissionname varchar default null, integration boolean default null,
    web boolean default null)
returns setof p_application.tapp
language plpgsql stable as $$
begin
    return query select * from p_application.spgetapplicationdetails(applicationid, applicationcode, applicationuid, userid,
        permissionname, integration, web);
end $$;

-- spGetApplicationFullText: the applications (by id or code) whose full-text search is on (or off).
create function p_application.spgetapplicationfulltext(
    applicationid integer default null, applicationcode varchar default null, userid integer default null,
    permissionname varchar default null, enabledfulltext boolean default null)
returns setof p_application.tapp
language plpgsql stable as $$
begin
    return query
    select d.* from p_application.spgetapplicationdetails(applicationid, applicationcode, null, userid, permissionname) d
     where enabledfulltext is null or d.app_fulltext = enabledfulltext;
end $$;

-- spGetApplicationsPaged: the applications filtered by application, company and owner alias (parts of them),
-- active or not, ordered by orderBy (a column name) and sortDir, rows startRow..endRow; TOTALRECORDS before paging.
create function p_application.spgetapplicationspaged(
    appalias varchar default null, compalias varchar default null, owneralias varchar default null,
    userid integer default null, startrow integer default null, endrow integer default null,
    orderby varchar default null, sortdir varchar default null, active boolean default null)
returns setof p_application.tapppaged
language plpgsql stable as $$
begin
    return query
    select l.app_id, l.app_code, l.app_name, l.app_alias, l.ownr_id, l.ownr_name, l.ownr_alias, l.comp_id, l.comp_name,
           l.comp_alias, l.app_active, l.app_description, l.app_versioncontrol, l.apptype_id, l.app_fulltext, l.app_uid,
           l.app_insertdate, l.app_updatedate, l.totalrecords
      from (select v.*, count(*) over () as totalrecords,
                   row_number() over (order by
                       case when upper(sortdir) = 'DESC' then
                           case lower(orderby) when 'app_code' then v.app_code when 'app_name' then v.app_name
                               when 'comp_alias' then v.comp_alias when 'ownr_alias' then v.ownr_alias
                               else v.app_alias end end desc,
                       case when coalesce(upper(sortdir), 'ASC') <> 'DESC' then
                           case lower(orderby) when 'app_code' then v.app_code when 'app_name' then v.app_name
                               when 'comp_alias' then v.comp_alias when 'ownr_alias' then v.ownr_alias
                               else v.app_alias end end, v.app_id) as rn
              from vapplication v
             where (appalias is null or v.app_alias ilike '%' || appalias || '%')
               and (compalias is null or v.comp_alias ilike '%' || compalias || '%')
               and (owneralias is null or v.ownr_alias ilike '%' || owneralias || '%')
               and (active is null or v.app_active = active)
               and user_granted(userid, 'p', null, null, null, v.app_id)) l
     where (startrow is null or l.rn >= startrow)
       and (endrow is null or l.rn <= endrow)
     order by l.rn;
end $$;

-- spGetApplicationPublic: an active application by code.
create function p_application.spgetapplicationpublic(appcode varchar default null)
returns setof p_application.tapp
language plpgsql stable as $$
begin
    return query select d.* from p_application.spgetapplicationdetails(null, appcode) d where d.app_active;
end $$;

-- spGetApplicationsByStorage: the applications that store in a storage, paged; TOTALRECORDS before paging.
create function p_application.spgetapplicationsbystorage(
    storageid integer default null, startrow integer default null, endrow integer default null)
returns setof p_application.tapppaged
language plpgsql stable as $$
begin
    return query
    select l.app_id, l.app_code, l.app_name, l.app_alias, l.ownr_id, l.ownr_name, l.ownr_alias, l.comp_id, l.comp_name,
           l.comp_alias, l.app_active, l.app_description, l.app_versioncontrol, l.apptype_id, l.app_fulltext, l.app_uid,
           l.app_insertdate, l.app_updatedate, l.totalrecords
      from (select v.*, count(*) over () as totalrecords, row_number() over (order by v.app_code) as rn
              from vapplication v join storage_application s on s.app_id = v.app_id
             where s.str_id = storageid) l
     where (startrow is null or l.rn >= startrow)
       and (endrow is null or l.rn <= endrow)
     order by l.rn;
end $$;

-- spGetApplicationStructure: applications with their owner and company, filtered by ids and names (parts of them),
-- type and active.
create function p_application.spgetapplicationstructure(
    appid integer default null, compid integer default null, ownrid integer default null, appname varchar default null,
    compname varchar default null, ownrname varchar default null, active boolean default null,
    apptypeid integer default null, currentuserid integer default null, permissionname varchar default null,
    integration boolean default null, web boolean default null)
returns setof p_application.tapp
language plpgsql stable as $$
begin
    return query
    select v.* from vapplication v
     where (appid is null or v.app_id = appid)
       and (compid is null or v.comp_id = compid)
       and (ownrid is null or v.ownr_id = ownrid)
       and (appname is null or v.app_name ilike '%' || appname || '%')
       and (compname is null or v.comp_name ilike '%' || compname || '%')
       and (ownrname is null or v.ownr_name ilike '%' || ownrname || '%')
       and (active is null or v.app_active = active)
       and (apptypeid is null or v.apptype_id = apptypeid)
       and user_granted(currentuserid, 'p', permissionname, null, null, v.app_id, integration, web)
     order by v.comp_name, v.ownr_name, v.app_name;
end $$;

-- spGetApplicationAssociatedToPicklist (cut to 30 characters): the applications with a field on the picklist.
create function p_application.spgetapplicationassociatedtopi(picklistid integer default null)
returns setof p_application.tapp
language plpgsql stable as $$
begin
    return query
    select v.* from vapplication v
     where exists (select 1 from field f where f.app_id = v.app_id and f.picklist_id = picklistid)
     order by v.app_code;
end $$;

-- spGetApplicationId: the id of an application code (when the user holds a permission on it).
create function p_application.spgetapplicationid(applicationcode varchar default null, userid integer default null)
returns table (app_id integer)
language plpgsql stable as $$
begin
    return query select a.app_id from application a where upper(a.app_code) = upper(applicationcode)
                                                      and user_granted(userid, 'p', null, null, null, a.app_id);
end $$;

-- spGetApplicationHomeStructure: the active applications whose code, name or alias, owner or company holds filter.
create function p_application.spgetapplicationhomestructure(
    filter varchar default null, currentuserid integer default null, permissionname varchar default null,
    apptypeid integer default null, integration boolean default null, web boolean default null)
returns setof p_application.tapp
language plpgsql stable as $$
begin
    return query
    select v.* from vapplication v
     where v.app_active
       and (apptypeid is null or v.apptype_id = apptypeid)
       and (filter is null or concat_ws(' ', v.app_code, v.app_name, v.app_alias, v.ownr_name, v.ownr_alias,
                                         v.comp_name, v.comp_alias) ilike '%' || filter || '%')
       and user_granted(currentuserid, 'p', permissionname, null, null, v.app_id, integration, web)
     order by v.comp_name, v.ownr_name, v.app_name;
end $$;

-- spGetApplicationIdAndCode: ids and codes of a company's applications (of an owner, or one application) of a type.
create function p_application.spgetapplicationidandcode(
    companyid integer default null, ownerid integer default null, applicationid integer default null,
    applicationtypeid integer default null)
returns table (app_id integer, app_code varchar)
language plpgsql stable as $$
begin
    return query
    select v.app_id, v.app_code from vapplication v
     where v.comp_id = companyid
       and (ownerid is null or v.ownr_id = ownerid)
       and (applicationid is null or v.app_id = applicationid)
       and (applicationtypeid is null or v.apptype_id = applicationtypeid)
     order by v.app_code;
end $$;

-- spSaveApplication: inserts (id null) or updates an application; its id comes back as "id".
create function p_application.spsaveapplication(
    id integer default null, code varchar default null, name varchar default null, alias varchar default null,
    ownerid integer default null, active boolean default true, description varchar default null,
    versioncontrol boolean default false, apptypeid integer default 1, fulltext boolean default false)
returns setof p_application.tid
language plpgsql as $$
begin
    if id is null then
        return query
        insert into application (app_code, app_name, app_alias, ownr_id, app_active, app_description, app_versioncontrol,
                                 apptype_id, app_fulltext)
        values (code, name, alias, ownerid, coalesce(active, true), description, coalesce(versioncontrol, false),
                coalesce(apptypeid, 1), coalesce(fulltext, false))
        returning app_id;
    else
        return query
        update application a
           set app_code = code, app_name = name, app_alias = alias, ownr_id = ownerid,
               app_active = coalesce(active, a.app_active), app_description = description,
               app_versioncontrol = coalesce(versioncontrol, a.app_versioncontrol),
               apptype_id = coalesce(apptypeid, a.apptype_id), app_fulltext = coalesce(fulltext, a.app_fulltext),
               app_updatedate = now()
         where a.app_id = spsaveapplication.id
        returning a.app_id;
    end if;
end $$;

-- spAppAddDocType: links a document type, or every type of a document group, to an application.
create function p_application.spappadddoctype(
    documenttypeid integer default null, documentgroupid integer default null, applicationid integer default null,
    userlogin varchar default null)
returns void language plpgsql as $$
begin
    insert into app_doctype (app_id, doctype_id, user_login)
    select applicationid, t.doctype_id, userlogin from documenttype t
     where (documenttypeid is not null and t.doctype_id = documenttypeid)
        or (documentgroupid is not null and t.groupdoc_id = documentgroupid)
    on conflict do nothing;
end $$;

-- spAppDelDocType: unlinks a document type, or every type of a document group, from an application.
create function p_application.spappdeldoctype(
    documenttypeid integer default null, documentgroupid integer default null, applicationid integer default null)
returns void language plpgsql as $$
begin
    delete from app_doctype d
     where d.app_id = applicationid
       and ((documenttypeid is not null and d.doctype_id = documenttypeid)
         or (documentgroupid is not null and d.doctype_id in
                (select t.doctype_id from documenttype t where t.groupdoc_id = documentgroupid)));
end $$;

-- spGetCountApplicationDoctype: how many documents of a type the application holds (its {APP}_SYSTEM table,
-- made by 010's scripts; 0 while the application has no such table).
create function p_application.spgetcountapplicationdoctype(documenttypeid integer default null, applicationcode varchar default null)
returns table (total bigint)
language plpgsql stable as $$
declare
    tablename text := lower(applicationcode) || '_system';
begin
    if to_regclass(tablename) is null then
        return query select 0::bigint;
    else
        return query execute format('select count(*) from %I where doctype_id = $1', tablename) using documenttypeid;
    end if;
end $$;

-- 014 User
-- spGetApplicationPool (014 UserDataAccess): the code and alias of a user's application pool (the user's own).
create function p_application.spgetapplicationpool(applicationid integer default null, userid integer default null)
returns table (app_id integer, app_code varchar, app_alias varchar)
language plpgsql stable as $$
begin
    return query select a.app_id, a.app_code, a.app_alias from application a where a.app_id = applicationid
       and (userid is null or exists (select 1 from users u where u.user_id = userid and u.apppool_id = a.app_id));
end $$;

-- spGetUserByDomain: the users of an authentication domain (the UserEntity columns) of the companies where the logged
-- user holds the permission.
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
      from vuser v where v.attdmn_id = domainid and user_granted(loggeduserid, 'p', permissionid::varchar, v.comp_id, null, null)
     order by v.user_name;
end $$;

-- spGetCountUserRelationDomain: how many users the domain holds (column COUNT).
create function p_application.spgetcountuserrelationdomain(domainid integer default null)
returns table (count bigint)
language plpgsql stable as $$
begin
    return query select count(*) from users u where u.attdmn_id = domainid;
end $$;
