/*
 * Implements the CPU data model over a V0_0_0 Cpu, keeping the formula list and the report's
 * per-formula totals paired by index. Formula edits clear the whole report when a touched position
 * shows executions or cancellations, and raise a change notification named after the method.
 * Unbuild writes the model out through CpuUnBuilder, and the static Build reads one back through
 * CpuBuilder, each with the V0_0_0 parameter encoders.
 */
using System.Collections.Generic;
using Sharp.Domain.Models;
using static Sharp.Domain.Common.Helpers;
using Sharp.Domain.Common;

namespace Sharp.Domain.DomainModels.V0_0_0
{
   class CpuDM : DomainModels.CpuDM
   {
      protected Models.V0_0_0.Cpu _cpu;
      /// <summary>
      /// Cpu gets null params, so it creates default V0_0_0 Params, and Reset is then applied
      /// through the wrapper.
      /// </summary>
      public CpuDM(CpuInfo ci) : base(ci)
      {
         _cpu = new Models.V0_0_0.Cpu(ci, null);
         _params = new ParamsDM(this._cpu.Params);
         _params.Reset();
      }
      /// <summary>
      /// Wraps an already loaded Cpu without Reset, so values read from a stream are kept; used by
      /// Build.
      /// </summary>
      protected CpuDM(Models.V0_0_0.Cpu cpu)
      {
         _cpu = cpu;
         _params = new ParamsDM(this._cpu.Params);
      }
      public override CpuInfo Info => _cpu.Info;
      public override Relatorio Relatorio { get => _cpu.Relatorio; set => _cpu.Relatorio = value; }
      public override Cadastro Cadastro { get => _cpu.Cadastro; set => _cpu.Cadastro = value; }
      public override List<Formula> Formulas { get => _cpu.Formulas; set => _cpu.Formulas = value; }
      public override void NewFormula()
      {
         // Numbered from the current count, e.g. with 2 formulas the new one is named NOVA FORMULA
         // 3.
         Formula f = new Formula($"NOVA FORMULA {_cpu.Formulas.Count + 1}");
         AddFormula(f);
      }

      public override void AddFormula(Formula f)
      {
         _cpu.Formulas.Add(f);
         // Each formula needs a TotalFormula at the same index, because WasFormulaExecuted reads
         // totals by formula position.
         this._cpu.Relatorio.Totais.Formulas.Add(new Relatorio.Total.TotalFormula());
         OnPropertyChanged(nameof(AddFormula));
      }

      public override void RemoveFormula(int index)
      {
         if(_cpu.Formulas.Count > 0)
         {
            var lastindex = this._cpu.Relatorio.Totais.Formulas.Count - 1;
            // Checked before removal; the range covers the removed formula and every one after it,
            // since those all shift down. E.g. removing index 1 of 4 checks totals 1 to 3.
            bool fexec = AnyFormulaWasExecuted(index, lastindex);
            _cpu.Formulas.RemoveAt(index);
            _cpu.Relatorio.Totais.Formulas.RemoveAt(index);
            if(fexec) ClearRelatorio();
            OnPropertyChanged(nameof(RemoveFormula));
         }
      }
      protected void _RemoveFormulas()
      {
         _cpu.Formulas.Clear();
         _cpu.Relatorio.Totais.Formulas.Clear();
         ClearRelatorio();
      }
      public override void RemoveFormulas()
      {
         _RemoveFormulas();
         OnPropertyChanged(nameof(RemoveFormulas));
      }

      public override void MoveFormula(int oldIndex, int newIndex)
      {
         var fs = _cpu.Formulas;
         Formula item = fs[oldIndex];
         fs.RemoveAt(oldIndex);
         fs.Insert(newIndex, item);
         OnPropertyChanged(nameof(MoveFormula));
         // Checks totals from the lower to the higher of the two indices; any execution there
         // clears the whole report.
         if(AnyFormulaWasExecuted(oldIndex, newIndex)) ClearRelatorio();
      }

      public override bool WasFormulaExecuted(int index)
      {
         var f = _cpu.Relatorio.Totais.Formulas[index];
         return f.Execucoes > 0 || f.Cancelamentos > 0;
      }
      public override bool AnyFormulaWasExecuted(int iniIndex, int endIndex)
      {
         // Orders the bounds so either argument order works, e.g. (5, 2) scans 2 to 5.
         int inc = iniIndex > endIndex ? endIndex : iniIndex;
         int ll = iniIndex > endIndex ? iniIndex : endIndex;
         for(int i = inc; i <= ll; i++)
         {
            if(WasFormulaExecuted(i)) return true;
         }
         return false;
      }

      public override void Clear()
      {
         _params.Reset();
         RemoveFormulas();
         OnPropertyChanged(nameof(Clear));
      }

      public override void ClearRelatorio()
      {
         CpuUtils.ClearRelatorio(this._cpu);
         OnPropertyChanged(nameof(ClearRelatorio));
      }
      public override void Unbuild(string path)
      {
         var file = new File();
         var ub = new CpuUnBuilder(_cpu, new FileCpuStream(file), ParamsUtils.Unbuild);
         ub.UnBuild();
         Obj.SaveFile(file,path);
      }
      public override void Unbuild(ICpuInStream inStream , ICpuOutStream outStream=null)
      {
         var ub = new CpuUnBuilder(_cpu, inStream, ParamsUtils.Unbuild , outStream, outStream!=null);
         ub.UnBuild();
      }

      public static CpuDM Build( ICpuOutStream st) =>
         new CpuDM(new CpuBuilder(st,ParamsUtils.Build).Create() as Models.V0_0_0.Cpu);
   }
}
