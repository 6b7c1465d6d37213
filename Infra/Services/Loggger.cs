using System;
using System.Collections.Generic;
using System.IO;

namespace Sharp.Infra.Services
{
    /// <summary>
    /// Keeps timestamped events and writes them to path + name when one is registered. Nothing is
    /// kept or written while Enable is false.
    /// </summary>
    public class Loggger
    {
        private readonly string _file;
        private readonly List<string> _kept = new List<string>();

        public Loggger(string path, string name)
        {
            _file = path + name;
        }

        public bool Enable { get; set; } = true;

        public void ArmazenaEvento(string text)
        {
            if (Enable)
                _kept.Add($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {text}");
        }

        /// <summary>
        /// Appends the kept events and this one to the file.
        /// </summary>
        public void RegistraEvento(string text)
        {
            if (!Enable)
                return;
            ArmazenaEvento(text);
            File.AppendAllLines(_file, _kept);
            _kept.Clear();
        }
    }
}
