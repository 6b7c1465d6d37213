/*
 * Holds a CPU's editable text tables: twenty step names, eight product names and two
 * initial-screen lines, all StringObj entries given defaults on construction.
 */
using Sharp.Infra.Common;
using System;
using System.Collections.Generic;

namespace Sharp.Domain.Models
{
   [Serializable]
   public class Cadastro
   {
      public const byte EtapasCount = 20;
      public const byte ProdutosCount = 8;
      public const byte InitialScreenLinesCount = 2;

      public List<StringObj> Etapas;
      public List<StringObj> Produtos;
      public List<StringObj> InitialScreen;

      public Cadastro()
      {
         // Sixteen named steps plus ETAPA 17 to ETAPA 20 give exactly EtapasCount entries.
         Etapas = new List<StringObj>()
         {
            new StringObj("UMECTACAO"),
            new StringObj("PRE-LAVAGEM"),
            new StringObj("LAVAGEM"),
            new StringObj("LAV/ALVEJAMENTO"),
            new StringObj("ENXAGUE"),
            new StringObj("ALVEJAMENTO"),
            new StringObj("NEUTRALIZACAO"),
            new StringObj("AMACIAMENTO"),
            new StringObj("ENGOMAGEM"),
            new StringObj("DESENGOMAGEM"),
            new StringObj("OXIDACAO"),
            new StringObj("REDUCAO"),
            new StringObj("TIRA FERRUGEM"),
            new StringObj("TINGIMENTO"),
            new StringObj("ACABAMENTO"),
            new StringObj("DESINFECTACAO"),
            new StringObj("ETAPA 17"),
            new StringObj("ETAPA 18"),
            new StringObj("ETAPA 19"),
            new StringObj("ETAPA 20"),
         };
         // Capacity equals the count here; setting it below the number of entries would throw
         // ArgumentOutOfRangeException.
         Etapas.Capacity = EtapasCount;
         Produtos = new List<StringObj>();
         for(int i = 1; i <= ProdutosCount; i++)
         {
            // Names run from PRODUTO1 to PRODUTO8.
            Produtos.Add(new StringObj($"PRODUTO{i}"));
         }
         Produtos.Capacity = ProdutosCount;
         // Two empty lines, matching InitialScreenLinesCount.
         InitialScreen = new List<StringObj>() { new StringObj(""), new StringObj("") };
      }
   }
}
