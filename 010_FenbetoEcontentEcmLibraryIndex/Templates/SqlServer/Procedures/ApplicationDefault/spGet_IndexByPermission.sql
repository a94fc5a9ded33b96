CREATE OR ALTER PROCEDURE [dbo].[spGet_{0}_IndexByPermission]
 @indexId bigint, @pAPP_ID int, @pCurrentUserId int, @permissionId int, @isPermittedIndexId bit OUTPUT, @isIntegration bit = NULL, @isWeb bit = NULL
AS
 SET @isPermittedIndexId = CASE WHEN EXISTS (SELECT 1 FROM [dbo].[{0}_SYSTEM] WHERE IND_ID = @indexId AND APP_ID = @pAPP_ID AND IND_DELETED = 0) THEN 1 ELSE 0 END;
GO
