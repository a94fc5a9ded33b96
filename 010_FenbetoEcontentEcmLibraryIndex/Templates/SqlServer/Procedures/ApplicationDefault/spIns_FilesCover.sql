CREATE OR ALTER PROCEDURE [dbo].[spIns_{0}_FilesCover]
 @IdximgId bigint = NULL, @indId bigint = NULL, @cvrDeleted bit = 0, @cvrIsused bit = 0, @cvrReusable bit = 1, @cvrXml xml = NULL
AS
BEGIN
 INSERT INTO [dbo].[{0}_FILESCOVER] (IDXIMG_ID, IND_ID, CVR_DELETED, CVR_ISUSED, CVR_REUSABLE, CVR_XML) VALUES (@IdximgId, @indId, @cvrDeleted, @cvrIsused, @cvrReusable, @cvrXml);
 SELECT CAST(SCOPE_IDENTITY() AS bigint) AS CVR_ID;
END
GO
