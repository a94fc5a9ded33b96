CREATE OR ALTER PROCEDURE [dbo].[spSave_{0}_IdxFileVersion]
 @indexId bigint, @indexFileId bigint, @version int, @storageId int, @childPath varchar(500), @aliasFile varchar(255), @fileSize bigint, @userName varchar(100)
AS
 INSERT INTO [dbo].[{0}_FILES_VERSION] (IND_ID, IDXIMG_ID, IDXIMG_VERSION, STR_ID, IDXIMG_CHILDPATH, IDXIMG_ALIASFILE, IDXIMG_FILESIZE, USER_NAME)
 VALUES (@indexId, @indexFileId, @version, @storageId, @childPath, @aliasFile, @fileSize, @userName);
GO
