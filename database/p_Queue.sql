-- Package p_Queue: Filas de pesquisa (queues) of the companies and their link to the applications (007 QueueDataAccess),
-- schema p_queue. plpgsql, so the tables (tables_application.sql) are read at call time. Of a user (userId), the rows
-- of the companies (or the application) where the user holds the permission (permissionName; any when null), and, for a
-- permission named, only the queues granted to the user (accgrp_queue) (user_granted, tables_user.sql). The rows carry
-- the detailed columns and TOTALRECORDS.
create schema p_queue;

create type p_queue.tid as (id integer);
create type p_queue.trow as (idxqueue_id integer, idxqueue_name varchar, idxqueue_alias varchar, idxqueue_desc varchar, idxqueue_insertdate timestamp, idxqueue_updatedate timestamp, user_login varchar, comp_id integer, comp_alias varchar, totalrecords bigint);

-- spgetqueuespaged: filtered by the entity's [AllowFilter] names (names match with LIKE), of an application, of a
-- company (compId; with showGlobal also those of no company), ordered by orderBy (a column name) and sortDir, rows
-- startRow..endRow; TOTALRECORDS before paging.
create function p_queue.spgetqueuespaged(
    queueid integer default null, queuename varchar default null, queuealias varchar default null,
    companyalias varchar default null, startrow integer default null, endrow integer default null,
    orderby varchar default null, sortdir varchar default null, applicationid integer default null,
    compid integer default null, permissionname varchar default null, userid integer default null,
    showglobal boolean default null, detailed boolean default null)
returns setof p_queue.trow
language plpgsql stable as $$
begin
    return query
    select l.idxqueue_id, l.idxqueue_name, l.idxqueue_alias, l.idxqueue_desc, l.idxqueue_insertdate, l.idxqueue_updatedate, l.user_login, l.comp_id, l.comp_alias, l.totalrecords
      from (select q.*, c.comp_alias, count(*) over () as totalrecords,
                   row_number() over (order by
                       case when upper(sortdir) = 'DESC' then
                           case lower(orderby) when 'idxqueue_alias' then q.idxqueue_alias when 'comp_alias' then c.comp_alias
                               else q.idxqueue_name end end desc,
                       case when coalesce(upper(sortdir), 'ASC') <> 'DESC' then
                           case lower(orderby) when 'idxqueue_alias' then q.idxqueue_alias when 'comp_alias' then c.comp_alias
                               else q.idxqueue_name end end, q.idxqueue_id) as rn
              from idxqueue q left join company c on c.comp_id = q.comp_id
             where (queueid is null or q.idxqueue_id = queueid)
               and (queuename is null or upper(q.idxqueue_name) like upper(queuename))
               and (queuealias is null or upper(q.idxqueue_alias) like upper(queuealias))
               and (companyalias is null or upper(c.comp_alias) like upper(companyalias))
               and (applicationid is null or exists (select 1 from app_idxqueue k where k.idxqueue_id = q.idxqueue_id and k.app_id = applicationid))
               and (compid is null or q.comp_id = compid or (coalesce(showglobal, false) and q.comp_id is null))
               and user_granted(userid, 'p', permissionname, q.comp_id, null, applicationid)
               and (permissionname is null or user_granted(userid, 'q', q.idxqueue_id::varchar, q.comp_id, null, applicationid))) l
     where (startrow is null or l.rn >= startrow)
       and (endrow is null or l.rn <= endrow)
     order by l.rn;
end $$;

-- spgetqueuebyid: one row by id (as the paged list, unpaged).
create function p_queue.spgetqueuebyid(
    queueid integer default null, applicationid integer default null, compid integer default null,
    permissionname varchar default null, userid integer default null, showglobal boolean default null,
    detailed boolean default null)
returns setof p_queue.trow
language plpgsql stable as $$
begin
    return query select * from p_queue.spgetqueuespaged(queueid => queueid, applicationid => applicationid,
                                                   compid => compid, showglobal => showglobal, permissionname => permissionname, userid => userid);
end $$;

-- spgetqueuebyname: by name, of a company (or of none when compId is null).
create function p_queue.spgetqueuebyname(name varchar default null, compid integer default null)
returns setof p_queue.trow
language plpgsql stable as $$
begin
    return query
    select q.idxqueue_id, q.idxqueue_name, q.idxqueue_alias, q.idxqueue_desc, q.idxqueue_insertdate, q.idxqueue_updatedate, q.user_login, q.comp_id, q.comp_alias, 1::bigint from (select t.*, c.comp_alias from idxqueue t left join company c on c.comp_id = t.comp_id) q
     where upper(q.idxqueue_name) = upper(spgetqueuebyname.name) and q.comp_id is not distinct from compid;
end $$;

-- spgetqueueapplication: those linked to an application.
create function p_queue.spgetqueueapplication(applicationid integer default null)
returns setof p_queue.trow
language plpgsql stable as $$
begin
    return query select * from p_queue.spgetqueuespaged(applicationid => applicationid);
end $$;

-- spcheckqueueexists: the id of a name in a company (0 when there is none).
create function p_queue.spcheckqueueexists(compid integer default null, queuename varchar default null)
returns table (id integer)
language plpgsql stable as $$
begin
    return query
    select coalesce(max(q.idxqueue_id), 0) from idxqueue q
     where upper(q.idxqueue_name) = upper(queuename) and q.comp_id is not distinct from compid;
end $$;

-- spsavequeue: inserts (id null) or updates; the id comes back as "id".
create function p_queue.spsavequeue(
    id integer default null, name varchar default null, alias varchar default null, description varchar default null,
    userlogin varchar default null, companyid integer default null)
returns setof p_queue.tid
language plpgsql as $$
begin
    if id is null then
        return query
        insert into idxqueue (idxqueue_name, idxqueue_alias, idxqueue_desc, user_login, comp_id)
        values (name, alias, description, userlogin, companyid) returning idxqueue_id;
    else
        return query
        update idxqueue q set idxqueue_name = name, idxqueue_alias = alias, idxqueue_desc = description, user_login = userlogin,
                           comp_id = companyid, idxqueue_updatedate = now()
         where q.idxqueue_id = spsavequeue.id returning q.idxqueue_id;
    end if;
end $$;

-- spinsqueueapplication: links one to an application.
create function p_queue.spinsqueueapplication(queueid integer default null, applicationid integer default null, userlogin varchar default null)
returns void language plpgsql as $$
begin
    insert into app_idxqueue (app_id, idxqueue_id, user_login) values (applicationid, queueid, userlogin) on conflict do nothing;
end $$;

-- spdelqueueapplication: unlinks one from an application.
create function p_queue.spdelqueueapplication(queueid integer default null, applicationid integer default null)
returns void language plpgsql as $$
begin
    delete from app_idxqueue k where k.app_id = applicationid and k.idxqueue_id = queueid;
end $$;

-- spgetqueueusagecount: how many applications and processes use one (the first column).
create function p_queue.spgetqueueusagecount(queueid integer default null)
returns table (total bigint)
language plpgsql stable as $$
begin
    return query select (select count(*) from app_idxqueue k where k.idxqueue_id = queueid) + (select count(*) from process r where r.idxqueue_id = queueid) + (select count(*) from process r where r.okidxqueue_id = queueid) + (select count(*) from process r where r.erridxqueue_id = queueid);
end $$;

-- spdelqueue: deletes one (its application links go with it).
create function p_queue.spdelqueue(queueid integer default null)
returns void language plpgsql as $$
begin
    delete from idxqueue q where q.idxqueue_id = queueid;
end $$;

-- spGetQueueApplicationRelations: which queue is linked to which application, of a company, owner or application.
create function p_queue.spgetqueueapplicationrelations(
    companyid integer default null, ownerid integer default null, applicationid integer default null)
returns table (app_id integer, app_code varchar, idxqueue_id integer, idxqueue_name varchar, idxqueue_alias varchar)
language plpgsql stable as $$
begin
    return query
    select v.app_id, v.app_code, q.idxqueue_id, q.idxqueue_name, q.idxqueue_alias
      from vapplication v join app_idxqueue k on k.app_id = v.app_id join idxqueue q on q.idxqueue_id = k.idxqueue_id
     where (companyid is null or v.comp_id = companyid)
       and (ownerid is null or v.ownr_id = ownerid)
       and (applicationid is null or v.app_id = applicationid)
     order by v.app_code, q.idxqueue_name;
end $$;

-- spGetDocTypeApplicationRelations (cut to 30 characters): which document type is linked to which application,
-- of a company, owner or application.
create function p_queue.spgetdoctypeapplicationrelatio(
    companyid integer default null, ownerid integer default null, applicationid integer default null)
returns table (app_id integer, app_code varchar, doctype_id integer, doctype_name varchar, groupdoc_id integer,
    groupdoc_name varchar)
language plpgsql stable as $$
begin
    return query
    select v.app_id, v.app_code, t.doctype_id, t.doctype_name, g.groupdoc_id, g.groupdoc_name
      from vapplication v join app_doctype k on k.app_id = v.app_id join documenttype t on t.doctype_id = k.doctype_id
      join documentgroup g on g.groupdoc_id = t.groupdoc_id
     where (companyid is null or v.comp_id = companyid)
       and (ownerid is null or v.ownr_id = ownerid)
       and (applicationid is null or v.app_id = applicationid)
     order by v.app_code, g.groupdoc_name, t.doctype_name;
end $$;
