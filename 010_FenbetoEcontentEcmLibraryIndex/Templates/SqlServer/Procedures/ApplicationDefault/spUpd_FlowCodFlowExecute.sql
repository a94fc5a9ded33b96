CREATE OR ALTER PROCEDURE [dbo].[spUpd_{0}_FlowCodFlowExecute]
 @CodFlowExecuteUid uniqueidentifier, @CodFlowExecute int
AS
 UPDATE [dbo].[{0}_FLOW] SET CODFLOWEXECUTE = @CodFlowExecute WHERE CODFLOWEXECUTEUID = @CodFlowExecuteUid;
GO
