-- PickList tables (012), PostgreSQL stand-in for the Oracle schema. Columns as 012's Biz binds them
-- (PICK_*) and as 010's script templates name them (PICKFLT_*, ADVQUERY_*, AQF_*).

-- Empresa: only what the picklist list reads (COMP_ALIAS); the Company package may define it fully.
create table if not exists company (
    comp_id    integer primary key,
    comp_name  varchar(100),
    comp_alias varchar(50)
);

create table picklist (
    pick_id                 serial primary key,
    pick_name               varchar(100) not null,
    pick_alias              varchar(100) not null,
    pick_details            varchar(500),
    pick_idfield            varchar(100),
    pick_dispfield          varchar(100),
    pick_idfield_datagroup  integer not null default 0,
    pick_controltype        integer not null default 0,
    pick_connectionstring   varchar(1000),
    pick_databasetype       integer not null default 0,
    pick_username           varchar(100),
    pick_password           varchar(100),
    pick_selecttype         integer not null default 0,
    pick_selectstring       text,
    pick_multiselect        boolean not null default false,
    pick_insertdate         timestamp not null default now(),
    pick_updatedate         timestamp not null default now(),
    pick_convergeconnection boolean not null default false,
    pick_package            varchar(100),
    comp_id                 integer,
    pick_active             boolean not null default true,
    pick_type               integer not null default 0
);

create table picklistautofilter (
    pickflt_id         serial primary key,
    pick_id            integer not null references picklist (pick_id),
    pickflt_fieldname  varchar(100) not null,
    pickflt_dataname   varchar(100) not null,
    pickflt_userlogin  varchar(100),
    pickflt_insertdate timestamp not null default now()
);

create table picklistadvancedquery (
    advquery_id         serial primary key,
    pick_id             integer not null references picklist (pick_id),
    advquery_name       varchar(100) not null,
    advquery_alias      varchar(100) not null,
    advquery_details    varchar(500),
    advquery_insertdate timestamp not null default now(),
    advquery_updatedate timestamp not null default now()
);

create table picklistadvancedqueryfield (
    advquery_id      integer not null references picklistadvancedquery (advquery_id),
    aqf_field        varchar(100) not null,
    aqf_operator     varchar(20),
    aqf_criteriatype integer,
    aqf_criteria     varchar(500),
    aqf_sorttype     integer not null default 9,
    aqf_union        integer,
    aqf_mask         varchar(100),
    aqf_requerid     boolean not null default false,
    aqf_visible      boolean not null default true,
    aqf_order        integer,
    primary key (advquery_id, aqf_field)
);

-- Oracle's dictionary view ALL_SOURCE, read by 012 before it runs a picklist's package.procedure:
-- here a package is a schema (NAME), TEXT the source of its functions.
create view all_source as
select upper(n.nspname)::varchar as name, p.proname::varchar as procedure_name, p.prosrc as text
  from pg_proc p join pg_namespace n on n.oid = p.pronamespace;
