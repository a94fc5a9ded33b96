-- Package p_IndexFile: the files of a document (010 IndexFileDataAccess, IndexContentData), schema p_indexfile.
-- The tables are the application's ({APP}_FILES, ...; tables_index.sql), named by the appCode sent.
create schema if not exists p_indexfile;

-- spGetIndexFile: a file by id, or the files of a document (deleted ones too when asked), rows startRow..endRow,
-- with their storage, source, barcodes and TOTALRECORDS.
create function p_indexfile.spgetindexfile(indexfileid bigint default null, indexid bigint default null, startrow integer default null,
    endrow integer default null, applicationcode varchar default null, deleted boolean default false, detailed boolean default null)
returns table (idximg_id bigint, ind_id bigint, str_id integer, str_parentpath varchar, idximg_childpath varchar, idximg_aliasfile varchar,
    idximg_filesize bigint, user_name varchar, idximg_version integer, idximg_order integer, idximg_deleted boolean,
    idxsrc_id integer, idxsrc_alias varchar, idximg_insertdate timestamp, idximg_updatedate timestamp, idximg_pagequantity bigint,
    inddata_barcode text, idximg_hash256 varchar, idximg_signed boolean, totalrecords bigint)
language plpgsql stable as $$
declare
    app text := lower(applicationcode);
begin
    return query execute format('select q.idximg_id, q.ind_id, q.str_id, q.str_parentpath, q.idximg_childpath, q.idximg_aliasfile,
            q.idximg_filesize, q.user_name, q.idximg_version, q.idximg_order, q.idximg_deleted, q.idxsrc_id, q.idxsrc_alias,
            q.idximg_insertdate, q.idximg_updatedate, q.idximg_pagequantity, q.inddata_barcode, q.idximg_hash256, q.idximg_signed, q.total
          from (select f.*, st.str_parentpath, s.idxsrc_alias, d.inddata_barcode, count(*) over () as total,
                       row_number() over (order by f.idximg_order, f.idximg_id) as rn
                  from %I f left join storage st on st.str_id = f.str_id left join indexsource s on s.idxsrc_id = f.idxsrc_id
                  left join %I d on d.idximg_id = f.idximg_id
                 where ($1 is null or f.idximg_id = $1) and ($2 is null or f.ind_id = $2) and (coalesce($3, false) or not f.idximg_deleted)) q
         where ($4 is null or q.rn >= $4) and ($5 is null or q.rn <= $5) order by q.rn', app || '_files', app || '_files_data')
        using indexfileid, indexid, deleted, startrow, endrow;
end $$;

-- spGetOrderAndIdFiles: the ids and order of a document's files.
create function p_indexfile.spgetorderandidfiles(appcode varchar default null, indexid bigint default null)
returns table (idximg_id bigint, idximg_order integer) language plpgsql stable as $$
begin
    return query execute format('select idximg_id, idximg_order from %I where ind_id = $1 and not idximg_deleted
        order by idximg_order, idximg_id', lower(appcode) || '_files') using indexid;
end $$;

-- spGetVersionFilesToDelete: the stored versions of a file (or of all the document's files) with their storage.
create function p_indexfile.spgetversionfilestodelete(indexfileid bigint default null, indexid bigint default null, appcode varchar default null)
returns table (idximgvrs_id bigint, str_id integer, str_parentpath varchar, idximg_childpath varchar, idximg_filesize bigint)
language plpgsql stable as $$
declare
    app text := lower(appcode);
begin
    return query execute format('select v.idximgvrs_id, v.str_id, st.str_parentpath, v.idximg_childpath, v.idximg_filesize
          from %I v left join storage st on st.str_id = v.str_id
         where ($2 is null or v.ind_id = $2) and ($1 is null or v.idximgvrs_id in
               (select r.idximgvrs_id from %I r where r.idximg_id = $1))', app || '_files_version', app || '_files_related_version')
        using indexfileid, indexid;
end $$;

-- spDel_IdxFile: a file (or all the document's files) marked deleted or (permanent) removed with the versions listed.
create function p_indexfile.spdel_idxfile(indexfileid bigint default null, indexid bigint default null, permanent boolean default null,
    appcode varchar default null, slistfileversionids varchar default null)
returns void language plpgsql as $$
declare
    app text := lower(appcode);
begin
    if permanent then
        execute format('delete from %I where ($1 is null or idximg_id = $1) and ($2 is null or ind_id = $2)', app || '_files')
            using indexfileid, indexid;
    else
        execute format('update %I set idximg_deleted = true, idximg_updatedate = now() where ($1 is null or idximg_id = $1)
            and ($2 is null or ind_id = $2)', app || '_files') using indexfileid, indexid;
    end if;
    if slistfileversionids is not null and slistfileversionids <> '' then
        execute format('delete from %I where idximgvrs_id::text = any (string_to_array($1, '',''))', app || '_files_version')
            using slistfileversionids;
    end if;
end $$;

-- spReOrder_Index: a file put at indexFileOrder (the others of the document shifted), or at position 0 first / 1 last
-- (FilePositions First, End).
create function p_indexfile.spreorder_index(indexfileid bigint default null, "position" bigint default null,
    indexfileorder integer default null, appcode varchar default null)
returns void language plpgsql as $$
declare
    t text := lower(appcode) || '_files';
    doc bigint;
    target integer;
begin
    execute format('select ind_id from %I where idximg_id = $1', t) into doc using indexfileid;
    target := case "position" when 0 then 0 when 1 then 1073741823 else indexfileorder end;
    execute format('update %I f set idximg_order = o.rn from (select idximg_id, row_number() over (order by
            case when idximg_id = $2 then $3 * 2 - 1 else idximg_order * 2 end, idximg_id) as rn
          from %I where ind_id = $1 and not idximg_deleted) o where f.idximg_id = o.idximg_id', t, t)
        using doc, indexfileid, target::bigint;
end $$;

-- spDeleteFileVersion: a stored version of a file removed.
create function p_indexfile.spdeletefileversion(applicationcode varchar default null, indexfileid bigint default null, version integer default null)
returns void language plpgsql as $$
begin
    execute format('delete from %I where idximgvrs_id = $1 or (idximg_id = $1 and idximgvrs_version = $2)',
        lower(applicationcode) || '_files_version') using indexfileid, version;
end $$;

-- spGetFilesRelatedFileVersion: the files a stored version stands behind.
create function p_indexfile.spgetfilesrelatedfileversion(fileid bigint default null, applicationcode varchar default null)
returns table (idximg_id bigint, idximgvrs_id bigint) language plpgsql stable as $$
begin
    return query execute format('select idximg_id, idximgvrs_id from %I where idximgvrs_id = $1 or idximg_id = $1',
        lower(applicationcode) || '_files_related_version') using fileid;
end $$;

-- spGetIndexFileCount: how many files the document holds.
create function p_indexfile.spgetindexfilecount(indexid bigint default null, appcode varchar default null)
returns table (total bigint) language plpgsql stable as $$
begin
    return query execute format('select count(*) from %I where ind_id = $1 and not idximg_deleted', lower(appcode) || '_files') using indexid;
end $$;

-- spUpdIdxFileAlias: a file renamed.
create function p_indexfile.spupdidxfilealias(indexfileid bigint default null, appcode varchar default null, aliasfile varchar default null)
returns void language plpgsql as $$
begin
    execute format('update %I set idximg_aliasfile = $2, idximg_updatedate = now() where idximg_id = $1', lower(appcode) || '_files')
        using indexfileid, aliasfile;
end $$;

-- spGetHasFileHashCodeDuplicated: how many other files of the application hold the same content (SHA-256).
create function p_indexfile.spgethasfilehashcodeduplicated(fileid bigint default null, appcode varchar default null)
returns table (total bigint) language plpgsql stable as $$
begin
    return query execute format('select count(*) from %1$I f join %1$I o on o.idximg_hash256 = f.idximg_hash256
        and o.idximg_id <> f.idximg_id and not o.idximg_deleted where f.idximg_id = $1', lower(appcode) || '_files') using fileid;
end $$;

-- spUpdateFileToIndexed: the file's content has been read.
create function p_indexfile.spupdatefiletoindexed(appcode varchar default null, fileid bigint default null)
returns void language plpgsql as $$
begin
    execute format('update %I set idximg_indexed = true where idximg_id = $1', lower(appcode) || '_files') using fileid;
end $$;

-- spInsertContentFile: the text read from a file, searched by the full-text procedures.
create function p_indexfile.spinsertcontentfile(appcode varchar default null, indid bigint default null, fileid bigint default null,
    content text default null)
returns void language plpgsql as $$
begin
    execute format('insert into %I (idximg_id, ind_id, fc_content) values ($1, $2, $3)
        on conflict (idximg_id) do update set fc_content = excluded.fc_content', lower(appcode) || '_files_content')
        using fileid, indid, content;
end $$;
