-- Package p_Flow: the documents' workflow correlation (010 FlowDataAccess), schema p_flow. The per-application
-- spIns_{APP}_Flow and spUpd_{APP}_FlowCodFlowExecute are made by create_index_application (tables_index.sql).
create schema if not exists p_flow;

-- spDel_Flow: the document's flow rows (those of the codes given) removed, in whichever application's {APP}_FLOW
-- holds them (no application is sent); true when a row went.
create function p_flow.spdel_flow(indid bigint default null, codflowexecuteuid varchar default null, codflowexecute integer default null,
    codflowexecutetaskuid varchar default null, codflowexecutetask integer default null)
returns boolean language plpgsql as $$
declare
    a record;
    n integer;
    total integer := 0;
begin
    for a in select lower(ap.app_code) as code from application ap where to_regclass(lower(ap.app_code) || '_flow') is not null loop
        execute format('delete from %I where ind_id = $1 and ($2 is null or codflowexecuteuid = $2::uuid) and ($3 is null or codflowexecute = $3)
            and ($4 is null or codflowexecutetaskuid = $4::uuid) and ($5 is null or codflowexecutetask = $5)', a.code || '_flow')
            using indid, codflowexecuteuid, codflowexecute, codflowexecutetaskuid, codflowexecutetask;
        get diagnostics n = row_count;
        total := total + n;
    end loop;
    return total > 0;
end $$;
