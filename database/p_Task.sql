-- Package p_Task: the service tasks (013 TaskDataAccess), schema p_task.
-- plpgsql, so the tables (tables_process.sql, loaded later) are read at call time.
create schema p_task;

create function p_task.spgettask(taskid integer default null)
returns table (id_tarefa smallint, descricao varchar, componente varchar)
language plpgsql stable as $$
begin
    return query select t.id_tarefa, t.descricao, t.componente from tarefa t where t.id_tarefa = taskid;
end $$;

-- spGetTaskPaged: the tasks, rows startRow..endRow; TOTALRECORDS before paging.
create function p_task.spgettaskpaged(startrow integer default null, endrow integer default null)
returns table (id_tarefa smallint, descricao varchar, componente varchar, totalrecords bigint)
language plpgsql stable as $$
begin
    return query
    select l.id_tarefa, l.descricao, l.componente, l.totalrecords
      from (select t.id_tarefa, t.descricao, t.componente, count(*) over () as totalrecords,
                   row_number() over (order by t.id_tarefa) as rn
              from tarefa t) l
     where (startrow is null or l.rn >= startrow) and (endrow is null or l.rn <= endrow)
     order by l.rn;
end $$;
