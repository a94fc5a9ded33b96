using System;
using System.Reflection;

namespace Fenbeto.Econtent.Ecm.Library.Helper
{
    /// <summary>
    /// Builds the XML text for an external integration log entry from a method signature and its
    /// parameter values.
    /// </summary>
    public static class ExternalIntegrationLogHelper
    {
        #region CreatXmlMethod

        /// <summary>
        /// Cria XML do log, com base na assinatura do método.
        /// </summary>
        /// <param name="methodInfo">Objeto info method do método.</param>
        /// <param name="paramsValue">Lista de parâmetros passados para o método.</param>
        /// <returns>Retorna objeto XML</returns>
        public static string CreatXmlMethod(MethodBase methodInfo, string paramsValue)
        {
            String xmlResult = String.Empty;
            String parameter = String.Empty;

            try
            {
                xmlResult = "<xmllog><method name=\"{0}\"><parameters>";
                xmlResult = xmlResult.Replace("{0}", methodInfo.Name);
                if (!String.IsNullOrEmpty(paramsValue))
                {
                    // Values are separated by the NUL character and paired with parameters by
                    // position. Example: "a\0b" for (x, y) gives <x>a</x><y>b</y>. Fewer values
                    // than parameters makes GetValue throw.
                    Array paramsValues = paramsValue.Split('\0');
                    //PARAMENTROS
                    for (Int32 i = 0; i < methodInfo.GetParameters().Length; i++)
                    {
                        parameter = methodInfo.GetParameters()[i].Name;
                        xmlResult += "<" + parameter + ">" + paramsValues.GetValue(i) + "</" + parameter + ">";
                    }
                }
                xmlResult += "</parameters></method></xmllog>";
            }
            catch (Exception ex)
            {
                // Only the message of the original exception is kept.
                throw new Exception(ex.Message.ToString());
            }

            return xmlResult;
        }
        #endregion
    }
}
