CREATE OR ALTER PROCEDURE [dbo].[spSave_{0}_PathFolder]
 @ownerId int, @pathToMove varchar(4000), @isSent bit = 0, @received bit = 0,
 {DirectoryLevelParameters}
AS
 UPDATE DATA SET {SetUpdateFields} FROM [dbo].[{0}_SYSTEM] S INNER JOIN [dbo].[{0}_DATA] DATA ON DATA.IND_ID = S.IND_ID
 WHERE S.OWNER_ID = @ownerId AND S.RECIVED = @received AND S.IND_DELETED = 0 AND {IndexLogicalPath} LIKE @pathToMove + '%';
GO
