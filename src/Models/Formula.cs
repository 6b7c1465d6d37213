using System;
using System.Collections.Generic;

namespace Sharp.Domain.Models
{
   [Serializable]
   public class Formula : System.ICloneable
   {
      public const int MaxPassos = 100;
      private string mNome;
      public List<Passo> Passos { get; }

      public Formula(string vnome)
      {
         mNome = vnome;
         // Capacity 100 is only a hint; a new formula starts with one undefined step.
         Passos = new List<Passo>(Formula.MaxPassos) { new Passo() };
      }

      /// <summary>
      /// Copia construtor.
      /// </summary>
      /// <param name="f"></param>
      public Formula(Formula f)
      {
         mNome = string.Copy(f.mNome);
         // Steps are deep-copied, so the clone shares no byte arrays with the source.
         Passos = new List<Passo>(Formula.MaxPassos);
         Passos.AddRange(
            System.Linq.Enumerable.Select(f.Passos,
                                item => (Passo)item.Clone()));
      }

      /// <summary>
      /// Método para reinicializar ou garantir que a formula está limpa para uma nova definição
      /// </summary>
      public Formula()
      {
         mNome = "NOVA FORMULA";
         Passos = new List<Passo>(Formula.MaxPassos) { new Passo() };
      }
      public string Nome { get => mNome; set => mNome = value; }

      public object Clone() => new Formula(this);
   }
}
