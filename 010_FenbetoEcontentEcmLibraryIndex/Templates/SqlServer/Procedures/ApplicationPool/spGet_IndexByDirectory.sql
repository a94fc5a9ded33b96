CREATE OR ALTER PROCEDURE [dbo].[spGet_{0}_IndexByDirectory]
 @ownerId int, @onlyFolders bit = 0, @deleted bit = 0, @received bit = 0,
 {DirectoryLevelParameters}
AS
 SELECT S.IND_ID, S.OWNER_ID, S.RECIVED, {IndexLogicalPath} AS IND_PATH, {DirectoryLevelFields}
 FROM [dbo].[{0}_SYSTEM] S INNER JOIN [dbo].[{0}_DATA] DATA ON DATA.IND_ID = S.IND_ID
 WHERE S.OWNER_ID = @ownerId AND S.IND_DELETED = @deleted AND S.RECIVED = @received AND ({DirectoryLevelWhere})
 ORDER BY {DirectoryLevelOrderBy};
GO
