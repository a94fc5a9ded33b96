CREATE OR ALTER PROCEDURE [dbo].[spSave_{0}_IdxSystem]
 @indexId bigint = NULL OUTPUT, @applicationId int, @typeId int, @documentTypeId int = NULL, @queueId int, @situationId int, @pendencyId int = NULL,
 @indexSystemMachine varchar(100) = NULL, @indexSystemBarCode varchar(100) = NULL, @indexSystemIdentify varchar(100) = NULL, @usingDoc bit = 0
AS
BEGIN
 IF @indexId IS NULL
 BEGIN
  INSERT INTO [dbo].[{0}_SYSTEM] (INDTYPE_ID, IDXQUEUE_ID, IDXSITDOC_ID, PNDRSN_ID, DOCTYPE_ID, APP_ID, IND_MACHINE, IND_BARCODE, IND_IDENTIFIER, IND_USINGDOC)
  VALUES (@typeId, @queueId, @situationId, NULLIF(@pendencyId, 0), NULLIF(@documentTypeId, 0), @applicationId, @indexSystemMachine, @indexSystemBarCode, @indexSystemIdentify, @usingDoc);
  SET @indexId = SCOPE_IDENTITY();
 END
 ELSE
  UPDATE [dbo].[{0}_SYSTEM] SET INDTYPE_ID = @typeId, IDXQUEUE_ID = @queueId, IDXSITDOC_ID = @situationId, PNDRSN_ID = NULLIF(@pendencyId, 0),
   DOCTYPE_ID = NULLIF(@documentTypeId, 0), IND_USINGDOC = @usingDoc, IND_UPDATEDATE = GETDATE() WHERE IND_ID = @indexId;
END
GO
