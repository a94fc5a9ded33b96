CREATE OR ALTER PROCEDURE [dbo].[spGet_{0}_AllFileByPath]
 @ownerId int, @path varchar(4000) = NULL, @top int, @recived bit = 0
AS
 SELECT TOP (@top) S.*, DATA.*, {IndexLogicalPath} AS IND_PATH FROM [dbo].[{0}_SYSTEM] S INNER JOIN [dbo].[{0}_DATA] DATA ON DATA.IND_ID = S.IND_ID
 WHERE S.OWNER_ID = @ownerId AND S.IND_DELETED = 0 AND S.RECIVED = @recived AND (@path IS NULL OR {IndexLogicalPath} = @path);
GO
