-- Package p_Situation: the document situations' use count and deletion (007 SituationDocumentDataAccess),
-- schema p_situation; the rest is in p_SituationDocument.
create schema p_situation;

-- spgetsituationusagecount: how many applications and processes use one (the first column).
create function p_situation.spgetsituationusagecount(situationid integer default null)
returns table (total bigint)
language plpgsql stable as $$
begin
    return query select (select count(*) from app_idxsituationdoc k where k.idxsitdoc_id = situationid) + (select count(*) from process r where r.idxsitdoc_id = situationid) + (select count(*) from process r where r.okidxsitdoc_id = situationid) + (select count(*) from process r where r.erridxsitdoc_id = situationid);
end $$;

-- spdelsituation: deletes one (its application links go with it).
create function p_situation.spdelsituation(situationid integer default null)
returns void language plpgsql as $$
begin
    delete from idxsituationdoc q where q.idxsitdoc_id = situationid;
end $$;
