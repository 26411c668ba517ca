using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Resources;

namespace Simulation2
{
    internal class TextResources
    {
        private readonly Dictionary<string, string> texts = new Dictionary<string, string>(StringComparer.Ordinal);
        private string dataPath;

        public void Initialize(ContentManager content, GameHost host)
        {
            dataPath = StringTable.TextsDataFile();
            texts.Clear();
            Stream stream;
            try
            {
                stream = TitleContainer.OpenStream(dataPath);
            }
            catch (FileNotFoundException)
            {
                return;
            }
            catch (DirectoryNotFoundException)
            {
                return;
            }
            using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
            {
                Load(reader.ReadToEnd());
            }
        }

        private void Load(string data)
        {
            if (data == null)
                return;
            foreach (string rawLine in data.Split('\n'))
            {
                string line = rawLine.TrimEnd('\r');
                if (line.Length == 0 || line[0] == '#')
                    continue;
                int separator = line.IndexOf('=');
                if (separator <= 0)
                    continue;
                string key = line.Substring(0, separator).Trim();
                texts[key] = Unescape(line.Substring(separator + 1));
            }
        }

        public string Translate(string key)
        {
            if (key == null)
                return StringTable.Text48();
            string text;
            return texts.TryGetValue(key, out text) ? text : key;
        }

        public void ApplyUpdate(string data)
        {
            if (string.IsNullOrEmpty(data))
                return;
            Load(data);
            if (dataPath == null)
                return;
            StringBuilder builder = new StringBuilder();
            foreach (KeyValuePair<string, string> pair in texts)
                builder.Append(pair.Key).Append('=').Append(Escape(pair.Value)).Append('\n');
            try
            {
                string fullPath = Path.Combine(AppContext.BaseDirectory, dataPath);
                Directory.CreateDirectory(Path.GetDirectoryName(fullPath));
                File.WriteAllText(fullPath, builder.ToString(), Encoding.UTF8);
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }

        private static string Unescape(string value)
        {
            if (value.IndexOf('\\') < 0)
                return value;
            StringBuilder builder = new StringBuilder(value.Length);
            for (int i = 0; i < value.Length; i++)
            {
                char c = value[i];
                if (c == '\\' && i + 1 < value.Length)
                {
                    char next = value[++i];
                    builder.Append(next == 'n' ? '\n' : next == 't' ? '\t' : next);
                }
                else
                    builder.Append(c);
            }
            return builder.ToString();
        }

        private static string Escape(string value)
        {
            StringBuilder builder = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                if (c == '\\')
                    builder.Append('\\').Append('\\');
                else if (c == '\n')
                    builder.Append('\\').Append('n');
                else if (c == '\t')
                    builder.Append('\\').Append('t');
                else if (c != '\r')
                    builder.Append(c);
            }
            return builder.ToString();
        }
    }
}
