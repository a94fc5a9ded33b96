-- Package p_FileContent: the full-text content queue (010 IndexContentData), schema p_filecontent; its writes
-- (spUpdateFileToIndexed, spInsertContentFile) are in p_IndexFile.
create schema if not exists p_filecontent;

-- spGetFileToIndex: the application's files whose content is not read yet (at most topRow), with their storage.
create function p_filecontent.spgetfiletoindex(appcode varchar default null, toprow integer default null)
returns table (idximg_id bigint, ind_id bigint, str_id integer, str_parentpath varchar, idximg_childpath varchar, idximg_aliasfile varchar)
language plpgsql stable as $$
begin
    return query execute format('select f.idximg_id, f.ind_id, f.str_id, st.str_parentpath, f.idximg_childpath, f.idximg_aliasfile
          from %I f left join storage st on st.str_id = f.str_id where not f.idximg_indexed and not f.idximg_deleted
         order by f.idximg_id limit $1', lower(appcode) || '_files') using nullif(toprow, 0);
end $$;

-- spGetFileIndexContent: the content read from a document's files, rows startRow..endRow.
create function p_filecontent.spgetfileindexcontent(appcode varchar default null, indexid bigint default null,
    startrow integer default null, endrow integer default null)
returns table (idximg_id bigint, fc_content text, totalrecords bigint) language plpgsql stable as $$
begin
    return query execute format('select q.idximg_id, q.fc_content, q.total from (select c.idximg_id, c.fc_content, count(*) over () as total,
            row_number() over (order by c.idximg_id) as rn from %I c where c.ind_id = $1) q
         where ($2 is null or q.rn >= $2) and ($3 is null or q.rn <= $3) order by q.rn', lower(appcode) || '_files_content')
        using indexid, startrow, endrow;
end $$;
