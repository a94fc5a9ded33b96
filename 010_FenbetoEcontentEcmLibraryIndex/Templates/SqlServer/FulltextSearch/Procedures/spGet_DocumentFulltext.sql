CREATE OR ALTER PROCEDURE [dbo].[spGet_{0}_DocumentFulltext]
 @text nvarchar(4000)
AS
 SELECT APP_DATA.IND_ID, {FulltextFields} AS IND_CONTENT
 FROM [dbo].[{0}_DATA] APP_DATA INNER JOIN [dbo].[{0}_SYSTEM] S ON S.IND_ID = APP_DATA.IND_ID
 WHERE S.IND_DELETED = 0 AND {FulltextFields} LIKE '%' + @text + '%';
GO
