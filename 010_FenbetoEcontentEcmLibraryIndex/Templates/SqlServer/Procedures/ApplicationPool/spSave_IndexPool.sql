CREATE OR ALTER PROCEDURE [dbo].[spSave_{0}_IndexPool]
 @indexId bigint = NULL OUTPUT, @applicationId int, @typeId int, @indexSystemMachine varchar(100) = NULL, @indexSystemBarCode varchar(100) = NULL,
 @indexSystemIdentify varchar(100) = NULL, @usingDoc bit = 0, @userId int, @ownerId int, @pObservation varchar(4000) = NULL,
 {DirectoryLevelParameters}
AS
BEGIN
 INSERT INTO [dbo].[{0}_SYSTEM] (INDTYPE_ID, APP_ID, OWNER_ID, USER_ID, RECIVED, IND_MACHINE, IND_BARCODE, IND_IDENTIFIER, IND_USINGDOC, OBSERVATION)
 VALUES (@typeId, @applicationId, @ownerId, @userId, CASE WHEN @ownerId <> @userId THEN 1 ELSE 0 END, @indexSystemMachine, @indexSystemBarCode, @indexSystemIdentify, @usingDoc, @pObservation);
 SET @indexId = SCOPE_IDENTITY();
 INSERT INTO [dbo].[{0}_DATA] (IND_ID, {DirectoryLevelFields}) VALUES (@indexId, {DirectoryLevelValues});
END
GO
