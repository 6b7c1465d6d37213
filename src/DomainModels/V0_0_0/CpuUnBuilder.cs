/*
 * Writes a Cpu object back through an input stream as raw blocks, the reverse of CpuBuilder.
 * UnBuild opens the stream, sends CpuInfo and the formula count, then encodes and sends formulas,
 * texts, activity, totals and params, and closes the stream. Each block goes through DoComm; when
 * _compare is on, the block is read back through the output stream and written again until the
 * copy matches. The encoders fill ByteStreams with the same field lengths and order that
 * CpuBuilder reads.
 */
using Sharp.Domain.Common;
using Sharp.Domain.Models;
using Sharp.Infra.Comm;
using Sharp.Infra.Comm.NewComm;
using Sharp.Infra.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Sharp.Domain.DomainModels.V0_0_0
{
    public class CpuUnBuilder
    {
        protected ICpu _cpu;
        protected ICpuInStream _inStream;
        protected ICpuOutStream _outStream;
        protected Func<IParams, byte[]> _paramUnbuilder;
        protected bool _compare;

        public CpuUnBuilder(ICpu cpu, ICpuInStream inStream, Func<IParams, byte[]> paramUnbuilder,
                            ICpuOutStream outStream = null, bool compare = false)
        {
            _cpu = cpu;
            _inStream = inStream;
            _paramUnbuilder = paramUnbuilder;
            _outStream = outStream;
            _compare = compare;
            // Read-back needs the output stream, so compare without one fails here rather than
            // later inside DoComm.
            if (_compare && outStream == null) throw new ArgumentNullException("outStream param can't be null if compare is true");
        }
      

        public virtual void UnBuild()
        {
            _inStream.Setup();

            _inStream.PutCpuInfo(_cpu.Info);

            // The count is written up to three times and checked against the count read back; if
            // it still differs after the third try, the loop just ends and writing goes on.
            for (int i = 0; i < 3; i++)
            {                
                _inStream.PutFormulasCount(_cpu.Formulas.Count);
                if (!_compare)
                    break;

                var count = _outStream.GetFormulasCount();
                if (_cpu.Formulas.Count == count)
                    break;
            }

            byte[] data = GetFormulas();
            Action<byte[]> putter = _inStream.PutAllFormulas;
            // getter stays null when there is no output stream; DoComm calls it only when _compare
            // is on, which the constructor ties to a non-null stream.
            Func<byte[]> getter = null;
            if (_outStream != null) getter = _outStream.GetAllFormulas;
            DoComm(data, putter, getter);

            data = GetTextos();
            if (_outStream != null) getter = _outStream.GetTextos;
            DoComm(data, _inStream.PutTextos, getter);

            data = GetAtividades();
            if (_outStream != null) getter = _outStream.GetAtividade;
            else getter = null;
            DoComm(data, _inStream.PutAtividade, getter);

            data = GetTotais();
            if (_outStream != null) getter = _outStream.GetTotais;
            else getter = null;
            DoComm(data, _inStream.PutTotais, getter);

            data = GetParams();
            if (_outStream != null) getter = _outStream.GetParams;
            else getter = null;
            DoComm(data, _inStream.PutParams, getter);

            _inStream.End();
        }

        protected virtual byte[] GetFormulas()
        {
            // One fixed-size record per formula in a single buffer; the slot numbers passed to
            // GetFormula are 1-based.
            var result = new ByteStream(Common.Constants.Sharp.Formula.Size * _cpu.Formulas.Count);
            for (int i = 0; i < _cpu.Formulas.Count; i++)
            {
                GetFormula(i + 1, result);
            }
            return result.Model;
        }
        protected virtual byte[] GetFormula(int pos, ByteStream data = null)
        {
            Formula f = _cpu.Formulas[pos-1];
            if (data ==null) data = new ByteStream(Common.Constants.Sharp.Formula.Size);
            // The name is padded with '\0' to its fixed length and each step's bytes follow. Skip
            // then moves past the unused step space, so the next formula starts at the next record
            // boundary: with 3 steps the skip is Size - (3 * PassoSize + NomeLenght).
            data.Put(f.Nome, Common.Constants.Sharp.Formula.NomeLenght, '\0');
            foreach (Passo p in f.Passos)
            {
                data.Put(p.Model);
            }
            data.Skip(Common.Constants.Sharp.Formula.Size -
                      (f.Passos.Count * Common.Constants.Sharp.Formula.PassoSize + Common.Constants.Sharp.Formula.NomeLenght));
            return data.Model;
        }
        protected int GetFormulaCount()
        {
            return _cpu.Formulas.Count;
        }
        

        protected virtual byte[] GetTextos()
        {
            var ba = new ByteStream(Common.Constants.Sharp.Cadastro.Size);

            // Writes each string at its fixed width in the order GetCadastro reads them; here the
            // initial screen is always written.
            void GetStrings(IEnumerator str, int strLen)
            {
                while (str.MoveNext())
                    ba.Put((str.Current as StringObj).s, strLen);
            }

            Cadastro c = _cpu.Cadastro;

            GetStrings(c.Etapas.GetEnumerator(), Common.Constants.Sharp.Cadastro.EtapaLenght);
            GetStrings(c.Produtos.GetEnumerator(), Common.Constants.Sharp.Cadastro.ProductLenght);
            GetStrings(c.InitialScreen.GetEnumerator(), Common.Constants.Sharp.Cadastro.InitialScreenLineLenght);

            return ba.Model;
        }

        protected virtual byte[] GetTotais()
        {
            var result = new ByteStream(Common.Constants.Sharp.Total.CalcSize(_cpu.Formulas.Count));
            foreach (var d in _cpu.Relatorio.Totais.Dosadores)
            {
                // Splits each counter into remainder and quotient by 10000, the inverse of the
                // read: 51234 becomes 1234, then 5.
                result.Put((UInt16)(d % 10000));
                result.Put((UInt16)(d / 10000));
            }

            // All execution counts first, then all cancellations, matching the read order.
            foreach (var te in _cpu.Relatorio.Totais.Formulas)
            {
                result.Put((UInt16)(te.Execucoes));
            }
            foreach (var tc in _cpu.Relatorio.Totais.Formulas)
            {
                result.Put((UInt16)(tc.Cancelamentos));
            }

            result.Put((UInt16)(_cpu.Relatorio.Totais.TotalFormulas.Execucoes));
            result.Put((UInt16)(_cpu.Relatorio.Totais.TotalFormulas.Cancelamentos));

            return result.Model;
        }
        protected virtual byte[] GetAtividades()
        {
            return _cpu.Relatorio.Atividades.Model;
        }
        protected virtual byte[] GetParams()
        {
            return _paramUnbuilder(_cpu.Params);
        }




        /// <summary>
        /// Writes data; when _compare is on, reads it back and returns true on an exact match, and
        /// three failed writes throw CommException. With _compare off, it returns true after one
        /// write.
        /// </summary>
        protected bool DoComm(byte[] data, Action<byte[]> putterData, Func<byte[]> getterData)
        {
            for (int i = 0; i < 3; i++)
            {
                putterData(data);
                if (!_compare)
                    return true;

                var b = getterData();

                if (data.SequenceEqual(b))
                    return true;
            }
            throw new CommException("Erro de comunicação ao ler dados");
        }
    }
}
