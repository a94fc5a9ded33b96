CREATE OR ALTER PROCEDURE [dbo].[spGet_{0}_Idx]
 @indexId bigint = NULL, @docTypeId int = NULL, @queueId int = NULL, @situationId int = NULL, @pendencyId int = NULL, @rowcount int = NULL
AS
 SELECT TOP (ISNULL(@rowcount, 2147483647)) S.*, APP_DATA.* FROM [dbo].[{0}_SYSTEM] S LEFT JOIN [dbo].[{0}_DATA] APP_DATA ON APP_DATA.IND_ID = S.IND_ID
 WHERE (@indexId IS NULL OR S.IND_ID = @indexId) AND (@docTypeId IS NULL OR S.DOCTYPE_ID = @docTypeId) AND (@queueId IS NULL OR S.IDXQUEUE_ID = @queueId)
  AND (@situationId IS NULL OR S.IDXSITDOC_ID = @situationId) AND (@pendencyId IS NULL OR S.PNDRSN_ID = @pendencyId);
GO
