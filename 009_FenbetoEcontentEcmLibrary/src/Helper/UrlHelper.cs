using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Web;

namespace Fenbeto.Econtent.Ecm.Library.Helper
{
	/// <summary>
	/// Basic UrlHelper Class, just receives the originall URL and run some basic checks before rewrite the path
	/// </summary>
	public abstract class UrlHelper : HttpApplication
	{
		/// <summary>
		/// Path to compare
		/// </summary>
		/// <param name="virtualPath"></param>
		/// <returns></returns>
		protected abstract string GetOriginalPath(string[] virtualPath);


		protected void Application_BeginRequest(Object sender, EventArgs e)
		{

			string url = Request.AppRelativeCurrentExecutionFilePath.ToLower(CultureInfo.CurrentCulture);

			string pathSpecified = string.Empty;


			// Drops the leading "~/" so segments start at the first real part, e.g. "~/news/item"
			// splits into ["news", "item"].
			url = new Regex("^(~/)").Replace(url, string.Empty);

			// Only extensionless paths go to GetOriginalPath. Requests such as "page.aspx" or
			// "site.css" keep their path.
			if (string.IsNullOrEmpty(Path.GetExtension(url)))
			{
				pathSpecified = GetOriginalPath(url.Split('/'));
			}


			// A null or empty result leaves the request path unchanged.
			if (!string.IsNullOrEmpty(pathSpecified))
				Context.RewritePath(pathSpecified, false);

		}
	}
}
