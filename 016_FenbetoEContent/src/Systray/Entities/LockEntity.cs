using System;
using Newtonsoft.Json;

namespace Fenbeto.EContent.Systray.Entities
{
	/// <summary>
	/// Agrupador de parâmetros de captura
	/// </summary>
	public class LockEntity
	{
		/// <summary>
		/// Código de identificação do lote ou documento
		/// </summary>
		public string Identifier { get; set; }
		/// <summary>
		/// Regras de post
		/// </summary>
		public string Rules { get; set; }
		/// <summary>
		/// Endereço do servidor
		/// </summary>
		public string ServerAddress { get; set; }
		/// <summary>
		/// Gets or Sets Server Upload
		/// </summary>
		public string ServerUpload { get; set; }
		/// <summary>
		/// Usuário logado
		/// </summary>
		public string UserLogon { get; set; }
		/// <summary>
		/// Código aplicação
		/// </summary>
		public string AppCode { get; set; }
		/// <summary>
		/// Label aplicação
		/// </summary>
		public string AppAlias { get; set; }
		/// <summary>
		/// Source Mode
		/// </summary>
		public string Source { get; set; }
		/// <summary>
		/// Modo é batch
		/// </summary>
		public string Mode { get; set; }
		/// <summary>
		/// Gets or Sets Server Upload Backup
		/// </summary>
		public string ServerUploadBackup { get; set; }
		/// <summary>
		/// Verifica existencia diretório
		/// </summary>
		public bool Exist { get; set; }
		/// <summary>
		/// Indica se é lote
		/// </summary>
		public bool IsBatch { get; set; }
		/// <summary>
		/// Tipo do documento
		/// </summary>
		public int DocumentTypeId { get; set; }
		/// <summary>
		/// Indica a proveniência da captura 
		/// </summary>
		public int PendencyId { get; set; }
		/// <summary>
		/// Indica o código da fila
		/// </summary>
		public int QueueId { get; set; }
		/// <summary>
		/// Indica o código da situação de origem
		/// </summary>
		public int SituationId { get; set; }
		/// <summary>
		/// Quantidade de documentos por arquivo
		/// </summary>
		public int DocPerFile { get; set; }
		/// <summary>
		/// Código da aplicação
		/// </summary>
		public int AppId { get; set; }
		/// <summary>
		/// Código do usuário
		/// </summary>
		public int UserId { get; set; }
		/// <summary>
		/// Gets or Sets User Assume Id
		/// </summary>
		public int UserAssumeId { get; set; }
		/// <summary>
		/// Gets or Sets Bytes Per Packet
		/// </summary>
		public int BytesPerPacket { get; set; }
		/// <summary>
		/// Gets or Sets Upload Threads
		/// </summary>
		public int UploadThreads { get; set; }
		/// <summary>
		/// Gets or Sets Error Attempt
		/// </summary>
		public int ErrorAttempt { get; set; }
		/// <summary>
		/// Gets or Sets Action Cover
		/// </summary>
		public int ActionCover { get; set; }
		/// <summary>
		/// Valores dos campos
		/// </summary>
		[JsonProperty("fields")]
		public string Field { get; set; }
		/// <summary>
		/// Data de criação
		/// </summary>
		public DateTime Date { get; set; }
	}
}
