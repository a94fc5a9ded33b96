-- Package p_Pendency: Motivos de pendência (pendency reasons) of the companies and their link to the applications (007 PendencyDataAccess),
-- schema p_pendency. plpgsql, so the tables (tables_application.sql) are read at call time. Of a user (userId), the
-- rows of the companies (or the application) where the user holds the permission (permissionName; any when null)
-- (user_granted, tables_user.sql). The rows carry the detailed columns and TOTALRECORDS.
create schema p_pendency;

create type p_pendency.tid as (id integer);
create type p_pendency.trow as (pndrsn_id integer, pndrsn_name varchar, pndrsn_alias varchar, pndrsn_desc varchar, pndrsn_insertdate timestamp, pndrsn_updatedate timestamp, user_login varchar, comp_id integer, comp_alias varchar, totalrecords bigint);

-- spgetpendenciespaged: filtered by the entity's [AllowFilter] names (names match with LIKE), of an application, of a
-- company (compId; with showGlobal also those of no company), ordered by orderBy (a column name) and sortDir, rows
-- startRow..endRow; TOTALRECORDS before paging.
create function p_pendency.spgetpendenciespaged(
    pendencyid integer default null, pendencyname varchar default null, pendencyalias varchar default null,
    companyalias varchar default null, startrow integer default null, endrow integer default null,
    orderby varchar default null, sortdir varchar default null, applicationid integer default null,
    compid integer default null, permissionname varchar default null, userid integer default null,
    showglobal boolean default null, detailed boolean default null)
returns setof p_pendency.trow
language plpgsql stable as $$
begin
    return query
    select l.pndrsn_id, l.pndrsn_name, l.pndrsn_alias, l.pndrsn_desc, l.pndrsn_insertdate, l.pndrsn_updatedate, l.user_login, l.comp_id, l.comp_alias, l.totalrecords
      from (select q.*, c.comp_alias, count(*) over () as totalrecords,
                   row_number() over (order by
                       case when upper(sortdir) = 'DESC' then
                           case lower(orderby) when 'pndrsn_alias' then q.pndrsn_alias when 'comp_alias' then c.comp_alias
                               else q.pndrsn_name end end desc,
                       case when coalesce(upper(sortdir), 'ASC') <> 'DESC' then
                           case lower(orderby) when 'pndrsn_alias' then q.pndrsn_alias when 'comp_alias' then c.comp_alias
                               else q.pndrsn_name end end, q.pndrsn_id) as rn
              from pendreason q left join company c on c.comp_id = q.comp_id
             where (pendencyid is null or q.pndrsn_id = pendencyid)
               and (pendencyname is null or upper(q.pndrsn_name) like upper(pendencyname))
               and (pendencyalias is null or upper(q.pndrsn_alias) like upper(pendencyalias))
               and (companyalias is null or upper(c.comp_alias) like upper(companyalias))
               and (applicationid is null or exists (select 1 from app_pendreason k where k.pndrsn_id = q.pndrsn_id and k.app_id = applicationid))
               and (compid is null or q.comp_id = compid or (coalesce(showglobal, false) and q.comp_id is null))
               and user_granted(userid, 'p', permissionname, q.comp_id, null, applicationid)) l
     where (startrow is null or l.rn >= startrow)
       and (endrow is null or l.rn <= endrow)
     order by l.rn;
end $$;

-- spgetpendencybyid: one row by id (as the paged list, unpaged).
create function p_pendency.spgetpendencybyid(
    pendencyid integer default null, applicationid integer default null, compid integer default null,
    permissionname varchar default null, userid integer default null, showglobal boolean default null,
    detailed boolean default null)
returns setof p_pendency.trow
language plpgsql stable as $$
begin
    return query select * from p_pendency.spgetpendenciespaged(pendencyid => pendencyid, applicationid => applicationid,
                                                   compid => compid, showglobal => showglobal, permissionname => permissionname, userid => userid);
end $$;

-- spgetpendreasonbyname: by name, of a company (or of none when compId is null).
create function p_pendency.spgetpendreasonbyname(name varchar default null, compid integer default null)
returns setof p_pendency.trow
language plpgsql stable as $$
begin
    return query
    select q.pndrsn_id, q.pndrsn_name, q.pndrsn_alias, q.pndrsn_desc, q.pndrsn_insertdate, q.pndrsn_updatedate, q.user_login, q.comp_id, q.comp_alias, 1::bigint from (select t.*, c.comp_alias from pendreason t left join company c on c.comp_id = t.comp_id) q
     where upper(q.pndrsn_name) = upper(spgetpendreasonbyname.name) and q.comp_id is not distinct from compid;
end $$;

-- spgetpendencyapplication: those linked to an application.
create function p_pendency.spgetpendencyapplication(applicationid integer default null)
returns setof p_pendency.trow
language plpgsql stable as $$
begin
    return query select * from p_pendency.spgetpendenciespaged(applicationid => applicationid);
end $$;

-- spcheckpendencyexists: the id of a name in a company (0 when there is none).
create function p_pendency.spcheckpendencyexists(compid integer default null, pendencyname varchar default null)
returns table (id integer)
language plpgsql stable as $$
begin
    return query
    select coalesce(max(q.pndrsn_id), 0) from pendreason q
     where upper(q.pndrsn_name) = upper(pendencyname) and q.comp_id is not distinct from compid;
end $$;

-- spsavependency: inserts (id null) or updates; the id comes back as "id".
create function p_pendency.spsavependency(
    id integer default null, name varchar default null, alias varchar default null, description varchar default null,
    userlogin varchar default null, companyid integer default null)
returns setof p_pendency.tid
language plpgsql as $$
begin
    if id is null then
        return query
        insert into pendreason (pndrsn_name, pndrsn_alias, pndrsn_desc, user_login, comp_id)
        values (name, alias, description, userlogin, companyid) returning pndrsn_id;
    else
        return query
        update pendreason q set pndrsn_name = name, pndrsn_alias = alias, pndrsn_desc = description, user_login = userlogin,
                           comp_id = companyid, pndrsn_updatedate = now()
         where q.pndrsn_id = spsavependency.id returning q.pndrsn_id;
    end if;
end $$;

-- spinspendencyapplication: links one to an application.
create function p_pendency.spinspendencyapplication(pendencyid integer default null, applicationid integer default null, userlogin varchar default null)
returns void language plpgsql as $$
begin
    insert into app_pendreason (app_id, pndrsn_id, user_login) values (applicationid, pendencyid, userlogin) on conflict do nothing;
end $$;

-- spdelpendencyapplication: unlinks one from an application.
create function p_pendency.spdelpendencyapplication(pendencyid integer default null, applicationid integer default null)
returns void language plpgsql as $$
begin
    delete from app_pendreason k where k.app_id = applicationid and k.pndrsn_id = pendencyid;
end $$;

-- spgetpendencyusagecount: how many applications and processes use one (the first column).
create function p_pendency.spgetpendencyusagecount(pendencyid integer default null)
returns table (total bigint)
language plpgsql stable as $$
begin
    return query select (select count(*) from app_pendreason k where k.pndrsn_id = pendencyid) + (select count(*) from process r where r.pndrsn_id = pendencyid) + (select count(*) from process r where r.okpndrsn_id = pendencyid) + (select count(*) from process r where r.errpndrsn_id = pendencyid);
end $$;

-- spdelpendency: deletes one (its application links go with it).
create function p_pendency.spdelpendency(pendencyid integer default null)
returns void language plpgsql as $$
begin
    delete from pendreason q where q.pndrsn_id = pendencyid;
end $$;
