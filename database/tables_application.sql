-- Application tables (007), PostgreSQL stand-in for the Oracle schema: columns as 007's Biz classes bind them
-- (OWNR_*, HMP_*, STR_*, GROUPDOC_*, DOCTYPE_*, IDXQUEUE_*, IDXSITDOC_*, PNDRSN_*, FLD_*, FIL_*) and link tables named
-- as RemoveApplicationHelper names them (APP_DOCTYPE, APP_IDXQUEUE, APP_IDXSITUATIONDOC, APP_PENDREASON).
-- The functions (p_Application, p_Company, p_Owner, ...) are plpgsql, so these tables are read at call time.
-- company and application are in tables.sql.

create table ownertype (
    ownrtype_id    integer primary key,
    ownrtype_name  varchar(100) not null,
    ownrtype_alias varchar(100) not null
);
insert into ownertype values (1, 'Departamento', 'Departamento'), (2, 'Cliente', 'Cliente'), (3, 'Fornecedor', 'Fornecedor');

create table owner (
    ownr_id           serial primary key,
    comp_id           integer not null references company,
    ownr_name         varchar(100) not null,
    ownr_alias        varchar(50) not null,
    ownr_registration varchar(50),
    ownrtype_id       integer references ownertype,
    ownr_disabled     boolean not null default false,
    ownr_insertdate   timestamp not null default now(),
    ownr_updatedate   timestamp
);

-- Funções do sistema (p_Function.spGetFunctions).
create table functions (
    func_id    varchar(50) primary key,
    func_name  varchar(100) not null,
    func_alias varchar(100) not null
);
insert into functions values ('UPPER', 'Upper', 'Maiúsculas'), ('LOWER', 'Lower', 'Minúsculas'),
    ('TRIM', 'Trim', 'Remover espaços'), ('TODAY', 'Today', 'Data atual'), ('USER', 'User', 'Usuário atual');

create table homepage (
    hmp_id           serial primary key,
    hmp_name         varchar(100) not null,
    hmp_mdl_id       integer not null,
    hmp_virtual_path varchar(500),
    comp_id          integer not null,
    app_id           integer
);

create table company_log (
    complog_id            bigserial primary key,
    complgt_id            integer not null,
    comp_id               integer not null,
    user_id               integer,
    complog_isssl         boolean,
    complog_machineclient varchar(100),
    complog_ipclient      varchar(50),
    complog_servername    varchar(100),
    complog_ipserver      varchar(50),
    complog_xml           text,
    complog_url           varchar(1000),
    complog_date          timestamp not null default now()
);

create table owner_log (
    ownrlog_id            bigserial primary key,
    ownrlgt_id            integer not null,
    ownr_id               integer not null,
    user_id               integer,
    ownrlog_isssl         boolean,
    ownrlog_machineclient varchar(100),
    ownrlog_ipclient      varchar(50),
    ownrlog_servername    varchar(100),
    ownrlog_ipserver      varchar(50),
    ownrlog_xml           text,
    ownrlog_url           varchar(1000),
    ownrlog_date          timestamp not null default now()
);

create table documentgroup (
    groupdoc_id         serial primary key,
    groupdoc_name       varchar(100) not null,
    groupdoc_desc       varchar(500),
    comp_id             integer,
    user_login          varchar(100),
    groupdoc_insertdate timestamp not null default now(),
    groupdoc_updatedate timestamp
);

create table documenttype (
    doctype_id              serial primary key,
    doctype_name            varchar(100) not null,
    doctype_command         varchar(100),
    doctype_desc            varchar(500),
    groupdoc_id             integer not null references documentgroup,
    comp_id                 integer,
    user_login              varchar(100),
    doctype_temporality_day integer,
    doctype_insertdate      timestamp not null default now(),
    doctype_updatedate      timestamp
);

create table app_doctype (
    app_id     integer not null,
    doctype_id integer not null references documenttype on delete cascade,
    user_login varchar(100),
    appdoc_insertdate timestamp not null default now(),
    primary key (app_id, doctype_id)
);

-- Filas, situações e motivos de pendência, with their links to the applications.
create table idxqueue (
    idxqueue_id         serial primary key,
    idxqueue_name       varchar(100) not null,
    idxqueue_alias      varchar(100),
    idxqueue_desc       varchar(500),
    comp_id             integer,
    user_login          varchar(100),
    idxqueue_insertdate timestamp not null default now(),
    idxqueue_updatedate timestamp
);
create table app_idxqueue (
    app_id      integer not null,
    idxqueue_id integer not null references idxqueue on delete cascade,
    user_login  varchar(100),
    primary key (app_id, idxqueue_id)
);

create table idxsituationdoc (
    idxsitdoc_id         serial primary key,
    idxsitdoc_name       varchar(100) not null,
    idxsitdoc_alias      varchar(100),
    idxsitdoc_desc       varchar(500),
    comp_id              integer,
    user_login           varchar(100),
    idxsitdoc_insertdate timestamp not null default now(),
    idxsitdoc_updatedate timestamp
);
create table app_idxsituationdoc (
    app_id       integer not null,
    idxsitdoc_id integer not null references idxsituationdoc on delete cascade,
    user_login   varchar(100),
    primary key (app_id, idxsitdoc_id)
);

create table pendreason (
    pndrsn_id         serial primary key,
    pndrsn_name       varchar(100) not null,
    pndrsn_alias      varchar(100),
    pndrsn_desc       varchar(500),
    comp_id           integer,
    user_login        varchar(100),
    pndrsn_insertdate timestamp not null default now(),
    pndrsn_updatedate timestamp
);
create table app_pendreason (
    app_id     integer not null,
    pndrsn_id  integer not null references pendreason on delete cascade,
    user_login varchar(100),
    primary key (app_id, pndrsn_id)
);

-- Campos de indexação de uma aplicação.
create table field (
    fld_id              serial primary key,
    app_id              integer not null,
    picklist_id         integer,
    fld_name            varchar(100) not null,
    fld_alias           varchar(100),
    fld_description     varchar(500),
    fld_datatype        smallint not null,
    fld_order           integer not null default 0,
    fld_length          integer,
    fld_zoomactivated   boolean,
    fld_position_left   integer,
    fld_position_right  integer,
    fld_position_top    integer,
    fld_position_bottom integer,
    fld_serializefile   text,
    fld_precision       integer,
    fld_scale           integer,
    fld_mask            varchar(100),
    fld_savemask        boolean not null default false,
    fld_width           integer,
    fld_operator        integer,
    fld_ignoresymbols   boolean not null default false,
    unique (app_id, fld_name)
);

-- Arquivos (imagens de empresas e usuários), as text (Base64).
create table files (
    fil_id         serial primary key,
    fil_name       varchar(100) not null,
    fil_filename   varchar(260) not null,
    fil_alias      varchar(100),
    fil_rawdata    text,
    user_login     varchar(100),
    fil_insertdate timestamp not null default now(),
    fil_updatedate timestamp
);

-- Locais de armazenamento and their order per application.
create table storage (
    str_id          serial primary key,
    str_name        varchar(100) not null,
    str_alias       varchar(100) not null,
    str_description varchar(500),
    str_parentpath  varchar(500) not null,
    str_childpath   varchar(500),
    str_childlevels integer not null default 0,
    str_folderlimit integer not null default 0,
    str_filecount   bigint not null default 0,
    str_size        double precision not null default 0,
    str_allowinsert boolean not null default true,
    str_groupdate   boolean not null default false,
    str_mirrorpath  varchar(500),
    str_insertdate  timestamp not null default now(),
    str_updatedate  timestamp
);
create table storage_application (
    str_id       integer not null references storage on delete cascade,
    app_id       integer not null,
    strapp_order integer not null,
    primary key (str_id, app_id)
);

create table dbscriptlog (
    dbslog_id       bigserial primary key,
    app_id          integer not null,
    user_login      varchar(100),
    dbslog_filename varchar(260),
    dbslog_date     timestamp not null default now()
);

create table externallog (
    extlog_id          bigserial primary key,
    user_id            integer,
    extlog_isssl       boolean,
    extlog_machinename varchar(100),
    extlog_machineip   varchar(50),
    extlog_servername  varchar(100),
    extlog_serverip    varchar(50),
    logdtl_url         varchar(1000),
    logdtl_xml         text,
    extlog_date        timestamp not null default now()
);

-- The applications with their owner and company, as ApplicationBiz binds them.
create view vapplication as
select a.app_id, a.app_code, a.app_name, a.app_alias, a.ownr_id, o.ownr_name, o.ownr_alias, o.comp_id, c.comp_name,
       c.comp_alias, a.app_active, a.app_description, a.app_versioncontrol, a.apptype_id, a.app_fulltext, a.app_uid,
       a.app_insertdate, a.app_updatedate
  from application a
  left join owner o on o.ownr_id = a.ownr_id
  left join company c on c.comp_id = o.comp_id;
