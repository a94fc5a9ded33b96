CREATE OR ALTER PROCEDURE [dbo].[spSave_{0}_IdxFile]
 @indexId bigint = NULL, @indexFilePath varchar(500) = NULL, @indexFileStorageId int = NULL, @storageId int = NULL, @indexAliasFile varchar(255) = NULL,
 @indexFileSize bigint = NULL, @userName varchar(100) = NULL, @indexFileVersion int = NULL, @indexFileId bigint = NULL OUTPUT, @sourceId int = NULL,
 @pathHashcode bigint = NULL, @fileOrder int = NULL, @hash256 varchar(64) = NULL, @pageQuantity bigint = 0, @signed bit = 0
AS
BEGIN
 IF @indexFileId IS NULL
 BEGIN
  INSERT INTO [dbo].[{0}_FILES] (IND_ID, STR_ID, IDXSRC_ID, IDXIMG_CHILDPATH, IDXIMG_PATHHASHCODE, IDXIMG_ALIASFILE, IDXIMG_FILESIZE, IDXIMG_ORDER, IDXIMG_VERSION, IDXIMG_HASH256, IDXIMG_PAGEQUANTITY, IDXIMG_SIGNED, USER_NAME)
  VALUES (@indexId, @indexFileStorageId, @sourceId, @indexFilePath, @pathHashcode, @indexAliasFile, @indexFileSize,
   ISNULL(@fileOrder, (SELECT ISNULL(MAX(IDXIMG_ORDER), 0) + 1 FROM [dbo].[{0}_FILES] WHERE IND_ID = @indexId AND IDXIMG_DELETED = 0)), ISNULL(@indexFileVersion, 1), @hash256, @pageQuantity, @signed, @userName);
  SET @indexFileId = SCOPE_IDENTITY();
 END
 ELSE
  UPDATE [dbo].[{0}_FILES] SET STR_ID = ISNULL(@storageId, STR_ID), IDXIMG_CHILDPATH = ISNULL(@indexFilePath, IDXIMG_CHILDPATH), IDXIMG_PATHHASHCODE = ISNULL(@pathHashcode, IDXIMG_PATHHASHCODE),
   IDXIMG_PAGEQUANTITY = ISNULL(@pageQuantity, IDXIMG_PAGEQUANTITY), IDXIMG_UPDATEDATE = GETDATE() WHERE IDXIMG_ID = @indexFileId;
END
GO
