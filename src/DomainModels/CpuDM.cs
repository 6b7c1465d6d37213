/*
 * Defines the abstract interface of a CPU data model and chooses which concrete version backs it.
 * Callers get an instance only through the static Build overloads. These compare the packed
 * version number with 0.5.9 and hand off to the V0_5_9 or the V0_0_0 implementation; every other
 * member is implemented there.
 */
using System.Collections.Generic;
using Sharp.Domain.Models;
using Sharp.Infra.Common;
using Sharp.Domain.Common;
using static Sharp.Domain.Common.Helpers;

namespace Sharp.Domain.DomainModels
{
   public abstract class CpuDM : BindableBase
   {
      protected IParamsDM _params;
      public abstract CpuInfo Info { get; }
      public abstract Relatorio Relatorio { get; set; }
      public abstract Cadastro Cadastro { get; set; }
      public abstract List<Formula> Formulas { get; set; }
      public abstract void Clear();
      public abstract void ClearRelatorio();
      public abstract void NewFormula();
      public abstract void AddFormula(Formula f);
      public abstract void RemoveFormula(int index);             
      public abstract void RemoveFormulas();             
      public abstract void MoveFormula(int oldIndex, int newIndex);
      public abstract bool WasFormulaExecuted(int index);
      public abstract bool AnyFormulaWasExecuted(int iniIndex, int endIndex);
      public abstract void Unbuild(string path);
      public abstract void Unbuild(ICpuInStream inStream, ICpuOutStream outStream=null);
      protected CpuDM(CpuInfo ci) {}
      protected CpuDM() {}

      public virtual IParamsDM Params => _params;
      public static CpuDM Build(CpuInfo ci)
      {
         // Version packs the triple as Major*10000+Minor*100+Patch, so 0.5.9 is 509. A 0.5.8 CPU
         // gives 508 and falls through to V0_0_0.
         if(ci.Version >= CpuInfo.V0_5_9) return new V0_5_9.CpuDM(ci);
         return new V0_0_0.CpuDM(ci);
      }
      public static CpuDM Build(string path) => Build(Obj.LoadFile(path));
      public static CpuDM Build(ICpuOutStream st)
      {
         // Same cut-off, read from the stream's own info before the model is built from its data.
         if(st.GetCpuInfo().Version >= CpuInfo.V0_5_9) return V0_5_9.CpuDM.Build(st);
         return V0_0_0.CpuDM.Build(st);

      }
   }
}
