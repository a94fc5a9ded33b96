CREATE OR ALTER PROCEDURE [dbo].[spUpd_{0}_RenameMyDocument]
 @indexId bigint, @ownerId int = NULL,
 {DirectoryLevelParameters}
AS
 UPDATE [dbo].[{0}_DATA] SET {SetDirectoryLevelParamters} WHERE IND_ID = @indexId;
GO
