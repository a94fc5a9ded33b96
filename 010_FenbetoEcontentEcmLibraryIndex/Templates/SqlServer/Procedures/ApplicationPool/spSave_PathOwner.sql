CREATE OR ALTER PROCEDURE [dbo].[spSave_{0}_PathOwner]
 @path varchar(4000), @currentOwnerId int, @newOwnerId int, @observation varchar(4000) = NULL
AS
 UPDATE S SET OWNER_ID = @newOwnerId, RECIVED = 1, OBSERVATION = ISNULL(@observation, OBSERVATION), IND_UPDATEDATE = GETDATE() FROM [dbo].[{0}_SYSTEM] S INNER JOIN [dbo].[{0}_DATA] DATA ON DATA.IND_ID = S.IND_ID
 WHERE S.OWNER_ID = @currentOwnerId AND S.IND_DELETED = 0 AND {IndexLogicalPath} LIKE @path + '%';
GO
