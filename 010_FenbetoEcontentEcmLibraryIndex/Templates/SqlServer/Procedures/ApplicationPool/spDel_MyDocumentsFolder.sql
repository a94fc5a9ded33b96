CREATE OR ALTER PROCEDURE [dbo].[spDel_{0}_MyDocumentsFolder]
 @ownerId int, @path varchar(4000), @received bit = 0
AS
 UPDATE S SET IND_DELETED = 1, IND_UPDATEDATE = GETDATE() FROM [dbo].[{0}_SYSTEM] S INNER JOIN [dbo].[{0}_DATA] DATA ON DATA.IND_ID = S.IND_ID
 WHERE S.OWNER_ID = @ownerId AND S.RECIVED = @received AND {IndexLogicalPath} LIKE @path + '%';
GO
