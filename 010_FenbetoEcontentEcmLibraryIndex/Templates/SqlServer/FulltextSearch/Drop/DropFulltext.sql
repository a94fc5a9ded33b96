IF OBJECT_ID('dbo.vw_{0}_FullText', 'V') IS NOT NULL DROP VIEW [dbo].[vw_{0}_FullText];
GO
IF OBJECT_ID('dbo.spGet_{0}_DocumentFreetext', 'P') IS NOT NULL DROP PROCEDURE [dbo].[spGet_{0}_DocumentFreetext];
GO
IF OBJECT_ID('dbo.spGet_{0}_DocumentFulltext', 'P') IS NOT NULL DROP PROCEDURE [dbo].[spGet_{0}_DocumentFulltext];
GO
