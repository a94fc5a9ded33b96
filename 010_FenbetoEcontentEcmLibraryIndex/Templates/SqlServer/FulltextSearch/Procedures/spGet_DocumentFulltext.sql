CREATE OR ALTER PROCEDURE [dbo].[spGet_{0}_DocumentFulltext]
 @key nvarchar(4000), @topRank int, @currentUserId int, @appId int
AS
 SELECT TOP (@topRank) S.IND_ID, {FulltextFields} AS IND_CONTENT
 FROM [dbo].[{0}_DATA] APP_DATA INNER JOIN [dbo].[{0}_SYSTEM] S ON S.IND_ID = APP_DATA.IND_ID
 WHERE S.APP_ID = @appId AND S.IND_DELETED = 0 AND {FulltextFields} LIKE '%' + @key + '%';
GO
