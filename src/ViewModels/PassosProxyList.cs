/*
 * Keeps a list of PassoViewModel wrappers over a List<Passo>, where Insert and Add each create a
 * blank Passo so callers can add steps without building one.
 */
using System.Collections.Generic;

using Sharp.Infra.ViewModelHelpers;
using Sharp.Domain.Models;


namespace Sharp.Domain.ViewModels
{
    public class PassosProxyList : ViewModelCollection<PassoViewModel, List<Passo>, Passo>
    {
        public PassosProxyList(List<Passo> list) : base (list)
        {}

        protected override PassoViewModel NewVm(Passo model)
        {
            return (new PassoViewModel(model));
        }
        protected PassoViewModel NewVm()
        {
            return (NewVm(new Passo()));
        }
        public void Insert(int index)
        {
            base.Insert(index, NewVm());
        }

        public void Add()
        {
            // Add builds its wrapper directly instead of through NewVm, with the same result.
            base.Add(new PassoViewModel(new Passo()));
        }
    }
}
