-- Package p_AccessControl (014 AccessControlDataAccess): the users' permission tokens, schema p_accesscontrol.
create schema if not exists p_accesscontrol;

-- spGetGroupedPermissions: the permissions that the user's enabled access groups grant, with the company and owner
-- of owner- and application-level grants; the group's kind as 1/0 (AccessControlBiz selects "ACCGRP_WEB = 1").
create function p_accesscontrol.spgetgroupedpermissions(userid integer default null)
returns table (comp_id integer, ownr_id integer, app_id integer, prm_group varchar, prm_position integer,
    accgrp_integration integer, accgrp_web integer)
language plpgsql stable as $$
begin
    return query
    select distinct coalesce(gp.comp_id, o.comp_id), coalesce(gp.ownr_id, a.ownr_id), gp.app_id, p.prm_group, p.prm_position,
           g.accgrp_integration::integer, g.accgrp_web::integer
      from accessgroup_users gu
      join access_group g on g.accgrp_id = gu.accgrp_id and not g.accgrp_disabled
      join accgrp_permission gp on gp.accgrp_id = g.accgrp_id
      join permission p on p.prm_id = gp.prm_id
      left join application a on a.app_id = gp.app_id
      left join owner o on o.ownr_id = coalesce(gp.ownr_id, a.ownr_id)
     where gu.user_id = userid;
end $$;

-- spDelToken / spSaveToken: the user's tokens, one per company/owner/application and kind.
create function p_accesscontrol.spdeltoken(userid integer default null)
returns void
language plpgsql as $$
begin
    delete from user_token where user_id = userid;
end $$;

create function p_accesscontrol.spsavetoken(userid integer default null, compid integer default null, ownrid integer default null,
    appid integer default null, token varchar default null, isintegration boolean default false)
returns void
language plpgsql as $$
begin
    insert into user_token (user_id, comp_id, ownr_id, app_id, usertkn_token, usertkn_integration)
    values (userid, compid, ownrid, appid, token, coalesce(isintegration, false));
end $$;

-- spGetUserToken: the token of the most specific level that holds the company/owner/application asked for.
create function p_accesscontrol.spgetusertoken(userid integer default null, companyid integer default null,
    ownerid integer default null, appid integer default null, isintegration boolean default false)
returns table (usertkn_token varchar)
language plpgsql stable as $$
begin
    return query
    select t.usertkn_token from user_token t
     where t.user_id = userid and t.usertkn_integration = coalesce(isintegration, false)
       and (t.comp_id is null or t.comp_id = companyid) and (t.ownr_id is null or t.ownr_id = ownerid)
       and (t.app_id is null or t.app_id = appid)
     order by t.app_id nulls last, t.ownr_id nulls last, t.comp_id nulls last
     limit 1;
end $$;

-- spGetUserAllTokens: every token of the user of that kind.
create function p_accesscontrol.spgetuseralltokens(userid integer default null, isintegration boolean default false)
returns table (comp_id integer, ownr_id integer, app_id integer, usertkn_token varchar)
language plpgsql stable as $$
begin
    return query
    select t.comp_id, t.ownr_id, t.app_id, t.usertkn_token from user_token t
     where t.user_id = userid and t.usertkn_integration = coalesce(isintegration, false)
     order by t.comp_id nulls first, t.ownr_id nulls first, t.app_id nulls first;
end $$;

-- spRecalculateToken: marks the user's tokens for recalculation at the next login.
create function p_accesscontrol.sprecalculatetoken(userid integer default null)
returns void
language plpgsql as $$
begin
    update users set user_updatetoken = true where user_id = userid;
end $$;
