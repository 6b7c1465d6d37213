/*
 * Stores a CPU snapshot as a dictionary of byte arrays and saves or loads it with BinaryFormatter.
 * FileCpuStream maps each Put and Get of the stream interfaces to one short key, so code that
 * reads a board can fill a File and later read it back. Puts use Dictionary.Add, so each key can
 * be written once per File and a repeat throws ArgumentException. Helpers saves a File as a plain
 * Dictionary and loads it through a binder that accepts only that dictionary's types.
 */
using System;
using System.Collections.Generic;
using System.Text;

using System.Runtime.Serialization.Formatters.Binary;
using Sharp.Domain.Common.Constants.Sharp;
using Sharp.Domain.Models;
using Sharp.Infra.Common;
using Sharp.Infra.ViewModelHelpers;
using System.CodeDom.Compiler;

namespace Sharp.Domain.Common
{
    /// <summary>
    /// SaveFile does not serialize this type directly; it writes a plain Dictionary copy.
    /// </summary>
    [Serializable]
    public class File : Dictionary<string, byte[]>
    {
        public File() : base() { }
        public File(Dictionary<string, byte[]> dict) : base(dict) { }
    }


    class FileCpuStream : ICpuInStream, ICpuOutStream
    {

        private File _file;

        #region Keyes
        /// <summary>
        /// One key per data block; the app key is added by the in-stream End.
        /// </summary>
        protected const string appVersionKey = "app";
        protected const string infoNomeKey = "in";
        protected const string infoKey = "i";
        protected const string formulasKey = "f";
        protected const string atividadeKey = "a";
        protected const string totalKey = "t";
        protected const string paramsKey = "p";
        protected const string textosKey = "x";
        #endregion

        public FileCpuStream(File file)
        {
            _file = file;
        }

        byte[] ICpuOutStream.GetAllFormulas()
        {
            return _file[formulasKey];
        }

        byte[] ICpuOutStream.GetAtividade()
        {
            return _file[atividadeKey];
        }

        byte[] ICpuOutStream.GetTotais()
        {
            return _file[totalKey];
        }

        public CpuInfo GetCpuInfo()
        {
            // The name comes from the UTF-8 bytes under "in". "i" holds major, minor, patch and
            // source type in the order PutCpuInfo writes them.
            byte[] buffer = _file[infoNomeKey];
            string name = Encoding.UTF8.GetString(buffer);

            buffer = _file[infoKey];

            return new CpuInfo(name, buffer[0], buffer[1], buffer[2], (CpuInfo.Type)buffer[3]);
        }

        void ICpuInStream.PutCpuInfo(CpuInfo info)
        {
            byte[] buffer = Encoding.UTF8.GetBytes(info.Name);
            _file.Add(infoNomeKey, buffer);

            // A snapshot taken from a board is marked CpuFile, so loading it later reports a file
            // as the source; other types are kept.
            int type = info.SourceType == CpuInfo.Type.Cpu
                            ?
                                (int)CpuInfo.Type.CpuFile
                            :
                                (int)info.SourceType;
            
            buffer = new byte[]
            {
                (byte)info.MajorVersion,
                (byte)info.MinorVersion,
                (byte)info.PatchVersion,
                (byte)type
            };

            _file.Add(infoKey, buffer);
        }

        byte[] ICpuOutStream.GetFormula(int pos)
        {
            // Single formulas are not stored separately; GetAllFormulas returns them all.
            throw new NotSupportedException();
        }

        int ICpuOutStream.GetFormulasCount()
        {
            // The count is derived from the stored length: 4160 bytes / 416 = 10 formulas.
            return _file[formulasKey].Length / Constants.Sharp.Formula.Size;
        }

        byte[] ICpuOutStream.GetParams()
        {
            return _file[paramsKey];
        }

        byte[] ICpuOutStream.GetTextos()
        {
            return _file[textosKey];
        }

        void ICpuInStream.PutAllFormulas(byte[] data)
        {
            _file.Add(formulasKey, data);
        }

        void ICpuInStream.PutAtividade(byte[] data)
        {
            _file.Add(atividadeKey, data);
        }

        void ICpuInStream.PutFormula(int pos, byte[] data)
        {
            // Uses the same key as PutAllFormulas, so only one of the two can succeed per File.
            _file.Add(formulasKey, data);
        }

        /// <summary>
        /// Nothing is stored; GetFormulasCount derives the count from the formula bytes.
        /// </summary>
        void ICpuInStream.PutFormulasCount(int count)
        {
            
        }

        void ICpuInStream.PutParams(byte[] data)
        {
            _file.Add(paramsKey, data);
        }

        void ICpuInStream.PutTextos(byte[] data)
        {
            _file.Add(textosKey, data);
        }

        void ICpuInStream.PutTotais(byte[] data)
        {
            _file.Add(totalKey, data);
        }

        void ICpuOutStream.UpdateClock() { }

        void ICpuInStream.Setup() { }

        void ICpuInStream.End()
        {
            // Stores the app's version date string in a buffer sized to its character count.
            string appVersion = Helpers.Obj.GetAppVersionDateString();

            ByteStream strm = new ByteStream(new byte[appVersion.Length]);
            strm.Put(appVersion);

            _file.Add(appVersionKey, strm.Model);
        }

        void ICpuOutStream.Setup() { }
        void ICpuOutStream.End() { }
    }


    /// <summary>
    /// Shared instance created on first access to Obj; the protected constructor keeps outside code
    /// from making others.
    /// </summary>
    class Helpers
    {
        private static Helpers _helpers;
        protected Helpers() { }
        public static Helpers Obj
        {
            get
            {
                if (_helpers == null)
                    _helpers = new Helpers();

                return _helpers;
            }
        }

        internal bool IsinAdmMode { get; set; }
        internal bool IsReportOnlyEnabled { get; set; }

        /// <summary>
        /// Formats LastVersion as Major.Minor.Patch, shown as the highest supported version in
        /// VersaoNaoSuportada.
        /// </summary>
        public string GetAppVersionString()
        {
            return (
                string.Format("{0}.", LastVersion.Major) +
                string.Format("{0}/", LastVersion.Minor) +
                string.Format("{0}", LastVersion.Patch));
        }

        /// <summary>
        /// Builds a fixed string of two zero-padded two-digit numbers and a four-digit number,
        /// separated by slashes.
        /// </summary>
        public string GetAppVersionDateString()
        {
            return (
                string.Format("{0:D2}/", 3) +
                string.Format("{0:D2}/", 1) +
                string.Format("{0}", 2023));
        }

        /// <summary>
        /// Copies into a plain Dictionary so the stream names only types that LoadFile's binder
        /// accepts. FileMode.Create replaces any existing file, and serialization errors propagate
        /// after the stream is closed.
        /// </summary>
        internal void SaveFile(File filecpu, string path)
        {
            var d = new Dictionary<string, byte[]>(filecpu);
            System.IO.FileStream stream = new System.IO.FileStream(path, System.IO.FileMode.Create);
            BinaryFormatter formatter = new BinaryFormatter();
            try
            {
                formatter.Serialize(stream, d);
            }
            catch (System.Runtime.Serialization.SerializationException)
            {
                throw;
            }
            finally
            {
                stream.Close();
            }
        }

        /// <summary>
        /// On a read error it shows an error dialog and returns null, so callers must check for
        /// null. Opening the file happens before the try, so a failure to open throws to the caller
        /// with no dialog.
        /// </summary>
        internal FileCpuStream LoadFile(string path)
        {

            System.IO.FileStream stream = new System.IO.FileStream(path, System.IO.FileMode.Open);
            try
            {
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Binder = new FileBinder();
                var d = (Dictionary<string, byte[]>)formatter.Deserialize(stream);
                var cpu = new File(d);
                var cpuStrm = new FileCpuStream(cpu);
                return cpuStrm;
            }
            catch (Exception ex)
            {
                DialogUtils.Err("Erro ao abrir arquivo\n\n" + ex.Message);
                return null;
            }
            finally { stream.Close(); }
        }

        /// <summary>
        /// Every type named in the stream must resolve and appear in the list, otherwise
        /// SerializationException stops the read and LoadFile shows the error. The string comparer
        /// type is listed because a serialized Dictionary includes its comparer.
        /// </summary>
        private sealed class FileBinder : System.Runtime.Serialization.SerializationBinder
        {
            private static readonly Type[] _allowedTypes =
            {
                typeof(Dictionary<string, byte[]>),
                typeof(KeyValuePair<string, byte[]>),
                typeof(KeyValuePair<string, byte[]>[]),
                EqualityComparer<string>.Default.GetType(),
            };

            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = Type.GetType(typeName + ", " + assemblyName, false);
                if (type == null || Array.IndexOf(_allowedTypes, type) < 0)
                    throw new System.Runtime.Serialization.SerializationException("Tipo não permitido: " + typeName);
                return type;
            }
        }
    }
}
