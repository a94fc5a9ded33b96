-- Package p_ProcessProfile (014 ProcessProfileDataAccess): a process's settings per profile, schema p_processprofile.
create schema if not exists p_processprofile;

create function p_processprofile.spgetprocessprofile(profileid integer default null, processid integer default null)
returns table (proc_id integer, prf_id integer, procprf_setting text, procprf_publishedfile text, procprf_insertdate timestamp,
    procprf_updatedate timestamp, user_login varchar, procprf_hashcode integer)
language plpgsql stable as $$
begin
    return query
    select p.proc_id, p.prf_id, p.procprf_setting, p.procprf_publishedfile, p.procprf_insertdate, p.procprf_updatedate,
           p.user_login, p.procprf_hashcode
      from process_profile p
     where (profileid is null or p.prf_id = profileid) and (processid is null or p.proc_id = processid)
     order by p.proc_id, p.prf_id;
end $$;

-- spSaveProcessProfile: inserts or replaces the settings of the process for the profile.
create function p_processprofile.spsaveprocessprofile(processid integer default null, profileid integer default null,
    setting text default null, publishedfile text default null, userlogin varchar default null,
    xmlhashcode integer default null, userid bigint default null)
returns void
language plpgsql as $$
begin
    insert into process_profile (proc_id, prf_id, procprf_setting, procprf_publishedfile, user_login, procprf_hashcode, user_id)
    values (processid, profileid, setting, publishedfile, userlogin, xmlhashcode, userid)
    on conflict (proc_id, prf_id) do update set procprf_setting = excluded.procprf_setting,
        procprf_publishedfile = excluded.procprf_publishedfile, user_login = excluded.user_login,
        procprf_hashcode = excluded.procprf_hashcode, user_id = excluded.user_id, procprf_updatedate = now();
end $$;

create function p_processprofile.spdeleteprocessprofile(processid integer default null, profileid integer default null)
returns void
language plpgsql as $$
begin
    delete from process_profile where proc_id = processid and prf_id = profileid;
end $$;
