-- Index tables (010), PostgreSQL stand-in for the Oracle schema: the global lookups and logs (INDTYPE_*, IDXSRC_*,
-- LOGTYPE_*, TRNLOG_*, anonymous links, full-text search log) and, for each application, its 12 tables
-- ({APP}_SYSTEM, _DATA, _FILES, _FILES_DATA, _FILES_CONTENT, _FILES_VERSION, _FILES_RELATED_VERSION, _FILES_COVER,
-- _LOCKED, _LOG, _LOGDETAIL, _FLOW) and its per-application procedures (spGet_{APP}_Idx, spSave_{APP}_IdxFile, ...),
-- made by create_index_application(code) from the application's fields. Seeded: company FENBETO, owner, the
-- default application DEF (fields NOME varchar, VALOR decimal, EMISSAO date; a document type, queue, situation and
-- pendency) and the pool application POOL ("Meus Documentos", fields DIRECTORYLEVEL_01..05).

create table indextype (
    indtype_id         integer primary key,
    indtype_name       varchar(100) not null,
    indtype_alias      varchar(100) not null,
    indtype_details    varchar(500),
    indtype_insertdate timestamp not null default now(),
    indtype_updatedate timestamp
);
insert into indextype (indtype_id, indtype_name, indtype_alias, indtype_details) values
    (1, 'Document', 'Documento', 'Documento indexado'), (2, 'Join', 'Junção', 'Documento juntado a outro'),
    (3, 'Version', 'Versão', 'Versão de documento');

create table indexsource (
    idxsrc_id         serial primary key,
    idxsrc_name       varchar(100) not null,
    idxsrc_alias      varchar(100),
    idxsrc_details    varchar(500),
    idxsrc_default    boolean not null default false,
    event_id          integer,
    idxsrc_insertdate timestamp not null default now(),
    idxsrc_updatedate timestamp
);
insert into indexsource (idxsrc_name, idxsrc_alias, idxsrc_details, idxsrc_default) values
    ('Web', 'Web', 'Incluído pela web', true), ('Capture', 'Captura', 'Captura do desktop', false),
    ('Service', 'Serviço', 'Serviço de importação', false);

-- Tipos de log de documento (LogTypes), per application type (1 default, 2 pool; null: both).
create table indexlogtype (
    logtype_id   integer primary key,
    logtype_desc varchar(200) not null,
    apptype_id   integer
);
-- As 010's LogTypes names them.
insert into indexlogtype values
    (2, 'Editar Documento', null), (3, 'Reordenar arquivo de um documento', null), (4, 'Adicionar arquivo a um documento', null), (5, 'Excluir logico de arquivo', null),
    (6, 'Juntar índice', null), (7, '(Re)Indexar - Índice de um documento', null), (8, '(Multi)Indexar - Índice de um documento', null), (9, 'Excluir documento logico', null),
    (10, 'Consulta ao documento', null), (11, 'Importar arquivo por um serviço', null), (12, 'Restauração de documento', null), (13, 'Importação de documento', null),
    (14, 'Bloqueio de documento', null), (15, 'Desbloqueio de documento', null), (16, 'Pre-Indexar - Pre-Índice de um documento', null), (17, 'Converter arquivo por um serviço', null),
    (18, 'Excluir documento permanente', null), (19, 'Excluir arquivo permanente', null), (20, 'Excluir arquivo (ReIndexar)', null), (21, 'Excluir documento (ReIndexar)', null),
    (22, 'Excluir documento (Juntar)', null), (23, 'Bloqueio de documento por bloqueio ad-hoc', null), (24, 'Editar documento por editar ad-hoc', null), (25, 'Adicionar nova versão ao arquivo de um documento', null),
    (26, 'Rollback - Restaura versão anterior de um arquivo', null), (27, 'Enviar documento por email', null), (28, 'Download de arquivos do documento', null), (29, 'Excluir documento permanente por service', null),
    (30, 'Excluir arquivo permanente por service', null), (31, 'Renomear documento na lixeira', null), (32, 'Excluir documento (Juntar) por VersionJoin', null), (33, 'Juntar com versionamento', null),
    (34, 'Excluir documento logico por VersionJoin', null), (35, 'Juntar com opção de substituir alvo ao invés de substituir origem com o alvo', null), (36, 'DiscardVersion', null), (38, 'Copiar documento', null),
    (39, 'Substituir Arquivos de um documento', null), (40, 'Documento impresso na consulta de documento', null), (41, 'AddFileDocumentImport', null), (42, 'AddFileDocumentWebScan', null),
    (43, 'AddNewFileVersionImport', null), (44, 'AddNewFileVersionWebScan', null), (45, 'DownloadFilesVersion', null), (46, 'ReplaceFilesImport', null),
    (47, 'ReplaceFilesWebScan', null), (48, 'ViewDocumentEdit', null), (49, 'UnblockDocumentAdHoc', null), (50, 'ReorderDocumentEdit', null),
    (51, 'SendToPool', null), (52, 'ReceivedFile', null), (53, 'Copiar para aplicação', null), (54, 'Mover para aplicação', null),
    (55, 'Substituir arquivos por convert', null), (56, 'Usuario AdHoc do watcher (pode usar pra visualizar o documento)', null), (57, 'Inicio da chamada do WS do destino do service watcher', null), (58, 'Termino da chamada do WS do destino do service watcher', null),
    (59, 'Código do service watcher (log de consulta de documento)', null), (60, 'Exclusão do documento por service watcher', null), (61, 'Criar pasta na Área de Trabalho', null), (62, 'Importar na Área de Trabalho', null),
    (63, 'Mover files para pasta - Área de Trabalho', null), (64, 'Alterar observação - Área de Trabalho', null), (65, 'Enviar arquivo para usuario - Área de Trabalho', null), (66, 'Mover received para pasta - Área de Trabalho', null),
    (67, 'Visualização de arquivo de documento na Área de Trabalho', null), (68, 'MoveDirectoryToUserMyDocs', null), (69, 'MoveReceivedDirectoriesMyDocs', null), (70, 'MoveDirectoriesMyDocs', null),
    (71, 'AddNewFileVersionConvert', null), (72, 'CopyToDirectoryMyDocs', null), (73, 'CopyToUserMyDocs', null), (74, 'CopyToApplicationMyDocs', null),
    (75, 'Erro no WS do destino do service watcher', null), (76, 'DocumentMigration', null), (77, 'Pesquisa de documentos', null), (78, 'Acesso a log do documento', null),
    (79, 'AddNewFileVersionSilentLogin', null), (80, 'AddFileDocumentSilentLogin', null), (81, 'ReplaceFilesSilentLogin', null), (82, 'RestoreFile', null),
    (83, 'DownloadFilesMyDocuments', null), (84, 'CreateDocumentPreIndex', null), (85, 'EditDocumentPreIndex', null), (86, 'DeleteDocumentPreIndex', null),
    (87, 'PrintDocumentPreIndex', null), (88, 'DownloadDocumentPreIndex', null), (89, 'SendDocumentEmailPreIndex', null), (90, 'IncludeFilePreIndex', null),
    (91, 'ReplaceFilesPreIndex', null), (92, 'UpdateDocumentScan', null), (93, 'UploadCompleted', null), (94, 'EndDocumentError', null),
    (95, 'RestoreIdentifiers', null), (96, 'DiscardIdentifiers', null), (97, 'DeleteIdentifiers', null), (98, 'RestructureError', null),
    (99, 'RestructureSuccess', null), (100, 'RemovalFilePermanentBySilentLogin', null), (101, 'ReplaceByEditFile', null), (102, 'AddNewVersionByEditFile', null),
    (103, 'ReplaceFileByDigitalSignature', null), (104, 'AddNewVersionByDigitalSignature', null), (105, 'CreateDocumentPreIndexDesktop', null), (106, 'CreateOfficeDocument', null),
    (107, 'ListLibraries', null);
-- Those of my documents (Área de Trabalho) belong to the pool applications.
update indexlogtype set apptype_id = 2 where logtype_id between 61 and 74 and logtype_id <> 71 or logtype_id = 83;

create table fulltextlog (
    ftlog_id          bigserial primary key,
    ftlog_searchkey   varchar(1000),
    ftlog_elapsedtime integer,
    ftlog_retrieved   smallint,
    ftlog_inapp       varchar(200),
    user_id           integer,
    assume_user_id    integer,
    ftlog_isssl       boolean,
    ftlog_machine     varchar(100),
    ftlog_ip          varchar(50),
    ftlog_servername  varchar(100),
    ftlog_serverip    varchar(50),
    ftlog_date        timestamp not null default now()
);

create table transmissionstatus (trnstt_id integer primary key, trnstt_alias varchar(100) not null);
insert into transmissionstatus values (1, 'Disponível para transmissão'), (2, 'Em transmissão'), (3, 'Concluído com sucesso'),
    (4, 'Concluído com falha'), (5, 'Não transmitido'), (6, 'Retransmitir'), (7, 'Excluir'), (8, 'Excluído com sucesso');
create table transmissionlog (
    trnlog_protocol    uuid primary key,
    ind_id             bigint,
    trnlog_identifier  varchar(200),
    app_id             integer,
    trnlog_workstation varchar(200),
    trnlog_closingdate timestamp,
    trnlog_filesize    bigint,
    trnlog_attempts    integer not null default 0,
    trnlog_server      varchar(200),
    user_login         varchar(100),
    trnstt_id          integer,
    trnlog_error       text,
    trnlog_endpath     varchar(1000),
    trnlog_initdate    timestamp,
    trnlog_enddate     timestamp
);
create table transmissionlog_history (
    trnloghst_id         bigserial primary key,
    trnlog_protocol      uuid not null,
    trnstt_id            integer,
    trnloghst_insertdate timestamp not null default now()
);

create table anonymousaccess (
    anac_id          bigserial primary key,
    anac_token       varchar(300) not null,
    anac_key         uuid not null,
    app_id           integer,
    app_code         varchar(20),
    ind_id           bigint,
    idximg_id        bigint,
    idximg_order     integer,
    anac_expiresdate timestamp,
    anac_insertdate  timestamp not null default now(),
    user_id          integer
);

-- Seeded company, owner and the two applications (DEF default, POOL pool) with their lookups.
insert into company (comp_name, comp_alias) values ('Fenbeto', 'FENBETO');
insert into owner (comp_id, ownr_name, ownr_alias, ownrtype_id) select comp_id, 'Fenbeto', 'FENBETO', 1 from company where comp_alias = 'FENBETO';
insert into application (app_code, app_name, app_alias, ownr_id, apptype_id, app_fulltext)
select v.code, v.name, v.name, o.ownr_id, v.apptype, v.fulltext from owner o,
       (values ('DEF', 'Documentos', 1, true), ('POOL', 'Meus Documentos', 2, true)) v(code, name, apptype, fulltext)
 where o.ownr_alias = 'FENBETO';
insert into field (app_id, fld_name, fld_alias, fld_datatype, fld_order, fld_length, fld_operator)
select a.app_id, v.* from application a,
       (values ('NOME', 'Nome', 200, 1, 200, 1), ('VALOR', 'Valor', 4, 2, null, 1), ('EMISSAO', 'Emissão', 135, 3, null, 8)) v
 where a.app_code = 'DEF';
-- The pool's directory levels (MyDocumentsBiz: a path A\B is DirectoryLevel_01 = A, DirectoryLevel_02 = B).
insert into field (app_id, fld_name, fld_alias, fld_datatype, fld_order, fld_length, fld_operator)
select a.app_id, 'DIRECTORYLEVEL_0' || n, 'Nível ' || n, 200, n, 200, 1 from application a, generate_series(1, 5) n where a.app_code = 'POOL';
insert into documentgroup (groupdoc_name, comp_id) select 'Geral', comp_id from company where comp_alias = 'FENBETO';
insert into documenttype (doctype_name, groupdoc_id, comp_id) select 'Contrato', groupdoc_id, comp_id from documentgroup where groupdoc_name = 'Geral';
insert into app_doctype (app_id, doctype_id) select a.app_id, d.doctype_id from application a, documenttype d where d.doctype_name = 'Contrato';
insert into idxqueue (idxqueue_name, idxqueue_alias, comp_id) select 'Entrada', 'Entrada', comp_id from company where comp_alias = 'FENBETO';
insert into idxqueue (idxqueue_name, idxqueue_alias, comp_id) select 'Arquivo', 'Arquivo', comp_id from company where comp_alias = 'FENBETO';
insert into app_idxqueue (app_id, idxqueue_id) select a.app_id, q.idxqueue_id from application a, idxqueue q;
insert into idxsituationdoc (idxsitdoc_name, idxsitdoc_alias, comp_id) select 'Aberto', 'Aberto', comp_id from company where comp_alias = 'FENBETO';
insert into app_idxsituationdoc (app_id, idxsitdoc_id) select a.app_id, s.idxsitdoc_id from application a, idxsituationdoc s;
insert into pendreason (pndrsn_name, pndrsn_alias, comp_id) select 'Nenhuma', 'Nenhuma', comp_id from company where comp_alias = 'FENBETO';
insert into app_pendreason (app_id, pndrsn_id) select a.app_id, p.pndrsn_id from application a, pendreason p;

-- The PostgreSQL type of an index field's data type (FieldEntity.DataType, as IndexDataAccess.GetDbType maps it).
create function index_field_type(datatype integer) returns text language sql immutable as $$
    select case datatype when 2 then 'smallint' when 3 then 'integer' when 4 then 'numeric' when 5 then 'double precision'
        when 6 then 'boolean' when 7 then 'timestamp' when 15 then 'real' when 20 then 'bigint' when 135 then 'timestamp'
        else 'varchar' end;
$$;

-- A pool path's levels (DirectoryLevel_01..): how many lead before the first empty one, and the path they make (A\B).
create function pool_depth(levels varchar[]) returns integer language sql immutable as $$
    select coalesce(array_position(levels, null) - 1, cardinality(levels));
$$;
create function pool_path(levels varchar[]) returns varchar language sql immutable as $$
    select array_to_string(levels[1:pool_depth(levels)], '\');
$$;

-- create_index_application(code): an application's 12 tables, its document view and its per-application procedures
-- (p_index, p_indexfile, p_indexlog, p_mydocuments, p_preindex, p_flow), the field columns and parameters taken from
-- its fields (FIELD rows), as 010's IndexScriptHelpers does on SQL Server.
create function create_index_application(code varchar) returns void language plpgsql as $g$
declare
    app text := lower(code);
    appid integer := (select a.app_id from application a where upper(a.app_code) = upper(code));
    f record;
    frag text[] := array['', '', '', '', '', '', '', '', '', ''];
    pool boolean := (select a.apptype_id = 2 from application a where a.app_id = appid);
    ddl text;
begin
    for f in select lower(fld_name) as n, index_field_type(fld_datatype) as ty, fld_operator as op
               from field where app_id = appid order by fld_order, fld_id loop
        frag[1] := frag[1] || format(', %I %s', f.n, f.ty);                                   -- {datacols}
        frag[2] := frag[2] || format(', %I %s default null', 'p' || f.n, f.ty);              -- {fieldparams}
        frag[3] := frag[3] || format(', d.%I', f.n);                                          -- {fieldsel}
        frag[4] := frag[4] || case when f.ty = 'varchar'
            then format(' and (%1$I is null or upper(v.%2$I) like ''%%'' || upper(%1$I) || ''%%'')', 'p' || f.n, f.n)
            else format(' and (%1$I is null or v.%2$I = %1$I)', 'p' || f.n, f.n) end;     -- {fieldfilter}
        frag[5] := frag[5] || format(', %I = coalesce(%I, d.%I)', f.n, 'p' || f.n, f.n);    -- {fieldupdate}
        frag[6] := frag[6] || format(', v.%I::varchar', f.n);                                 -- {levelarray}
        frag[7] := frag[7] || format(', %I::varchar', 'p' || f.n);                            -- {paramarray}
        frag[8] := frag[8] || format(', %I', f.n);                                            -- {fieldcols}
        frag[9] := frag[9] || format(', %I', 'p' || f.n);                                     -- {fieldvals}
        frag[10] := frag[10] || format(', %1$I = excluded.%1$I', f.n);                        -- {fieldset}
        if f.op = 8 then
            frag[2] := frag[2] || format(', %I %s default null, %I %s default null', 'p' || f.n || '_a', f.ty, 'p' || f.n || '_b', f.ty);
            frag[4] := frag[4] || format(' and (%1$I is null or v.%3$I >= %1$I) and (%2$I is null or v.%3$I <= %2$I)',
                'p' || f.n || '_a', 'p' || f.n || '_b', f.n);
        end if;
    end loop;
    ddl := $t$
create table {app}_system (
    ind_id         bigserial primary key,
    app_id         integer,
    indtype_id     integer not null default 1,
    doctype_id     integer,
    idxqueue_id    integer,
    idxsitdoc_id   integer,
    pndrsn_id      integer,
    ind_machine    varchar(200),
    ind_barcode    varchar(200),
    ind_identifier varchar(200),
    ind_pagecount  integer not null default 0,
    ind_usingdoc   boolean not null default false,
    ind_deleted    boolean not null default false,
    ind_deletedate timestamp,
    ind_path       varchar(1000),
    ind_observation text,
    user_id        integer,
    owner_id       integer,
    ind_lastaccess timestamp,
    ind_insertdate timestamp not null default now(),
    ind_updatedate timestamp
);
create table {app}_data (ind_id bigint primary key references {app}_system on delete cascade {datacols});
create table {app}_files (
    idximg_id           bigserial primary key,
    ind_id              bigint not null references {app}_system on delete cascade,
    str_id              integer,
    idximg_childpath    varchar(1000),
    idximg_aliasfile    varchar(260),
    idximg_filesize     bigint,
    user_name           varchar(200),
    idximg_version      integer,
    idximg_order        integer,
    idximg_deleted      boolean not null default false,
    idxsrc_id           integer,
    idximg_pathhashcode bigint,
    idximg_hash256      varchar(100),
    idximg_pagequantity bigint,
    idximg_signed       boolean not null default false,
    idximg_indexed      boolean not null default false,
    idximg_insertdate   timestamp not null default now(),
    idximg_updatedate   timestamp
);
create table {app}_files_data (idximg_id bigint primary key, ind_id bigint, inddata_barcode text);
create table {app}_files_content (idximg_id bigint primary key, ind_id bigint, fc_content text);
create table {app}_files_version (
    idximgvrs_id        bigserial primary key,
    idximg_id           bigint,
    ind_id              bigint,
    idximgvrs_version   integer,
    str_id              integer,
    idximg_childpath    varchar(1000),
    idximg_aliasfile    varchar(260),
    idximg_filesize     bigint,
    user_name           varchar(200),
    idximg_order        integer,
    idxsrc_id           integer,
    idximg_hash256      varchar(100),
    idximg_pagequantity bigint,
    idximg_signed       boolean not null default false,
    idximg_insertdate   timestamp not null default now()
);
create table {app}_files_related_version (idximg_id bigint not null, idximgvrs_id bigint not null, primary key (idximg_id, idximgvrs_id));
create table {app}_files_cover (
    cvr_id          bigserial primary key,
    ind_id          bigint,
    idximg_id       bigint,
    cvr_deleted     boolean not null default false,
    cvr_isused      boolean not null default false,
    cvr_reusable    boolean not null default true,
    cvr_xml         text,
    cvr_insertdate  timestamp not null default now(),
    cvr_updatedate  timestamp
);
create table {app}_locked (ind_id bigint primary key, user_id integer, locked_date timestamp not null default now());
create table {app}_log (
    idxlog_id      bigserial primary key,
    ind_id         bigint,
    logtype_id     integer,
    user_id        integer,
    assume_user_id integer,
    idxlog_url     varchar(2000),
    idxlog_xml     text,
    idxlog_isssl   boolean,
    idxlog_machine varchar(100),
    idxlog_ip      varchar(50),
    idxlog_server  varchar(100),
    idxlog_serverip varchar(50),
    idxlog_date    timestamp not null default now()
);
create table {app}_logdetail (idxlogdtl_id bigserial primary key, idxlog_id bigint, idxlogdtl_xml text);
create table {app}_flow (
    ind_id                 bigint not null,
    codflowexecuteuid      uuid,
    codflowexecute         integer,
    codflowexecutetaskuid  uuid,
    codflowexecutetask     integer
);

-- A document: its system columns, the names of its type, queue, situation and pendency, and its fields.
create view {app}_vindex as
select s.ind_id, s.app_id, s.indtype_id, s.doctype_id, dt.doctype_name, dt.groupdoc_id, s.idxqueue_id, q.idxqueue_name,
       s.idxsitdoc_id, sd.idxsitdoc_name, s.pndrsn_id, p.pndrsn_name, s.ind_machine, s.ind_barcode, s.ind_identifier,
       s.ind_pagecount, s.ind_usingdoc, s.ind_deleted, s.ind_deletedate, s.ind_path, s.user_id, s.ind_insertdate,
       s.ind_updatedate {fieldsel}
  from {app}_system s
  left join {app}_data d on d.ind_id = s.ind_id
  left join documenttype dt on dt.doctype_id = s.doctype_id
  left join idxqueue q on q.idxqueue_id = s.idxqueue_id
  left join idxsituationdoc sd on sd.idxsitdoc_id = s.idxsitdoc_id
  left join pendreason p on p.pndrsn_id = s.pndrsn_id;
create view {app}_vindexpaged as select v.*, 0::bigint as totalrecords from {app}_vindex v where false;
{split}

-- spGet_{APP}_Idx: documents by id, type, queue, situation, pendency (at most rowcount).
create function p_index.spget_{app}_idx(indexid bigint default null, doctypeid integer default null, queueid integer default null,
    situationid integer default null, pendencyid integer default null, rowcount integer default null)
returns setof {app}_vindex language plpgsql stable as $$
begin
    return query select v.* from {app}_vindex v
     where (indexid is null or v.ind_id = indexid) and (doctypeid is null or v.doctype_id = doctypeid)
       and (queueid is null or v.idxqueue_id = queueid) and (situationid is null or v.idxsitdoc_id = situationid)
       and (pendencyid is null or v.pndrsn_id = pendencyid)
     order by v.ind_id limit rowcount;
end $$;

-- spGet_{APP}_IndexFieldDataById / IndexFieldDataService: one document with its fields (its last access noted), the
-- columns named in upper case as Oracle gives them ({app}_vindexupper; IndexFileBiz's PDF footer matches them by name),
-- when the user sees it (user_sees_document, tables_user.sql).
create function p_index.spget_{app}_indexfielddatabyid(indexid bigint default null, papp_id integer default null,
    pcurrentuserid integer default null, embedded boolean default null)
returns setof {app}_vindexupper language plpgsql as $$
begin
    update {app}_system s set ind_lastaccess = now() where s.ind_id = indexid and user_sees_document(pcurrentuserid, s.app_id, s.idxqueue_id, s.doctype_id);
    return query select v.* from {app}_vindexupper v where v."IND_ID" = indexid
                                                       and user_sees_document(pcurrentuserid, v."APP_ID", v."IDXQUEUE_ID", v."DOCTYPE_ID");
end $$;
create function p_index.spget_{app}_indexfielddataservice(indexid bigint default null, papp_id integer default null,
    pcurrentuserid integer default null)
returns setof {app}_vindexupper language plpgsql stable as $$
begin
    return query select v.* from {app}_vindexupper v where v."IND_ID" = indexid
                                                       and user_sees_document(pcurrentuserid, v."APP_ID", v."IDXQUEUE_ID", v."DOCTYPE_ID");
end $$;

-- spGet_{APP}_IndexFieldData: the documents whose fields and system columns match the filters (text fields by part,
-- between-fields by their _A/_B bounds, lists as comma-separated ids) that the user sees (user_sees_document; all queues
-- or all types when allQueue/allDoc), sorted by sortExpr (a column) and sortDir, rows startRow..endRow, with TOTALRECORDS.
create function p_index.spget_{app}_indexfielddata(indexid bigint default null {fieldparams},
    pgroupdoc_id varchar default null, pdoctype_id varchar default null, pidxqueue_id varchar default null,
    pidxsitdoc_id varchar default null, ppndrsn_id varchar default null, pidsblocklist varchar default null,
    pind_machine varchar default null, pind_barcode varchar default null, pind_identifier varchar default null,
    pind_pagecount integer default null, pind_insertdate_a timestamp default null, pind_insertdate_b timestamp default null,
    pind_updatedate_a timestamp default null, pind_updatedate_b timestamp default null, pind_usingdoc boolean default null,
    papp_id integer default null, pcurrentuserid integer default null, pind_deleted boolean default false,
    pidximg_aliasfile varchar default null, pidximg_signed varchar default null, allqueue boolean default null,
    alldoc boolean default null, pcodflowexecuteuid varchar default null, pcodflowexecuteid integer default null,
    pcodflowexecutetaskuid varchar default null, pcodflowexecutetaskid integer default null,
    listindexids varchar default null, startrow integer default null, endrow integer default null,
    sortexpr varchar default null, sortdir varchar default null)
returns setof {app}_vindexpaged language plpgsql stable as $$
begin
    return query
    select (r.v).*, r.total from (
        select v, count(*) over () as total,
               row_number() over (order by case when upper(sortdir) = 'DESC' then to_jsonb(v) -> lower(sortexpr) end desc,
                   case when coalesce(upper(sortdir), 'ASC') <> 'DESC' then to_jsonb(v) -> lower(sortexpr) end,
                   case when upper(sortdir) = 'DESC' then -v.ind_id else v.ind_id end) as rn
          from {app}_vindex v
         where (indexid is null or v.ind_id = indexid)
           and (coalesce(pind_deleted, false) or not v.ind_deleted)
           and user_sees_document(pcurrentuserid, v.app_id, v.idxqueue_id, v.doctype_id, allqueue, alldoc)
           and (listindexids is null or v.ind_id::text = any (string_to_array(replace(listindexids, ' ', ''), ',')))
           and (pgroupdoc_id is null or v.groupdoc_id::text = any (string_to_array(pgroupdoc_id, ',')))
           and (pdoctype_id is null or v.doctype_id::text = any (string_to_array(pdoctype_id, ',')))
           and (pidxqueue_id is null or v.idxqueue_id::text = any (string_to_array(pidxqueue_id, ',')))
           and (pidxsitdoc_id is null or v.idxsitdoc_id::text = any (string_to_array(pidxsitdoc_id, ',')))
           and (ppndrsn_id is null or v.pndrsn_id::text = any (string_to_array(ppndrsn_id, ',')))
           and (pidsblocklist is null or exists (select 1 from {app}_locked lk where lk.ind_id = v.ind_id
                    and lk.user_id::text = any (string_to_array(pidsblocklist, ','))))
           and (pind_machine is null or v.ind_machine ilike '%' || pind_machine || '%')
           and (pind_barcode is null or v.ind_barcode ilike '%' || pind_barcode || '%')
           and (pind_identifier is null or v.ind_identifier ilike '%' || pind_identifier || '%')
           and (pind_pagecount is null or v.ind_pagecount = pind_pagecount)
           and (pind_insertdate_a is null or v.ind_insertdate >= pind_insertdate_a)
           and (pind_insertdate_b is null or v.ind_insertdate <= pind_insertdate_b)
           and (pind_updatedate_a is null or v.ind_updatedate >= pind_updatedate_a)
           and (pind_updatedate_b is null or v.ind_updatedate <= pind_updatedate_b)
           and (pind_usingdoc is null or v.ind_usingdoc = pind_usingdoc)
           and (pidximg_aliasfile is null or exists (select 1 from {app}_files fl where fl.ind_id = v.ind_id
                    and not fl.idximg_deleted and fl.idximg_aliasfile ilike '%' || pidximg_aliasfile || '%'))
           and (pidximg_signed is null or exists (select 1 from {app}_files fl where fl.ind_id = v.ind_id
                    and not fl.idximg_deleted and fl.idximg_signed) = pidximg_signed::boolean)
           and (pcodflowexecuteuid is null or exists (select 1 from {app}_flow fw where fw.ind_id = v.ind_id
                    and fw.codflowexecuteuid::text = lower(pcodflowexecuteuid)))
           and (pcodflowexecuteid is null or exists (select 1 from {app}_flow fw where fw.ind_id = v.ind_id
                    and fw.codflowexecute = pcodflowexecuteid))
           and (pcodflowexecutetaskuid is null or exists (select 1 from {app}_flow fw where fw.ind_id = v.ind_id
                    and fw.codflowexecutetaskuid::text = lower(pcodflowexecutetaskuid)))
           and (pcodflowexecutetaskid is null or exists (select 1 from {app}_flow fw where fw.ind_id = v.ind_id
                    and fw.codflowexecutetask = pcodflowexecutetaskid))
           {fieldfilter}) r
     where (startrow is null or r.rn >= startrow) and (endrow is null or r.rn <= endrow)
     order by r.rn;
end $$;

-- spGet_{APP}_IndexFieldDataId: the ids (at most top) of the documents that match the fields and system columns (and
-- that the user sees).
create function p_index.spget_{app}_indexfielddataid(indexid bigint default null {fieldparams},
    pgroupdoc_id integer default null, pdoctype_id integer default null, pidxqueue_id integer default null,
    pidxsitdoc_id integer default null, ppndrsn_id integer default null, pind_machine varchar default null,
    pind_barcode varchar default null, pind_pagecount integer default null, pind_insertdate timestamp default null,
    pind_updatedate timestamp default null, pind_usingdoc boolean default null, papp_id integer default null,
    pcurrentuserid integer default null, listindexids varchar default null, top integer default null)
returns table (ind_id bigint) language plpgsql stable as $$
begin
    return query select v.ind_id from {app}_vindex v
     where not v.ind_deleted and (indexid is null or v.ind_id = indexid)
       and user_sees_document(pcurrentuserid, v.app_id, v.idxqueue_id, v.doctype_id)
       and (pgroupdoc_id is null or v.groupdoc_id = pgroupdoc_id) and (pdoctype_id is null or v.doctype_id = pdoctype_id)
       and (pidxqueue_id is null or v.idxqueue_id = pidxqueue_id) and (pidxsitdoc_id is null or v.idxsitdoc_id = pidxsitdoc_id)
       and (ppndrsn_id is null or v.pndrsn_id = ppndrsn_id) and (pind_barcode is null or v.ind_barcode = pind_barcode)
       and (pind_machine is null or v.ind_machine ilike '%' || pind_machine || '%') and (pind_pagecount is null or v.ind_pagecount = pind_pagecount)
       and (pind_insertdate is null or v.ind_insertdate = pind_insertdate) and (pind_updatedate is null or v.ind_updatedate = pind_updatedate)
       and (pind_usingdoc is null or v.ind_usingdoc = pind_usingdoc)
       {fieldfilter}
     order by v.ind_id limit nullif(top, 0);
end $$;

-- spSave_{APP}_IdxSystem: a new document (indexId null or 0) or its system columns updated; gives indexId.
create function p_index.spsave_{app}_idxsystem(inout indexid bigint default null, applicationid integer default null,
    typeid integer default null, documenttypeid integer default null, queueid integer default null,
    situationid integer default null, pendencyid integer default null, indexsystemmachine varchar default null,
    indexsystembarcode varchar default null, indexsystemidentify varchar default null, usingdoc boolean default null)
language plpgsql as $$
declare
    newid bigint := nullif(indexid, 0);
begin
    if newid is null then
        insert into {app}_system (app_id, indtype_id, doctype_id, idxqueue_id, idxsitdoc_id, pndrsn_id, ind_machine,
                                  ind_barcode, ind_identifier, ind_usingdoc)
        values (applicationid, coalesce(typeid, 1), documenttypeid, queueid, situationid, pendencyid, indexsystemmachine,
                indexsystembarcode, indexsystemidentify, coalesce(usingdoc, false))
        returning ind_id into newid;
    else
        update {app}_system s set indtype_id = coalesce(typeid, s.indtype_id), doctype_id = coalesce(documenttypeid, s.doctype_id),
               idxqueue_id = coalesce(queueid, s.idxqueue_id), idxsitdoc_id = coalesce(situationid, s.idxsitdoc_id),
               pndrsn_id = coalesce(pendencyid, s.pndrsn_id), ind_machine = coalesce(indexsystemmachine, s.ind_machine),
               ind_barcode = coalesce(indexsystembarcode, s.ind_barcode),
               ind_identifier = coalesce(indexsystemidentify, s.ind_identifier),
               ind_usingdoc = coalesce(usingdoc, s.ind_usingdoc), ind_updatedate = now()
         where s.ind_id = newid;
    end if;
    indexid := newid;
end $$;

-- spSave_{APP}_IdxFieldData: the document's field values (a field left out or null keeps its value).
create function p_index.spsave_{app}_idxfielddata(indexid bigint default null {fieldparams})
returns void language plpgsql as $$
begin
    insert into {app}_data (ind_id) values (indexid) on conflict do nothing;
    update {app}_data d set ind_id = d.ind_id {fieldupdate} where d.ind_id = indexid;
end $$;

-- spUpd_{APP}_IdxStatus: the document's queue, situation and pendency.
create function p_index.spupd_{app}_idxstatus(indexid bigint default null, queueid integer default null,
    situationid integer default null, pendencyid integer default null)
returns void language plpgsql as $$
begin
    update {app}_system s set idxqueue_id = coalesce(queueid, s.idxqueue_id), idxsitdoc_id = coalesce(situationid, s.idxsitdoc_id),
           pndrsn_id = coalesce(pendencyid, s.pndrsn_id), ind_updatedate = now()
     where s.ind_id = indexid;
end $$;

-- spBlockUnBlock_{APP}_System: locks (usingDoc 1) or unlocks the document for the user.
create function p_index.spblockunblock_{app}_system(indexid bigint default null, usingdoc integer default null, userid integer default null)
returns void language plpgsql as $$
begin
    update {app}_system set ind_usingdoc = usingdoc = 1 where ind_id = indexid;
    delete from {app}_locked where ind_id = indexid;
    if usingdoc = 1 then
        insert into {app}_locked (ind_id, user_id) values (indexid, userid);
    end if;
end $$;

-- spGet_{APP}_BlockedUser: the login of the user who locked the document.
create function p_index.spget_{app}_blockeduser(indexid bigint default null)
returns table (user_login varchar) language plpgsql stable as $$
begin
    return query select u.user_login from {app}_locked l join users u on u.user_id = l.user_id where l.ind_id = indexid;
end $$;

-- spGet_{APP}_IndexesStatus: the status of the documents in indIds (comma-separated) for the user.
create function p_index.spget_{app}_indexesstatus(userid integer default null, indids varchar default null)
returns table (ind_id bigint, ind_usingdoc boolean, ind_deleted boolean, blocked_user_id integer, blocked_by_me boolean)
language plpgsql stable as $$
begin
    return query select s.ind_id, s.ind_usingdoc, s.ind_deleted, l.user_id, coalesce(l.user_id = userid, false)
      from {app}_system s left join {app}_locked l on l.ind_id = s.ind_id
     where s.ind_id::text = any (string_to_array(replace(indids, ' ', ''), ',')) order by s.ind_id;
end $$;

-- spGet_{APP}_IndexesDeleted: the documents deleted more than afterDays ago (at most rowCount).
create function p_index.spget_{app}_indexesdeleted(afterdays integer default null, rowcount integer default null,
    queueid integer default null, situationid integer default null, pendencyid integer default null)
returns setof {app}_vindex language plpgsql stable as $$
begin
    return query select v.* from {app}_vindex v
     where v.ind_deleted and v.ind_deletedate <= now() - make_interval(days => coalesce(afterdays, 0))
       and (queueid is null or v.idxqueue_id = queueid) and (situationid is null or v.idxsitdoc_id = situationid)
       and (pendencyid is null or v.pndrsn_id = pendencyid)
     order by v.ind_id limit nullif(rowcount, 0);
end $$;

-- spGet_{APP}_IndexByPermission: whether the document exists, is not deleted, the user sees it (user_sees_document) and
-- holds the permission on its application through an access group of the kind asked (user_granted, tables_user.sql).
create function p_index.spget_{app}_indexbypermission(indexid bigint default null, papp_id integer default null,
    pcurrentuserid integer default null, permissionid integer default null, isintegration boolean default null,
    isweb boolean default null)
returns table (ispermittedindexid boolean) language plpgsql stable as $$
begin
    return query select exists (select 1 from {app}_system s where s.ind_id = indexid and not s.ind_deleted
        and user_sees_document(pcurrentuserid, s.app_id, s.idxqueue_id, s.doctype_id)
        and user_granted(pcurrentuserid, 'p', permissionid::varchar, null, null, s.app_id, isintegration, isweb));
end $$;

-- spGet_{APP}_DocumentFulltext / Freetext (and the MyDocument ones): documents whose file contents or fields hold
-- the key, best first (at most topRank), that the user sees (user_sees_document).
create function p_index.spget_{app}_documentfulltext(key varchar default null, toprank integer default null,
    currentuserid integer default null, appid integer default null)
returns table (rank1 integer, app_id integer, ind_id bigint, idximg_id bigint, idximg_aliasfile varchar, fc_content text,
    str_parentpath varchar, idximg_childpath varchar, idximg_order integer, insertdate varchar, ind_data varchar)
language plpgsql stable as $$
declare
    words text := coalesce(nullif(split_part(key, '"', 2), ''), replace(key, '*', ''));
begin
    return query
    select (100 * ts_rank(to_tsvector('simple', c.fc_content), plainto_tsquery('simple', words)))::integer, s.app_id, s.ind_id,
           f.idximg_id, f.idximg_aliasfile, c.fc_content, st.str_parentpath, f.idximg_childpath, f.idximg_order,
           to_char(s.ind_insertdate, 'YYYY-MM-DD HH24:MI:SS')::varchar, null::varchar
      from {app}_files_content c join {app}_files f on f.idximg_id = c.idximg_id join {app}_system s on s.ind_id = c.ind_id
      left join storage st on st.str_id = f.str_id
     where not s.ind_deleted and not f.idximg_deleted and to_tsvector('simple', c.fc_content) @@ plainto_tsquery('simple', words)
       and user_sees_document(currentuserid, s.app_id, s.idxqueue_id, s.doctype_id)
     order by 1 desc, s.ind_id limit nullif(toprank, 0);
end $$;
create function p_index.spget_{app}_documentfreetext(key varchar default null, toprank integer default null,
    currentuserid integer default null, appid integer default null)
returns table (rank1 integer, app_id integer, ind_id bigint, idximg_id bigint, idximg_aliasfile varchar, fc_content text,
    str_parentpath varchar, idximg_childpath varchar, idximg_order integer, insertdate varchar, ind_data varchar) language sql stable as $$
    select * from p_index.spget_{app}_documentfulltext(replace(key, '"', ''), toprank, currentuserid, appid);
$$;
create function p_index.spget_{app}_mydocumentfulltext(key varchar default null, toprank integer default null,
    currentuserid integer default null)
returns table (rank1 integer, app_id integer, ind_id bigint, idximg_id bigint, idximg_aliasfile varchar, fc_content text,
    str_parentpath varchar, idximg_childpath varchar, idximg_order integer, insertdate varchar, ind_data varchar) language sql stable as $$
    select * from p_index.spget_{app}_documentfulltext(key, toprank, currentuserid);
$$;
create function p_index.spget_{app}_mydocumentfreetext(key varchar default null, toprank integer default null,
    currentuserid integer default null)
returns table (rank1 integer, app_id integer, ind_id bigint, idximg_id bigint, idximg_aliasfile varchar, fc_content text,
    str_parentpath varchar, idximg_childpath varchar, idximg_order integer, insertdate varchar, ind_data varchar) language sql stable as $$
    select * from p_index.spget_{app}_documentfulltext(replace(key, '"', ''), toprank, currentuserid);
$$;

-- spIns_{APP}_IndexLog: one entry of the document's log.
create function p_indexlog.spins_{app}_indexlog(indexid bigint default null, logtypeid integer default null,
    userid integer default null, url varchar default null, xml text default null, assumeuserid integer default null,
    isssl boolean default null, machineclient varchar default null, machineip varchar default null,
    servername varchar default null, serverip varchar default null)
returns void language plpgsql as $$
begin
    insert into {app}_log (ind_id, logtype_id, user_id, assume_user_id, idxlog_url, idxlog_xml, idxlog_isssl, idxlog_machine,
                           idxlog_ip, idxlog_server, idxlog_serverip)
    values (indexid, logtypeid, userid, assumeuserid, url, xml, isssl, machineclient, machineip, servername, serverip);
end $$;

-- spSave_{APP}_IdxFile: a new file of the document (at fileOrder, or last), or (indexFileId given) the file moved to
-- another storage/path; gives indexFileId.
create function p_indexfile.spsave_{app}_idxfile(indexid bigint default null, indexfilepath varchar default null,
    indexfilestorageid integer default null, indexaliasfile varchar default null, indexfilesize bigint default null,
    username varchar default null, indexfileversion integer default null, inout indexfileid bigint default null,
    sourceid integer default null, pathhashcode bigint default null, fileorder integer default null,
    hash256 varchar default null, pagequantity bigint default null, signed boolean default null,
    storageid integer default null)
language plpgsql as $$
declare
    newid bigint := indexfileid;
begin
    if newid is null then
        insert into {app}_files (ind_id, str_id, idximg_childpath, idximg_aliasfile, idximg_filesize, user_name, idximg_version,
                                 idximg_order, idxsrc_id, idximg_pathhashcode, idximg_hash256, idximg_pagequantity, idximg_signed)
        values (indexid, indexfilestorageid, indexfilepath, indexaliasfile, indexfilesize, username, indexfileversion,
                coalesce(fileorder, (select coalesce(max(f.idximg_order), 0) + 1 from {app}_files f where f.ind_id = indexid and not f.idximg_deleted)),
                sourceid, pathhashcode, hash256, pagequantity, coalesce(signed, false))
        returning idximg_id into newid;
        update {app}_system set ind_pagecount = ind_pagecount + coalesce(pagequantity, 0), ind_updatedate = now() where ind_id = indexid;
    else
        update {app}_files f set str_id = coalesce(storageid, f.str_id), idximg_childpath = coalesce(indexfilepath, f.idximg_childpath),
               idximg_pathhashcode = coalesce(pathhashcode, f.idximg_pathhashcode),
               idximg_pagequantity = coalesce(pagequantity, f.idximg_pagequantity), idximg_updatedate = now()
         where f.idximg_id = newid;
    end if;
    indexfileid := newid;
end $$;

-- spIns_{APP}_IndexFilesData: the barcodes read on a file.
create function p_indexfile.spins_{app}_indexfilesdata(indid bigint default null, idximgid bigint default null, inddatabarcode text default null)
returns void language plpgsql as $$
begin
    insert into {app}_files_data (idximg_id, ind_id, inddata_barcode) values (idximgid, indid, inddatabarcode)
    on conflict (idximg_id) do update set inddata_barcode = excluded.inddata_barcode;
end $$;

-- spSave_{APP}_IdxFileVersion: the files moveIdxImgIds become versions (of version `version`) of the new files.
create function p_indexfile.spsave_{app}_idxfileversion(moveidximgids varchar default null, newidximgids varchar default null,
    indexid bigint default null, updateidximgidonly boolean default null, version integer default null)
returns void language plpgsql as $$
declare
    moved bigint[] := string_to_array(replace(coalesce(moveidximgids, ''), ' ', ''), ',')::bigint[];
    added bigint[] := string_to_array(replace(coalesce(newidximgids, ''), ' ', ''), ',')::bigint[];
begin
    with v as (
        insert into {app}_files_version (idximg_id, ind_id, idximgvrs_version, str_id, idximg_childpath, idximg_aliasfile,
               idximg_filesize, user_name, idximg_order, idxsrc_id, idximg_hash256, idximg_pagequantity, idximg_signed)
        select f.idximg_id, f.ind_id, coalesce(f.idximg_version, version, 0), f.str_id, f.idximg_childpath, f.idximg_aliasfile,
               f.idximg_filesize, f.user_name, f.idximg_order, f.idxsrc_id, f.idximg_hash256, f.idximg_pagequantity, f.idximg_signed
          from {app}_files f where f.idximg_id = any (moved)
        returning idximgvrs_id)
    insert into {app}_files_related_version (idximg_id, idximgvrs_id) select a, v.idximgvrs_id from v, unnest(added) a;
    delete from {app}_files where idximg_id = any (moved);
end $$;

-- spGet_{APP}_IdxFileVersion: oldVersion: the stored version idxImgId (as a file row); else the versions behind the file.
create function p_indexfile.spget_{app}_idxfileversion(idximgid bigint default null, oldversion boolean default null)
returns table (idximgvrs_id bigint, idximg_id bigint, ind_id bigint, str_id integer, idximg_childpath varchar,
    idximg_aliasfile varchar, idximg_filesize bigint, user_name varchar, idximg_version integer, idximg_order integer,
    idximg_deleted boolean, idxsrc_id integer, idxsrc_alias varchar, idximg_insertdate timestamp, idximg_updatedate timestamp,
    idximg_pagequantity bigint, inddata_barcode text, idximg_hash256 varchar, idximg_signed boolean)
language plpgsql stable as $$
begin
    return query
    select v.idximgvrs_id, case when oldversion then v.idximgvrs_id else v.idximg_id end, v.ind_id, v.str_id, v.idximg_childpath,
           v.idximg_aliasfile, v.idximg_filesize, v.user_name, v.idximgvrs_version, v.idximg_order, false, v.idxsrc_id,
           s.idxsrc_alias, v.idximg_insertdate, null::timestamp, v.idximg_pagequantity, null::text, v.idximg_hash256, v.idximg_signed
      from {app}_files_version v left join indexsource s on s.idxsrc_id = v.idxsrc_id
     where (oldversion and v.idximgvrs_id = idximgid)
        or (not oldversion and v.idximgvrs_id in (select r.idximgvrs_id from {app}_files_related_version r where r.idximg_id = idximgid))
     order by v.idximgvrs_version desc, v.idximg_order;
end $$;

-- spSave_{APP}_IdxFileRollbackVersion: the files moveIdxImgIds give way (they become versions) to the stored versions
-- newIdxImgIds (or, none given, those of version `version`), which come back as files and are returned.
create function p_indexfile.spsave_{app}_idxfilerollbackversion(moveidximgids varchar default null, newidximgids varchar default null,
    indexid bigint default null, version integer default null)
returns table (idximg_id bigint, str_id integer, str_parentpath varchar, idximg_childpath varchar, idximg_aliasfile varchar,
    idximg_filesize bigint, idxsrc_id integer)
language plpgsql as $$
declare
    back bigint[] := string_to_array(replace(coalesce(newidximgids, ''), ' ', ''), ',')::bigint[];
begin
    if cardinality(back) = 0 then
        back := array(select v.idximgvrs_id from {app}_files_version v where v.ind_id = indexid and v.idximgvrs_version = version);
    end if;
    perform p_indexfile.spsave_{app}_idxfileversion(moveidximgids, null, indexid, false, null);
    return query
    with r as (
        insert into {app}_files (ind_id, str_id, idximg_childpath, idximg_aliasfile, idximg_filesize, user_name, idximg_version,
               idximg_order, idxsrc_id, idximg_hash256, idximg_pagequantity, idximg_signed)
        select v.ind_id, v.str_id, v.idximg_childpath, v.idximg_aliasfile, v.idximg_filesize, v.user_name, v.idximgvrs_version,
               v.idximg_order, v.idxsrc_id, v.idximg_hash256, v.idximg_pagequantity, v.idximg_signed
          from {app}_files_version v where v.ind_id = indexid and v.idximgvrs_id = any (back)
        returning *)
    select r.idximg_id, r.str_id, st.str_parentpath, r.idximg_childpath, r.idximg_aliasfile, r.idximg_filesize, r.idxsrc_id
      from r left join storage st on st.str_id = r.str_id;
end $$;
-- spIns_{APP}_Flow: the document joined to a workflow execution (and task); spUpd_{APP}_FlowCodFlowExecute: the
-- execution's number set by its uid. True when a row was written.
create function p_flow.spins_{app}_flow(indid bigint default null, codflowexecuteuid varchar default null, codflowexecute integer default null,
    codflowexecutetaskuid varchar default null, codflowexecutetask integer default null)
returns boolean language plpgsql as $$
begin
    insert into {app}_flow (ind_id, codflowexecuteuid, codflowexecute, codflowexecutetaskuid, codflowexecutetask)
    values (indid, codflowexecuteuid::uuid, codflowexecute, codflowexecutetaskuid::uuid, codflowexecutetask);
    return true;
end $$;
create function p_flow.spupd_{app}_flowcodflowexecute(codflowexecuteuid varchar default null, codflowexecute integer default null)
returns boolean language plpgsql as $$
begin
    update {app}_flow f set codflowexecute = spupd_{app}_flowcodflowexecute.codflowexecute
     where f.codflowexecuteuid = spupd_{app}_flowcodflowexecute.codflowexecuteuid::uuid;
    return found;
end $$;
-- The cover sheets of pre-indexed documents (010 PreIndexDataAccess): spGet_{APP}_FilesCover by cover, file or
-- document; spIns_ gives the new CVR_ID; spUpd_ rewrites one; spDel_{APP}_FilesCover removes it giving its file's id;
-- spDel_{APP}_PhysicalFileCover removes it.
create function p_preindex.spget_{app}_filescover(coverid bigint default null, idximgid bigint default null, indid bigint default null)
returns setof {app}_files_cover language sql stable as $$
    select c.* from {app}_files_cover c where (coverid is null or c.cvr_id = coverid) and (idximgid is null or c.idximg_id = idximgid)
       and (indid is null or c.ind_id = indid) and not c.cvr_deleted order by c.cvr_id;
$$;
create function p_preindex.spins_{app}_filescover(idximgid bigint default null, indid bigint default null, cvrdeleted boolean default null,
    cvrisused boolean default null, cvrreusable boolean default null, cvrxml text default null)
returns table (cvr_id bigint) language sql as $$
    insert into {app}_files_cover (idximg_id, ind_id, cvr_deleted, cvr_isused, cvr_reusable, cvr_xml)
    values (idximgid, indid, coalesce(cvrdeleted, false), coalesce(cvrisused, false), coalesce(cvrreusable, true), cvrxml) returning cvr_id;
$$;
create function p_preindex.spupd_{app}_filescover(cvrid bigint default null, idximgid bigint default null, cvrisused boolean default null,
    cvrreusable boolean default null, cvrxml text default null)
returns void language sql as $$
    update {app}_files_cover c set idximg_id = coalesce(idximgid, c.idximg_id), cvr_isused = coalesce(cvrisused, c.cvr_isused),
           cvr_reusable = coalesce(cvrreusable, c.cvr_reusable), cvr_xml = coalesce(cvrxml, c.cvr_xml), cvr_updatedate = now()
     where c.cvr_id = cvrid;
$$;
create function p_preindex.spdel_{app}_filescover(cvrid bigint default null)
returns table (idximg_id bigint) language sql as $$
    delete from {app}_files_cover c where c.cvr_id = cvrid returning c.idximg_id;
$$;
create function p_preindex.spdel_{app}_physicalfilecover(cvrid bigint default null)
returns void language sql as $$
    delete from {app}_files_cover c where c.cvr_id = cvrid;
$$;
-- spGet_{APP}_IndexSystem / spGet_{APP}_IndexData: documents by id with their system columns (and fields), rows
-- startRow..endRow with TOTALRECORDS.
create function p_index.spget_{app}_indexdata(indexid bigint default null, startrow integer default null, endrow integer default null)
returns setof {app}_vindexpaged language sql stable as $$
    select (r.v).*, r.total from (select v, count(*) over () as total, row_number() over (order by v.ind_id) as rn
      from {app}_vindex v where indexid is null or v.ind_id = indexid) r
     where (startrow is null or r.rn >= startrow) and (endrow is null or r.rn <= endrow) order by r.rn;
$$;
create function p_index.spget_{app}_indexsystem(indexid bigint default null, startrow integer default null, endrow integer default null)
returns setof {app}_vindexpaged language sql stable as $$
    select * from p_index.spget_{app}_indexdata(indexid, startrow, endrow);
$$;
{pool}
-- The pool's (my documents) records: folders (ind_usingdoc false) and files (true) by their directory levels, with
-- the path they stand in (IND_PATH), the file's name (FILENAME, null for a folder) and whether another user sent it.
create view {app}_vpool as
select v.*, pool_path(array[{levelarray}]) as ind_path, f.idximg_id, f.idximg_aliasfile as filename, f.idximg_filesize,
       coalesce(v.user_id <> v.owner_id, false) as recived, v.ind_observation as observation
  from (select s.ind_id, s.app_id, s.user_id, s.owner_id, s.ind_usingdoc, s.ind_deleted, s.ind_deletedate, s.ind_observation,
               s.ind_machine, s.ind_insertdate, s.ind_updatedate, s.ind_lastaccess {fieldsel}
          from {app}_system s left join {app}_data d on d.ind_id = s.ind_id) v
  left join lateral (select fl.idximg_id, fl.idximg_aliasfile, fl.idximg_filesize from {app}_files fl
                      where fl.ind_id = v.ind_id and not fl.idximg_deleted order by fl.idximg_order limit 1) f on v.ind_usingdoc;

-- spCheck_{APP}_Level: whether the owner's folder at the path exists.
create function p_mydocuments.spcheck_{app}_level(ownerid integer default null, recived boolean default null {fieldparams})
returns table (total bigint) language sql stable as $$
    select count(*) from {app}_vpool v where v.owner_id = $1 and not v.ind_deleted and not v.ind_usingdoc
       and v.recived = coalesce($2, false) and array[{levelarray}] is not distinct from array[{paramarray}];
$$;

-- spSave_{APP}_IndexPool: a folder or file record saved at the path (indexId null: a new one); gives indexId.
create function p_mydocuments.spsave_{app}_indexpool(inout indexid bigint default null, applicationid integer default null,
    typeid integer default null, indexsystemmachine varchar default null, indexsystembarcode varchar default null,
    indexsystemidentify varchar default null, usingdoc boolean default null, userid integer default null,
    ownerid integer default null {fieldparams}, pobservation varchar default null)
language plpgsql as $$
declare
    newid bigint := nullif(indexid, 0);
begin
    if newid is null then
        insert into {app}_system (app_id, indtype_id, ind_machine, ind_barcode, ind_identifier, ind_usingdoc, user_id, owner_id, ind_observation)
        values (applicationid, coalesce(typeid, 1), indexsystemmachine, indexsystembarcode, indexsystemidentify, coalesce(usingdoc, false),
                userid, coalesce(ownerid, userid), pobservation)
        returning ind_id into newid;
    else
        update {app}_system s set ind_observation = coalesce(pobservation, s.ind_observation), ind_updatedate = now() where s.ind_id = newid;
    end if;
    insert into {app}_data (ind_id {fieldcols}) values (newid {fieldvals})
    on conflict (ind_id) do update set ind_id = excluded.ind_id {fieldset};
    indexid := newid;
end $$;

-- spGet_{APP}_IndexByDirectory: what the owner's folder at the path holds: its files and its sub-folders (only those
-- when onlyFolders), deleted or not, received or not (null: both).
create function p_mydocuments.spget_{app}_indexbydirectory(ownerid integer default null, onlyfolders boolean default null,
    deleted boolean default null, received boolean default null {fieldparams})
returns setof {app}_vpool language sql stable as $$
    select v.* from {app}_vpool v
     where v.owner_id = ownerid and v.ind_deleted = coalesce(deleted, false) and (received is null or v.recived = received)
       and (array[{levelarray}])[1:pool_depth(array[{paramarray}])] is not distinct from (array[{paramarray}])[1:pool_depth(array[{paramarray}])]
       and ((v.ind_usingdoc and not coalesce(onlyfolders, false) and pool_depth(array[{levelarray}]) = pool_depth(array[{paramarray}]))
         or (not v.ind_usingdoc and pool_depth(array[{levelarray}]) = pool_depth(array[{paramarray}]) + 1))
     order by v.ind_usingdoc, v.ind_path, v.filename;
$$;

-- spGet_{APP}_IndexPoolInfo: one record of the owner (sent to or by him).
create function p_mydocuments.spget_{app}_indexpoolinfo(indexid bigint default null, ownerid integer default null)
returns setof {app}_vpool language sql stable as $$
    select v.* from {app}_vpool v where v.ind_id = indexid and (ownerid is null or ownerid in (v.owner_id, v.user_id));
$$;

-- spGet_{APP}_Deleted: the owner's deleted records.
create function p_mydocuments.spget_{app}_deleted(ownerid integer default null)
returns setof {app}_vpool language sql stable as $$
    select v.* from {app}_vpool v where v.owner_id = ownerid and v.ind_deleted order by v.ind_deletedate desc, v.ind_id;
$$;

-- spSave_{APP}_Path: a file of the owner moved to the path.
create function p_mydocuments.spsave_{app}_path(ownerid integer default null, indexid bigint default null {fieldparams})
returns void language sql as $$
    insert into {app}_data (ind_id {fieldcols}) select indexid {fieldvals} from {app}_system s where s.ind_id = indexid and s.owner_id = ownerid
    on conflict (ind_id) do update set ind_id = excluded.ind_id {fieldset};
    update {app}_system set ind_updatedate = now() where ind_id = indexid and owner_id = ownerid;
$$;

-- spDel_{APP}_MyDocuments / spRestore_{APP}_MyDocuments: a record of the owner marked deleted / back; spRestore_{APP}_Path: the
-- owner's deleted folder at the path back.
create function p_mydocuments.spdel_{app}_mydocuments(ownerid integer default null, indexid bigint default null)
returns void language sql as $$
    update {app}_system set ind_deleted = true, ind_deletedate = now() where ind_id = indexid and owner_id = ownerid;
$$;
create function p_mydocuments.sprestore_{app}_mydocuments(ownerid integer default null, indexid bigint default null)
returns void language sql as $$
    update {app}_system set ind_deleted = false, ind_deletedate = null, ind_updatedate = now() where ind_id = indexid and owner_id = ownerid;
$$;
create function p_mydocuments.sprestore_{app}_path(ownerid bigint default null, pathtorestore varchar default null)
returns void language sql as $$
    update {app}_system s set ind_deleted = false, ind_deletedate = null from {app}_vpool v
     where v.ind_id = s.ind_id and v.owner_id = ownerid and not v.ind_usingdoc and v.ind_path = pathtorestore;
$$;
-- spUpd_{APP}_RenameMyDocument: a folder renamed (the one directory level sent), with all it holds.
create function p_mydocuments.spupd_{app}_renamemydocument(indexid bigint default null, ownerid integer default null {fieldparams})
returns void language plpgsql as $$
declare
    p varchar[] := array[{paramarray}];
    k integer := (select min(i) from generate_subscripts(p, 1) i where p[i] is not null);
    folder varchar[] := (select array[{levelarray}] from {app}_vpool v where v.ind_id = indexid);
begin
    update {app}_data d set ind_id = d.ind_id {fieldupdate} from {app}_vpool v
     where v.ind_id = d.ind_id and v.owner_id = ownerid and (array[{levelarray}])[1:k] is not distinct from folder[1:k];
end $$;

-- spSave_{APP}_Observation: the observation of a record of the user's.
create function p_mydocuments.spsave_{app}_observation(pindexid bigint default null, pobservation varchar default null, puserid integer default null)
returns void language sql as $$
    update {app}_system set ind_observation = pobservation, ind_updatedate = now() where ind_id = pindexid and owner_id = puserid;
$$;

-- spDel_{APP}_MyDocumentsFolder: the owner's folder at the path and all it holds marked deleted; their ids.
create function p_mydocuments.spdel_{app}_mydocumentsfolder(ownerid integer default null, path varchar default null, received boolean default null)
returns table (ind_id bigint) language sql as $$
    update {app}_system s set ind_deleted = true, ind_deletedate = now() from {app}_vpool v
     where v.ind_id = s.ind_id and v.owner_id = ownerid and not v.ind_deleted and v.recived = coalesce(received, false)
       and (v.ind_path = path or v.ind_path like replace(replace(path, '\', '\\'), '%', '\%') || '\\%')
    returning s.ind_id;
$$;

-- spGet_{APP}_TotalFiles: how many files the owner keeps under the path; spGet_{APP}_Recents: the owner's files, last
-- changed first.
create function p_mydocuments.spget_{app}_totalfiles(ownerid integer default null, path varchar default null)
returns table (total bigint) language sql stable as $$
    select count(*) from {app}_vpool v where v.owner_id = ownerid and v.ind_usingdoc and not v.ind_deleted
       and (v.ind_path = path or v.ind_path like replace(replace(path, '\', '\\'), '%', '\%') || '\\%');
$$;
create function p_mydocuments.spget_{app}_recents(ownerid integer default null)
returns setof {app}_vpool language sql stable as $$
    select v.* from {app}_vpool v where v.owner_id = ownerid and v.ind_usingdoc and not v.ind_deleted
     order by coalesce(v.ind_updatedate, v.ind_insertdate) desc, v.ind_id desc limit 50;
$$;
-- spGet_{APP}_IndexPool: the owner's files whose name or read content holds every term of the search ("a*" and "b*").
create function p_mydocuments.spget_{app}_indexpool(ownerid integer default null, fulltext varchar default null)
returns setof {app}_vpool language sql stable as $$
    select v.* from {app}_vpool v where v.owner_id = ownerid and v.ind_usingdoc and not v.ind_deleted
       and not exists (select 1 from regexp_matches(coalesce(fulltext, ''), '"([^"*]+)\*?"', 'g') t(m)
                        where not (v.filename ilike '%' || t.m[1] || '%' or exists (select 1 from {app}_files_content c
                                   where c.ind_id = v.ind_id and c.fc_content ilike '%' || t.m[1] || '%')))
     order by v.ind_id;
$$;
-- spSave_{APP}_IndexOwner: a file given to another user's pool (received from its sender).
create function p_mydocuments.spsave_{app}_indexowner(indexid bigint default null, currentownerid integer default null, newownerid integer default null)
returns void language sql as $$
    update {app}_system set owner_id = newownerid, user_id = currentownerid, ind_updatedate = now() where ind_id = indexid;
$$;
-- spSave_{APP}_PathFolder: the owner's folder at the path and its files (received or not) moved to the levels sent (its
-- sub-folders are moved first, one by one, by MyDocumentsBiz).
create function p_mydocuments.spsave_{app}_pathfolder(ownerid integer default null, pathtomove varchar default null,
    issent boolean default null, received boolean default null {fieldparams})
returns void language sql as $$
    with m as (insert into {app}_data (ind_id {fieldcols}) select v.ind_id {fieldvals} from {app}_vpool v
                where v.owner_id = ownerid and not v.ind_deleted and v.recived = coalesce(received, false) and v.ind_path = pathtomove
               on conflict (ind_id) do update set ind_id = excluded.ind_id {fieldset} returning ind_id)
    update {app}_system s set ind_updatedate = now() from m where s.ind_id = m.ind_id;
$$;
-- spSave_{APP}_PathOwner: all the current owner keeps at or under the path given to another user's pool (received from
-- him), the observation put before their own.
create function p_mydocuments.spsave_{app}_pathowner(path varchar default null, currentownerid integer default null,
    newownerid integer default null, observation varchar default null)
returns void language sql as $$
    update {app}_system s set owner_id = $3, user_id = $2, ind_observation = $4 || coalesce(s.ind_observation, ''), ind_updatedate = now()
      from {app}_vpool v where v.ind_id = s.ind_id and v.owner_id = $2 and not v.ind_deleted
       and (v.ind_path = $1 or v.ind_path like replace(replace($1, '\', '\\'), '%', '\%') || '\\%');
$$;
-- spGet_{APP}_AllFileByPath / AllContentByPath: the owner's files (and folders) under the path, at most top.
create function p_mydocuments.spget_{app}_allcontentbypath(ownerid integer default null, path varchar default null, top integer default null,
    recived boolean default null)
returns setof {app}_vpool language sql stable as $$
    select v.* from {app}_vpool v where v.owner_id = $1 and not v.ind_deleted and v.recived = coalesce($4, false)
       and ((v.ind_usingdoc and v.ind_path = $2) or v.ind_path like replace(replace($2, '\', '\\'), '%', '\%') || '\\%')
     order by v.ind_path, v.ind_usingdoc, v.filename limit nullif($3, 0);
$$;
create function p_mydocuments.spget_{app}_allfilebypath(ownerid integer default null, path varchar default null, top integer default null,
    recived boolean default null)
returns setof {app}_vpool language sql stable as $$
    select c.* from p_mydocuments.spget_{app}_allcontentbypath(ownerid, path, null, recived) c where c.ind_usingdoc limit nullif(top, 0);
$$;
$t$;
    ddl := replace(replace(replace(replace(replace(replace(ddl, '{app}', app), '{datacols}', frag[1]),
        '{fieldparams}', frag[2]), '{fieldsel}', frag[3]), '{fieldfilter}', frag[4]), '{fieldupdate}', frag[5]);
    ddl := replace(replace(replace(replace(replace(ddl, '{levelarray}', substr(frag[6], 3)), '{paramarray}', substr(frag[7], 3)),
        '{fieldcols}', frag[8]), '{fieldvals}', frag[9]), '{fieldset}', frag[10]);
    execute split_part(ddl, '{split}', 1);
    execute (select format('create view %I as select ', app || '_vindexupper') || string_agg(format('%I as %I', c.column_name,
        upper(c.column_name)), ', ' order by c.ordinal_position) || format(' from %I', app || '_vindex')
        from information_schema.columns c where c.table_schema = 'public' and c.table_name = app || '_vindex');
    execute split_part(split_part(ddl, '{split}', 2), '{pool}', 1);
    if pool then
        execute split_part(ddl, '{pool}', 2);
    end if;
end $g$;

select create_index_application(app_code) from application where app_code in ('DEF', 'POOL');

-- OracleBuilder sends procedure names cut to 30 characters (spGet_POOL_IndexFieldDataService, spGetLastAnonymousAccessByIndexId):
-- the functions are named so.
do $$
declare
    r record;
begin
    for r in select p.oid::regprocedure as sig, p.proname from pg_proc p join pg_namespace n on n.oid = p.pronamespace
              where n.nspname in ('p_index', 'p_indexfile', 'p_indexlog', 'p_mydocuments', 'p_preindex', 'p_flow') and length(p.proname) > 30 loop
        execute format('alter function %s rename to %I', r.sig, left(r.proname, 30));
    end loop;
end $$;
