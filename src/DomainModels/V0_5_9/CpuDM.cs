/*
 * Extends the V0_0_0 CPU data model for 0.5.9 and later. It swaps in the V0_5_9 parameter model
 * and wrapper so the SelFormulaNaExec flag is kept, and encodes parameters with ParamsDM.Build and
 * Unbuild.
 */
using Models = Sharp.Domain.Models;
using static Sharp.Domain.Common.Helpers;
using Sharp.Domain.Common;

namespace Sharp.Domain.DomainModels.V0_5_9
{
   class CpuDM : V0_0_0.CpuDM
   {
      public CpuDM(Models.CpuInfo ci) :
          this(new Models.V0_0_0.Cpu(ci, new Models.V0_5_9.Params()))
      {
         _params.Reset();
      }
      protected CpuDM(Models.V0_0_0.Cpu cpu) :
             base(cpu) => this._params = new ParamsDM(this._cpu.Params);

      public override void Unbuild(string path)
      {
         var file = new File();
         var ub = new V0_0_0.CpuUnBuilder(_cpu, new FileCpuStream(file), ParamsDM.Unbuild);
         ub.UnBuild();
         Obj.SaveFile(file,path);
      }
      public override void Unbuild(ICpuInStream inStream , ICpuOutStream outStream=null)
      {
         var ub = new V0_0_0.CpuUnBuilder(_cpu, inStream, ParamsDM.Unbuild , outStream, outStream!=null);
         ub.UnBuild();
      }
      public static CpuDM Build( ICpuOutStream st) =>
         new CpuDM(new V0_0_0.CpuBuilder(st, ParamsDM.Build).Create() as Models.V0_0_0.Cpu);
   }
}
