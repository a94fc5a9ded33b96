-- Package p_IndexLog: the documents' log and its types (010 IndexLogDataAccess, IndexLogTypeDataAccess), schema
-- p_indexlog. spIns_{APP}_IndexLog is made per application by create_index_application (tables_index.sql).
create schema if not exists p_indexlog;

-- spGetIndexLog: the application's log, by document, dates, user name (part) and type, rows startRow..endRow.
create function p_indexlog.spgetindexlog(indexid bigint default null, startdate timestamp default null, enddate timestamp default null,
    username varchar default null, logtypeid integer default null, startrow integer default null, endrow integer default null,
    applicationcode varchar default null)
returns table (idxlog_id bigint, ind_id bigint, user_id integer, user_name varchar, idxlog_date timestamp, logtype_id integer,
    logtype_desc varchar, idxlog_url varchar, idxlog_xml text, assume_user_name varchar, totalrecords bigint)
language plpgsql stable as $$
begin
    return query execute format('select q.idxlog_id, q.ind_id, q.user_id, q.user_name, q.idxlog_date, q.logtype_id, q.logtype_desc,
            q.idxlog_url, q.idxlog_xml, q.assume_user_name, q.total
          from (select l.*, u.user_name::varchar as user_name, t.logtype_desc, a.user_name::varchar as assume_user_name,
                       count(*) over () as total, row_number() over (order by l.idxlog_date desc, l.idxlog_id desc) as rn
                  from %I l left join users u on u.user_id = l.user_id left join users a on a.user_id = l.assume_user_id
                  left join indexlogtype t on t.logtype_id = l.logtype_id
                 where ($1 is null or l.ind_id = $1) and ($2 is null or l.idxlog_date >= $2) and ($3 is null or l.idxlog_date <= $3)
                   and ($4 is null or u.user_name ilike ''%%'' || $4 || ''%%'') and ($5 is null or l.logtype_id = $5)) q
         where ($6 is null or q.rn >= $6) and ($7 is null or q.rn <= $7) order by q.rn', lower(applicationcode) || '_log')
        using indexid, startdate, enddate, username, logtypeid, startrow, endrow;
end $$;

-- spGetIndexLogType: the log types of an application type (and those of every type).
create function p_indexlog.spgetindexlogtype(apptype_id integer default null)
returns table (logtype_id integer, logtype_desc varchar) language plpgsql stable as $$
begin
    return query select t.logtype_id, t.logtype_desc from indexlogtype t
     where spgetindexlogtype.apptype_id is null or t.apptype_id is null or t.apptype_id = spgetindexlogtype.apptype_id
     order by t.logtype_id;
end $$;
