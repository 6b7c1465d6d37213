/*
 * Wraps V0_5_9 parameters, adding the SelFormulaNaExec flag to the V0_0_0 wrapper. The flag lives
 * in bit 5 of the first parameter byte. Build decodes the base fields and then reads that bit;
 * Unbuild encodes the base fields and then sets or clears it.
 */
using System.ComponentModel.DataAnnotations;
using Sharp.Infra.Common;
using Sharp.Domain.Models.V0_5_9;
using System.ComponentModel;
using Sharp.Domain.Models;

namespace Sharp.Domain.DomainModels.V0_5_9
{
   class ParamsDM : V0_0_0.ParamsDM
   {
      internal ParamsDM()
      {
         _model = new Params();
      }
      internal ParamsDM(IParams model) : base(model)
      {

      }
      [Display(Name = "Máquina pode cancelar formula?"), Options(typeof(bool), 0, 1, typeof(V0_0_0.ParamsDM.YesNo))]
      [Category("Sistema")]
      public bool SelFormulaNaExec
      {
         get
         {
            var mod = Model as Params;
            return mod.SelFormulaNaExec;
         }
         set
         {
            SetProperty((Params)_model, value);
         }
      }
      /// <summary>
      /// Picks the overload by runtime type: a V0_5_9 source also copies the flag, while any other
      /// goes through the V0_0_0 overload.
      /// </summary>
      public override void Copy(IParamsDM toCopy)
      {
         if(toCopy is ParamsDM) Copy(toCopy as ParamsDM);
         else Copy(toCopy as V0_0_0.ParamsDM);
      }
      public void Copy(V0_0_0.ParamsDM toCopy)
      {
         // Reset first, so the flag, which a V0_0_0 source lacks, falls back to its default of
         // true.
         Reset();
         base.Copy(toCopy);
      }
      public virtual void Copy(ParamsDM toCopy)
      {
         base.Copy(toCopy);
         SelFormulaNaExec = toCopy.SelFormulaNaExec;
      }
      public override void Reset()
      {
         base.Reset();
         SelFormulaNaExec = true;
      }
      internal static Params Build(byte[] data)
      {
         var baseParams = new V0_0_0.ParamsDM(V0_0_0.ParamsUtils.Build(data));
         var model = new Params();
         var dm = new ParamsDM(model);
         // The static type V0_0_0.ParamsDM selects the overload that resets, so the flag is true
         // before the bit is read.
         dm.Copy(baseParams);
         int ni = 0;
         byte bp = (byte)ParamsUtils.ParamFieldBit.SelFormulaNaExecMask;
         // The mask is 1 << 5, e.g. data[0] = 0x25 gives 0x20, so the flag is true.
         model.SelFormulaNaExec = ((data[ni] & bp) > 0);
         return model;
      }
      internal static byte[] Unbuild(IParams pars)
      {
         var model = pars as Params;
         byte[] baseData = V0_0_0.ParamsUtils.Unbuild(model);
         int ni = 0;
         byte bp = (byte)ParamsUtils.ParamFieldBit.SelFormulaNaExecMask;
         // E.g. 0x05 becomes 0x25 when the flag is set; clearing ANDs with the inverted mask and
         // keeps the other bits.
         if(model.SelFormulaNaExec) baseData[ni] |= bp;
         else baseData[ni] &= (byte)~bp;
         return baseData;
      }
   }
}
