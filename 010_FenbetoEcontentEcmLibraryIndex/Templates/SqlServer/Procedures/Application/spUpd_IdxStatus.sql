CREATE OR ALTER PROCEDURE [dbo].[spUpd_{0}_IdxStatus]
 @indexId bigint, @usingDoc bit
AS
 UPDATE [dbo].[{0}_SYSTEM] SET IND_USINGDOC = @usingDoc, IND_UPDATEDATE = GETDATE() WHERE IND_ID = @indexId;
GO
