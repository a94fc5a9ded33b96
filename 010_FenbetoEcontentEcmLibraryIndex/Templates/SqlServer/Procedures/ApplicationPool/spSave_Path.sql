CREATE OR ALTER PROCEDURE [dbo].[spSave_{0}_Path]
 @ownerId int, @indexId bigint,
 {DirectoryLevelParameters}
AS
 UPDATE DATA SET {SetUpdateFields} FROM [dbo].[{0}_DATA] DATA INNER JOIN [dbo].[{0}_SYSTEM] S ON S.IND_ID = DATA.IND_ID
 WHERE DATA.IND_ID = @indexId AND S.OWNER_ID = @ownerId;
GO
