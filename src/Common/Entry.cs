/*
 * Edits log entries in place and resets a CPU's Relatorio. Entry is a static cursor: Model is the
 * log byte array and Index picks one 8-byte entry, whose bytes 0–6 are month, day, hour, minute,
 * status and two arguments. Because the cursor is static and shared by every caller, each user
 * sets Model and Index before reading or writing fields. CpuUtils.ClearRelatorio zeroes all
 * totals, then replaces the log with a single entry recording the clear, stamped with the current
 * time.
 */
using System;

using Sharp.Domain.Models;

namespace Sharp.Domain.Common
{
    static class Entry
    {
        /// <summary>
        /// Byte offsets within one entry; byte 7 has no field here.
        /// </summary>
        private const int _mesIdx = 0;
        private const int _diaIdx = 1;
        private const int _horaIdx = 2;
        private const int _minIdx = 3;
        private const int _sttIdx = 4;
        private const int _arg1Idx = 5;
        private const int _arg2Idx = 6;

        private static int _index;
        public static byte[] Model;

        public static int Index { get => _index; set => _index = value; }

        /// <summary>
        /// The offset is 8 × Index + field, so Hora of entry 3 is Model[26]. An index past the
        /// array's end throws IndexOutOfRangeException.
        /// </summary>
        private static int GetData(int fidx)
        {
            return Model[Constants.Sharp.Log.EntrySize * _index + fidx];
        }
        /// <summary>
        /// Values are cut to one byte, so 300 is stored as 44.
        /// </summary>
        private static void SetData(int fidx, int value)
        {
            Model[Constants.Sharp.Log.EntrySize * _index + fidx] = (byte)value;
        }

        public static int Mes
        {
            get => GetData(_mesIdx);
            set => SetData(_mesIdx, value);
        }

        public static int Dia
        {
            get => GetData(_diaIdx);
            set => SetData(_diaIdx, value);
        }

        public static int Hora
        {
            get => GetData(_horaIdx);
            set => SetData(_horaIdx, value);
        }

        public static int Minuto
        {
            get => GetData(_minIdx);
            set => SetData(_minIdx, value);
        }

        /// <summary>
        /// The status is kept as one raw LogStatus byte, type and detail nibbles together.
        /// </summary>
        public static LogStatus Status
        {
            get => (LogStatus)GetData(_sttIdx);
            set => SetData(_sttIdx, (int)value);
        }

        public static int Arg1
        {
            get => GetData(_arg1Idx);
            set => SetData(_arg1Idx, value);
        }

        public static int Arg2
        {
            get => GetData(_arg2Idx);
            set => SetData(_arg2Idx, value);
        }
    }

    static class CpuUtils
    {
        private static void InsertClearEvent(ICpu cpu)
        {
            // Writes one clear-log entry with the current time at index 0; the board's end
            // marker after it is written by CpuUsbStream.PutAtividade.
            Entry.Model = cpu.Relatorio.Atividades.Model;
            Entry.Index = 0;
            DateTime dt = DateTime.Now;
            Entry.Mes = dt.Month;
            Entry.Dia = dt.Day;
            Entry.Hora = dt.Hour;
            Entry.Minuto = dt.Minute;
            Entry.Status = LogStatus.ClearLog;
        }

        private static void ClearAtividade(ICpu cpu)
        {
            // The new log is exactly one zero-filled entry long, so the write at index 0 fills it
            // and Arg1 and Arg2 stay 0.
            cpu.Relatorio.Atividades = new Relatorio.Atividade(new byte[Constants.Sharp.Log.EntrySize]);
            InsertClearEvent(cpu);
        }

        /// <summary>
        /// Zeroes each doser total and the execution and cancel counts of every formula present,
        /// then the overall totals.
        /// </summary>
        private static void ClearTotais(ICpu cpu)
        {
            for (int i = 0; i < cpu.Relatorio.Totais.Dosadores.Length; i++)
            {
                cpu.Relatorio.Totais.Dosadores[i] = 0;
            }

            for (int i = 0; i < cpu.Relatorio.Totais.Formulas.Count; i++)
            {
                cpu.Relatorio.Totais.Formulas[i].Execucoes = 0;
                cpu.Relatorio.Totais.Formulas[i].Cancelamentos = 0;
            }

            cpu.Relatorio.Totais.TotalFormulas.Execucoes = 0;
            cpu.Relatorio.Totais.TotalFormulas.Cancelamentos = 0;
        }
        public static void ClearRelatorio(ICpu cpu)
        {
            ClearTotais(cpu);
            ClearAtividade(cpu);
        }
    }
}
