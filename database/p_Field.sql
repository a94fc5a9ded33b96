-- Package p_Field: its procedures as functions of the schema p_field.
create schema if not exists p_field;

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
