/*
 * Delay step with a count from 1 to 255 and a unit flag. False means minutes and true means
 * seconds, both in the label and in the stored argument.
 */
using Sharp.Domain.Models;
using Sharp.Infra.Common;
using System;
using System.ComponentModel.DataAnnotations;

namespace Sharp.Domain.ViewModels.Passos {
    public class TempoPasso : PassoBase {
        private Byte _tempo;
        private Boolean _unidade;

        public override PassoId Type{ get { return PassoId.Tempo; } }

        [Display(Name = "Tempo", Description = "Aguardar um tempo antes de executar o próximo passo")]
        [CustomRange(typeof(Byte), 1, 255)]
        public Byte Tempo {
            get { return _tempo; }
            set { SetProperty(ref _tempo, value, "DisplayMember"); }
        }

        [Display(Name = "Unidade")]
        [Options(typeof(Boolean), false, true, "Minutos", "Segundos")]
        public Boolean Unidade {
            get { return _unidade; }
            set { SetProperty(ref _unidade, value, "DisplayMember"); }
        }

        /// <summary>
        /// For example, `Tempo` 30 with `Unidade` false displays "   - Tempo: 30min.".
        /// </summary>
        public override String DisplayMember { get { return $"   - Tempo: {Tempo}{(false == Unidade ? "min." : "s")}"; } }
    }
}
