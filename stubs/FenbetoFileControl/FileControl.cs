// Stands in for FenbetoFileControl.FileControl, the maker's INI/text file library (not in the tree):
// only the members that 021 ConnectUsers and 023 SendFile call, reading and writing the files for real.
using System;
using System.Collections.Generic;
using System.IO;

namespace FenbetoFileControl
{
    public class FileControl
    {
        private static readonly object fileLock = new object();

        /// <summary>
        /// Valor da chave na seção do arquivo INI; null quando o arquivo, a seção ou a chave não existem
        /// </summary>
        public string getINIValue(string section, string key, string path)
        {
            lock (fileLock)
            {
                if (!File.Exists(path))
                {
                    return null;
                }
                string current = null;
                foreach (string line in File.ReadAllLines(path))
                {
                    string text = line.Trim();
                    if (text.StartsWith("[") && text.EndsWith("]"))
                    {
                        current = text.Substring(1, text.Length - 2).Trim();
                    }
                    else if (string.Equals(current, section, StringComparison.OrdinalIgnoreCase) && text.Contains("="))
                    {
                        int equal = text.IndexOf('=');
                        if (string.Equals(text.Substring(0, equal).Trim(), key, StringComparison.OrdinalIgnoreCase))
                        {
                            return text.Substring(equal + 1).Trim();
                        }
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Grava a chave na seção do arquivo INI, criando o arquivo, a seção ou a chave quando faltam
        /// </summary>
        public void writeINIValue(string section, string key, string value, string path)
        {
            lock (fileLock)
            {
                List<string> lines = File.Exists(path) ? new List<string>(File.ReadAllLines(path)) : new List<string>();
                string current = null;
                int insertAt = -1;
                for (int i = 0; i < lines.Count; i++)
                {
                    string text = lines[i].Trim();
                    if (text.StartsWith("[") && text.EndsWith("]"))
                    {
                        current = text.Substring(1, text.Length - 2).Trim();
                        if (string.Equals(current, section, StringComparison.OrdinalIgnoreCase))
                        {
                            insertAt = i + 1;
                        }
                    }
                    else if (string.Equals(current, section, StringComparison.OrdinalIgnoreCase))
                    {
                        int equal = text.IndexOf('=');
                        if (equal > 0 && string.Equals(text.Substring(0, equal).Trim(), key, StringComparison.OrdinalIgnoreCase))
                        {
                            lines[i] = key + "=" + value;
                            File.WriteAllLines(path, lines.ToArray());
                            return;
                        }
                        if (text.Length > 0)
                        {
                            insertAt = i + 1;
                        }
                    }
                }
                if (insertAt < 0)
                {
                    lines.Add("[" + section + "]");
                    insertAt = lines.Count;
                }
                lines.Insert(insertAt, key + "=" + value);
                File.WriteAllLines(path, lines.ToArray());
            }
        }

        /// <summary>
        /// Conteúdo do arquivo texto
        /// </summary>
        public string openFile(string path)
        {
            lock (fileLock)
            {
                return File.ReadAllText(path);
            }
        }

        /// <summary>
        /// Acrescenta o texto, numa linha, ao final do arquivo
        /// </summary>
        public void appendFile(string text, string path)
        {
            lock (fileLock)
            {
                File.AppendAllText(path, text + Environment.NewLine);
            }
        }
    }
}
