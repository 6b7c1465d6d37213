namespace Sharp.Domain.Models.V0_5_9
{
   public class Params : V0_0_0.Params
   {
      public bool SelFormulaNaExec { get; set; }
   }

   class ParamsUtils
   {
      public ParamsUtils() { }

      public enum ParamFieldBit
      {
         /// <summary>
         /// habilita mostrar formula nao execituvel no menu de selecao de formulas
         /// </summary>
         SelFormulaNaExecEn = 0,
         /// <summary>
         /// Bit 5 of the first parameter byte holds SelFormulaNaExec.
         /// </summary>
         SelFormulaNaExecMask = (1 << 5),
      }
   }
}
