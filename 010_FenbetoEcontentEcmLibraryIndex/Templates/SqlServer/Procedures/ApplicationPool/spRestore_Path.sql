CREATE OR ALTER PROCEDURE [dbo].[spRestore_{0}_Path]
 @ownerId bigint, @pathToRestore varchar(4000)
AS
 UPDATE S SET IND_DELETED = 0, IND_UPDATEDATE = GETDATE() FROM [dbo].[{0}_SYSTEM] S INNER JOIN [dbo].[{0}_DATA] DATA ON DATA.IND_ID = S.IND_ID
 WHERE S.OWNER_ID = @ownerId AND S.IND_DELETED = 1 AND {IndexLogicalPath} LIKE @pathToRestore + '%';
GO
