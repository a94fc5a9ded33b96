/*
 * Enumerates command codes stored as Int32, covering scanner selection and scanning, page and file
 * editing, upload queue and history, printing, and batch and document handling.
 */
using System;

namespace Fenbeto.EContent.CloudCapture.Helper.Enums
{
	internal enum Commands : Int32
	{
		/// <summary>
		/// None is 0, the default of an unset Commands value; each later name is one higher, so
		/// Scan is 5.
		/// </summary>
		None,
		HasInstalled,
		SetConfiguration,
		SelectScanner,
		CloseSelectScanner,
		Scan,
		Import,
		AddPage,
		RemoveFile,
		RemoveMultipleFiles,
		RemoveDocument,
		ReplaceFile,
		RenameFile,
		VerifyUploadQueue,
		UploadQueue,
		UploadHistoryDate,
		UploadHistory,
		UploadDelete,
		RetransmitUpload,
		SystemInfo,
		ScannerSettings,
		RotationImageRight,
		RotationImageLeft,
		EndDocument,
		ViewImage,
		ViewImageFiltered,
		Initialize,
		Debug,
		ReloadFilters,
		ViewCroppedImage,
		AddNewCroppedImage,
		ReplaceCroppedImage,
		EndBatch,
		SelectPrint,
		SendToPrint,
		CheckNotEndeds,
		CreateXmlBackup,
		CheckBatchExists,
		ReturnPages,
		ExecuteScript
	}
}
