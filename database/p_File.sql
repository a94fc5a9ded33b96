-- Package p_File: files kept in the database as Base64 text, e.g. company logos and user pictures
-- (007 FileDataAccess), schema p_file. plpgsql, so the tables are read at call time.
create schema p_file;

create type p_file.tid as (id integer);

-- spGetFile: one file.
create function p_file.spgetfile(id integer default null)
returns table (fil_id integer, fil_name varchar, fil_filename varchar, fil_alias varchar, fil_rawdata text,
    user_login varchar, fil_insertdate timestamp, fil_updatedate timestamp)
language plpgsql stable as $$
begin
    return query
    select f.fil_id, f.fil_name, f.fil_filename, f.fil_alias, f.fil_rawdata, f.user_login, f.fil_insertdate,
           f.fil_updatedate
      from files f where f.fil_id = spgetfile.id;
end $$;

-- spGetUserImageProfile: the picture of a user (the file named by the user's FIL_ID in 014's users table).
create function p_file.spgetuserimageprofile(userid integer default null)
returns table (fil_rawdata text)
language plpgsql stable as $$
begin
    return query execute 'select f.fil_rawdata from files f join users u on u.fil_id = f.fil_id where u.user_id = $1'
                 using userid;
end $$;

-- spSaveFile: inserts (id null) or updates a file; its id comes back as "id".
create function p_file.spsavefile(
    id integer default null, name varchar default null, filename varchar default null, alias varchar default null,
    rawdata text default null, userlogin varchar default null)
returns setof p_file.tid
language plpgsql as $$
begin
    if id is null then
        return query
        insert into files (fil_name, fil_filename, fil_alias, fil_rawdata, user_login)
        values (name, filename, alias, rawdata, userlogin) returning fil_id;
    else
        return query
        update files f set fil_name = name, fil_filename = filename, fil_alias = alias, fil_rawdata = rawdata,
                           user_login = userlogin, fil_updatedate = now()
         where f.fil_id = spsavefile.id returning f.fil_id;
    end if;
end $$;
