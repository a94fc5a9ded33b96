-- Package p_User (014 UserDataAccess, UserLogDataAccess, UserPreferenceDataAccess, UserProfileDataAccess,
-- SilentLoginDataAccess), schema p_user. plpgsql, so the tables (tables_user.sql, loaded later) are read at call time.
-- Rows are shaped into the package's types with jsonb_populate_record (columns by name).
create schema if not exists p_user;

-- A user as UserBiz binds it (UserEntity, UserDetailsEntity, UserCompletedEntity); TOTALRECORDS before paging.
create type p_user.tuser as (
    user_id integer, user_login varchar, user_password varchar, user_password_hash varchar, user_name varchar,
    user_mail varchar, attdmn_name varchar, authentication_type integer, user_position varchar, comp_id integer,
    comp_alias varchar, comp_name varchar, user_registration varchar, cnt_id integer, cnt_name varchar, phone varchar,
    phone_extension varchar, user_silentlogin boolean, user_onlyintegration boolean, apppool_id integer, hmp_id integer,
    user_cpf varchar, user_passport varchar, user_mobile varchar, fil_id integer, user_sl_redirect varchar,
    user_active boolean, user_updatetoken boolean, user_locked boolean, user_passwordexpiration timestamp,
    user_insertdate timestamp, user_updatedate timestamp, totalrecords bigint);
create type p_user.tuserid as (userid integer);

-- The users that match the filters (null matches any; names and logins ignore case, names match a part), ordered
-- by orderBy (a column name, default the name) and sortDir, rows startRow..endRow; of a logged user, those of the
-- companies where he holds the permission (permissionId; any when null) (user_granted, tables_user.sql).
create function p_user.fusers(userid integer, username varchar, userlogin varchar, usermail varchar, domain varchar,
    useractive boolean, companyid integer, companyalias varchar, domainalias varchar, userloginlike varchar,
    orderby varchar, sortdir varchar, startrow integer, endrow integer, loggeduserid integer default null,
    permissionid integer default null)
returns setof p_user.tuser
language plpgsql stable as $$
begin
    return query
    select (jsonb_populate_record(null::p_user.tuser, l.r || jsonb_build_object('totalrecords', l.total))).*
      from (select to_jsonb(v) as r, count(*) over () as total,
                   row_number() over (order by
                       case when upper(sortdir) = 'DESC' then to_jsonb(v) ->> lower(coalesce(orderby, 'user_name')) end desc,
                       to_jsonb(v) ->> lower(coalesce(orderby, 'user_name')), v.user_id) as rn
              from vuser v
             where (userid is null or v.user_id = userid)
               and (username is null or v.user_name ilike '%' || username || '%')
               and (userlogin is null or upper(v.user_login) = upper(userlogin))
               and (userloginlike is null or v.user_login ilike '%' || userloginlike || '%')
               and (usermail is null or upper(v.user_mail) = upper(usermail))
               and (domain is null or upper(v.attdmn_name) = upper(domain))
               and (domainalias is null or upper(v.attdmn_name) = upper(domainalias))
               and (useractive is null or v.user_active = useractive)
               and (companyid is null or v.comp_id = companyid)
               and (companyalias is null or upper(v.comp_alias) = upper(companyalias))
               and user_granted(loggeduserid, 'p', permissionid::varchar, v.comp_id, null, null)) l
     where l.rn >= coalesce(startrow, 1) and l.rn <= coalesce(endrow, l.rn)
     order by l.rn;
end $$;

-- spGetUser / spGetUserDetails: by id, name, login, mail, domain, state (UserDataAccess.Get), or by the
-- UserEntity filters with paging (of the logged user's companies, see fusers).
create function p_user.spgetuserdetails(userid integer default null, username varchar default null,
    userlogin varchar default null, usermail varchar default null, domain varchar default null,
    useractive boolean default null, companyid integer default null, loggeduserid integer default null,
    permissionid integer default null, startrow integer default null, endrow integer default null,
    orderby varchar default null, sortdir varchar default null, userloginlike varchar default null,
    companyalias varchar default null, domainalias varchar default null)
returns setof p_user.tuser
language plpgsql stable as $$
begin
    return query select * from p_user.fusers(userid, username, userlogin, usermail, domain, useractive, companyid,
        companyalias, domainalias, userloginlike, orderby, sortdir, startrow, endrow, loggeduserid, permissionid);
end $$;

create function p_user.spgetuser(userid integer default null, username varchar default null,
    userlogin varchar default null, usermail varchar default null, domain varchar default null,
    useractive boolean default null, companyid integer default null, loggeduserid integer default null,
    permissionid integer default null, startrow integer default null, endrow integer default null,
    orderby varchar default null, sortdir varchar default null, userloginlike varchar default null,
    companyalias varchar default null, domainalias varchar default null)
returns setof p_user.tuser
language plpgsql stable as $$
begin
    return query select * from p_user.fusers(userid, username, userlogin, usermail, domain, useractive, companyid,
        companyalias, domainalias, userloginlike, orderby, sortdir, startrow, endrow, loggeduserid, permissionid);
end $$;

-- spGetUserToLoginByLogin / ByEmail: the user of a domain with that login (or e-mail).
create function p_user.spgetusertologinbylogin(userlogin varchar default null, domain varchar default null)
returns setof p_user.tuser
language plpgsql stable as $$
begin
    return query select * from p_user.fusers(null, null, userlogin, null, domain, null, null, null, null, null, null, null, null, null);
end $$;

create function p_user.spgetusertologinbyemail(useremail varchar default null, domain varchar default null)
returns setof p_user.tuser
language plpgsql stable as $$
begin
    return query select * from p_user.fusers(null, null, null, useremail, domain, null, null, null, null, null, null, null, null, null);
end $$;

-- spGetUserCompleted: one user with every column (of the logged user's companies, see fusers).
create function p_user.spgetusercompleted(userid integer default null, loggeduserid integer default null, permissionid integer default null)
returns setof p_user.tuser
language plpgsql stable as $$
begin
    return query select * from p_user.fusers(userid, null, null, null, null, null, null, null, null, null, null, null, null, null,
        loggeduserid, permissionid);
end $$;

-- spGetUsersByCompanyId: the users of a company.
create function p_user.spgetusersbycompanyid(companyid integer default null)
returns setof p_user.tuser
language plpgsql stable as $$
begin
    return query select * from p_user.fusers(null, null, null, null, null, null, companyid, null, null, null, null, null, null, null);
end $$;

-- spGetUserByApplicationPool: the users whose application pool is that application.
create function p_user.spgetuserbyapplicationpool(applicationid integer default null)
returns setof p_user.tuser
language plpgsql stable as $$
begin
    return query select f.* from p_user.fusers(null, null, null, null, null, null, null, null, null, null, null, null, null, null) f
     where f.apppool_id = applicationid;
end $$;

-- spGetUserByApplication: the users whose access groups grant a permission on the application, paged.
create function p_user.spgetuserbyapplication(applicationid integer default null, startrow integer default null, endrow integer default null)
returns setof p_user.tuser
language plpgsql stable as $$
begin
    return query
    select (jsonb_populate_record(null::p_user.tuser, to_jsonb(f) || jsonb_build_object('totalrecords', count(*) over ()))).*
      from (select f.* from p_user.fusers(null, null, null, null, null, null, null, null, null, null, null, null, null, null) f
             where exists (select 1 from accessgroup_users gu join accgrp_permission p on p.accgrp_id = gu.accgrp_id
                            where gu.user_id = f.user_id and p.app_id = applicationid)
             order by f.user_name, f.user_id) f
    offset coalesce(startrow, 1) - 1 limit coalesce(endrow - coalesce(startrow, 1) + 1, null);
end $$;

-- spGetUserToAddAccessGroup: the users not yet in the access group, by name and state, paged (of the logged user's
-- companies, see fusers).
create function p_user.spgetusertoaddaccessgroup(accessgroupid integer default null, username varchar default null,
    useractive boolean default null, loggeduserid integer default null, startrow integer default null,
    endrow integer default null, permissionid integer default null)
returns setof p_user.tuser
language plpgsql stable as $$
begin
    return query
    select (jsonb_populate_record(null::p_user.tuser, to_jsonb(f) || jsonb_build_object('totalrecords', count(*) over ()))).*
      from (select f.* from p_user.fusers(null, username, null, null, null, useractive, null, null, null, null, null, null, null, null,
                                         loggeduserid, permissionid) f
             where not exists (select 1 from accessgroup_users gu where gu.accgrp_id = accessgroupid and gu.user_id = f.user_id)
             order by f.user_name, f.user_id) f
    offset coalesce(startrow, 1) - 1 limit coalesce(endrow - coalesce(startrow, 1) + 1, null);
end $$;

-- spGetUserToAssume: the users whose substitute the logged user is today (userId, userName, companyAlias narrow) and
-- who hold the permission (permissionId; any when null) at their company (user_granted, tables_user.sql), paged.
create function p_user.spgetusertoassume(startrow integer default null, endrow integer default null, userid integer default null,
    username varchar default null, companyalias varchar default null, permissionid integer default null, loggeduserid integer default null)
returns setof p_user.tuser
language plpgsql stable as $$
begin
    return query
    select (jsonb_populate_record(null::p_user.tuser, to_jsonb(f) || jsonb_build_object('totalrecords', count(*) over ()))).*
      from (select f.* from p_user.fusers(userid, username, null, null, null, true, null, companyalias, null, null, null, null, null, null) f
             where exists (select 1 from user_substitute s where s.user_id = f.user_id and s.sbt_user_id = loggeduserid
                              and now() between coalesce(s.usersbt_periodinitial, '-infinity') and coalesce(s.usersbt_periodend, 'infinity'))
               and user_granted(f.user_id, 'p', permissionid::varchar, f.comp_id, null, null)
             order by f.user_name, f.user_id) f
    offset coalesce(startrow, 1) - 1 limit coalesce(endrow - coalesce(startrow, 1) + 1, null);
end $$;

-- spSaveUser: inserts (userId null) or updates a user; the new id comes back as the column userId.
-- The password (a hash) is kept when none is given; forcenChangePassword makes it expire now.
create function p_user.spsaveuser(userid integer default null, login varchar default null, password varchar default null,
    name varchar default null, mail varchar default null, authenticatetype integer default null, "position" varchar default null,
    companyid integer default null, registration varchar default null, countryid integer default null, phone varchar default null,
    phoneextension varchar default null, silentlogin boolean default false, onlyintegration boolean default false,
    apppoolid integer default null, homepageid integer default null, cpf varchar default null, passport varchar default null,
    mobile varchar default null, fileid integer default null, slredirect varchar default null, forcenchangepassword boolean default false)
returns p_user.tuserid
language plpgsql as $$
declare
    newid integer := userid;
begin
    if newid is null then
        insert into users (user_login, user_password_hash, user_name, user_mail, attdmn_id, user_position, comp_id,
            user_registration, cnt_id, phone, phone_extension, user_silentlogin, user_onlyintegration, apppool_id, hmp_id,
            user_cpf, user_passport, user_mobile, fil_id, user_sl_redirect, user_forcechangepassword)
        values (login, password, name, mail, coalesce(authenticatetype, 1), "position", companyid, registration, countryid, phone,
            phoneextension, coalesce(silentlogin, false), coalesce(onlyintegration, false), apppoolid, homepageid, cpf, passport,
            mobile, fileid, slredirect, coalesce(forcenchangepassword, false))
        returning users.user_id into newid;
        insert into user_password_history (user_id, user_password) values (newid, password);
    else
        update users u set user_login = login, user_password_hash = coalesce(password, u.user_password_hash), user_name = name,
            user_mail = mail, attdmn_id = coalesce(authenticatetype, u.attdmn_id), user_position = "position", comp_id = companyid,
            user_registration = registration, cnt_id = countryid, phone = spsaveuser.phone, phone_extension = phoneextension,
            user_silentlogin = coalesce(silentlogin, false), user_onlyintegration = coalesce(onlyintegration, false),
            apppool_id = apppoolid, hmp_id = homepageid, user_cpf = cpf, user_passport = passport, user_mobile = mobile,
            fil_id = fileid, user_sl_redirect = slredirect, user_updatedate = now()
         where u.user_id = newid;
    end if;
    return row(newid);
end $$;

-- spSaveUserNameAndMail
create function p_user.spsaveusernameandmail(userid integer default null, name varchar default null, mail varchar default null)
returns void
language plpgsql as $$
begin
    update users set user_name = name, user_mail = mail, user_updatedate = now() where user_id = userid;
end $$;

-- spActiveUser
create function p_user.spactiveuser(userid integer default null, useractive boolean default null)
returns void
language plpgsql as $$
begin
    update users set user_active = useractive, user_updatedate = now() where user_id = userid;
end $$;

-- spUpdUserPassword: the new password (a hash) of the user with that login, kept in the history; a forced change
-- makes it expire at once.
create function p_user.spupduserpassword(userlogin varchar default null, userpassword varchar default null,
    forcechangepassword boolean default false)
returns void
language plpgsql as $$
begin
    update users set user_password_hash = userpassword, user_password = null, user_passworddate = now(),
           user_forcechangepassword = coalesce(forcechangepassword, false), user_updatedate = now()
     where upper(user_login) = upper(userlogin);
    insert into user_password_history (user_id, user_password)
    select user_id, userpassword from users where upper(user_login) = upper(userlogin);
end $$;

-- spUpdUserPasswordRetryCount: retryValue sets the count of failed logins; null adds one.
create function p_user.spupduserpasswordretrycount(userid integer default null, retryvalue integer default null)
returns void
language plpgsql as $$
begin
    update users set user_passwordretry = coalesce(retryvalue, user_passwordretry + 1) where user_id = userid;
end $$;

-- spAlreadyUsedPassword: how many of the user's last passwords (the company's lastPasswordsToCheck) equal it.
create function p_user.spalreadyusedpassword(userid integer default null, password varchar default null)
returns table (used bigint)
language plpgsql stable as $$
begin
    return query
    select count(*) from (select h.user_password from user_password_history h where h.user_id = userid
                           order by h.insertdate desc
                           limit (select coalesce(c.comp_lastpasswordstocheck, 0) from users u
                                    left join company c on c.comp_id = u.comp_id where u.user_id = userid)) l
     where l.user_password = password;
end $$;

-- spGetUserSLRedirect
create function p_user.spgetuserslredirect(userid integer default null)
returns table (user_sl_redirect varchar)
language plpgsql stable as $$
begin
    return query select u.user_sl_redirect from users u where u.user_id = userid;
end $$;

-- spSaveUserLog: one entry of the user audit.
create function p_user.spsaveuserlog(userid integer default null, userlogon varchar default null, userlogtypeid integer default null,
    useradminid integer default null, useradmin varchar default null, userxml text default null, userurl varchar default null,
    userlogisssl boolean default null, userlogmachineclient varchar default null, userlogmachineip varchar default null,
    userlogservername varchar default null, userlogserverip varchar default null, accessgroupid varchar default null)
returns void
language plpgsql as $$
begin
    insert into user_log (user_id, user_login, userlogtype_id, useradmin_id, user_admin, userlog_xml, userlog_url, userlog_isssl,
        userlog_machineclient, userlog_machineip, userlog_servername, userlog_serverip, accgrp_id)
    values (userid, userlogon, userlogtypeid, useradminid, useradmin, userxml, userurl, userlogisssl, userlogmachineclient,
        userlogmachineip, userlogservername, userlogserverip, accessgroupid);
end $$;

-- spGetUserLog: the audit by period, user, administrator and type, newest first, paged.
create function p_user.spgetuserlog(startdate timestamp default null, enddate timestamp default null, userlogon varchar default null,
    useradmin varchar default null, userlogtypeid integer default null, startrow integer default null, endrow integer default null)
returns table (userlog_id integer, user_id integer, user_login varchar, userlogtype_id integer, useradmin_id integer,
    user_admin varchar, userlog_xml text, userlog_url varchar, userlog_machineclient varchar, userlog_machineip varchar,
    accgrp_id varchar, userlog_insertdate timestamp, totalrecords bigint)
language plpgsql stable as $$
begin
    return query
    select l.userlog_id, l.user_id, l.user_login, l.userlogtype_id, l.useradmin_id, l.user_admin, l.userlog_xml, l.userlog_url,
           l.userlog_machineclient, l.userlog_machineip, l.accgrp_id, l.userlog_insertdate, count(*) over ()
      from user_log l
     where (startdate is null or l.userlog_insertdate >= startdate)
       and (enddate is null or l.userlog_insertdate <= enddate)
       and (userlogon is null or upper(l.user_login) = upper(userlogon))
       and (useradmin is null or upper(l.user_admin) = upper(useradmin))
       and (userlogtypeid is null or l.userlogtype_id = userlogtypeid)
     order by l.userlog_id desc
    offset coalesce(startrow, 1) - 1 limit coalesce(endrow - coalesce(startrow, 1) + 1, null);
end $$;

-- spGetUserPreference / spSaveUserPreference / spDeleteUserPreference: a user's saved value for a process,
-- profile or picklist and a search type (null matches null; the delete with no user: every user's).
create function p_user.spgetuserpreference(userid integer default null, processid integer default null, profileid integer default null,
    picklistid integer default null, userprefsearchtype varchar default null)
returns table (user_id integer, proc_id integer, prf_id integer, pick_id integer, usrprf_value text, usrprf_searchtype varchar)
language plpgsql stable as $$
begin
    return query
    select p.user_id, p.proc_id, p.prf_id, p.pick_id, p.usrprf_value, p.usrprf_searchtype from user_preference p
     where p.user_id = userid and p.proc_id is not distinct from processid and p.prf_id is not distinct from profileid
       and p.pick_id is not distinct from picklistid and p.usrprf_searchtype is not distinct from userprefsearchtype;
end $$;

create function p_user.spdeleteuserpreference(userid integer default null, processid integer default null, profileid integer default null,
    picklistid integer default null, userprefsearchtype varchar default null)
returns void
language plpgsql as $$
begin
    delete from user_preference p
     where (userid is null or p.user_id = userid) and p.proc_id is not distinct from processid and p.prf_id is not distinct from profileid
       and p.pick_id is not distinct from picklistid and p.usrprf_searchtype is not distinct from userprefsearchtype;
end $$;

create function p_user.spsaveuserpreference(userid integer default null, processid integer default null, profileid integer default null,
    picklistid integer default null, userprefvalue text default null, userprefsearchtype varchar default null)
returns void
language plpgsql as $$
begin
    perform p_user.spdeleteuserpreference(userid, processid, profileid, picklistid, userprefsearchtype);
    insert into user_preference (user_id, proc_id, prf_id, pick_id, usrprf_value, usrprf_searchtype)
    values (userid, processid, profileid, picklistid, userprefvalue, userprefsearchtype);
end $$;

-- User profiles: spGetUserProfile (the profiles of a user / users of a profile), spGetUserProfileGroup (by user
-- name and state, of the logged user's companies as in fusers), spSaveUserProfile / spDeleteUserProfile (comma lists of profile and user ids: every pair; for the
-- delete, a list left null (UserProfileDataAccess sends an empty one so) matches any, both null none).
create function p_user.spgetuserprofile(profileid integer default null, userid integer default null,
    startrow integer default null, endrow integer default null)
returns table (user_id integer, user_name varchar, prf_id integer, prf_name varchar, comp_id integer, comp_name varchar,
    userprf_insertdate timestamp, totalrecords bigint)
language plpgsql stable as $$
begin
    return query
    select up.user_id, u.user_name, up.prf_id, p.prf_name, p.comp_id, c.comp_name, up.userprf_insertdate, count(*) over ()
      from user_profile up join users u on u.user_id = up.user_id join profile p on p.prf_id = up.prf_id
      left join company c on c.comp_id = p.comp_id
     where (profileid is null or up.prf_id = profileid) and (userid is null or up.user_id = userid)
     order by u.user_name, p.prf_name
    offset coalesce(startrow, 1) - 1 limit coalesce(endrow - coalesce(startrow, 1) + 1, null);
end $$;

create function p_user.spgetuserprofilegroup(profileid integer default null, username varchar default null,
    useractive boolean default null, loggeduserid integer default null, permissionid integer default null,
    startrow integer default null, endrow integer default null)
returns table (user_id integer, user_name varchar, prf_id integer, prf_name varchar, comp_id integer, comp_name varchar,
    userprf_insertdate timestamp, totalrecords bigint)
language plpgsql stable as $$
begin
    return query
    select up.user_id, u.user_name, up.prf_id, p.prf_name, p.comp_id, c.comp_name, up.userprf_insertdate, count(*) over ()
      from user_profile up join users u on u.user_id = up.user_id join profile p on p.prf_id = up.prf_id
      left join company c on c.comp_id = p.comp_id
     where (profileid is null or up.prf_id = profileid) and (username is null or u.user_name ilike '%' || username || '%')
       and (useractive is null or u.user_active = useractive)
       and user_granted(loggeduserid, 'p', permissionid::varchar, u.comp_id, null, null)
     order by u.user_name, p.prf_name
    offset coalesce(startrow, 1) - 1 limit coalesce(endrow - coalesce(startrow, 1) + 1, null);
end $$;

create function p_user.spsaveuserprofile(profileids varchar default null, userids varchar default null)
returns void
language plpgsql as $$
begin
    insert into user_profile (user_id, prf_id)
    select u::integer, p::integer
      from unnest(string_to_array(userids, ',')) u, unnest(string_to_array(profileids, ',')) p
     where trim(u) <> '' and trim(p) <> ''
    on conflict do nothing;
end $$;

create function p_user.spdeleteuserprofile(profileids varchar default null, userids varchar default null)
returns void
language plpgsql as $$
begin
    delete from user_profile
     where (userids is not null or profileids is not null)
       and (userids is null or user_id::text = any (string_to_array(userids, ',')))
       and (profileids is null or prf_id::text = any (string_to_array(profileids, ',')));
end $$;

-- Silent login protocols: the XML of a protocol (active, not expired; validateAccess: within its access limit),
-- the list (periods _A.._B, paged), insert, delete, update (state and user, or an error) and access count.
create function p_user.spgetsilentlogin(protocol uuid default null, validateaccess boolean default null)
returns table (sl_xml text)
language plpgsql stable as $$
begin
    return query
    select s.sl_xml from silent_login s
     where s.sl_protocol = protocol and s.sl_active and (s.sl_expires is null or s.sl_expires > now())
       and (not coalesce(validateaccess, false) or s.sl_limitaccess = 0 or s.sl_accesscount < s.sl_limitaccess);
end $$;

create function p_user.spgetsilentloginpaged(protocol varchar default null, expires_a timestamp default null,
    expires_b timestamp default null, insertdate_a timestamp default null, insertdate_b timestamp default null,
    updatedate_a timestamp default null, updatedate_b timestamp default null, lastaccess_a timestamp default null,
    lastaccess_b timestamp default null, module varchar default null, identification varchar default null,
    "user" varchar default null, active boolean default null, limiteaccess integer default null,
    startrow integer default null, endrow integer default null, orderby varchar default null, sortdir varchar default null)
returns table (sl_protocol uuid, sl_expires timestamp, sl_module varchar, sl_identification varchar, sl_user varchar,
    sl_limitaccess smallint, sl_accesscount integer, sl_active boolean, sl_error text, sl_insertdate timestamp,
    sl_updatedate timestamp, sl_lastaccess timestamp, totalrecords bigint)
language plpgsql stable as $$
begin
    return query
    select s.sl_protocol, s.sl_expires, s.sl_module, s.sl_identification, s.sl_user, s.sl_limitaccess, s.sl_accesscount,
           s.sl_active, s.sl_error, s.sl_insertdate, s.sl_updatedate, s.sl_lastaccess, count(*) over ()
      from silent_login s
     where (protocol is null or s.sl_protocol::text = lower(protocol))
       and (expires_a is null or s.sl_expires >= expires_a) and (expires_b is null or s.sl_expires <= expires_b)
       and (insertdate_a is null or s.sl_insertdate >= insertdate_a) and (insertdate_b is null or s.sl_insertdate <= insertdate_b)
       and (updatedate_a is null or s.sl_updatedate >= updatedate_a) and (updatedate_b is null or s.sl_updatedate <= updatedate_b)
       and (lastaccess_a is null or s.sl_lastaccess >= lastaccess_a) and (lastaccess_b is null or s.sl_lastaccess <= lastaccess_b)
       and (module is null or upper(s.sl_module) = upper(module))
       and (identification is null or s.sl_identification ilike '%' || identification || '%')
       and ("user" is null or upper(s.sl_user) = upper("user"))
       and (active is null or s.sl_active = active)
       and (limiteaccess is null or s.sl_limitaccess = limiteaccess)
     order by case when upper(sortdir) = 'DESC' then to_jsonb(s) ->> lower(coalesce(orderby, 'sl_insertdate')) end desc,
              to_jsonb(s) ->> lower(coalesce(orderby, 'sl_insertdate'))
    offset coalesce(startrow, 1) - 1 limit coalesce(endrow - coalesce(startrow, 1) + 1, null);
end $$;

create function p_user.spinssilentlogin(protocol uuid default null, xml text default null, expires timestamp default null,
    module varchar default null, identification varchar default null, "user" varchar default null, limitaccess smallint default 0)
returns void
language plpgsql as $$
begin
    insert into silent_login (sl_protocol, sl_xml, sl_expires, sl_module, sl_identification, sl_user, sl_limitaccess)
    values (protocol, xml, expires, module, identification, "user", coalesce(limitaccess, 0));
end $$;

create function p_user.spdelsilentlogin(protocol uuid default null)
returns void
language plpgsql as $$
begin
    delete from silent_login where sl_protocol = protocol;
end $$;

create function p_user.spupdsilentlogin(protocol uuid default null, active boolean default null, "user" varchar default null,
    error text default null)
returns void
language plpgsql as $$
begin
    update silent_login s set sl_active = coalesce(active, s.sl_active), sl_user = coalesce("user", s.sl_user),
           sl_error = coalesce(error, s.sl_error), sl_updatedate = now()
     where s.sl_protocol = protocol;
end $$;

create function p_user.spupdsilentloginlimitaccess(protocol uuid default null)
returns void
language plpgsql as $$
begin
    update silent_login set sl_accesscount = sl_accesscount + 1, sl_lastaccess = now() where sl_protocol = protocol;
end $$;
