CREATE OR ALTER PROCEDURE [dbo].[spGet_{0}_IndexFieldData]{DeclareParameters}
 @indexId bigint = NULL, @pGROUPDOC_ID varchar(20) = NULL, @pDOCTYPE_ID varchar(20) = NULL, @pIDXQUEUE_ID varchar(20) = NULL, @pIDXSITDOC_ID varchar(20) = NULL,
 @pPNDRSN_ID varchar(20) = NULL, @pIdsBlockList varchar(max) = NULL, @pIND_MACHINE varchar(100) = NULL, @pIND_BARCODE varchar(100) = NULL, @pIND_IDENTIFIER varchar(100) = NULL,
 @pIND_PAGECOUNT int = NULL, @pIND_INSERTDATE_A datetime = NULL, @pIND_INSERTDATE_B datetime = NULL, @pIND_UPDATEDATE_A datetime = NULL, @pIND_UPDATEDATE_B datetime = NULL,
 @pIND_USINGDOC bit = NULL, @pAPP_ID int = NULL, @pCurrentUserId int = NULL, @pIND_DELETED bit = 0, @pIDXIMG_ALIASFILE varchar(255) = NULL, @pIDXIMG_SIGNED varchar(5) = NULL,
 @AllQueue bit = 0, @AllDoc bit = 0, @pCodFlowExecuteUid varchar(36) = NULL, @pCodFlowExecuteId int = NULL, @pCodFlowExecuteTaskUid varchar(36) = NULL, @pCodFlowExecuteTaskId int = NULL,
 @listIndexIds varchar(max) = NULL, @startRow int = NULL, @endRow int = NULL, @sortExpr varchar(200) = NULL, @sortDir varchar(4) = NULL
AS
 SELECT * FROM (
  SELECT S.*, {SelectNameFields}, COUNT(1) OVER () AS TOTALRECORDS, ROW_NUMBER() OVER (ORDER BY S.IND_ID) AS RN
  FROM [dbo].[{0}_SYSTEM] S INNER JOIN [dbo].[{0}_DATA] APP_DATA ON APP_DATA.IND_ID = S.IND_ID
  WHERE {WhereFields} (@indexId IS NULL OR S.IND_ID = @indexId) AND S.IND_DELETED = @pIND_DELETED
   AND (@pDOCTYPE_ID IS NULL OR S.DOCTYPE_ID = @pDOCTYPE_ID) AND (@pIDXQUEUE_ID IS NULL OR S.IDXQUEUE_ID = @pIDXQUEUE_ID)
   AND (@pIDXSITDOC_ID IS NULL OR S.IDXSITDOC_ID = @pIDXSITDOC_ID) AND (@pPNDRSN_ID IS NULL OR S.PNDRSN_ID = @pPNDRSN_ID)
   AND (@listIndexIds IS NULL OR S.IND_ID IN (SELECT CAST(value AS bigint) FROM STRING_SPLIT(@listIndexIds, ',')))) T
 WHERE (@startRow IS NULL OR RN >= @startRow) AND (@endRow IS NULL OR RN <= @endRow);
GO
