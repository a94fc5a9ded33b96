-- Package p_DocumentType: document types and the application-link checks of types, queues, situations and pendency
-- reasons (007 DocumentTypeDataAccess, QueueDataAccess, SituationDocumentDataAccess, PendencyDataAccess), schema
-- p_documenttype. plpgsql, so the tables (tables_application.sql) are read at call time. Of a user (userId), the
-- types of the companies (or the application) where the user holds the permission (permissionName; any when null),
-- and, for a permission named, only the types granted to the user (accgrp_doctype) (user_granted, tables_user.sql).
create schema p_documenttype;

create type p_documenttype.tid as (id integer);
create type p_documenttype.trow as (doctype_id integer, doctype_name varchar, doctype_command varchar,
    doctype_desc varchar, groupdoc_id integer, doctype_insertdate timestamp, doctype_updatedate timestamp,
    doctype_temporality_day integer, comp_id integer, comp_alias varchar, totalrecords bigint);

-- spGetDocumentType: the types by id (or a comma-separated list), name, company alias, group, an application they
-- are linked to, a company (compId; with showGlobal also those of no company); ordered by orderBy (a column name)
-- and sortDir, rows startRow..endRow; TOTALRECORDS before paging. Names match with LIKE.
create function p_documenttype.spgetdocumenttype(
    documenttypeid varchar default null, documenttypename varchar default null, companyalias varchar default null,
    documentgroupid integer default null, applicationid integer default null, userid integer default null,
    compid integer default null, permissionname varchar default null, showglobal boolean default null,
    startrow integer default null, endrow integer default null, orderby varchar default null,
    sortdir varchar default null, detailed boolean default null)
returns setof p_documenttype.trow
language plpgsql stable as $$
begin
    return query
    select l.doctype_id, l.doctype_name, l.doctype_command, l.doctype_desc, l.groupdoc_id, l.doctype_insertdate,
           l.doctype_updatedate, l.doctype_temporality_day, l.comp_id, l.comp_alias, l.totalrecords
      from (select t.*, c.comp_alias, count(*) over () as totalrecords,
                   row_number() over (order by
                       case when upper(sortdir) = 'DESC' then
                           case lower(orderby) when 'doctype_command' then t.doctype_command
                               when 'comp_alias' then c.comp_alias else t.doctype_name end end desc,
                       case when coalesce(upper(sortdir), 'ASC') <> 'DESC' then
                           case lower(orderby) when 'doctype_command' then t.doctype_command
                               when 'comp_alias' then c.comp_alias else t.doctype_name end end,
                       t.doctype_id) as rn
              from documenttype t left join company c on c.comp_id = t.comp_id
             where (documenttypeid is null or t.doctype_id::text = any (string_to_array(replace(documenttypeid, ' ', ''), ',')))
               and (documenttypename is null or upper(t.doctype_name) like upper(documenttypename))
               and (companyalias is null or upper(c.comp_alias) like upper(companyalias))
               and (documentgroupid is null or t.groupdoc_id = documentgroupid)
               and (applicationid is null or exists (select 1 from app_doctype k
                                                      where k.doctype_id = t.doctype_id and k.app_id = applicationid))
               and (compid is null or t.comp_id = compid or (coalesce(showglobal, false) and t.comp_id is null))
               and user_granted(userid, 'p', permissionname, t.comp_id, null, applicationid)
               and (permissionname is null or user_granted(userid, 'd', t.doctype_id::varchar, t.comp_id, null, applicationid))) l
     where (startrow is null or l.rn >= startrow)
       and (endrow is null or l.rn <= endrow)
     order by l.rn;
end $$;

-- spGetDocTypeByCommand: the types of a command, of a company or of none.
create function p_documenttype.spgetdoctypebycommand(command varchar default null, compid varchar default null)
returns setof p_documenttype.trow
language plpgsql stable as $$
begin
    return query
    select d.* from p_documenttype.spgetdocumenttype(compid => compid::integer, showglobal => true) d
     where upper(d.doctype_command) = upper(command);
end $$;

-- spGetDocumentTypeId: the id of a type name in a group and company.
create function p_documenttype.spgetdocumenttypeid(
    groupdocid integer default null, doctypename varchar default null, compid integer default null)
returns table (doctype_id integer)
language plpgsql stable as $$
begin
    return query
    select t.doctype_id from documenttype t
     where t.groupdoc_id = groupdocid and upper(t.doctype_name) = upper(doctypename)
       and t.comp_id is not distinct from compid;
end $$;

-- spCheckDocTypeExists: how many types of a group and company bear the name (the first column).
create function p_documenttype.spcheckdoctypeexists(
    groupdocid integer default null, doctypename varchar default null, userid integer default null,
    compid integer default null)
returns table (total bigint)
language plpgsql stable as $$
begin
    return query
    select count(*) from documenttype t
     where t.groupdoc_id = groupdocid and upper(t.doctype_name) = upper(doctypename)
       and t.comp_id is not distinct from compid and user_granted(userid, 'p', null, t.comp_id, null, null);
end $$;

-- spGetRelatedDocType: how many applications a type is linked to (COUNT).
create function p_documenttype.spgetrelateddoctype(doctypeid varchar default null)
returns table (count bigint)
language plpgsql stable as $$
begin
    return query select count(*) from app_doctype k where k.doctype_id = doctypeid::integer;
end $$;

-- spSaveDocumentType: inserts (id null or 0, as DocumentGroupBiz sends a new type of the group) or updates a type;
-- its id comes back as "id".
create function p_documenttype.spsavedocumenttype(
    id integer default null, name varchar default null, command varchar default null, description varchar default null,
    compid integer default null, documentgroupid integer default null, userlogin varchar default null,
    temporalityday integer default null)
returns setof p_documenttype.tid
language plpgsql as $$
begin
    if coalesce(id, 0) = 0 then
        return query
        insert into documenttype (doctype_name, doctype_command, doctype_desc, comp_id, groupdoc_id, user_login,
                                  doctype_temporality_day)
        values (name, command, description, compid, documentgroupid, userlogin, temporalityday) returning doctype_id;
    else
        return query
        update documenttype t set doctype_name = name, doctype_command = command, doctype_desc = description,
                                  comp_id = compid, groupdoc_id = documentgroupid, user_login = userlogin,
                                  doctype_temporality_day = temporalityday, doctype_updatedate = now()
         where t.doctype_id = spsavedocumenttype.id returning t.doctype_id;
    end if;
end $$;

-- spDelDocumentType: deletes a type (its application links go with it).
create function p_documenttype.spdeldocumenttype(id integer default null)
returns void language plpgsql as $$
begin
    delete from documenttype t where t.doctype_id = spdeldocumenttype.id;
end $$;

-- spGetDocumentTypeAssociate: 1 when the type is linked to the application, else 0.
create function p_documenttype.spgetdocumenttypeassociate(documenttypeid integer default null, applicationid integer default null)
returns table (total bigint)
language plpgsql stable as $$
begin
    return query select count(*) from app_doctype k where k.doctype_id = documenttypeid and k.app_id = applicationid;
end $$;

-- spGetDocumentTypeByIds: the types of a comma-separated id list that are linked to the application.
create function p_documenttype.spgetdocumenttypebyids(
    app_id integer default null, currentuserid integer default null, doctypeids varchar default null)
returns setof p_documenttype.trow
language plpgsql stable as $$
begin
    return query
    select d.* from p_documenttype.spgetdocumenttype(documenttypeid => doctypeids,
                                                      applicationid => spgetdocumenttypebyids.app_id, userid => currentuserid) d;
end $$;

-- spGetQueueAssociate, spGetSituationAssociate, spGetPendencyAssociate: 1 when linked to the application, else 0.
create function p_documenttype.spgetqueueassociate(queueid integer default null, applicationid integer default null)
returns table (total bigint)
language plpgsql stable as $$
begin
    return query select count(*) from app_idxqueue k where k.idxqueue_id = queueid and k.app_id = applicationid;
end $$;

create function p_documenttype.spgetsituationassociate(situationid integer default null, applicationid integer default null)
returns table (total bigint)
language plpgsql stable as $$
begin
    return query select count(*) from app_idxsituationdoc k where k.idxsitdoc_id = situationid and k.app_id = applicationid;
end $$;

create function p_documenttype.spgetpendencyassociate(pendencyid integer default null, applicationid integer default null)
returns table (total bigint)
language plpgsql stable as $$
begin
    return query select count(*) from app_pendreason k where k.pndrsn_id = pendencyid and k.app_id = applicationid;
end $$;
