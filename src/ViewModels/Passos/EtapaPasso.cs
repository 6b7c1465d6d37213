/*
 * Step that sets the recipe's stage text, chosen by a number from 1 to 20. Its label reads the
 * stage name through a static lookup shared by all instances.
 */
using Sharp.Domain.Models;
using Sharp.Infra.Common;
using System;
using System.ComponentModel.DataAnnotations;

namespace Sharp.Domain.ViewModels.Passos {
    public class EtapaPasso : PassoBase {
        /// <summary>
        /// Static and assigned from outside; the `Options` attribute and `DisplayMember` both
        /// resolve names through it.
        /// </summary>
        protected static Func<Object,String> _getEtapaName;
        protected Byte etapaNum;

        public const Byte Min = 1;
        public const Byte Max = 20;

        public override PassoId Type { get { return PassoId.Etapa; } }

        [Display(Name = "Etapa", Description = "Define o texto da etapa da receita")]
        [Options(typeof(Byte), Min, Max, typeof(EtapaPasso), "GetEtapaName")]
        public Byte EtapaNum {
            get { return etapaNum; }
            set { SetProperty(ref etapaNum, value, "DisplayMember"); }
        }

        public static Func<object, string> GetEtapaName { get => _getEtapaName; set => _getEtapaName = value; }

        /// <summary>
        /// Unlike the other step types, this label is not indented, so stages act as headings above
        /// their steps.
        /// </summary>
        public override String DisplayMember { get { return $"Etapa {GetEtapaName(EtapaNum)}"; } }
    }
}
