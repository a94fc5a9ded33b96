CREATE OR ALTER PROCEDURE [dbo].[spBlockUnBlock_{0}_System]
 @indexId bigint, @usingDoc int, @userId int
AS
 UPDATE [dbo].[{0}_SYSTEM] SET IND_USINGDOC = @usingDoc, IND_USINGDOC_USER = CASE WHEN @usingDoc = 1 THEN @userId END
 WHERE IND_ID = @indexId AND (IND_USINGDOC = 0 OR IND_USINGDOC_USER = @userId OR @usingDoc = 0);
GO
