CREATE OR ALTER PROCEDURE [dbo].[spDel_{0}_PhysicalFileCover]
 @cvrId bigint
AS
 DELETE FROM [dbo].[{0}_FILESCOVER] WHERE CVR_ID = @cvrId;
GO
