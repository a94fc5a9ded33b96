CREATE OR ALTER PROCEDURE [dbo].[spGet_{0}_MyDocumentFreetext]
 @key nvarchar(4000), @topRank int, @currentUserId int
AS
 SELECT TOP (@topRank) S.*, DATA.*, {IndexLogicalPath} AS IND_PATH FROM [dbo].[{0}_SYSTEM] S INNER JOIN [dbo].[{0}_DATA] DATA ON DATA.IND_ID = S.IND_ID
 WHERE S.OWNER_ID = @currentUserId AND S.IND_DELETED = 0 AND ({IndexLogicalPath} LIKE '%' + @key + '%' OR S.OBSERVATION LIKE '%' + @key + '%');
GO
