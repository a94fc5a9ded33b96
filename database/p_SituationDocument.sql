-- Package p_SituationDocument: Situações de documento (document situations) of the companies and their link to the applications (007 SituationDocumentDataAccess),
-- schema p_situationdocument. plpgsql, so the tables (tables_application.sql) are read at call time. Of a user
-- (userId), the rows of the companies (or the application) where the user holds the permission (permissionName; any
-- when null) (user_granted, tables_user.sql). The rows carry the detailed columns and TOTALRECORDS.
create schema p_situationdocument;

create type p_situationdocument.tid as (id integer);
create type p_situationdocument.trow as (idxsitdoc_id integer, idxsitdoc_name varchar, idxsitdoc_alias varchar, idxsitdoc_desc varchar, idxsitdoc_insertdate timestamp, idxsitdoc_updatedate timestamp, user_login varchar, comp_id integer, comp_alias varchar, totalrecords bigint);

-- spgetsituationsdocumentpaged: filtered by the entity's [AllowFilter] names (names match with LIKE), of an application, of a
-- company (compId; with showGlobal also those of no company), ordered by orderBy (a column name) and sortDir, rows
-- startRow..endRow; TOTALRECORDS before paging.
create function p_situationdocument.spgetsituationsdocumentpaged(
    situationdocumentid integer default null, situationdocumentname varchar default null, situationdocumentalias varchar default null,
    companyalias varchar default null, startrow integer default null, endrow integer default null,
    orderby varchar default null, sortdir varchar default null, applicationid integer default null,
    compid integer default null, permissionname varchar default null, userid integer default null,
    showglobal boolean default null, detailed boolean default null)
returns setof p_situationdocument.trow
language plpgsql stable as $$
begin
    return query
    select l.idxsitdoc_id, l.idxsitdoc_name, l.idxsitdoc_alias, l.idxsitdoc_desc, l.idxsitdoc_insertdate, l.idxsitdoc_updatedate, l.user_login, l.comp_id, l.comp_alias, l.totalrecords
      from (select q.*, c.comp_alias, count(*) over () as totalrecords,
                   row_number() over (order by
                       case when upper(sortdir) = 'DESC' then
                           case lower(orderby) when 'idxsitdoc_alias' then q.idxsitdoc_alias when 'comp_alias' then c.comp_alias
                               else q.idxsitdoc_name end end desc,
                       case when coalesce(upper(sortdir), 'ASC') <> 'DESC' then
                           case lower(orderby) when 'idxsitdoc_alias' then q.idxsitdoc_alias when 'comp_alias' then c.comp_alias
                               else q.idxsitdoc_name end end, q.idxsitdoc_id) as rn
              from idxsituationdoc q left join company c on c.comp_id = q.comp_id
             where (situationdocumentid is null or q.idxsitdoc_id = situationdocumentid)
               and (situationdocumentname is null or upper(q.idxsitdoc_name) like upper(situationdocumentname))
               and (situationdocumentalias is null or upper(q.idxsitdoc_alias) like upper(situationdocumentalias))
               and (companyalias is null or upper(c.comp_alias) like upper(companyalias))
               and (applicationid is null or exists (select 1 from app_idxsituationdoc k where k.idxsitdoc_id = q.idxsitdoc_id and k.app_id = applicationid))
               and (compid is null or q.comp_id = compid or (coalesce(showglobal, false) and q.comp_id is null))
               and user_granted(userid, 'p', permissionname, q.comp_id, null, applicationid)) l
     where (startrow is null or l.rn >= startrow)
       and (endrow is null or l.rn <= endrow)
     order by l.rn;
end $$;

-- spgetsituationdocumentbyid: one row by id (as the paged list, unpaged).
create function p_situationdocument.spgetsituationdocumentbyid(
    situationdocumentid integer default null, applicationid integer default null, compid integer default null,
    permissionname varchar default null, userid integer default null, showglobal boolean default null,
    detailed boolean default null)
returns setof p_situationdocument.trow
language plpgsql stable as $$
begin
    return query select * from p_situationdocument.spgetsituationsdocumentpaged(situationdocumentid => situationdocumentid, applicationid => applicationid,
                                                   compid => compid, showglobal => showglobal, permissionname => permissionname, userid => userid);
end $$;

-- spgetsituationbyname: by name, of a company (or of none when compId is null).
create function p_situationdocument.spgetsituationbyname(name varchar default null, compid integer default null)
returns setof p_situationdocument.trow
language plpgsql stable as $$
begin
    return query
    select q.idxsitdoc_id, q.idxsitdoc_name, q.idxsitdoc_alias, q.idxsitdoc_desc, q.idxsitdoc_insertdate, q.idxsitdoc_updatedate, q.user_login, q.comp_id, q.comp_alias, 1::bigint from (select t.*, c.comp_alias from idxsituationdoc t left join company c on c.comp_id = t.comp_id) q
     where upper(q.idxsitdoc_name) = upper(spgetsituationbyname.name) and q.comp_id is not distinct from compid;
end $$;

-- spgetsituationdocapplication: those linked to an application.
create function p_situationdocument.spgetsituationdocapplication(applicationid integer default null)
returns setof p_situationdocument.trow
language plpgsql stable as $$
begin
    return query select * from p_situationdocument.spgetsituationsdocumentpaged(applicationid => applicationid);
end $$;

-- spchecksituationexists: the id of a name in a company (0 when there is none).
create function p_situationdocument.spchecksituationexists(compid integer default null, situationname varchar default null)
returns table (id integer)
language plpgsql stable as $$
begin
    return query
    select coalesce(max(q.idxsitdoc_id), 0) from idxsituationdoc q
     where upper(q.idxsitdoc_name) = upper(situationname) and q.comp_id is not distinct from compid;
end $$;

-- spsavesituationdocument: inserts (id null) or updates; the id comes back as "id".
create function p_situationdocument.spsavesituationdocument(
    id integer default null, name varchar default null, alias varchar default null, description varchar default null,
    userlogin varchar default null, companyid integer default null)
returns setof p_situationdocument.tid
language plpgsql as $$
begin
    if id is null then
        return query
        insert into idxsituationdoc (idxsitdoc_name, idxsitdoc_alias, idxsitdoc_desc, user_login, comp_id)
        values (name, alias, description, userlogin, companyid) returning idxsitdoc_id;
    else
        return query
        update idxsituationdoc q set idxsitdoc_name = name, idxsitdoc_alias = alias, idxsitdoc_desc = description, user_login = userlogin,
                           comp_id = companyid, idxsitdoc_updatedate = now()
         where q.idxsitdoc_id = spsavesituationdocument.id returning q.idxsitdoc_id;
    end if;
end $$;

-- spinssituationdocapplication: links one to an application.
create function p_situationdocument.spinssituationdocapplication(situationid integer default null, applicationid integer default null, userlogin varchar default null)
returns void language plpgsql as $$
begin
    insert into app_idxsituationdoc (app_id, idxsitdoc_id, user_login) values (applicationid, situationid, userlogin) on conflict do nothing;
end $$;

-- spdelsituationdocapplication: unlinks one from an application.
create function p_situationdocument.spdelsituationdocapplication(situationid integer default null, applicationid integer default null)
returns void language plpgsql as $$
begin
    delete from app_idxsituationdoc k where k.app_id = applicationid and k.idxsitdoc_id = situationid;
end $$;
