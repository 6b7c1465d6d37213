/*
 * Holds a CPU's report: per-doser counters, aggregate and per-formula execution and cancellation
 * totals, and the activity log kept as raw bytes.
 */
using System;
using System.Collections.Generic;

namespace Sharp.Domain.Models
{
   [Serializable]
   public class Relatorio
   {
      [Serializable]
      public class Total
      {
         public class TotalFormula
         {
            public int Execucoes { get; set; }
            public int Cancelamentos { get; set; }
         }
         public int[] Dosadores { get; } = new int[Common.Constants.Sharp.Total.DosersCount];
         public TotalFormula TotalFormulas { get; } = new TotalFormula();
         /// <summary>
         /// Indexed by formula position, with one entry per formula.
         /// </summary>
         public List<TotalFormula> Formulas { get; } = new List<TotalFormula>();
         public Total() { }
         /// <summary>
         /// Adds zeroed entries up to formCount, then fixes the capacity at FormulaCount. formCount
         /// must therefore not exceed that constant, or the Capacity setter throws.
         /// </summary>
         public Total(int formCount)
         {
            while(Formulas.Count < formCount)
            {
               Formulas.Add(new TotalFormula());
            }
            Formulas.Capacity = Common.Constants.Sharp.Total.FormulaCount;
         }
      }
      [Serializable]
      public class Atividade
      {
         byte[] _model;
         public Atividade() { }
         public Atividade(byte[] Model)
         {
            _model = Model;
         }
         public byte[] Model
         {
            get
            {
               return _model;
            }
            set
            {
               _model = value;
            }
         }

         /// <summary>
         /// Uses integer division, so a trailing partial entry is not counted. Model must be set
         /// first, because the parameterless constructor leaves it null.
         /// </summary>
         public int EntriesCount => _model.Length / Common.Constants.Sharp.Log.EntrySize;
      }
      public Relatorio(Total totais, Atividade atividades)
      {
         Totais = totais;
         Atividades = atividades;
      }

      public Relatorio()
      {
         Totais = new Total();
         Atividades = new Atividade();
      }
      public Total Totais { get; set; }
      public Atividade Atividades { get; set; }
   }
}
