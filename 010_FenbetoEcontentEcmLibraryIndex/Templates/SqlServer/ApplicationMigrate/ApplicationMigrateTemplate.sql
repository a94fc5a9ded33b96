SET XACT_ABORT ON;
BEGIN TRANSACTION;
DECLARE @copyAppId int = {copyAppId}, @copyAppCode varchar(50) = '{copyAppCode}', @newAppCode varchar(50) = '{newAppCode}';
DECLARE @companyId int = {companyId}, @ownerId int = {ownerId}, @newAppId int;
{ApplicationScript}
{PickListScript}
{FieldScript}
{StorageScript}
{DocumentGroupDocumentTypeScript}
{QueueScript}
{SituationScript}
{PendencyScript}
{ProcessScript}
{AccessGroupScript}
COMMIT TRANSACTION;
GO
