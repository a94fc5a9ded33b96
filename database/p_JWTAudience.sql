-- Package p_JWTAudience (014 JWTAudienceDataAccess): JWT audiences and the tokens already used, schema p_jwtaudience.
create schema if not exists p_jwtaudience;

-- spGetJWTAudience: the active audience with that uid.
create function p_jwtaudience.spgetjwtaudience(uid uuid default null)
returns table (jwt_id integer, jwt_name varchar, jwt_secret varchar, jwt_encryption_key varchar, comp_id integer)
language plpgsql stable as $$
begin
    return query select j.jwt_id, j.jwt_name, j.jwt_secret, j.jwt_encryption_key, j.comp_id
      from jwt_audience j where j.jwt_uid = uid and j.jwt_active;
end $$;

create function p_jwtaudience.spgetfirstaudienceactive()
returns table (jwt_id integer, jwt_uid uuid, jwt_name varchar, jwt_secret varchar, jwt_encryption_key varchar, comp_id integer)
language plpgsql stable as $$
begin
    return query select j.jwt_id, j.jwt_uid, j.jwt_name, j.jwt_secret, j.jwt_encryption_key, j.comp_id
      from jwt_audience j where j.jwt_active order by j.jwt_id limit 1;
end $$;

-- spGetAudienceTokenLog / spInsAudienceTokenLog: a token id (jti) is accepted once.
create function p_jwtaudience.spgetaudiencetokenlog(jti varchar default null)
returns table (jti_used varchar, insertdate timestamp)
language plpgsql stable as $$
begin
    return query select l.jti, l.insertdate from jwt_audience_token_log l where l.jti = spgetaudiencetokenlog.jti;
end $$;

create function p_jwtaudience.spinsaudiencetokenlog(jti varchar default null, token text default null)
returns void
language plpgsql as $$
begin
    insert into jwt_audience_token_log (jti, token) values (spinsaudiencetokenlog.jti, token);
end $$;
