using System;

namespace Sharp.Domain.Models.V0_0_0
{
   [Serializable]
   public class Params : IParams
   {
      public Params()
      {
      }
      public ushort Capacidade { get; set; }
      public bool Modo { get; set; }
      public bool SenhaEnable { get; set; }
      public string Senha { get; set; }
      public byte FiltroSel { get; set; }
      /// <summary>
      /// Contador de execução de formulas para filtro de areia ativar
      /// </summary>
      public byte FiltroCont { get; set; }
      public bool VolumePorKg { get; set; }
      public byte Prioridade { get; set; }
      /// <summary>
      /// Flow calibration, one value per entry; import copies this array by reference.
      /// </summary>
      public ushort[] Vazao { get; set; }
      /// <summary>
      /// Habilita dosar os 8 ao mesmo tempo
      /// </summary>
      public bool Dos8Junto { get; set; }
      public byte FlushTAntes { get; set; }
      public byte FlushTDepois { get; set; }
      public bool FlushJunto { get; set; }
   }
}
