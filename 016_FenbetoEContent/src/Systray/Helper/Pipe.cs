/*
 * Delegate signatures for a message callback and a configuration reload callback.
 */
namespace Fenbeto.EContent.Systray.Helper
{
	public delegate void PipeCallbackMessage(string title, string message);
	public delegate void PipeCallbackReloadConfiguration();
}
