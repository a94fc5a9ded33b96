CREATE OR ALTER PROCEDURE [dbo].[spGet_{0}_TotalFiles]
 @ownerId int, @path varchar(4000) = NULL
AS
 SELECT COUNT(1) AS TOTAL FROM [dbo].[{0}_SYSTEM] S INNER JOIN [dbo].[{0}_DATA] DATA ON DATA.IND_ID = S.IND_ID
 WHERE S.OWNER_ID = @ownerId AND S.IND_DELETED = 0 AND (@path IS NULL OR {IndexLogicalPath} LIKE @path + '%');
GO
