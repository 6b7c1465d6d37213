/*
 * Common base for step view models: each step reports its `PassoId` type and a display label.
 * `IndefinidoPasso` is the blank "empty" step.
 */
using Sharp.Domain.Models;
using Sharp.Infra.Common;
using System;

namespace Sharp.Domain.ViewModels.Passos {
    public abstract class PassoBase : BindableBase, IDisplayableMember {
        public abstract PassoId Type { get; }
        public abstract String DisplayMember { get; }
        /// <summary>
        /// Lets callers refresh a label whose text depends on outside data, such as renamed
        /// products or stages.
        /// </summary>
        public void RefreshDisplay() { OnPropertyChanged("DisplayMember"); }
    }

    public class IndefinidoPasso : PassoBase {
        public override PassoId Type { get { return PassoId.Indefinido; } }
        public override String DisplayMember { get { return "   ---Vazio---"; } }
    }
}
