CREATE OR ALTER PROCEDURE [dbo].[spSave_{0}_IdxFileRollbackVersion]
 @moveIdxImgIds varchar(max), @newIdxImgIds varchar(max), @indexId bigint, @version int
AS
BEGIN
 UPDATE [dbo].[{0}_FILES] SET IDXIMG_DELETED = 1 WHERE IND_ID = @indexId AND IDXIMG_ID IN (SELECT CAST(value AS bigint) FROM STRING_SPLIT(@moveIdxImgIds, ','));
 UPDATE [dbo].[{0}_FILES] SET IDXIMG_DELETED = 0, IDXIMG_VERSION = @version WHERE IND_ID = @indexId AND IDXIMG_ID IN (SELECT CAST(value AS bigint) FROM STRING_SPLIT(@newIdxImgIds, ','));
 SELECT * FROM [dbo].[{0}_FILES] WHERE IND_ID = @indexId AND IDXIMG_DELETED = 0 ORDER BY IDXIMG_ORDER;
END
GO
