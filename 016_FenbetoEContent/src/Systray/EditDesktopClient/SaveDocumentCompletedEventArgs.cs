namespace Fenbeto.EContent.Systray.EditDesktopClient
{
	/// <summary>
	/// Argumentos do evento SaveDocumentCompleted do serviço EditDesktop (ASMX).
	/// </summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
	public partial class SaveDocumentCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
	{
		private object[] results;

		internal SaveDocumentCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
				base(exception, cancelled, userState)
		{
			this.results = results;
		}
	}
}
