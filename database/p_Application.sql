-- Package p_Application: its procedures as functions of the schema p_application.
create schema p_application;

-- spGetCountries (007 CountryDataAccess.Get): the rows of cCursor.
create function p_application.spgetcountries()
returns table (cnt_id integer, cnt_name varchar)
language sql stable as $$
    select c.cnt_id, c.cnt_name from country c order by c.cnt_name;
$$;
