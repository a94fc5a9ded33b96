-- eContent tables (PostgreSQL stand-in for the Oracle schema). Loaded first by database/pg.sh load;
-- the package files (p_*.sql) follow. Later packages add their tables here.

create table country (
    cnt_id   integer primary key,
    cnt_name varchar(100) not null
);

insert into country (cnt_id, cnt_name) values
    (1, 'Brasil'), (2, 'Argentina'), (3, 'Chile'), (4, 'Paraguai'), (5, 'Uruguai'),
    (6, 'Portugal'), (7, 'Espanha'), (8, 'Estados Unidos');

-- Empresa and Aplicação (007), defined here in full since tables.sql loads first (tables_picklist.sql and
-- tables_process.sql create them only if missing). Columns as 007's CompanyBiz and ApplicationBiz bind them.
create table company (
    comp_id                        serial primary key,
    comp_name                      varchar(100) not null,
    comp_alias                     varchar(50) not null,
    comp_registration              varchar(50),
    comp_disabled                  boolean not null default false,
    fil_id                         integer,
    comp_passwordminlength         integer not null default 0,
    comp_passworddaystoexpire      integer not null default 0,
    comp_passwordmaxretries        integer not null default 0,
    comp_lastpasswordstocheck      integer not null default 0,
    comp_obligateuppercase         boolean not null default false,
    comp_obligatelowercase         boolean not null default false,
    comp_obligatenumbers           boolean not null default false,
    comp_obligatespecial           boolean not null default false,
    comp_passwordexpirewarningtime integer not null default 0,
    comp_insertdate                timestamp not null default now(),
    comp_updatedate                timestamp
);

create table application (
    app_id             serial primary key,
    app_code           varchar(20) not null unique,
    app_name           varchar(100),
    app_alias          varchar(100),
    ownr_id            integer,
    app_active         boolean not null default true,
    app_description    varchar(500),
    app_versioncontrol boolean not null default false,
    apptype_id         integer not null default 1,
    app_fulltext       boolean not null default false,
    app_uid            uuid not null default gen_random_uuid(),
    app_insertdate     timestamp not null default now(),
    app_updatedate     timestamp
);
