-- eContent tables (PostgreSQL stand-in for the Oracle schema). Loaded first by database/pg.sh load;
-- the package files (p_*.sql) follow. Later packages add their tables here.

create table country (
    cnt_id   integer primary key,
    cnt_name varchar(100) not null
);

insert into country (cnt_id, cnt_name) values
    (1, 'Brasil'), (2, 'Argentina'), (3, 'Chile'), (4, 'Paraguai'), (5, 'Uruguai'),
    (6, 'Portugal'), (7, 'Espanha'), (8, 'Estados Unidos');
