/*
 * Opens the XML config file named by the first argument, then sets the value attribute of the
 * appSettings add element whose key matches each later "key=value" argument, ignoring case, and
 * saves the file in place.
 */
using System;
using System.Linq;
using System.Xml.Linq;

namespace Fenbeto.Update.Config
{
    class Program
    {
        static void Main(string[] args)
        {
            // Se nenhum argumento for recebido - dados insuficientes
            if (args == null || args.Length == 0)
                return;

            string configFile = args[0];
            string[] keyValueUpdates = args.Skip(1).Take(args.Count() - 1).ToArray();

            XDocument xDoc = XDocument.Load(configFile);
            Console.WriteLine("Arquivo " + configFile + " aberto com sucesso.");

            foreach (string keyValue in keyValueUpdates)
            {
                // The limit of two parts keeps any further '=' in the value, so "url=a=b" sets key
                // "url" to "a=b".
                string[] item = keyValue.Split(new char[] { '=' }, 2);
                XElement xElem = xDoc.Element("configuration").Element("appSettings").Elements("add").Where(x => item[0].Equals(x.Attribute("key").Value, StringComparison.CurrentCultureIgnoreCase)).SingleOrDefault();

                xElem.Attribute("value").Value = item[1];

                Console.WriteLine("Chave \"" + xElem.Attribute("key").Value + "\" atualizada com o valor \"" +
                    xElem.Attribute("value").Value + "\".");
            }

            // Changes are written only once all arguments have been applied.
            xDoc.Save(configFile);
        }
    }
}
