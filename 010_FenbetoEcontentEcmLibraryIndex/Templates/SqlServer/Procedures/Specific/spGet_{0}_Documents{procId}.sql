CREATE OR ALTER PROCEDURE [dbo].[spGet_{0}_Documents{procId}]{DeclareParameters}
 @docTypeId int = NULL, @queueId int = NULL, @situationDocId int = NULL, @pendencyId int = NULL, @ignoreQueues varchar(max) = NULL, @currentDate datetime = NULL
AS
BEGIN
 SET @currentDate = ISNULL(@currentDate, CONVERT(date, GETDATE()));
 DECLARE @sqlCommand nvarchar(max) = N'SELECT {top} S.IND_ID, {SelectNameFields} FROM [dbo].[{0}_SYSTEM] S ' +
  N'INNER JOIN [dbo].[{0}_DATA] APP_DATA ON APP_DATA.IND_ID = S.IND_ID LEFT JOIN [dbo].[DOCTYPE] DOCTYPE ON DOCTYPE.DOCTYPE_ID = S.DOCTYPE_ID ' +
  N'WHERE {whereDateFields} S.IND_DELETED = 0 {orderBy}';
 EXEC sp_executesql @sqlCommand;
END
GO
