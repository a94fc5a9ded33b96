CREATE OR ALTER PROCEDURE [dbo].[spGet_{0}_IndexSystem]
 @startRow int = NULL, @endRow int = NULL
AS
 SELECT * FROM (SELECT S.*, COUNT(1) OVER () AS TOTALRECORDS, ROW_NUMBER() OVER (ORDER BY S.IND_ID) AS RN FROM [dbo].[{0}_SYSTEM] S) T
 WHERE (@startRow IS NULL OR RN >= @startRow) AND (@endRow IS NULL OR RN <= @endRow);
GO
