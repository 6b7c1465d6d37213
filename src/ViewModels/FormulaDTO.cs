/*
 * Flat record for one formula: its key, formula text, execution and cancellation counts, two costs
 * and its step list. The costs are stored as doubles behind ordinary setters, while
 * CustoPorExecucaoDesc and CustoTotalDesc format them as currency in the current culture on every
 * read. Because the text is never cached, it always follows the latest cost and the culture active
 * when it is read.
 */
using Sharp.Domain.DomainModels;
using Sharp.Domain.Models;
using System.Collections.Generic;

namespace Sharp.Domain.ViewModels
{
    public class FormulaDTO
    {
        private double _custoPorExecucao;
        private double _custoTotal;

        public string Key { get; set; }
        public string Formula { get; set; }
        public int Executados { get; set; }
        public int Cancelados { get; set; }
        public double CustoPorExecucao
        {
            get => _custoPorExecucao;
            set { _custoPorExecucao = value; }
        }
        public string CustoPorExecucaoDesc
        {
            get => _custoPorExecucao.ToString("C", System.Globalization.CultureInfo.CurrentCulture);
        }        public double CustoTotal
        {
            get => _custoTotal;
            set { _custoTotal = value; }
        }
        public string CustoTotalDesc
        {
            get => _custoTotal.ToString("C", System.Globalization.CultureInfo.CurrentCulture);
        }
        public List<Passo> Passos { get; set; }
    }
}
