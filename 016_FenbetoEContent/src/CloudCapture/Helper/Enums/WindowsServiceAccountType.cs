namespace Fenbeto.EContent.CloudCapture.Helper.Enums
{
	/// <summary>
	/// Members take implicit values 0 to 3 starting from LocalService, so reordering changes the
	/// numeric value of each account choice.
	/// </summary>
	public enum WindowsServiceAccountType
	{
		LocalService, // Service will log on as NT AUTHORITY\LocalService which acts as a non - privileged user on the local computer, and presents anonymous credentials to any remote server
		NetworkService, // Service will log on as NT AUTHORITY\NetworkService which provides a higher level of privilege on the local computer, and presents the computer’s credentials to any remote servers.
		LocalSystem, // Service will log on as NT AUTHORITY\LocalSystem. This is a highly privileged built-in account. In use within recent operating systems that run web application pools this account creates a surprising security issue.
		User, // Service will log on with a specific username and password. If this option is chosen and the username or password are not provided you will be prompted for them when the service is installed.
	}
}
