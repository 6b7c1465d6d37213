/*
 * Step that waits for an input signal; it has no parameters, and its label is indented under the
 * stage lines.
 */
using Sharp.Domain.Models;
using System;

namespace Sharp.Domain.ViewModels.Passos {
    public class AguardarPasso : PassoBase {
        public override PassoId Type => PassoId.AguardaEntrada;
        public override String DisplayMember => "   - Aguardar sinal";
    }
}
