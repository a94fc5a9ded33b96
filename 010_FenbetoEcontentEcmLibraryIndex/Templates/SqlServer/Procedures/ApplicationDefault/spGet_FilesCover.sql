CREATE OR ALTER PROCEDURE [dbo].[spGet_{0}_FilesCover]
 @coverId bigint = NULL, @idxImgId bigint = NULL, @indId bigint = NULL
AS
 SELECT C.* FROM [dbo].[{0}_FILESCOVER] C
 WHERE C.CVR_DELETED = 0 AND (@coverId IS NULL OR C.CVR_ID = @coverId) AND (@idxImgId IS NULL OR C.IDXIMG_ID = @idxImgId) AND (@indId IS NULL OR C.IND_ID = @indId);
GO
