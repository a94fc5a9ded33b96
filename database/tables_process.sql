-- Process tables (013), PostgreSQL stand-in for the Oracle schema: columns as 013's Biz classes bind them.
-- The functions (p_Process, p_Event, p_Server, p_WindowsService, p_ServerWinService, p_Task, p_ServiceWatcherLog)
-- are plpgsql, so these tables (loaded after the package files) are read at call time.
-- USER_LOGIN is kept as the login the callers send.

-- Aplicação: only what the process list reads (APP_CODE); the Application package may define it fully.
create table if not exists application (
    app_id   integer primary key,
    app_code varchar(20)
);

create table event (
    event_id            integer primary key,
    event_name          varchar(50) not null unique,
    event_alias         varchar(100) not null,
    event_description   varchar(500),
    event_poolsupported boolean not null default false,
    event_insertdate    timestamp not null default now(),
    event_updatedate    timestamp not null default now(),
    user_login          varchar(100) not null default 'admin'
);

insert into event (event_id, event_name, event_alias, event_description, event_poolsupported) values
    (1, 'Capture', 'Captura', 'Tela de captura', false),
    (2, 'Index', 'Indexação', 'Tela de indexação', false),
    (3, 'Search', 'Pesquisa', 'Tela de pesquisa', false),
    (4, 'WebScan', 'Digitalização web', 'Tela de digitalização web', false),
    (5, 'GlobalScript', 'Script global', 'Scripts e regras globais da aplicação', false),
    (6, 'Import', 'Importação', 'Serviço de importação de arquivos', true),
    (7, 'Convert', 'Conversão', 'Serviço de conversão de arquivos', true),
    (8, 'Watcher', 'Vigia', 'Serviço de vigia de documentos', true),
    (9, 'DeleteIndex', 'Exclusão', 'Serviço de exclusão de documentos', true),
    (10, 'Cleanup', 'Limpeza', 'Serviço de limpeza', true);

create table server (
    srv_id          serial primary key,
    srv_name        varchar(100) not null unique,
    srv_description varchar(500),
    srv_logpath     varchar(500),
    srv_temppath    varchar(500),
    srv_completelog boolean not null default false,
    srv_insertdate  timestamp not null default now(),
    srv_updatedate  timestamp not null default now(),
    user_login      varchar(100)
);

create table winservice (
    winsrv_id            integer primary key,
    winsrv_name          varchar(100) not null unique,
    winsrv_alias         varchar(100) not null,
    winsrv_namespace     varchar(200) not null,
    winsrv_description   varchar(500),
    winsrv_appsupported  boolean not null default true,
    winsrv_poolsupported boolean not null default false,
    winsrv_insertdate    timestamp not null default now(),
    winsrv_updatedate    timestamp not null default now(),
    user_login           varchar(100) not null default 'admin'
);

insert into winservice (winsrv_id, winsrv_name, winsrv_alias, winsrv_namespace, winsrv_description, winsrv_poolsupported) values
    (1, 'ImportService', 'Importação', 'Fenbeto.Econtent.Service.Import', 'Importa arquivos de diretórios', true),
    (2, 'ConvertService', 'Conversão', 'Fenbeto.Econtent.Service.Convert', 'Converte os arquivos dos documentos', true),
    (3, 'WatcherService', 'Vigia', 'Fenbeto.Econtent.Service.Watcher', 'Notifica documentos vencidos', true),
    (4, 'CleanupService', 'Limpeza', 'Fenbeto.Econtent.Service.Cleanup', 'Limpa arquivos e tabelas', false);

create table server_winservice (
    srvws_id         serial primary key,
    srv_id           integer not null references server on delete cascade,
    winsrv_id        integer not null references winservice,
    srvws_thread     integer not null default 1,
    srvws_interval   integer not null default 30000,
    srvws_setting    text,
    srvws_insertdate timestamp not null default now(),
    srvws_updatedate timestamp not null default now(),
    user_login       varchar(100),
    unique (srv_id, winsrv_id)
);

create table tarefa (
    id_tarefa  smallint primary key,
    descricao  varchar(200) not null,
    componente varchar(200) not null
);

insert into tarefa (id_tarefa, descricao, componente) values
    (1, 'Importar arquivos', 'Fenbeto.Econtent.Service.Import'),
    (2, 'Converter arquivos', 'Fenbeto.Econtent.Service.Convert'),
    (3, 'Vigiar documentos', 'Fenbeto.Econtent.Service.Watcher'),
    (4, 'Excluir documentos', 'Fenbeto.Econtent.Service.DeleteIndex');

-- Processo: its queue / situation / pendency in (IDXQUEUE...), on success (OK...) and on error (ERR...).
create table process (
    proc_id            serial primary key,
    proc_name          varchar(100) not null,
    proc_alias         varchar(100) not null,
    proc_description   varchar(500),
    proc_order         smallint not null default 0,
    proc_active        boolean not null default true,
    proc_priority      smallint not null default 0,
    app_id             integer not null,
    event_id           integer not null references event,
    srvws_id           integer references server_winservice on delete set null,
    groupdoc_id        integer,
    doctype_id         integer,
    idxqueue_id        integer,
    idxsitdoc_id       integer,
    pndrsn_id          integer,
    okidxqueue_id      integer,
    okidxsitdoc_id     integer,
    okpndrsn_id        integer,
    erridxqueue_id     integer,
    erridxsitdoc_id    integer,
    errpndrsn_id       integer,
    proc_setting       text,
    proc_publishedfile text,
    proc_hashcode      integer,
    proc_insertdate    timestamp not null default now(),
    proc_updatedate    timestamp not null default now(),
    user_login         varchar(100)
);

-- Log de configuração: one entry per change of a process (spInsertProcConfigLog, in the change's transaction).
create table process_configlog (
    proccfglog_id         serial primary key,
    proc_id               integer not null references process on delete cascade,
    prf_id                bigint,
    user_id               bigint,
    proccfglog_message    varchar(4000),
    proccfglog_active     boolean not null default true,
    proccfglog_insertdate timestamp not null default now(),
    proccfglog_updatedate timestamp not null default now()
);

-- Snapshots: a scanner's (index source) settings saved for a process and profile.
create table snapshot (
    snps_id     serial primary key,
    proc_id     integer not null references process on delete cascade,
    prf_id      integer,
    idxsrc_id   integer not null,
    snps_config text
);

create table xmlsetting (
    xmlsetting_id     bigserial primary key,
    xmlsetting_key    varchar(200) not null,
    app_code          varchar(20),
    xmlsettings_value text,
    unique (xmlsetting_key, app_code)
);

create table service_watcherlog (
    swl_id          bigserial primary key,
    proc_id         integer not null,
    app_id          integer not null,
    idx_id          bigint not null,
    swl_xml         text,
    swl_executedate timestamp not null
);

-- The process rows with their application, event and Windows service, as ProcessBiz binds them.
create view vprocess as
select p.proc_id, p.proc_name, p.proc_alias, p.proc_description, p.proc_order, p.proc_active,
       p.idxqueue_id, p.idxsitdoc_id, p.pndrsn_id, p.okidxqueue_id, p.okidxsitdoc_id, p.okpndrsn_id,
       p.proc_priority, p.erridxqueue_id, p.erridxsitdoc_id, p.errpndrsn_id, p.proc_setting,
       p.app_id, a.app_code, p.event_id, e.event_name, e.event_alias, p.doctype_id, p.user_login,
       p.proc_insertdate, p.proc_updatedate, p.srvws_id, p.groupdoc_id, p.proc_publishedfile, p.proc_hashcode,
       w.winsrv_name, w.winsrv_namespace, s.srv_name
  from process p
  join event e on e.event_id = p.event_id
  left join application a on a.app_id = p.app_id
  left join server_winservice sw on sw.srvws_id = p.srvws_id
  left join winservice w on w.winsrv_id = sw.winsrv_id
  left join server s on s.srv_id = sw.srv_id;
