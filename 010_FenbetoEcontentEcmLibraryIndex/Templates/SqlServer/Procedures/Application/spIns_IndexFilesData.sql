CREATE OR ALTER PROCEDURE [dbo].[spIns_{0}_IndexFilesData]
 @IndId bigint, @IdximgId bigint, @InddataBarcode xml
AS
 INSERT INTO [dbo].[{0}_FILESDATA] (IND_ID, IDXIMG_ID, INDDATA_BARCODE) VALUES (@IndId, @IdximgId, @InddataBarcode);
GO
