// Stand-in for WMI's System.Management where there is none (Linux under Mono, whose own assembly
// throws NotImplementedException). It holds only what the program calls and answers only
// "SELECT * FROM Win32_NetworkAdapter [WHERE <property> = <value> [OR ...]]".
// The adapters come from the file named by the IPTOOL_ADAPTERS environment variable, read anew on
// each Get(): UTF-8, one adapter a line, fields separated by a tab, lines starting with # ignored:
// NetConnectionID, Name, NetConnectionStatus, address, mask, gateway, dns servers (comma-separated).
// The netsh stand-in (stubs/netsh) reads and rewrites the same file.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementObject
    {
        private readonly Dictionary<string, object> properties;

        internal ManagementObject(Dictionary<string, object> properties)
        {
            this.properties = properties;
        }

        public object this[string propertyName] => properties[propertyName];
    }

    public class ManagementObjectCollection : Collection<ManagementObject>
    {
    }

    public class ManagementObjectSearcher : IDisposable
    {
        private static readonly Regex Select = new Regex(@"^\s*SELECT\s+\*\s+FROM\s+Win32_NetworkAdapter\s*(WHERE\s+(?<where>.+))?$", RegexOptions.IgnoreCase);
        private static readonly Regex Condition = new Regex(@"^\s*(?<property>\w+)\s*=\s*'?(?<value>[^']*?)'?\s*$");
        private readonly string query;

        public ManagementObjectSearcher(string query)
        {
            this.query = query;
        }

        public ManagementObjectCollection Get()
        {
            var select = Select.Match(query);
            if (!select.Success) throw new NotSupportedException("Unsupported query: " + query);
            var conditions = new List<Match>();
            if (select.Groups["where"].Success)
            {
                foreach (var term in Regex.Split(select.Groups["where"].Value, @"\s+OR\s+", RegexOptions.IgnoreCase))
                {
                    var condition = Condition.Match(term);
                    if (!condition.Success) throw new NotSupportedException("Unsupported condition: " + term);
                    conditions.Add(condition);
                }
            }

            var result = new ManagementObjectCollection();
            foreach (var line in File.ReadAllLines(Environment.GetEnvironmentVariable("IPTOOL_ADAPTERS")))
            {
                if (line.Trim().Length == 0 || line.StartsWith("#")) continue;
                string[] fields = line.Split('\t');
                // An empty NetConnectionID reads as absent, as WMI gives it for adapters with no connection.
                var adapter = new ManagementObject(new Dictionary<string, object>
                {
                    ["NetConnectionID"] = fields[0].Length == 0 ? null : fields[0],
                    ["Name"] = fields[1],
                    ["NetConnectionStatus"] = ushort.Parse(fields[2])
                });
                if (conditions.Count == 0 || conditions.Any(c => adapter[c.Groups["property"].Value]?.ToString() == c.Groups["value"].Value))
                    result.Add(adapter);
            }
            return result;
        }

        public void Dispose()
        {
        }
    }
}
