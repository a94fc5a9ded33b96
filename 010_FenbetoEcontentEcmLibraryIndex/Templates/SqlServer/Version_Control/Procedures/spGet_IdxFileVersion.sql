CREATE OR ALTER PROCEDURE [dbo].[spGet_{0}_IdxFileVersion]
 @idxImgId bigint, @oldVersion bit = 0
AS
 SELECT V.* FROM [dbo].[{0}_FILES_VERSION] V
 WHERE V.IND_ID = (SELECT IND_ID FROM [dbo].[{0}_FILES] WHERE IDXIMG_ID = @idxImgId) AND (@oldVersion = 1 OR V.IDXIMG_ID = @idxImgId)
 ORDER BY V.IDXIMG_VERSION DESC, V.IDXIMG_ORDER;
GO
