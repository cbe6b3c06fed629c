// Stand-in for the Parse SDK's ParseFile: a named block of bytes. Saving an object that holds it
// writes the contents to a folder on this machine, Application.persistentDataPath/ParseFiles,
// and gives the file its stored name and a file:// Url.
using System;
using System.IO;
using UnityEngine;

namespace Parse
{
    public class ParseFile
    {
        readonly byte[] data;

        public ParseFile(string name, byte[] data)
        {
            Name = name;
            this.data = data;
        }

        public string Name { get; private set; }

        /// <summary>Where the saved contents are read from; null until the file is saved.</summary>
        public Uri Url { get; private set; }

        internal void Store()
        {
            if (Url != null)
            {
                return;
            }
            string folder = Path.Combine(Application.persistentDataPath, "ParseFiles");
            Directory.CreateDirectory(folder);
            Name = Guid.NewGuid().ToString("N") + "-" + Name;
            string path = Path.Combine(folder, Name);
            File.WriteAllBytes(path, data);
            Url = new Uri(path);
        }
    }
}
