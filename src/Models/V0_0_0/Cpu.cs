/*
 * Aggregates one CPU's formulas, texts, parameters, report and identity.
 */
using System;
using System.Collections.Generic;

namespace Sharp.Domain.Models.V0_0_0
{
   [Serializable]
   public class Cpu : ICpu
   {
      List<Formula> formulas;
      public List<Formula> Formulas
      {
         get => formulas;
         set
         {
            formulas = value;
            // Each assigned list has its capacity set to Formula.Count, which throws if the list
            // is already longer.
            formulas.Capacity = Common.Constants.Sharp.Formula.Count;
         }
      }

      public Cadastro Cadastro { get; set; }
      public IParams Params { get; protected set; }
      public Relatorio Relatorio { get; set; }
      public CpuInfo Info { get; }

      public Cpu(CpuInfo info, IParams pars = null)
      {
         Info = info;
         Formulas = new List<Formula>() { new Formula("NOVA FORMULA 1") };
         Cadastro = new Cadastro();
         Params = pars ?? new Params();
         Relatorio = new Relatorio();
         // One TotalFormula matches the initial formula so the two lists start paired. Atividades
         // gets an empty array so EntriesCount starts at 0.
         Relatorio.Totais.Formulas.Add(new Relatorio.Total.TotalFormula());
         Relatorio.Atividades = new Relatorio.Atividade(new byte[0]);
      }
   }
}
