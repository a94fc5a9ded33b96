using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Security.Permissions;
using System.Web.Services.Description;
using System.Xml.Serialization;

namespace Fenbeto.Econtent.Ecm.Library.Helper
{
	/// <summary>
	/// This class provide static methods to dynamic call WebServices
	/// </summary>
	public static class WebServiceProxyHelper
	{
		/// <summary>
		/// Compiled proxies and their service class names, both keyed by "&lt;url&gt;?wsdl". Both
		/// dictionaries are guarded by locking proxyAssemblies and are written together.
		/// </summary>
		private static readonly Dictionary<string, Assembly> proxyAssemblies = new Dictionary<string, Assembly>();
		private static readonly Dictionary<string, string> proxyServiceNames = new Dictionary<string, string>();

		/// <summary>
		/// Get Service name from the WebReferences
		/// Example WebServiceProxyHelper.GetServiceInstanceName("http://localhost/service/service.asmx");
		/// Obs: All methods allow to use https
		/// </summary>
		/// <param name="webServiceAsmxUrl"></param>
		/// <returns></returns>
		public static string GetServiceInstanceName(string webServiceAsmxUrl)
		{
			Stream stream = null;

			WebClient client = new WebClient();
			try
			{
				// Connect To the web service
				stream = client.OpenRead(webServiceAsmxUrl + "?wsdl");
			}
			catch (Exception exp)
			{
				// Rethrows as a plain Exception whose message is the full original ToString, so
				// callers cannot catch the original exception type.
				throw new Exception(exp.ToString());
			}

			//load the ServiceDescription
			ServiceDescription description = ServiceDescription.Read(stream);
			stream.Close();

			// The WSDL is downloaded on every call, without the cache. Only the first declared
			// service is used; null when there is none.
			ServiceCollection services = description.Services;
			if (services.Count > 0)
			{
				return services[0].Name;
			}


			return null;
		}


		/// <summary>
		/// Get Service Instance from WebReferences
		/// Example WebServiceProxyHelper.GetServiceInstance("http://localhost/service/service.asmx");
		/// Obs: All methods allow to use https 
		/// </summary>
		/// <param name="webServiceAsmxUrl"></param>
		/// <returns></returns>
		public static object GetServiceInstance(string webServiceAsmxUrl)
		{
			string proxyKey = webServiceAsmxUrl + "?wsdl";
			lock (proxyAssemblies)
			{
				Assembly cachedAssembly;
				// A cache hit skips the download and the compilation entirely.
				if (proxyAssemblies.TryGetValue(proxyKey, out cachedAssembly))
					return cachedAssembly.CreateInstance(proxyServiceNames[proxyKey]);
			}

			Stream stream = null;

			WebClient client = new WebClient();
			try
			{
				// Connect To the web service
				stream = client.OpenRead(webServiceAsmxUrl + "?wsdl");
			}
			catch (Exception exp)
			{
				throw new Exception(exp.ToString());
			}

			//load the ServiceDescription
			ServiceDescription description = ServiceDescription.Read(stream);
			stream.Close();

			// Stays empty when the WSDL declares no service.
			string serviceName = string.Empty;

			ServiceCollection services = description.Services;
			if (services.Count > 0)
			{
				serviceName = services[0].Name;
			}




			// Initialize a service description importer
			ServiceDescriptionImporter importer = new ServiceDescriptionImporter
			{
				ProtocolName = "Soap12"
			};



			// Add the Description to importer
			importer.AddServiceDescription(description, null, null);

			// Set the proxy properties
			importer.Style = ServiceDescriptionImportStyle.Client;
			// Generated proxy types expose properties instead of public fields.
			importer.CodeGenerationOptions = CodeGenerationOptions.GenerateProperties;



			// The namespace has no name, so generated types are global and the bare service name
			// given to CreateInstance resolves.
			CodeNamespace nm = new CodeNamespace();
			CodeCompileUnit cu = new CodeCompileUnit();
			cu.Namespaces.Add(nm);
			// Import returns warning flags, and 0 means none. Any warning returns null and nothing
			// is cached, so the next call downloads and imports again.
			if (importer.Import(nm, cu) == 0)
			{
				CodeDomProvider codeProvider = CodeDomProvider.CreateProvider("CSharp");
				CompilerParameters cp = new CompilerParameters(new string[] { "System.dll", "System.Web.Services.dll", "System.Web.dll", "System.Xml.dll", "System.Data.dll" });
				CompilerResults results = codeProvider.CompileAssemblyFromDom(cp, cu);

				// Errors also holds compiler warnings, so a warning alone throws here.
				if (results.Errors.Count > 0)
				{
					throw new Exception("Compile Error Occured calling webservice. Check Debug ouput window.");
				}

				// Two concurrent cache misses can both compile; the later write replaces the
				// earlier entry.
				lock (proxyAssemblies)
				{
					proxyAssemblies[proxyKey] = results.CompiledAssembly;
					proxyServiceNames[proxyKey] = serviceName;
				}

				// Assembly.CreateInstance returns null when no type has this name.
				object wsvcClass = results.CompiledAssembly.CreateInstance(serviceName);
				return wsvcClass;
			}

			return null;
		}


		/// <summary>
		/// Dynamically invoke a method in a web service for a specific Dictionary with parameterName and parameterValue
		/// Example:<br/>
		/// WebServicesProxyHelper.CallWebService("http://localhost/service/service.asmx", "HelloWorld", new Dictionary<string, string>());
		/// </summary>
		/// <param name="webServiceAsmxUrl">the web service url</param>
		/// <param name="methodName">Method name to invoke</param>
		/// <param name="parameters">Parameters of method</param>
		/// <returns></returns>
		public static object CallWebService(string webServiceAsmxUrl, string methodName, Dictionary<string, string> parameters)
		{
			object retVal = null;

			try
			{
				object wsvcClass = GetServiceInstance(webServiceAsmxUrl);

				// GetServiceInstance returns null when the WSDL import reported warnings.
				if (wsvcClass == null)
					throw new Exception("Não foi possivél criar a instância do serviço web");

				retVal = CallWebService(wsvcClass, methodName, parameters);

			}
			catch (Exception exp)
			{
				throw new Exception(exp.ToString());
			}

			return retVal;
		}



		/// <summary>
		/// Dynamically invoke a method in a web service for a specific Dictionary with parameterName and parameterValue
		/// Example:<br/>
		/// WebServicesProxyHelper.CallWebService(objectWebServiceClass, "HelloWorld", new Dictionary<string, string>());
		/// </summary>
		/// <param name="webServiceClass">webservice Class</param>
		/// <param name="methodName">Method name to invoke</param>
		/// <param name="parameters">Parameters of method</param>
		/// <returns></returns>
		[SecurityPermission(SecurityAction.Demand, Unrestricted = true)]
		public static object CallWebService(object webServiceClass, string methodName, Dictionary<string, string> parameters)
		{
			if (webServiceClass == null)
				throw new Exception("Não foi possivél criar a instância do serviço web");


			object retVal = null;

			try
			{
				// GetMethod throws AmbiguousMatchException on overloaded names. Any failure in
				// this block surfaces as the wrapped Exception.
				MethodInfo mi = webServiceClass.GetType().GetMethod(methodName);

				ParameterInfo[] methodParams = mi.GetParameters();


				object[] oMethodParams = null;

				// With no parameters, Invoke gets null, which only fits a parameterless method.
				// Method parameters missing from the dictionary stay null in the array. Keys must
				// equal the parameter names under the default case-sensitive comparer.
				if (parameters != null && parameters.Count > 0 && methodParams.Length > 0)
				{
					oMethodParams = new object[methodParams.Length];
					for (int i = 0; i < methodParams.Length; i++)
					{
						if (parameters.ContainsKey(methodParams[i].Name))
						{
							// Conversion is chosen by the CLR short type name, e.g. Int32 gives
							// "INT32", so "42" becomes the int 42.
							oMethodParams[i] = ConvertType(methodParams[i].ParameterType.Name, parameters[methodParams[i].Name]);
						}
					}
				}

				retVal = mi.Invoke(webServiceClass, oMethodParams);
			}
			catch (Exception exp)
			{
				throw new Exception(exp.ToString());
			}

			return retVal;
		}


		/// <summary>
		/// Get Web Methods
		/// Example: WebServiceProxyHelper.GetWebMethods("http://localhost/service/service.asmx");
		/// Obs: All methods allow to use https
		/// </summary>
		/// <param name="webServiceAsmxUrl"></param>
		/// <returns></returns>
		public static object GetWebMethods(string webServiceAsmxUrl)
		{
			// Returns a List<string> of web method names, typed as object.
			object wsvcClass = GetServiceInstance(webServiceAsmxUrl);

			if (wsvcClass == null)
				throw new Exception("Não foi possivél carregar o serviço");

			List<string> retVal = new List<string>();

			try
			{
				MethodInfo[] methods = wsvcClass.GetType().GetMethods();

				foreach (var mi in methods)
				{
					// Keeps only methods carrying a SOAP method attribute, which leaves out
					// members inherited from the proxy base class.
					if (IsWebServiceMethod(mi))
						retVal.Add(mi.Name);
				}
			}
			catch (Exception exp)
			{
				throw new Exception(exp.ToString());
			}

			return retVal;
		}

		/// <summary>
		/// Get Web Methods
		/// Example: WebServiceProxyHelper.GetWebMethods(objectWebServiceClass);
		/// </summary>
		/// <param name="webServiceClass"></param>
		/// <returns></returns>
		public static object GetWebMethods(object webServiceClass)
		{
			if (webServiceClass == null)
				throw new Exception("Não foi possivél carregar o serviço");

			List<string> retVal = new List<string>();

			try
			{
				MethodInfo[] methods = webServiceClass.GetType().GetMethods();

				foreach (var mi in methods)
				{
					if (IsWebServiceMethod(mi))
						retVal.Add(mi.Name);
				}
			}
			catch (Exception exp)
			{
				throw new Exception(exp.ToString());
			}

			return retVal;
		}



		/// <summary>
		/// Get information about the parameters that are passed to the Method// Example:
		/// WebServiceProxyHelper.GetParamters("http://localhost/service/service.asmx", "webmethod");
		/// </summary>
		/// <param name="webServiceAsmxUrl"></param>
		/// <param name="methodName"></param>
		/// <returns></returns>
		public static ParameterInfo[] GetParamters(string webServiceAsmxUrl, string methodName)
		{
			object wsvcClass = GetServiceInstance(webServiceAsmxUrl);

			if (wsvcClass == null)
				throw new Exception("Não foi possivél carregar o serviço");


			ParameterInfo[] retVal = null;

			try
			{
				MethodInfo mi = wsvcClass.GetType().GetMethod(methodName);

				retVal = mi.GetParameters();
			}
			catch (Exception exp)
			{
				throw new Exception(exp.ToString());
			}

			return retVal;

		}


		/// <summary>
		/// Verify if the methodInfo is a WebMethod
		/// </summary>
		/// <param name="pMethodInfo"></param>
		/// <returns></returns>
		public static bool IsWebServiceMethod(MemberInfo pMethodInfo)
		{
			// Only attributes declared directly on the member count, because inherit is false.
			if (Attribute.GetCustomAttribute(pMethodInfo, typeof(System.Web.Services.Protocols.SoapDocumentMethodAttribute), false) == null
				&& Attribute.GetCustomAttribute(pMethodInfo, typeof(System.Web.Services.Protocols.SoapRpcMethodAttribute), false) == null)
				return false;
			else
				return true;
		}

		/// <summary>
		/// Convert Type
		/// </summary>
		/// <param name="dataType"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		internal static object ConvertType(string dataType, string value)
		{
			object retValue = null;

			try
			{
				// Matching is case-insensitive. Unlisted types such as String or Guid get the raw
				// string. Decimal, Double and DateTime parse with the current culture, so "1,5"
				// can mean 1.5 or 15.
				switch (dataType.ToUpperInvariant())
				{
					case "INT16": retValue = Convert.ToInt16(value); break;
					case "INT32": retValue = Convert.ToInt32(value); break;
					case "INT64": retValue = Convert.ToInt64(value); break;
					case "DECIMAL": retValue = Convert.ToDecimal(value); break;
					case "DOUBLE": retValue = Convert.ToDouble(value); break;
					case "BOOLEAN": retValue = Convert.ToBoolean(value); break;
					case "DATETIME": retValue = Convert.ToDateTime(value); break;
					default: retValue = value; break;
				}
			}
			catch (Exception exp)
			{
				// Every conversion failure is rewrapped with the original exception text appended.
				throw new Exception("Erro na hora de converter o parâmetro para web service. " + exp.ToString());
			}

			return retValue;
		}
	}


}
