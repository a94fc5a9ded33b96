-- Package p_DocumentGroup: document groups (007 DocumentGroupDataAccess), schema p_documentgroup. plpgsql, so the
-- tables (tables_application.sql) are read at call time. Of a user (userId), the groups of the companies (or the
-- application) where the user holds the permission (permissionName; any when null) (user_granted, tables_user.sql).
create schema p_documentgroup;

create type p_documentgroup.tid as (id integer);

-- spGetDocumentGroup: the groups by id (or a comma-separated list), name, the group's company alias, a type they
-- hold (id or name, and its company alias), an application whose types they hold, a company (compId; with
-- showGlobal also those of no company); ordered by orderBy (a column name) and sortDir, rows startRow..endRow;
-- TOTALRECORDS before paging. Names match with LIKE.
create function p_documentgroup.spgetdocumentgroup(
    documentgroupid varchar default null, documentgroupname varchar default null, groupcompanyalias varchar default null,
    documenttypeid varchar default null, documenttypename varchar default null, typecompanyalias varchar default null,
    applicationid integer default null, userid integer default null, compid integer default null,
    permissionname varchar default null, showglobal boolean default null, startrow integer default null,
    endrow integer default null, orderby varchar default null, sortdir varchar default null,
    detailed boolean default null)
returns table (groupdoc_id integer, groupdoc_name varchar, groupdoc_desc varchar, groupdoc_insertdate timestamp,
    groupdoc_updatedate timestamp, comp_id integer, comp_alias varchar, totalrecords bigint)
language plpgsql stable as $$
begin
    return query
    select l.groupdoc_id, l.groupdoc_name, l.groupdoc_desc, l.groupdoc_insertdate, l.groupdoc_updatedate, l.comp_id,
           l.comp_alias, l.totalrecords
      from (select g.*, c.comp_alias, count(*) over () as totalrecords,
                   row_number() over (order by
                       case when upper(sortdir) = 'DESC' then
                           case lower(orderby) when 'comp_alias' then c.comp_alias else g.groupdoc_name end end desc,
                       case when coalesce(upper(sortdir), 'ASC') <> 'DESC' then
                           case lower(orderby) when 'comp_alias' then c.comp_alias else g.groupdoc_name end end,
                       g.groupdoc_id) as rn
              from documentgroup g left join company c on c.comp_id = g.comp_id
             where (documentgroupid is null or g.groupdoc_id::text = any (string_to_array(replace(documentgroupid, ' ', ''), ',')))
               and (documentgroupname is null or upper(g.groupdoc_name) like upper(documentgroupname))
               and (groupcompanyalias is null or upper(c.comp_alias) like upper(groupcompanyalias))
               and (documenttypeid is null and documenttypename is null and typecompanyalias is null and applicationid is null
                    or exists (select 1 from documenttype t left join company tc on tc.comp_id = t.comp_id
                                where t.groupdoc_id = g.groupdoc_id
                                  and (documenttypeid is null or t.doctype_id::text = any (string_to_array(replace(documenttypeid, ' ', ''), ',')))
                                  and (documenttypename is null or upper(t.doctype_name) like upper(documenttypename))
                                  and (typecompanyalias is null or upper(tc.comp_alias) like upper(typecompanyalias))
                                  and (applicationid is null or exists (select 1 from app_doctype k
                                                                         where k.doctype_id = t.doctype_id and k.app_id = applicationid))))
               and (compid is null or g.comp_id = compid or (coalesce(showglobal, false) and g.comp_id is null))
               and user_granted(userid, 'p', permissionname, g.comp_id, null, applicationid)) l
     where (startrow is null or l.rn >= startrow)
       and (endrow is null or l.rn <= endrow)
     order by l.rn;
end $$;

-- spGetDocumentGroupId: the id of a group name in a company (none when there is none).
create function p_documentgroup.spgetdocumentgroupid(name varchar default null, compid integer default null)
returns table (groupdoc_id integer)
language plpgsql stable as $$
begin
    return query
    select g.groupdoc_id from documentgroup g
     where upper(g.groupdoc_name) = upper(spgetdocumentgroupid.name) and g.comp_id is not distinct from compid;
end $$;

-- spCheckGroupDocExistis: how many groups of a company bear the name (the first column).
create function p_documentgroup.spcheckgroupdocexistis(
    documentgroupname varchar default null, compid integer default null, userid integer default null,
    permissionname varchar default null)
returns table (total bigint)
language plpgsql stable as $$
begin
    return query
    select count(*) from documentgroup g
     where upper(g.groupdoc_name) = upper(documentgroupname) and g.comp_id is not distinct from compid
       and user_granted(userid, 'p', permissionname, g.comp_id, null, null);
end $$;

-- spSaveDocumentGroup: inserts (id null) or updates a group; its id comes back as "id".
create function p_documentgroup.spsavedocumentgroup(
    id integer default null, name varchar default null, description varchar default null,
    userlogin varchar default null, compid integer default null)
returns setof p_documentgroup.tid
language plpgsql as $$
begin
    if id is null then
        return query
        insert into documentgroup (groupdoc_name, groupdoc_desc, user_login, comp_id)
        values (name, description, userlogin, compid) returning groupdoc_id;
    else
        return query
        update documentgroup g set groupdoc_name = name, groupdoc_desc = description, user_login = userlogin,
                                   comp_id = compid, groupdoc_updatedate = now()
         where g.groupdoc_id = spsavedocumentgroup.id returning g.groupdoc_id;
    end if;
end $$;

-- spDelDocumentGroup: deletes a group with its document types.
create function p_documentgroup.spdeldocumentgroup(id integer default null)
returns void language plpgsql as $$
begin
    delete from documenttype t where t.groupdoc_id = spdeldocumentgroup.id;
    delete from documentgroup g where g.groupdoc_id = spdeldocumentgroup.id;
end $$;
