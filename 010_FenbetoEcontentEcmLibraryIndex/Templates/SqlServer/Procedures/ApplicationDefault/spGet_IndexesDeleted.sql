CREATE OR ALTER PROCEDURE [dbo].[spGet_{0}_IndexesDeleted]
 @afterDays int, @rowCount int, @queueId int = NULL, @situationId int = NULL, @pendencyId int = NULL
AS
 SELECT TOP (@rowCount) S.* FROM [dbo].[{0}_SYSTEM] S
 WHERE S.IND_DELETED = 1 AND ISNULL(S.IND_UPDATEDATE, S.IND_INSERTDATE) <= DATEADD(dd, -@afterDays, GETDATE())
  AND (@queueId IS NULL OR S.IDXQUEUE_ID = @queueId) AND (@situationId IS NULL OR S.IDXSITDOC_ID = @situationId) AND (@pendencyId IS NULL OR S.PNDRSN_ID = @pendencyId);
GO
