/*
 * RState lists request parts in the order they are read; RespState values equal HTTP status codes.
 */
namespace Fenbeto.EContent.CloudCapture.Helper.Enums
{
	internal enum RState : int
	{
		METHOD,
		URL,
		URLPARM,
		URLVALUE,
		VERSION,
		HEADERKEY,
		HEADERVALUE,
		BODY,
		OK
	}

	internal enum RespState : int
	{
		OK = 200,
		BAD_REQUEST = 400,
		NOT_FOUND = 404
	}
}
