-- Package p_UserSubstitute (014 UserSubstituteDataAccess): who may act for a user in a period, schema p_usersubstitute.
create schema if not exists p_usersubstitute;

create type p_usersubstitute.tid as (id integer);

-- spGetUserSubstitute: the substitutes of a user (narrowed by substitute id / name), ordered.
create function p_usersubstitute.spgetusersubstitute(userid integer default null, usersubstituteid integer default null,
    usersubstitutename varchar default null, orderby varchar default null, sortdir varchar default null)
returns table (usersbt_id integer, user_id integer, sbt_user_id integer, user_name varchar, user_login varchar,
    usersbt_periodinitial timestamp, usersbt_periodend timestamp, usersbt_observation varchar, usersbt_insertdate timestamp)
language plpgsql stable as $$
begin
    return query
    select s.usersbt_id, s.user_id, s.sbt_user_id, u.user_name, u.user_login, s.usersbt_periodinitial, s.usersbt_periodend,
           s.usersbt_observation, s.usersbt_insertdate
      from user_substitute s join users u on u.user_id = s.sbt_user_id
     where s.user_id = userid and (usersubstituteid is null or s.sbt_user_id = usersubstituteid)
       and (usersubstitutename is null or u.user_name ilike '%' || usersubstitutename || '%')
     order by case when upper(sortdir) = 'DESC' then (to_jsonb(s) || to_jsonb(u)) ->> lower(coalesce(orderby, 'user_name')) end desc,
              (to_jsonb(s) || to_jsonb(u)) ->> lower(coalesce(orderby, 'user_name'));
end $$;

-- spGetUserWhoCanIAssume: the users whose substitute subUserId is today (userId / userName narrow);
-- spGetUserWhoCanIAssumePeriodToExpire (cut to 30 characters): the same, ending within a day.
create function p_usersubstitute.spgetuserwhocaniassume(subuserid integer default null, userid integer default null, username varchar default null)
returns table (usersbt_id integer, user_id integer, user_name varchar, user_login varchar, usersbt_periodinitial timestamp,
    usersbt_periodend timestamp)
language plpgsql stable as $$
begin
    return query
    select s.usersbt_id, s.user_id, u.user_name, u.user_login, s.usersbt_periodinitial, s.usersbt_periodend
      from user_substitute s join users u on u.user_id = s.user_id
     where s.sbt_user_id = subuserid and u.user_active
       and now() between coalesce(s.usersbt_periodinitial, '-infinity') and coalesce(s.usersbt_periodend, 'infinity')
       and (userid is null or s.user_id = userid) and (username is null or u.user_name ilike '%' || username || '%')
     order by u.user_name;
end $$;

create function p_usersubstitute.spgetuserwhocaniassumeperiodto(subuserid integer default null, userid integer default null, username varchar default null)
returns table (usersbt_id integer, user_id integer, user_name varchar, user_login varchar, usersbt_periodinitial timestamp,
    usersbt_periodend timestamp)
language plpgsql stable as $$
begin
    return query
    select a.* from p_usersubstitute.spgetuserwhocaniassume(subuserid, userid, username) a
     where a.usersbt_periodend is not null and a.usersbt_periodend <= now() + interval '1 day';
end $$;

create function p_usersubstitute.spgetcountwhocaniassume(subuserid integer default null)
returns table (total bigint)
language plpgsql stable as $$
begin
    return query select count(*) from p_usersubstitute.spgetuserwhocaniassume(subuserid, null, null);
end $$;

-- spSaveUserSubstitute: inserts (id null) or updates; the id comes back as the column id.
create function p_usersubstitute.spsaveusersubstitute(id integer default null, userid integer default null, subuserid integer default null,
    periodinitial timestamp default null, periodend timestamp default null, observation varchar default null)
returns p_usersubstitute.tid
language plpgsql as $$
declare
    newid integer := spsaveusersubstitute.id;
begin
    if newid is null then
        insert into user_substitute (user_id, sbt_user_id, usersbt_periodinitial, usersbt_periodend, usersbt_observation)
        values (userid, subuserid, periodinitial, periodend, observation) returning usersbt_id into newid;
    else
        update user_substitute set user_id = userid, sbt_user_id = subuserid, usersbt_periodinitial = periodinitial,
               usersbt_periodend = periodend, usersbt_observation = observation
         where usersbt_id = newid;
    end if;
    return row(newid);
end $$;

-- spDeletetUserSubstitute (sic): removes a substitution of the current user.
create function p_usersubstitute.spdeletetusersubstitute(id integer default null, currentuserid integer default null)
returns void
language plpgsql as $$
begin
    delete from user_substitute s where s.usersbt_id = spdeletetusersubstitute.id
       and (currentuserid is null or s.user_id = currentuserid);
end $$;

create function p_usersubstitute.spremoveallsubstitutes(userid integer default null)
returns void
language plpgsql as $$
begin
    delete from user_substitute where user_id = userid;
end $$;
