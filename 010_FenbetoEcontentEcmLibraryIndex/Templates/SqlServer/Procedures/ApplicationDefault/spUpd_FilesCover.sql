CREATE OR ALTER PROCEDURE [dbo].[spUpd_{0}_FilesCover]
 @cvrId bigint, @idxImgId bigint = NULL, @cvrIsUsed bit = NULL, @cvrReusable bit = NULL, @cvrXml xml = NULL
AS
 UPDATE [dbo].[{0}_FILESCOVER] SET IDXIMG_ID = ISNULL(@idxImgId, IDXIMG_ID), CVR_ISUSED = ISNULL(@cvrIsUsed, CVR_ISUSED),
  CVR_REUSABLE = ISNULL(@cvrReusable, CVR_REUSABLE), CVR_XML = ISNULL(@cvrXml, CVR_XML) WHERE CVR_ID = @cvrId;
GO
