-- Package p_MyDocuments: a user's documents in the pool application (010 MyDocumentsDataAccess), schema p_mydocuments.
-- All its procedures are per application (spSave_{APP}_IndexPool, spGet_{APP}_IndexByDirectory, ...): made for each
-- pool application by create_index_application (tables_index.sql).
create schema if not exists p_mydocuments;
