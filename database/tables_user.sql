-- 014 User: users, authentication domains, access groups, permissions and their tokens, profiles, preferences,
-- substitutes, silent login, password reset, JWT audiences, frame ancestors and the logs (packages p_User,
-- p_AccessGroup, p_AccessControl, p_UserSubstitute, p_AccessLog, p_AuthenticationDomain, p_FrameAncestor,
-- p_JWTAudience, p_Permission, p_ProcessProfile, p_Profile and the 014 blocks of p_Application, p_Index, p_Field).

-- Shared tables (owned by 007): created here only if missing, with the columns 014's functions read.
create table if not exists company (comp_id integer primary key, comp_name varchar(100), comp_alias varchar(50));
alter table company add column if not exists comp_passwordmaxretries integer not null default 0,
                    add column if not exists comp_passworddaystoexpire integer not null default 0,
                    add column if not exists comp_lastpasswordstocheck integer not null default 0;
create table if not exists owner (ownr_id integer primary key, comp_id integer);
create table if not exists application (app_id integer primary key, app_code varchar(20));
alter table application add column if not exists app_alias varchar(100),
                        add column if not exists ownr_id integer;

create table authentication_domain (
    attdmn_id         serial primary key,
    attdmn_name       varchar(100) not null,
    attdmn_alias      varchar(100),
    comp_id           integer,
    attdmn_disabled   boolean not null default false,
    attdmn_insertdate timestamp not null default now()
);
-- Id 1: the internal users' domain, named "econtent" by SecurityBiz.
insert into authentication_domain (attdmn_name, attdmn_alias) values ('econtent', 'Usuários internos');

create table users (
    user_id                 serial primary key,
    user_login              varchar(100) not null,
    user_password           varchar(200),
    user_password_hash      varchar(200),
    user_name               varchar(200),
    user_mail               varchar(200),
    attdmn_id               integer not null default 1,
    user_position           varchar(100),
    comp_id                 integer,
    user_registration       varchar(50),
    cnt_id                  integer,
    phone                   varchar(30),
    phone_extension         varchar(10),
    user_silentlogin        boolean not null default false,
    user_onlyintegration    boolean not null default false,
    apppool_id              integer,
    hmp_id                  integer,
    user_cpf                varchar(20),
    user_passport           varchar(30),
    user_mobile             varchar(30),
    fil_id                  integer,
    user_sl_redirect        varchar(200),
    user_active             boolean not null default true,
    user_updatetoken        boolean not null default true,
    user_passwordretry      integer not null default 0,
    user_forcechangepassword boolean not null default false,
    user_passworddate       timestamp not null default now(),
    user_insertdate         timestamp not null default now(),
    user_updatedate         timestamp not null default now()
);

create table user_password_history (user_id integer not null, user_password varchar(200), insertdate timestamp not null default now());

-- The user as the procedures give it: domain, company, country; locked after the company's maximum of failed
-- logins; the password expires when a change is forced or after the company's days to expire.
create view vuser as
select u.*, d.attdmn_name, u.attdmn_id as authentication_type, c.comp_alias, c.comp_name, n.cnt_name,
       (c.comp_passwordmaxretries > 0 and u.user_passwordretry >= c.comp_passwordmaxretries) as user_locked,
       case when u.user_forcechangepassword then u.user_passworddate
            when c.comp_passworddaystoexpire > 0 then u.user_passworddate + c.comp_passworddaystoexpire * interval '1 day'
       end as user_passwordexpiration
  from users u
  join authentication_domain d on d.attdmn_id = u.attdmn_id
  left join company c on c.comp_id = u.comp_id
  left join country n on n.cnt_id = u.cnt_id;

create table user_log (
    userlog_id            serial primary key,
    user_id               integer not null,
    user_login            varchar(100),
    userlogtype_id        integer,
    useradmin_id          integer,
    user_admin            varchar(200),
    userlog_xml           text,
    userlog_url           varchar(500),
    userlog_isssl         boolean,
    userlog_machineclient varchar(100),
    userlog_machineip     varchar(50),
    userlog_servername    varchar(100),
    userlog_serverip      varchar(50),
    accgrp_id             varchar(50),
    userlog_insertdate    timestamp not null default now()
);

create table silent_login (
    sl_protocol       uuid primary key,
    sl_xml            text,
    sl_expires        timestamp,
    sl_module         varchar(100),
    sl_identification varchar(200),
    sl_user           varchar(100),
    sl_limitaccess    smallint not null default 0,
    sl_accesscount    integer not null default 0,
    sl_active         boolean not null default true,
    sl_error          text,
    sl_insertdate     timestamp not null default now(),
    sl_updatedate     timestamp not null default now(),
    sl_lastaccess     timestamp
);

create table permission_group (prmgrp_id integer primary key, prmgrp_alias varchar(100), prmgrp_order integer);
create table permission (
    prm_id          integer primary key,
    prm_name        varchar(100) not null,
    prm_alias       varchar(100),
    prm_group       varchar(2) not null,
    prm_position    integer not null,
    prm_description varchar(500),
    prm_insertdate  timestamp not null default now(),
    prm_global      boolean not null default true,
    prm_company     boolean not null default true,
    prm_owner       boolean not null default false,
    prm_app         boolean not null default false,
    prm_apppool     boolean not null default false,
    prmgrp_id       integer references permission_group,
    prm_order       integer
);
insert into permission_group values (1, 'Administração', 1), (2, 'Documentos', 2);
-- A token is each group's letters followed by the OR of its positions (AccessControlBiz): A3 = AdmUsers | AdmGroups.
insert into permission (prm_id, prm_name, prm_alias, prm_group, prm_position, prm_description, prm_owner, prm_app, prmgrp_id, prm_order) values
    (1, 'AdmUsers', 'Administrar usuários', 'A', 1, 'Cadastro de usuários', false, false, 1, 1),
    (2, 'AdmGroups', 'Administrar grupos', 'A', 2, 'Grupos de acesso', false, false, 1, 2),
    (3, 'AdmProfiles', 'Administrar perfis', 'A', 4, 'Perfis', false, false, 1, 3),
    (4, 'DocView', 'Ver documentos', 'D', 1, 'Consulta de documentos', true, true, 2, 1),
    (5, 'DocEdit', 'Editar documentos', 'D', 2, 'Edição de documentos', true, true, 2, 2);

create table access_group (
    accgrp_id          serial primary key,
    accgrp_name        varchar(100) not null,
    accgrp_description varchar(500),
    user_login         varchar(100),
    accgrp_disabled    boolean not null default false,
    comp_id            integer,
    accgrp_integration boolean not null default false,
    accgrp_web         boolean not null default true,
    accgrp_insertdate  timestamp not null default now(),
    accgrp_updatedate  timestamp not null default now()
);
create table accessgroup_users (accgrp_id integer not null, user_id integer not null, primary key (accgrp_id, user_id));
-- Grants: "id" (global), "c|comp|id", "o|owner|id" or "a|app|id" (AccessGroupBiz and AccessGroupLogDataAccess).
create table accgrp_permission (accgrp_id integer not null, prm_id integer not null, comp_id integer, ownr_id integer, app_id integer);
create table accgrp_queue (accgrp_id integer not null, idxqueue_id integer not null, comp_id integer, ownr_id integer, app_id integer);
create table accgrp_doctype (accgrp_id integer not null, doctype_id integer not null, comp_id integer, ownr_id integer, app_id integer);

create table accgrp_log (
    accgrplog_id            bigserial primary key,
    accgrp_id               integer not null,
    user_id                 integer,
    accgrplogtype_id        integer,
    accgrplog_machineclient varchar(100),
    accgrplog_isssl         boolean,
    accgrplog_ipclient      varchar(50),
    accgrplog_ipserver      varchar(50),
    accgrplog_servername    varchar(100),
    accgrplog_insertdate    timestamp not null default now()
);
create table accgrp_logdetail (accgrplog_id bigint not null, accgrplogdet_fields text, accgrplogdet_url varchar(500), accgrplogdet_hashcode integer);
create table accgrp_logpermission (
    accgrplog_id bigint not null, comp_id integer, ownr_id integer, app_id integer, accgrplogprm_token varchar(500),
    accgrplogprm_queue text, accgrplogprm_doctype text, accgrplogprm_tokenhashcode integer,
    accgrplogprm_queuehashcode integer, accgrplogprm_doctypehashcode integer
);

create table user_token (
    user_id integer not null, comp_id integer, ownr_id integer, app_id integer, usertkn_token varchar(500),
    usertkn_integration boolean not null default false, usertkn_insertdate timestamp not null default now()
);

create table profile (
    prf_id          serial primary key,
    prf_name        varchar(100) not null,
    prf_description varchar(500),
    comp_id         integer,
    prf_disabled    boolean not null default false,
    user_login      varchar(100),
    prf_insertdate  timestamp not null default now(),
    prf_updatedate  timestamp not null default now()
);
create table user_profile (user_id integer not null, prf_id integer not null, userprf_insertdate timestamp not null default now(),
    primary key (user_id, prf_id));
create table process_profile (
    proc_id integer not null, prf_id integer not null, procprf_setting text, procprf_publishedfile text,
    procprf_insertdate timestamp not null default now(), procprf_updatedate timestamp not null default now(),
    user_login varchar(100), procprf_hashcode integer, user_id bigint, primary key (proc_id, prf_id)
);

create table user_preference (
    user_id integer not null, proc_id integer, prf_id integer, pick_id integer, usrprf_value text, usrprf_searchtype varchar(50),
    usrprf_updatedate timestamp not null default now()
);

create table user_substitute (
    usersbt_id            serial primary key,
    user_id               integer not null,
    sbt_user_id           integer not null,
    usersbt_periodinitial timestamp,
    usersbt_periodend     timestamp,
    usersbt_observation   varchar(500),
    usersbt_insertdate    timestamp not null default now()
);
create table user_substitute_log (
    usersbtlog_id bigserial primary key, admin_user_id integer, uslgt_id integer, user_id integer, sbt_user_id integer,
    periodinitial timestamp, periodend timestamp, usersbtlog_xml text, isssl boolean, machinename varchar(100),
    machineip varchar(50), servername varchar(100), serverip varchar(50), url varchar(500),
    usersbtlog_insertdate timestamp not null default now()
);

create table user_password_reset (
    userpwrst_id         serial primary key,
    userpwrst_token      varchar(200) not null,
    userpwrst_key        uuid not null,
    user_id              integer not null,
    userpwrst_insertdate timestamp not null
);

create table jwt_audience (
    jwt_id             serial primary key,
    jwt_uid            uuid not null unique,
    jwt_name           varchar(100) not null,
    jwt_secret         varchar(500),
    jwt_encryption_key varchar(500),
    comp_id            integer,
    jwt_active         boolean not null default true,
    jwt_insertdate     timestamp not null default now()
);
create table jwt_audience_token_log (jti varchar(100) primary key, token text, insertdate timestamp not null default now());

create table frame_ancestor (
    frmancs_id         serial primary key,
    frmancs_url        varchar(500) not null,
    frmancs_insertdate timestamp not null default now(),
    jwt_audience_id    integer
);

create table access_log (
    acclog_id             bigserial primary key,
    acclogtype_id         integer,
    user_login            varchar(100),
    acclog_ip             varchar(50),
    acclog_useradhoc      varchar(100),
    acclog_browsername    varchar(100),
    acclog_browserversion varchar(50),
    acclog_os             varchar(100),
    acclog_details        text,
    acclog_insertdate     timestamp not null default now()
);

-- user_granted(user, kind, item, company, owner, application, integration, web): whether an enabled access group of the
-- user, of the kind asked (integration, web; either when neither is), grants the item globally or at the company, owner
-- or application (an application's owner and an owner's company read from their tables): the levels that 014's token
-- recalculation reads (p_AccessControl.spGetGroupedPermissions). Kind 'p': a permission by name or id (any when null),
-- 'q': a queue (accgrp_queue), 'd': a document type (accgrp_doctype). No user: true.
create function user_granted(userid integer, kind char, item varchar, compid integer, ownrid integer, appid integer,
    integration boolean default null, web boolean default null)
returns boolean language sql stable as $$
    select userid is null or exists (
        select 1 from accessgroup_users gu
          join access_group g on g.accgrp_id = gu.accgrp_id and not g.accgrp_disabled
          join (select accgrp_id, 'p' as k, prm_id as id, comp_id, ownr_id, app_id from accgrp_permission
                union all select accgrp_id, 'q', idxqueue_id, comp_id, ownr_id, app_id from accgrp_queue
                union all select accgrp_id, 'd', doctype_id, comp_id, ownr_id, app_id from accgrp_doctype) gp
            on gp.accgrp_id = g.accgrp_id and gp.k = kind
          left join permission p on kind = 'p' and p.prm_id = gp.id
          left join application a on a.app_id = appid
          left join owner o on o.ownr_id = coalesce(ownrid, a.ownr_id)
         where gu.user_id = userid and (item is null or gp.id::text = item or upper(p.prm_name) = upper(item))
           and (g.accgrp_integration or not coalesce(integration, false)) and (g.accgrp_web or not coalesce(web, false))
           and (gp.app_id = appid or gp.app_id is null and (gp.ownr_id = o.ownr_id or gp.ownr_id is null
                and (gp.comp_id = coalesce(compid, o.comp_id) or gp.comp_id is null))));
$$;

-- user_sees_document(user, application, queue, document type, all queues, all types): a permission on the application
-- and, unless all are allowed, the document's queue and type granted to the user (a document without them passes).
create function user_sees_document(userid integer, appid integer, queueid integer, doctypeid integer,
    allqueue boolean default false, alldoc boolean default false)
returns boolean language sql stable as $$
    select user_granted(userid, 'p', null, null, null, appid)
       and (coalesce(allqueue, false) or queueid is null or user_granted(userid, 'q', queueid::varchar, null, null, appid))
       and (coalesce(alldoc, false) or doctypeid is null or user_granted(userid, 'd', doctypeid::varchar, null, null, appid));
$$;

-- The administrator (user 1, "admin"): a member of "Administradores" (web and integration), which grants every
-- permission, queue and document type globally.
insert into users (user_login, user_name, comp_id) select 'admin', 'Administrador', comp_id from company where comp_alias = 'FENBETO';
insert into access_group (accgrp_name, accgrp_description, user_login, accgrp_integration) values ('Administradores', 'Todas as permissões', 'admin', true);
insert into accessgroup_users select g.accgrp_id, u.user_id from access_group g, users u where g.accgrp_name = 'Administradores' and u.user_login = 'admin';
insert into accgrp_permission (accgrp_id, prm_id) select g.accgrp_id, p.prm_id from access_group g, permission p where g.accgrp_name = 'Administradores';
insert into accgrp_queue (accgrp_id, idxqueue_id) select g.accgrp_id, q.idxqueue_id from access_group g, idxqueue q where g.accgrp_name = 'Administradores';
insert into accgrp_doctype (accgrp_id, doctype_id) select g.accgrp_id, d.doctype_id from access_group g, documenttype d where g.accgrp_name = 'Administradores';
