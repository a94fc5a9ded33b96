CREATE OR ALTER PROCEDURE [dbo].[spUpd_{0}_IdxStatus]
 @indexId bigint, @queueId int, @situationId int, @pendencyId int = NULL
AS
 UPDATE [dbo].[{0}_SYSTEM] SET IDXQUEUE_ID = @queueId, IDXSITDOC_ID = @situationId, PNDRSN_ID = NULLIF(@pendencyId, 0), IND_UPDATEDATE = GETDATE() WHERE IND_ID = @indexId;
GO
