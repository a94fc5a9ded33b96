CREATE OR ALTER PROCEDURE [dbo].[spGet_{0}_IndexPool]
 @OwnerId int = NULL, @fulltext varchar(4000) = NULL
AS
 SELECT S.*, DATA.*, {IndexLogicalPath} AS IND_PATH FROM [dbo].[{0}_SYSTEM] S INNER JOIN [dbo].[{0}_DATA] DATA ON DATA.IND_ID = S.IND_ID
 WHERE S.OWNER_ID = @OwnerId AND S.IND_DELETED = 0;
GO
