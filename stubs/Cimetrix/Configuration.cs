// Stand-in for Cimetrix's framework (Cimetrix.CimControlFramework.Configuration): a small working replacement
// with only what src/ calls. The parameters are the "name=value" lines of Configuration.txt beside the program.
using System;
using System.Globalization;
using System.IO;

namespace Cimetrix.CimControlFramework.Configuration
{
    public interface IConfigurationClientService
    {
        T GetParameterValue<T>(string name, T defaultValue);
    }

    public class ConfigurationClientService : IConfigurationClientService
    {
        public const string FileName = "Configuration.txt";

        /// <summary>Reads the file at each call: a missing file or name gives the default.</summary>
        public T GetParameterValue<T>(string name, T defaultValue)
        {
            string path = Path.Combine(AppContext.BaseDirectory, FileName);
            if (!File.Exists(path))
                return defaultValue;

            foreach (string line in File.ReadAllLines(path))
            {
                int separator = line.IndexOf('=');
                if (separator < 0 || line.Substring(0, separator).Trim() != name)
                    continue;

                string text = line.Substring(separator + 1).Trim();
                if (typeof(T).IsEnum)
                    return (T)Enum.Parse(typeof(T), text, true);
                return (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
            }
            return defaultValue;
        }
    }
}
