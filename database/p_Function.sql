-- Package p_Function: the system functions (007 FunctionDataAccess), schema p_function; seeded in tables_application.sql.
create schema p_function;

-- spGetFunctions: every function as ID, NAME, ALIAS.
create function p_function.spgetfunctions()
returns table (id varchar, name varchar, alias varchar)
language plpgsql stable as $$
begin
    return query select f.func_id, f.func_name, f.func_alias from functions f order by f.func_name;
end $$;
