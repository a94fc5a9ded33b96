-- Package p_Field: the index fields of an application and the external-integration log (007 FieldDataAccess,
-- ExternalIntegrationLogDataAccess), schema p_field. plpgsql, so the tables (tables_application.sql) are read at
-- call time.
create schema p_field;

create type p_field.tfield as (fld_id integer, app_id integer, picklist_id integer, fld_name varchar, fld_alias varchar,
    fld_description varchar, fld_datatype smallint, fld_order integer, fld_length integer, fld_zoomactivated boolean,
    fld_position_left integer, fld_position_right integer, fld_position_top integer, fld_position_bottom integer,
    fld_serializefile text, fld_precision integer, fld_scale integer, fld_mask varchar, fld_savemask boolean,
    fld_width integer, fld_operator integer, fld_ignoresymbols boolean);

-- spGetField: the fields of an application, or one by id or name.
create function p_field.spgetfield(fieldid integer default null, fieldname varchar default null, applicationid integer default null)
returns setof p_field.tfield
language plpgsql stable as $$
begin
    return query
    select f.* from field f
     where (fieldid is null or f.fld_id = fieldid)
       and (fieldname is null or upper(f.fld_name) = upper(fieldname))
       and (applicationid is null or f.app_id = applicationid)
     order by f.fld_order, f.fld_id;
end $$;

-- spGetFieldRecognize: as spGetField, the fields placed on the page for recognition (with a position).
create function p_field.spgetfieldrecognize(fieldid integer default null, fieldname varchar default null, applicationid integer default null)
returns setof p_field.tfield
language plpgsql stable as $$
begin
    return query
    select f.* from p_field.spgetfield(fieldid, fieldname, applicationid) f
     where coalesce(f.fld_position_left, f.fld_position_right, f.fld_position_top, f.fld_position_bottom) is not null;
end $$;

-- spGetFieldAndHasValue: the fields of an application, each with HASVALUE: whether a document of the application
-- ({APP}_DATA, made by 010's scripts) holds a value in it (false while there is no such table).
create function p_field.spgetfieldandhasvalue(fieldid integer default null, fieldname varchar default null, applicationid integer default null)
returns table (fld_id integer, app_id integer, picklist_id integer, fld_name varchar, fld_alias varchar,
    fld_description varchar, fld_datatype smallint, fld_order integer, fld_length integer, fld_zoomactivated boolean,
    fld_position_left integer, fld_position_right integer, fld_position_top integer, fld_position_bottom integer,
    fld_serializefile text, fld_precision integer, fld_scale integer, fld_mask varchar, fld_savemask boolean,
    fld_width integer, fld_operator integer, fld_ignoresymbols boolean, hasvalue boolean)
language plpgsql stable as $$
declare
    datatable text := (select lower(a.app_code) || '_data' from application a where a.app_id = applicationid);
    r p_field.tfield;
    has boolean;
begin
    for r in select * from p_field.spgetfield(fieldid, fieldname, applicationid) loop
        has := false;
        if to_regclass(datatable) is not null and exists (select 1 from information_schema.columns c
                where c.table_name = datatable and c.column_name = lower(r.fld_name)) then
            execute format('select exists (select 1 from %I where %I is not null)', datatable, lower(r.fld_name)) into has;
        end if;
        return query select r.*, has;
    end loop;
end $$;

-- spGetTableStructure: the columns of an application's table ({App_Code}{Table_Suffix}).
create function p_field.spgettablestructure(app_code varchar default null, table_suffix varchar default null)
returns table (column_name varchar, data_type varchar, character_maximum_length integer, is_nullable varchar)
language plpgsql stable as $$
begin
    return query
    select c.column_name::varchar, c.data_type::varchar, c.character_maximum_length::integer, c.is_nullable::varchar
      from information_schema.columns c
     where c.table_schema = 'public' and c.table_name = lower(app_code || coalesce(table_suffix, ''))
     order by c.ordinal_position;
end $$;

-- spSaveField: inserts (fieldId null) or updates a field of an application.
create function p_field.spsavefield(
    fieldid integer default null, picklistid integer default null, applicationid integer default null,
    name varchar default null, alias varchar default null, description varchar default null,
    datatype smallint default null, fieldorder integer default 0, length integer default null,
    zoomactived boolean default null, positionleft integer default null, positionright integer default null,
    positiontop integer default null, positionbottom integer default null, serializefile text default null,
    fieldprecision integer default null, scale integer default null, mask varchar default null,
    savemask boolean default false, width integer default null, operator integer default null,
    ignoresymbols boolean default false)
returns void
language plpgsql as $$
begin
    if fieldid is null then
        insert into field as f (picklist_id, app_id, fld_name, fld_alias, fld_description, fld_datatype, fld_order,
                                fld_length, fld_zoomactivated, fld_position_left, fld_position_right, fld_position_top,
                                fld_position_bottom, fld_serializefile, fld_precision, fld_scale, fld_mask, fld_savemask,
                                fld_width, fld_operator, fld_ignoresymbols)
        values (picklistid, applicationid, name, alias, description, datatype, fieldorder, length, zoomactived,
                positionleft, positionright, positiontop, positionbottom, serializefile, fieldprecision, scale, mask,
                coalesce(savemask, false), width, operator, coalesce(ignoresymbols, false));
    else
        update field f
           set picklist_id = picklistid, app_id = applicationid, fld_name = name, fld_alias = alias,
               fld_description = description, fld_datatype = datatype, fld_order = fieldorder, fld_length = length,
               fld_zoomactivated = zoomactived, fld_position_left = positionleft, fld_position_right = positionright,
               fld_position_top = positiontop, fld_position_bottom = positionbottom,
               fld_serializefile = coalesce(nullif(serializefile, ''), f.fld_serializefile),
               fld_precision = fieldprecision, fld_scale = scale, fld_mask = mask,
               fld_savemask = coalesce(savemask, false), fld_width = width, fld_operator = operator,
               fld_ignoresymbols = coalesce(ignoresymbols, false)
         where f.fld_id = fieldid;
    end if;
end $$;

-- spRemoveField: deletes a field.
create function p_field.spremovefield(fieldid integer default null)
returns void language plpgsql as $$
begin
    delete from field f where f.fld_id = spremovefield.fieldid;
end $$;

-- spInsExternalLog: one line of the external-integration log.
create function p_field.spinsexternallog(
    userid integer default null, extlogisssl boolean default null, extlogmachinename varchar default null,
    extlogmachineip varchar default null, extlogservername varchar default null, extlogserverip varchar default null,
    logdtlurl varchar default null, logdtlxml text default null)
returns void language plpgsql as $$
begin
    insert into externallog (user_id, extlog_isssl, extlog_machinename, extlog_machineip, extlog_servername,
                             extlog_serverip, logdtl_url, logdtl_xml)
    values (userid, extlogisssl, extlogmachinename, extlogmachineip, extlogservername, extlogserverip, logdtlurl, logdtlxml);
end $$;

-- 014 User
-- spInsUserSubstituteLog (014 UserSubstituteLogDataAccess): one entry of the substitutes' audit.
create function p_field.spinsusersubstitutelog(adminuserid integer default null, uslgtid integer default null, userid integer default null,
    usersbtuserid integer default null, usersbtlogperiodinitial timestamp default null, usersbtlogperiodend timestamp default null,
    usersbtlogxml text default null, usersbtlogisssl boolean default null, usersbtlogmachinename varchar default null,
    usersbtlogmachineip varchar default null, usersbtlogservername varchar default null, usersbtlogserverip varchar default null,
    usersbtlogurl varchar default null)
returns void
language plpgsql as $$
begin
    insert into user_substitute_log (admin_user_id, uslgt_id, user_id, sbt_user_id, periodinitial, periodend, usersbtlog_xml,
        isssl, machinename, machineip, servername, serverip, url)
    values (adminuserid, uslgtid, userid, usersbtuserid, usersbtlogperiodinitial, usersbtlogperiodend, usersbtlogxml,
        usersbtlogisssl, usersbtlogmachinename, usersbtlogmachineip, usersbtlogservername, usersbtlogserverip, usersbtlogurl);
end $$;
