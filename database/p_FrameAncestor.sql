-- Package p_FrameAncestor (014 FrameAncestorDataAccess): the sites allowed to frame the application, schema p_frameancestor.
create schema if not exists p_frameancestor;

create function p_frameancestor.spgetframeancestors()
returns table (frmancs_id integer, frmancs_url varchar, frmancs_insertdate timestamp, jwt_audience_id integer)
language plpgsql stable as $$
begin
    return query select f.frmancs_id, f.frmancs_url, f.frmancs_insertdate, f.jwt_audience_id from frame_ancestor f order by f.frmancs_id;
end $$;

create function p_frameancestor.spinsframeancestor(url varchar default null, jwtaudienceid integer default null)
returns void
language plpgsql as $$
begin
    insert into frame_ancestor (frmancs_url, jwt_audience_id) values (url, jwtaudienceid);
end $$;
