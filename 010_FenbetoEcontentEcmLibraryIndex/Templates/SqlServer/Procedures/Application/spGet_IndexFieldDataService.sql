CREATE OR ALTER PROCEDURE [dbo].[spGet_{0}_IndexFieldDataService]
 @indexId bigint, @pAPP_ID int, @pCurrentUserId int
AS
 SELECT S.*, APP_DATA.* FROM [dbo].[{0}_SYSTEM] S INNER JOIN [dbo].[{0}_DATA] APP_DATA ON APP_DATA.IND_ID = S.IND_ID
 WHERE S.IND_ID = @indexId AND S.APP_ID = @pAPP_ID AND S.IND_DELETED = 0;
GO
