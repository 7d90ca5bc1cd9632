// Stand-in for Windows' WMI (System.Management): only what the program calls. The instances of a
// class are read from the file <class>.txt in the folder that WMI_DATA names, written as
// "wmic ... /format:list" prints them: Name=Value lines, instances separated by blank lines.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementObject
    {
        private readonly Dictionary<string, string> properties = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        internal ManagementObject(IEnumerable<string> lines)
        {
            foreach (string line in lines)
            {
                int equals = line.IndexOf('=');
                if (equals > 0 && equals < line.Length - 1)
                {
                    properties[line.Substring(0, equals).Trim()] = line.Substring(equals + 1);
                }
            }
        }

        public object this[string propertyName]
        {
            // An unknown property gives null here, whereas System.Management throws
            // ManagementException; every value here is also a string, while WMI returns typed
            // values.
            get { return properties.TryGetValue(propertyName, out string value) ? value : null; }
        }
    }

    public class ManagementObjectSearcher : IDisposable
    {
        private readonly string className;

        public ManagementObjectSearcher(string queryString)
        {
            className = Regex.Match(queryString, @"\bFROM\s+(\w+)", RegexOptions.IgnoreCase).Groups[1].Value;
        }

        /// <summary>
        /// Returns a List, where System.Management returns a ManagementObjectCollection.
        /// </summary>
        public List<ManagementObject> Get()
        {
            List<ManagementObject> instances = new List<ManagementObject>();
            string file = Path.Combine(Environment.GetEnvironmentVariable("WMI_DATA") ?? ".", className + ".txt");
            if (!File.Exists(file))
            {
                return instances;
            }
            List<string> lines = new List<string>();
            foreach (string line in File.ReadAllLines(file))
            {
                string trimmed = line.TrimEnd('\r');
                if (trimmed.Trim().Length > 0)
                {
                    lines.Add(trimmed);
                }
                else if (lines.Count > 0)
                {
                    instances.Add(new ManagementObject(lines));
                    lines = new List<string>();
                }
            }
            if (lines.Count > 0)
            {
                instances.Add(new ManagementObject(lines));
            }
            return instances;
        }

        public void Dispose()
        {
        }
    }
}
