CREATE OR ALTER PROCEDURE [dbo].[spIns_{0}_Flow]
 @IndId bigint, @CodFlowExecuteUid uniqueidentifier, @CodFlowExecute int = NULL, @CodFlowExecuteTaskUid uniqueidentifier = NULL, @CodFlowExecuteTask int = NULL
AS
 INSERT INTO [dbo].[{0}_FLOW] (IND_ID, CODFLOWEXECUTEUID, CODFLOWEXECUTE, CODFLOWEXECUTETASKUID, CODFLOWEXECUTETASK)
 VALUES (@IndId, @CodFlowExecuteUid, @CodFlowExecute, @CodFlowExecuteTaskUid, @CodFlowExecuteTask);
GO
