CREATE OR ALTER PROCEDURE [dbo].[spSave_{0}_IdxFieldData]{DeclareParameters}
 @indexId bigint
AS
BEGIN
 IF EXISTS (SELECT 1 FROM [dbo].[{0}_DATA] WHERE IND_ID = @indexId)
  UPDATE [dbo].[{0}_DATA] SET {UpdateSetFields} WHERE IND_ID = @indexId;
 ELSE
  INSERT INTO [dbo].[{0}_DATA] (IND_ID, {NameFields}) VALUES (@indexId, {InsertValues});
END
GO
