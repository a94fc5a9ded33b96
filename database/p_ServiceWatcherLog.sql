-- Package p_ServiceWatcherLog: the watcher service's execution log (013 ServiceWatcherLogDataAccess),
-- schema p_servicewatcherlog. plpgsql, so the tables (tables_process.sql, loaded later) are read at call time.
create schema p_servicewatcherlog;

-- spInsWatcherLog: one document (indexId) a watcher process handled, with the XML it sent and when.
create function p_servicewatcherlog.spinswatcherlog(procid integer default null, appid integer default null,
    indexid bigint default null, xmldoc text default null, executedate timestamp default null)
returns void language plpgsql as $$
begin
    insert into service_watcherlog (proc_id, app_id, idx_id, swl_xml, swl_executedate)
    values (procid, appid, indexid, xmldoc, coalesce(executedate, now()));
end $$;
