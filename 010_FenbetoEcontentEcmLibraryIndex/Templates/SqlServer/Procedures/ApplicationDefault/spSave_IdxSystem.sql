CREATE OR ALTER PROCEDURE [dbo].[spSave_{0}_IdxSystem]
 @indexId bigint = NULL, @indexTypeId int, @queueId int, @situationId int, @pendencyId int = NULL, @docTypeId int = NULL, @appId int,
 @machine varchar(100) = NULL, @barcode varchar(100) = NULL, @pageCount int = NULL, @identifier varchar(100) = NULL
AS
BEGIN
 IF @indexId IS NULL
 BEGIN
  INSERT INTO [dbo].[{0}_SYSTEM] (INDTYPE_ID, IDXQUEUE_ID, IDXSITDOC_ID, PNDRSN_ID, DOCTYPE_ID, APP_ID, IND_MACHINE, IND_BARCODE, IND_PAGECOUNT, IND_IDENTIFIER)
  VALUES (@indexTypeId, @queueId, @situationId, @pendencyId, @docTypeId, @appId, @machine, @barcode, @pageCount, @identifier);
  SET @indexId = SCOPE_IDENTITY();
 END
 ELSE
  UPDATE [dbo].[{0}_SYSTEM] SET INDTYPE_ID = @indexTypeId, IDXQUEUE_ID = @queueId, IDXSITDOC_ID = @situationId, PNDRSN_ID = @pendencyId,
   DOCTYPE_ID = @docTypeId, IND_UPDATEDATE = GETDATE() WHERE IND_ID = @indexId;
 SELECT @indexId AS IND_ID;
END
GO
