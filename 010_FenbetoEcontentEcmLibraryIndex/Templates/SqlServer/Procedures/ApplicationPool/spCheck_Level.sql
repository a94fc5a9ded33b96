CREATE OR ALTER PROCEDURE [dbo].[spCheck_{0}_Level]
 @ownerId int, @recived bit = 0,
 {DirectoryLevelParameters}
AS
 SELECT COUNT(1) AS TOTAL FROM [dbo].[{0}_SYSTEM] S INNER JOIN [dbo].[{0}_DATA] DATA ON DATA.IND_ID = S.IND_ID
 WHERE S.OWNER_ID = @ownerId AND S.IND_DELETED = 0 AND S.RECIVED = @recived AND {CheckLevelWhere};
GO
