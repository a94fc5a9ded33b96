CREATE OR ALTER PROCEDURE [dbo].[spSave_{0}_IndexPool]
 @indexTypeId int, @appId int, @ownerId int, @userId int, @recived bit = 0,
 {DirectoryLevelParameters}
AS
BEGIN
 DECLARE @indexId bigint;
 INSERT INTO [dbo].[{0}_SYSTEM] (INDTYPE_ID, APP_ID, OWNER_ID, USER_ID, RECIVED) VALUES (@indexTypeId, @appId, @ownerId, @userId, @recived);
 SET @indexId = SCOPE_IDENTITY();
 INSERT INTO [dbo].[{0}_DATA] (IND_ID, {DirectoryLevelFields}) VALUES (@indexId, {DirectoryLevelValues});
 SELECT @indexId AS IND_ID;
END
GO
