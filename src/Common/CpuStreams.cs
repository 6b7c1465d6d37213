/*
 * Defines the two sides of a CPU data transfer, plus the log status codes. ICpuOutStream reads
 * each data block from a source and ICpuInStream writes it to a target, with each transfer
 * bracketed by Setup and End. CpuUsbStream and FileCpuStream each implement both sides.
 */
using System.IO;
using Sharp.Domain.Models;
using Sharp.Domain.Common.Constants.Sharp;

using Stream = System.IO.Stream;
using Sharp.Infra.Common;


namespace Sharp.Domain.Common
{
    /// <summary>
    /// A status byte holds the entry type in its high nibble and the detail in its low nibble. For
    /// example, RecCancelMan is 0x03: 0x03 &amp; TypeMask = 0 (Rec) and 0x03 &amp; DataMask = 3.
    /// </summary>
    enum LogStatus
    {
        Rec = 0x00,
        MdDos = 0x10,
        ClearLog = 0x20,
        TypeMask = 0xF0,
        RecInicio = 0x00,
        RecFim = Rec | 1,
        RecBlecaute = Rec | 2,
        RecCancelMan = Rec | 3,
        RecCancelMaq = Rec | 4,
        DataMask = 0x0F,
    }

    public interface ICpuInStream
    {
        void Setup();
        void End();

        void PutCpuInfo(CpuInfo info);

        void PutFormulasCount(int count);
        void PutFormula(int pos, byte[] data);
        void PutAllFormulas(byte[] data);
        void PutParams(byte[] data);
        void PutTextos(byte[] data);
        void PutAtividade(byte[] data);
        void PutTotais(byte[] data);
    }
    public interface ICpuOutStream
    {
        void Setup();
        void End();

        CpuInfo GetCpuInfo();
        int GetFormulasCount();
        byte[] GetFormula(int pos);
        byte[] GetAllFormulas();
        byte[] GetParams();
        byte[] GetTextos();
        byte[] GetTotais();
        byte[] GetAtividade();

        void UpdateClock();
    }
}
