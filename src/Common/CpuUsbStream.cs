/*
 * Reads and writes a board's stored state through IBoardCommBase. Formulas, Cadastro texts, the
 * log and totals live in the external I2C EEPROM; the serial number and parameters live in the
 * internal EEPROM; the formula count and clock live in RAM. The formula count read from RAM is
 * cached and sets the size of formula and totals transfers, so both interface Setup methods clear
 * the cache. Setup(int) gives the byte total used for progress, the interface Setup hooks the
 * board's sent or received event, and End unhooks it and reports the final percentage.
 */
using Sharp.Infra.ViewModelHelpers;
using System;
using System.Text;
using System.Threading;

using Sharp.Domain.Common.Constants.Sharp;
using Sharp.Domain.Models;
using Sharp.Infra.Comm.NewComm.BoardComm;
using Sharp.Infra.Common;

using Total = Sharp.Domain.Common.Constants.Sharp.Total;

namespace Sharp.Domain.Common
{
    public class CpuUsbStream : ICpuOutStream, ICpuInStream
    {
        public CpuUsbStream(IBoardCommBase board)
        {
            _bd = board;
        }

        public bool Connect(IntPtr pHostWin) { return _bd.Connect(pHostWin); }

        #region - ICpuBuilder

        #region + ICpuOutStrean
        /// <summary>
        /// Formula positions are 1-based and each takes Formula.Size bytes from address 0, so
        /// position 1 maps to 0 and position 3 to 832.
        /// </summary>
        protected int CalcFormulaAddr(int pos) { return sizeof(byte) * Constants.Sharp.Formula.Size * (pos - 1); }

        public byte[] GetFormula(int pos)
        {
            byte[] buffer = new byte[Constants.Sharp.Formula.Size];
            _bd.ReadI2cEeprom(CalcFormulaAddr(pos), buffer);
            return buffer;
        }

        public byte[] GetAllFormulas()
        {
            // Reads the first count formulas as one contiguous block from position 1. A count of
            // 10 gives 4160 bytes and a count of 0 gives an empty array.
            int cnt = GetFormulasCount();
            byte[] buffer = new byte[Constants.Sharp.Formula.Size * cnt];

            _bd.ReadI2cEeprom(CalcFormulaAddr(1), buffer);
            return buffer;
        }

        /// <summary>
        /// Returns the log entries, ordered by where the end marker sits. An entry whose first byte
        /// is 255 marks the end. If the first byte of the last slot (LogLastEntry) is anything
        /// other than 255, the log is treated as full.
        /// </summary>
        public byte[] GetAtividade()
        {
            int dataLenth = sizeof(byte) * Constants.Sharp.Log.EntrySize * Constants.Sharp.Log.Count;

            // Reads in chunks of 150 entries (1200 bytes), so ten chunks cover the 12000-byte log.
            byte[] buffer = new byte[sizeof(byte) * Constants.Sharp.Log.EntrySize * 150];
            ByteStream strm = new ByteStream(dataLenth);

            int pos = (int)ExtEepromAddress.Log;

            byte[] fillerData = new byte[1];
            _bd.ReadI2cEeprom((int)ExtEepromAddress.LogLastEntry, fillerData);
            bool isFull = fillerData[0] != 255;

            // Only a log that is not full can stop early, when a chunk holds any entry starting
            // with 255. For a full log all ten chunks are read.
            bool HasLast()
            {
                for (int b = 0; b < buffer.Length; b += Constants.Sharp.Log.EntrySize)
                {
                    if (buffer[b] == 255 && !isFull)
                        return true;
                }
                return false;
            }

            int i;
            for (i = 0; i < 10; i++)
            {
                pos = (int)ExtEepromAddress.Log + i * buffer.Length;
                _bd.ReadI2cEeprom(pos, buffer);
                strm.Put(buffer);
                if (HasLast())
                    break;
            }

            byte[] ret = strm.Model;

            // When reading stopped early, the final slot's first byte is set to 255, so the
            // assembled data always contains a marker.
            if (i < 10)
                ret[dataLenth - Constants.Sharp.Log.EntrySize] = 255;

            int size = 0;

            // Counts the entries before the first 255 marker; 37 entries followed by a marker give
            // size 37.
            for (i = 0; i < dataLenth; i += Constants.Sharp.Log.EntrySize)
            {
                if (ret[i] == 255)
                    break;
                size++;
            }

            // For a full log that has a marker, entries after the marker come first, then those
            // before it, and the marker slot is dropped. For size 100, the bytes from offset 808
            // (1399 entries) go first, followed by the first 800 bytes (100 entries), 11992 bytes
            // in all.
            if (isFull && size != Constants.Sharp.Log.Count)
            {
                byte[] rotated = new byte[dataLenth - Constants.Sharp.Log.EntrySize];
                var sz = (size + 1) * Constants.Sharp.Log.EntrySize;
                var cnt = dataLenth - sz;

                Array.Copy(ret, sz, rotated, 0, cnt);

                if (size > 0)
                {
                    sz = cnt;
                    cnt = rotated.Length - cnt;
                    Array.Copy(ret, 0, rotated, sz, cnt);
                }

                ret = rotated;
            }
            else
            {
                // Otherwise only the entries before the marker are kept, e.g. 296 bytes for 37
                // entries. A full log with no marker keeps all 12000 bytes.
                Array.Resize(ref ret, size * Constants.Sharp.Log.EntrySize);
            }

            return ret;
        }

        /// <summary>
        /// Assembles the block in Total.CalcSize order: 32 doser bytes, then 2 execution bytes and
        /// 2 cancel bytes for each of the first count formulas, then the 4-byte overall total. 40
        /// formulas give 196 bytes; 0 formulas give 36.
        /// </summary>
        public byte[] GetTotais()
        {
            byte[] buffer = new byte[Total.DosersTotalSize];
            _bd.ReadI2cEeprom((int)ExtEepromAddress.TotalDosadores, buffer);

            int cnt = GetFormulasCount();

            ByteStream strm = new ByteStream(new byte[Domain.Common.Constants.Sharp.Total.CalcSize(cnt)]);
            strm.Put(buffer);

            if (cnt > 0)
            {
                int sizeEx = Total.FormulaExecsSize * cnt;
                buffer = new byte[sizeEx];
                _bd.ReadI2cEeprom((int)ExtEepromAddress.TotalFormulaExecs, buffer);
                strm.Put(buffer);

                buffer = new byte[sizeEx];
                _bd.ReadI2cEeprom((int)ExtEepromAddress.TotalFormulaCancels, buffer);
                strm.Put(buffer);
            }

            buffer = new byte[Total.FormulaTotalSize];
            _bd.ReadI2cEeprom((int)ExtEepromAddress.TotalGeralFormula, buffer);
            strm.Put(buffer);

            return strm.Model;
        }

        /// <summary>
        /// Splits data in the same order GetTotais builds it. The data must therefore be laid out
        /// for the formula count cached or read from RAM at this moment, or later fields shift.
        /// </summary>
        public void PutTotais(byte[] data)
        {
            ByteStream strm = new ByteStream(data);
            byte[] buffer = strm.GetBytes(Total.DosersTotalSize);
            _bd.WriteI2cEeprom((int)ExtEepromAddress.TotalDosadores, buffer);

            int cnt = GetFormulasCount();

            if (cnt > 0)
            {
                buffer = strm.GetBytes(Total.FormulaExecsSize * cnt);
                _bd.WriteI2cEeprom(
                    (int)ExtEepromAddress.TotalFormulaExecs, buffer);

                buffer = strm.GetBytes(Total.FormulaCancelsSize * cnt);
                _bd.WriteI2cEeprom(
                    (int)ExtEepromAddress.TotalFormulaCancels, buffer);
            }

            buffer = strm.GetBytes(Total.FormulaTotalSize);
            _bd.WriteI2cEeprom((int)ExtEepromAddress.TotalGeralFormula, buffer);
        }

        public byte[] GetTextos()
        {
            byte[] buffer = new byte[Constants.Sharp.Cadastro.Size];
            _bd.ReadI2cEeprom((int)ExtEepromAddress.Cadastro, buffer);
            return buffer;
        }

        public byte[] GetParams()
        {
            byte[] buffer = new byte[Constants.Sharp.Params.Size];
            _bd.ReadIntEeprom((int)IntEepromAddress.Params, buffer);
            return buffer;
        }

        public CpuInfo GetCpuInfo()
        {
            byte[] buffer = new byte[2];

            _bd.ReadIntEeprom((int)IntEepromAddress.Serie, buffer);
            // The serial number is stored as two little-endian bytes: {0x34, 0x12} gives 0x1234,
            // that is 4660.
            int serie = buffer[1] * 256 + buffer[0];

            // The first three version bytes are used as major, minor and patch, both in the name
            // and in the CpuInfo fields.
            buffer = _bd.ReadVersions();
            return new CpuInfo(
                $"Cpu {serie} - V.{buffer[0]}.{buffer[1]}.{buffer[2]}",
                 buffer[0],
                 buffer[1],
                 buffer[2],
                 CpuInfo.Type.Cpu);
        }

        /// <summary>
        /// Reads the count once from RAM and reuses it until a Setup clears the cache or
        /// PutFormulasCount replaces it.
        /// </summary>
        public int GetFormulasCount()
        {
            if (_formulaCount != null)
                return _formulaCount.Value;

            byte[] buffer = new byte[1];

            _bd.ReadRam((int)RamAddress.FormulasCount, buffer);

            _formulaCount = buffer[0];

            return _formulaCount.Value;
        }

        #endregion

        #region + ICpuInStream
        /// <summary>
        /// The board side ignores incoming CPU info; GetCpuInfo always builds it from board memory.
        /// </summary>
        public void PutCpuInfo(CpuInfo info) { }

        /// <summary>
        /// Writes the previous day's date with the time 23:59:59, waits 2 s, then writes the
        /// current time. Each write is 7 bytes: year minus 2000, day, month, hour, minute, second,
        /// then a weekday from 1 to 7. Sunday, which DayOfWeek gives as 0, is sent as 7.
        /// </summary>
        public void UpdateClock()
        {
            DateTime dt = DateTime.Now.AddDays(-1);

            byte[] buffer = new byte[] { 0, 0, 0, 23, 59, 59, 0, };

            buffer[0] = (byte)(dt.Year - 2000);
            buffer[1] = (byte)(dt.Day);
            buffer[2] = (byte)(dt.Month);
            buffer[6] = (byte)((dt.DayOfWeek != 0) ? (byte)dt.DayOfWeek : 7);

            _bd.WriteRam((int)RamAddress.Time, buffer);

            Thread.Sleep(2000);
            dt = DateTime.Now;

            buffer = new byte[] {
                (byte)(dt.Year - 2000),
                (byte)(dt.Day),
                (byte)(dt.Month),
                (byte)dt.Hour,
                (byte)dt.Minute,
                (byte)dt.Second,
                (dt.DayOfWeek != 0) ? (byte)dt.DayOfWeek : (byte)7,
            };

            _bd.WriteRam((int)RamAddress.Time, buffer);
        }

        /// <summary>
        /// Erases positions posIni to posEnd inclusive by overwriting only the first byte of each
        /// formula with 0xFF.
        /// </summary>
        protected void ApagaFormulas(int posIni, int posEnd)
        {
            byte[] clearMem = new byte[] { 0xFF };
            for (int i = posIni; i <= posEnd; i++)
                PutFormula(i, clearMem);
        }

        /// <summary>
        /// Shrinking the count first erases the dropped positions: going from 10 to 7 erases 8, 9
        /// and 10. Growing only changes the stored count. The RAM byte and the cache are updated
        /// together, so later formula and totals transfers use the new count, which is cut to one
        /// byte.
        /// </summary>
        public void PutFormulasCount(int count)
        {
            if (GetFormulasCount() != count)
            {
                if (GetFormulasCount() > count)
                    ApagaFormulas(count + 1, GetFormulasCount());

                byte[] buffer = { (byte)count };

                _bd.WriteRam((int)RamAddress.FormulasCount, buffer);
                _formulaCount = count;
            }
        }

        public void PutFormula(int pos, byte[] data)
        {
            _bd.WriteI2cEeprom(CalcFormulaAddr(pos), data);
        }

        /// <summary>
        /// Writes from address 0, where position 1 starts, so data must have the layout
        /// GetAllFormulas returns.
        /// </summary>
        public void PutAllFormulas(byte[] data)
        {
            _bd.WriteI2cEeprom(0, data);
        }

        /// <summary>
        /// The whole block goes to the internal EEPROM, then its bytes are copied to three RAM
        /// areas in sequence. The 1 + 8 + 20 = 29 bytes line up with the ParamField layout:
        /// ParamsBits; Senha to FiltroCont; PreFlush to DosPry.
        /// </summary>
        public void PutParams(byte[] data)
        {
            _bd.WriteIntEeprom((int)IntEepromAddress.Params, data);

            ByteStream strm = new ByteStream(data);

            _bd.WriteRam(0x41, strm.GetBytes(1));
            _bd.WriteRam(0x14D, strm.GetBytes(8));
            _bd.WriteRam(0x18D, strm.GetBytes(20));
        }

        public void PutTextos(byte[] data)
        {
            _bd.WriteI2cEeprom((int)ExtEepromAddress.Cadastro, data);
        }

        /// <summary>
        /// Data shorter than one entry becomes a single end marker at the start of the log. Data
        /// under 12000 bytes is followed by an end marker and also sets the wrap flag to 255, so
        /// the log reads back as not wrapped, with the entries written.
        /// </summary>
        public void PutAtividade(byte[] data)
        {
            if (data.Length < Constants.Sharp.Log.EntrySize)
                _bd.WriteI2cEeprom((int)ExtEepromAddress.Log, new byte[] { 0xff });
            else
                _bd.WriteI2cEeprom((int)ExtEepromAddress.Log, data);

            // Data of exactly Log.Size bytes gets no marker, and the last slot's first byte comes
            // from the data itself. GetAtividade then reads the log as full unless that byte is
            // 255.
            if (data.Length < Constants.Sharp.Log.Size)
            {
                _bd.WriteI2cEeprom((int)ExtEepromAddress.Log + data.Length, new byte[] { 0xff });
                _bd.WriteI2cEeprom((int)ExtEepromAddress.LogLastEntry, new byte[] { 0xff });
            }
        }
        #endregion

        /// <summary>
        /// Sets the byte total used for progress. Either End resets it to 0, and no progress is
        /// reported while it is 0.
        /// </summary>
        public void Setup(int totalDataCount)
        {
            _totalDataCount = totalDataCount;
        }
        public void End()
        {

        }

        /// <summary>
        /// Each Setup adds its event handler to the board and the matching End removes it, so
        /// repeated transfers raise progress once per byte.
        /// </summary>
        void ICpuInStream.Setup()
        {
            _formulaCount = null;
            _dataCount = 0;
            _bd.OnDataSent += OnDataSent;
        }
        void ICpuOutStream.Setup()
        {
            _formulaCount = null;
            _dataCount = 0;
            _bd.OnDataReceived += OnDataReceived;
        }
        void ICpuInStream.End()
        {
            _bd.OnDataSent -= OnDataSent;
            // Sets the count to the total so the final report is 100% even if fewer bytes were
            // counted.
            _dataCount = _totalDataCount;
            UpdateProgress();
            _totalDataCount = 0;
        }
        void ICpuOutStream.End()
        {
            _bd.OnDataReceived -= OnDataReceived;
            _dataCount = _totalDataCount;
            UpdateProgress();
            _totalDataCount = 0;
        }
        #endregion

        public bool LogEnable
        {
            get
            {
                return _bd.LogEnable;
            }
            set
            {
                _bd.LogEnable = value;
            }
        }

        #region Fields
        /// <summary>
        /// Null means the count has not yet been read from the board.
        /// </summary>
        protected int? _formulaCount = null;

        protected int _dataCount = 0;
        protected int _totalDataCount = 0;
        /// <summary>
        /// The last percentage reported; UpdateProgress passes on only changes to it.
        /// </summary>
        protected int _progress = 0;

        private IBoardCommBase _bd;

        /// <summary>
        /// The internal EEPROM holds the serial number in bytes 0–1 and the 29-byte parameter block
        /// from byte 2.
        /// </summary>
        private enum IntEepromAddress
        {
            Serie = 0,
            Params = 2,
        }
        /// <summary>
        /// RAM holds the one-byte formula count and the 7-byte clock used by UpdateClock.
        /// </summary>
        private enum RamAddress
        {
            FormulasCount = 0x101,
            MaqStatus = 0x102,
            Time = 0x103,
        }

        public Action<int> OnProgressChanged { get; set; }

        protected void OnDataReceived(int count)
        {
            _dataCount += count;
            UpdateProgress();
        }

        protected void OnDataSent(int count)
        {
            _dataCount += count;
            UpdateProgress();
        }

        protected void UpdateProgress()
        {
            if (_totalDataCount > 0)
            {
                // The percentage is count × 100 / total with integer division, so 2500 of 10000
                // bytes gives 25. Values past 100 are reported as 100.
                int progress = _dataCount * 100 / _totalDataCount;
                if (progress != _progress)
                {
                    _progress = progress;
                    OnProgressChanged?.Invoke(progress > 100 ? 100 : progress);
                }
            }
        }

        /// <summary>
        /// External EEPROM map. Formulas: 40 × 416 bytes at 0x0000–0x40FF. Log: 1500 × 8 bytes at
        /// 0x4140–0x701F, last slot at 0x7018. Cadastro: 480 bytes from 0x7020 (Etapa 320, Produto
        /// 128, TelaInicial 32). Totals: from 0x7200, 32 + 80 + 80 + 4 bytes up to 0x72C3. Total is
        /// an alias of TotalDosadores.
        /// </summary>
        private enum ExtEepromAddress
        {
            Formula = 0x0000,
            LastFormula = 0x40FF,

            LogFiller = 0x4100,
            LastLogFiller = 0x413F,
            Log = 0x4140,
            LogLastEntry = 0x7018,
            LastLog = 0x701F,

            Cadastro = 0x7020,
            Etapa = Cadastro,
            LastEtapa = Produto - 1,
            Produto = 0x7160,
            LastProduto = TelaInicial - 1,
            TelaInicial = 0x71E0,
            LastTelaInicial = Total - 1,
            LastCadastro = Total - 1,
            Total = TotalDosadores,
            _Filler = Total - 1,
            TotalDosadores = 0x7200,
            LastTotalDosadores = 0x721F,
            TotalFormulaExecs = 0x7220,
            LastTotalFormulaExecs = 0x726F,
            TotalFormulaCancels = 0x7270,
            LastTotalFormulaCancels = 0x72BF,
            TotalGeralFormula = 0x72C0,
            LastTotalGeralFormula = 0x72C3,
            LastTotal = 0x72C4
        }
        #endregion

        #region IDisposable Support

        /// <summary>
        /// Disposes the board object passed to the constructor along with this stream.
        /// </summary>
        public void Dispose() { _bd.Dispose(); }
        #endregion
    }

}
