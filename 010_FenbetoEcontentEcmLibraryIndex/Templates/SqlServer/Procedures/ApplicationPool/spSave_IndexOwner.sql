CREATE OR ALTER PROCEDURE [dbo].[spSave_{0}_IndexOwner]
 @indexId bigint, @currentOwnerId int, @newOwnerId int
AS
 UPDATE [dbo].[{0}_SYSTEM] SET OWNER_ID = @newOwnerId, RECIVED = 1, IND_UPDATEDATE = GETDATE() WHERE IND_ID = @indexId AND OWNER_ID = @currentOwnerId;
GO
