CREATE OR ALTER PROCEDURE [dbo].[spGet_{0}_IndexesStatus]
 @userId int, @indIds varchar(max)
AS
 SELECT S.IND_ID, S.IND_DELETED, S.IND_USINGDOC, S.IND_USINGDOC_USER FROM [dbo].[{0}_SYSTEM] S
 WHERE S.IND_ID IN (SELECT CAST(value AS bigint) FROM STRING_SPLIT(@indIds, ','));
GO
