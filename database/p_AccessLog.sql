-- Package p_AccessLog (014 AccessLogDataAccess): the access log (logins, logouts), schema p_accesslog.
create schema if not exists p_accesslog;

create function p_accesslog.spsaveaccesslog(accesslogtypeid integer default null, userlogin varchar default null, ip varchar default null,
    userloginadhoc varchar default null, browsername varchar default null, browserversion varchar default null,
    operatingsystem varchar default null, accessdetails text default null)
returns void
language plpgsql as $$
begin
    insert into access_log (acclogtype_id, user_login, acclog_ip, acclog_useradhoc, acclog_browsername, acclog_browserversion,
        acclog_os, acclog_details)
    values (accesslogtypeid, userlogin, ip, userloginadhoc, browsername, browserversion, operatingsystem, accessdetails);
end $$;
