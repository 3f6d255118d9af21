/*
 * Writes a dictionary to a file as indented JSON through Json.NET, replacing any earlier content
 * of that file.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;

namespace utils
{
    public static class JsonUtility
    {
        public static void WriteLogInformation(string filePath, Dictionary<string, object> information)
        {
            File.WriteAllText(filePath, JsonConvert.SerializeObject(information, Formatting.Indented));
        }
    }
}
