-- Package p_PreIndex: pre-indexed documents' cover sheets (010 PreIndexDataAccess), schema p_preindex. The per-application
-- procedures (spGet_{APP}_FilesCover, spIns_, spUpd_, spDel_, spDel_{APP}_PhysicalFileCover) are made by
-- create_index_application (tables_index.sql).
create schema if not exists p_preindex;

-- spUpdUseFilesCover: the document's cover sheets marked used.
create function p_preindex.spupdusefilescover(appcode varchar default null, indexid bigint default null)
returns void language plpgsql as $$
begin
    execute format('update %I set cvr_isused = true, cvr_updatedate = now() where ind_id = $1', lower(appcode) || '_files_cover') using indexid;
end $$;
