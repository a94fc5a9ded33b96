CREATE OR ALTER PROCEDURE [dbo].[spSave_{0}_Observation]
 @pIndexId bigint, @pObservation varchar(4000), @pUserId int
AS
 UPDATE [dbo].[{0}_SYSTEM] SET OBSERVATION = @pObservation, IND_UPDATEDATE = GETDATE() WHERE IND_ID = @pIndexId;
GO
