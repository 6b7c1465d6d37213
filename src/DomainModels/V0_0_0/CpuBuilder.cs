/*
 * Reads a whole CPU state from an output stream and assembles it into a Cpu object. Create drives
 * the sequence: it opens the stream, checks the reported CpuInfo, adjusts the clock if allowed,
 * then pulls params, formulas, texts and totals in that order and closes the stream. Every block
 * goes through DoComm, which, when _compare is on, reads each block twice and accepts it only when
 * both copies match. Formulas, texts and totals are decoded by walking a ByteStream with fixed
 * field lengths, so the read order must match the layout CpuUnBuilder writes.
 */
using Sharp.Domain.Common;
using Sharp.Domain.Models;
using Sharp.Domain.Models.V0_0_0;
using Sharp.Infra.Comm;
using Sharp.Infra.Comm.NewComm;
using Sharp.Infra.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using static Sharp.Domain.Models.Relatorio;

namespace Sharp.Domain.DomainModels.V0_0_0
{
    public class CpuBuilder
    {
      
        protected ICpuOutStream _outStream;
        /// <summary>
        /// Turns the raw params block into an IParams; knowledge of that layout lives in the
        /// supplied function, not in this class.
        /// </summary>
        protected Func<byte[], IParams> _paramBuilder;
        protected bool _compare;
        public CpuBuilder(ICpuOutStream outStream, Func<byte[], IParams> parBuilder, bool compare=true)
        {
            _outStream = outStream;
            _paramBuilder = parBuilder;
            _compare = compare;
        }

        /// <summary>
        /// Setup comes before any other stream call and End after the last read; an unsupported
        /// CpuInfo throws before any data block is read.
        /// </summary>
        public virtual ICpu Create()
        {
            //First of all
            _outStream.Setup();

            CpuInfo cpuInfo = _outStream.GetCpuInfo();

            if (!cpuInfo.IsSupported())
                throw new VersionNotSupportedException(cpuInfo);

            if (cpuInfo.CanAdjustClock())
                _outStream.UpdateClock();

            //Params
            IParams prms = GetParams(); 

            //The basis
            var cpu = new Sharp.Domain.Models.V0_0_0.Cpu(cpuInfo, prms);

            //Next
            cpu.Formulas = GetFormulas();

            cpu.Cadastro = GetCadastro();

            cpu.Relatorio = GetRelatorio();

            _outStream.End();
            return cpu;
        }

        /// <summary>
        /// Consumes the whole formula block one record at a time until the stream index reaches the
        /// buffer end; each GetFormula call advances the shared ByteStream by one record.
        /// </summary>
        protected List<Formula> GetFormulas()
        {
            var result = new List<Formula>();
            var fc = new ByteStream(DoComm(_outStream.GetAllFormulas));
            while (fc.Index != fc.Model.Length)
            {
                var f = GetFormula(null, fc);
                result.Add(f);
            }
            return result;
        }
        /// <summary>
        /// Decodes one formula, either from a fresh read of slot pos or, when pos is null, from the
        /// caller's stream at its current index. Trailing steps are then removed from the end
        /// backwards while their id is zero or undefined, stopping at the first kept step, so blank
        /// steps inside the list stay: ids 3, 0, 5, 0, 0 give 3, 0, 5. If every step is removed,
        /// one default Passo is added, so Passos is never empty.
        /// </summary>
        protected Formula GetFormula(int? pos = null, ByteStream ba=null)
        {
            if (pos != null)
                ba = new ByteStream(DoComm(_outStream.GetFormula, pos.Value));
            var f = new Formula(ba.GetString(Common.Constants.Sharp.Formula.NomeLenght));
            f.Passos.Clear();
            for (int i = 0; i < Common.Constants.Sharp.Formula.PassoCount; i++)
            {
                var passo = new Passo(ba.GetBytes(Common.Constants.Sharp.Formula.PassoSize));
                if (!Enum.IsDefined(typeof(PassoId),passo.Id))
                    passo.Id = PassoId.Indefinido;
                f.Passos.Add(passo);
            }
            //Remove invalidos
            for (int i = Common.Constants.Sharp.Formula.PassoCount - 1; i >= 0; i--)
            {
                var passo = f.Passos[i];
                bool isDefined = Enum.IsDefined(typeof(PassoId), passo.Id);
                if ((passo.Id != 0) && (isDefined)) break;
                f.Passos.RemoveAt(i);
            }
            if (f.Passos.Count == 0)
                f.Passos.Add(new Passo());
            return f;
        }
       


        protected virtual Cadastro GetCadastro()
        {
            byte[] arr = DoComm(_outStream.GetTextos);
            var ba = new ByteStream(arr);
            // Fills each StringObj of the enumerated collection, in order, with the next strLen
            // bytes of the shared stream, so the call order below fixes the layout.
            void GetStrings(IEnumerator str, int strLen)
            {
                while (str.MoveNext())
                    (str.Current as StringObj).s = ba.GetString(strLen);
            }

            Cadastro result = new Cadastro();

            //Etapas
            GetStrings(result.Etapas.GetEnumerator(), Common.Constants.Sharp.Cadastro.EtapaLenght);

            //Produtos
            GetStrings(result.Produtos.GetEnumerator(), Common.Constants.Sharp.Cadastro.ProductLenght);

            //Nem todas tem
            if (ba.Left > 0)
                GetStrings(result.InitialScreen.GetEnumerator(), Common.Constants.Sharp.Cadastro.InitialScreenLineLenght);
            else
            {
                for (int i = 0; i < Common.Constants.Sharp.Cadastro.InitialScreenLines; i++)
                    result.InitialScreen[i] = new StringObj(new String(' ', Common.Constants.Sharp.Cadastro.InitialScreenLineLenght));
            }
            return result;
        }
        protected virtual Relatorio GetRelatorio()
        {
            var ba = new ByteStream(DoComm(_outStream.GetTotais));

            // Totais
            var totals = new Total();
            //Dosadores
            for (int i = 0; i < totals.Dosadores.Length; i++)
            {
                // Each counter is two 16-bit words, low part then a high part counted in units of
                // 10000: words 1234 and 5 give 1234 + 5 * 10000 = 51234.
                totals.Dosadores[i] = ba.GetUInt16() + ba.GetUInt16() * 10000;
            }
            //Formulas
            totals.Formulas.Clear();
            // The entry count is asked of the stream again on each pass; all execution counts come
            // first, then all cancellations in the same order, then the two overall totals.
            for (int i = 0; i < _outStream.GetFormulasCount(); i++)
            {
                var r = new Total.TotalFormula();
                r.Execucoes = ba.GetUInt16();
                totals.Formulas.Add(r);
            }
            foreach (var f in totals.Formulas)
            {
                f.Cancelamentos = ba.GetUInt16();
            }
            totals.TotalFormulas.Execucoes = ba.GetUInt16();
            totals.TotalFormulas.Cancelamentos = ba.GetUInt16();
            
            //Atividade
            var atividades = new Atividade(DoComm(_outStream.GetAtividade));
            return new Relatorio(totals, atividades);
        }

        protected virtual IParams GetParams()
        {
            byte[] arr = DoComm(_outStream.GetParams);

            return _paramBuilder(arr);
        }

        /// <summary>
        /// Makes up to three attempts of two reads each and returns the first matching pair; three
        /// mismatches throw CommException. With _compare off, the first read is returned as it is.
        /// </summary>
        protected byte[] DoComm(Func<byte[]> getterData)
        {
            for (int i = 0; i < 3; i++)
            {
                var a = getterData();
                if (!_compare) return a;

                var b = getterData();

                if (a.SequenceEqual(b)) return a;
            }
            throw new CommException("Erro de comunicação ao ler dados");
        }
        /// <summary>
        /// Same retry rule as above, passing arg, the formula slot, to every read.
        /// </summary>
        protected byte[] DoComm(Func<int, byte[]> getterData, int arg)
        {
            for (int i = 0; i < 3; i++)
            {
                var a = getterData(arg);
                if (!_compare) return a;

                var b = getterData(arg);

                if (a.SequenceEqual(b)) return a;
            }
            throw new CommException("Erro de comunicação ao ler dados");
        }
    }
}
