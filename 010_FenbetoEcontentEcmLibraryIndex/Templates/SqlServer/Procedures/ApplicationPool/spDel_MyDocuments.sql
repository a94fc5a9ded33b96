CREATE OR ALTER PROCEDURE [dbo].[spDel_{0}_MyDocuments]
 @ownerId int, @indexId bigint
AS
 UPDATE [dbo].[{0}_SYSTEM] SET IND_DELETED = 1, IND_UPDATEDATE = GETDATE() WHERE IND_ID = @indexId AND OWNER_ID = @ownerId;
GO
