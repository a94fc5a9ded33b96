// Stands in for the maker's Table Storage service (Azure Table Storage cannot be reached here): the table is a folder
// on this machine holding one JSON file per row; GetFirst takes the OData filters the callers send
// ("Name eq value" joined by "and", text values in single quotes).
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Zeev.Cloud.Azure.StorageAccount.Interfaces;

namespace Zeev.Cloud.Azure.StorageAccount
{
    public class AzTableService : IAzTableService
    {
        private static readonly Regex Condition = new Regex(@"(\w+)\s+eq\s+('(?:[^']|'')*'|\S+)");
        private readonly string _folder;

        public AzTableService(string folder) => _folder = folder;

        public T GetFirst<T>(string filter) where T : class, IAzTableEntity
        {
            var conditions = Condition.Matches(filter).Cast<Match>()
                .Select(m => new { Name = m.Groups[1].Value, Value = Unquote(m.Groups[2].Value) }).ToList();
            foreach (var file in Directory.GetFiles(_folder, "*.json").OrderBy(f => f, StringComparer.Ordinal))
            {
                var row = JObject.Parse(File.ReadAllText(file));
                if (conditions.All(c => string.Equals(row[c.Name]?.ToString(), c.Value, StringComparison.OrdinalIgnoreCase)))
                    return row.ToObject<T>();
            }
            return null;
        }

        private static string Unquote(string value)
            => value.StartsWith("'") ? value.Substring(1, value.Length - 2).Replace("''", "'") : value;
    }
}
