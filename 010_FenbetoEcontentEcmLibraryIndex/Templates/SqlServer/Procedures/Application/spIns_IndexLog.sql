CREATE OR ALTER PROCEDURE [dbo].[spIns_{0}_IndexLog]
 @indexId bigint = NULL, @logTypeId int, @userId int, @url varchar(2000) = NULL, @xml xml = NULL, @assumeUserId int = NULL, @isSSL bit = 0,
 @machineClient varchar(100) = NULL, @machineIp varchar(50) = NULL, @serverName varchar(100) = NULL, @serverIp varchar(50) = NULL
AS
 INSERT INTO [dbo].[{0}_LOG] (IND_ID, LOGTYPE_ID, USER_ID, ASSUME_USER_ID, IDXLOG_URL, IDXLOG_XML, IDXLOG_ISSSL, IDXLOG_MACHINECLIENT, IDXLOG_IPCLIENT, IDXLOG_SERVERNAME, IDXLOG_SERVERIP)
 VALUES (@indexId, @logTypeId, @userId, @assumeUserId, @url, @xml, @isSSL, @machineClient, @machineIp, @serverName, @serverIp);
GO
