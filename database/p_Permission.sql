-- Package p_Permission (014 PermissionDataAccess): the permissions and their groups, schema p_permission.
create schema if not exists p_permission;

create function p_permission.spgetpermissions()
returns table (prm_id integer, prm_name varchar, prm_alias varchar, prm_group varchar, prm_position integer,
    prm_description varchar, prm_insertdate timestamp, prm_global boolean, prm_company boolean, prm_owner boolean,
    prm_app boolean, prm_apppool boolean, prmgrp_id integer, prm_order integer, prmgrp_alias varchar, prmgrp_order integer)
language plpgsql stable as $$
begin
    return query
    select p.prm_id, p.prm_name, p.prm_alias, p.prm_group, p.prm_position, p.prm_description, p.prm_insertdate, p.prm_global,
           p.prm_company, p.prm_owner, p.prm_app, p.prm_apppool, p.prmgrp_id, p.prm_order, g.prmgrp_alias, g.prmgrp_order
      from permission p left join permission_group g on g.prmgrp_id = p.prmgrp_id
     order by g.prmgrp_order, p.prm_order;
end $$;
