CREATE OR ALTER PROCEDURE [dbo].[spGet_{0}_IndexFieldData]{DeclareParameters}
 @indexId bigint = NULL
AS
 SELECT S.*, {SelectNameFields}
 FROM [dbo].[{0}_SYSTEM] S INNER JOIN [dbo].[{0}_DATA] APP_DATA ON APP_DATA.IND_ID = S.IND_ID
 WHERE {WhereFields} (@indexId IS NULL OR S.IND_ID = @indexId) AND S.IND_DELETED = 0;
GO
