-- Package p_Index: its procedures as functions of the schema p_index.
create schema if not exists p_index;

-- 014 User
-- spInsertUserPasswordReset / spGetUserPasswordReset (014 UserPasswordResetDataAccess): password-reset tokens.
create function p_index.spinsertuserpasswordreset(token varchar default null, key uuid default null, userid integer default null,
    insertdate timestamp default null)
returns void
language plpgsql as $$
begin
    insert into user_password_reset (userpwrst_token, userpwrst_key, user_id, userpwrst_insertdate)
    values (token, key, userid, coalesce(insertdate, now()));
end $$;

create function p_index.spgetuserpasswordreset(token varchar default null)
returns table (userpwrst_id integer, userpwrst_token varchar, userpwrst_key uuid, user_id integer, userpwrst_insertdate timestamp)
language plpgsql stable as $$
begin
    return query
    select r.userpwrst_id, r.userpwrst_token, r.userpwrst_key, r.user_id, r.userpwrst_insertdate
      from user_password_reset r where r.userpwrst_token = token order by r.userpwrst_id desc limit 1;
end $$;
