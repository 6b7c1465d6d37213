/*
 * Turns raw activity-log entries from the CPU report into date-and-text records for display.
 * `AtividadeViewModel` moves the shared `Entry` cursor over the log bytes, formats each entry's
 * date as "dd/mm - hh:mm" and builds a description from its status bits and arguments. `LogVmDTO`
 * parses that date string back into a `DateTime`, working out the year because the log stores no
 * year.
 */
using Sharp.Domain.Common;
using Sharp.Domain.DomainModels;
using System;

namespace Sharp.Domain.ViewModels {
    class LogVmDTO : ILogDTO {
        public LogVmDTO(DateTime date, string description) {
            Date = date;
            Description = description;
        }

        /// <summary>
        /// Reads fixed positions in "dd/mm - hh:mm": the day at 0, the month at 3, the hour at 8
        /// and the minute at 11. For example, "05/03 - 14:07" gives day 5, month 3, 14:07.
        /// </summary>
        public LogVmDTO(string date, string description) {
            var dia = int.Parse(date.Substring(0, 2));
            var m = int.Parse(date.Substring(3, 2));
            var h = int.Parse(date.Substring(8, 2));
            var d = int.Parse(date.Substring(11, 2));

            // Month and day are packed as `month*100 + day` for comparison. If it is 15 Jan (115)
            // now, an entry dated 20/12 (1220) is later than today, so it is taken to be from the
            // previous year.
            var dm = m * 100 + dia;
            var today = DateTime.Now.Day + DateTime.Now.Month * 100;

            var year = DateTime.Now.Year;
            if(dm > today)
                year--;

            Date = new DateTime(year, m, dia, h, d, 0);
            Description = description;
        }

        /// <summary>
        /// Used for placeholder rows such as "Sem eventos"; the date is left at its default value.
        /// </summary>
        public LogVmDTO(string description) {
            Date = default(DateTime);
            Description = description;
        }

        public DateTime Date { get; protected set; }
        public string Description { get; protected set; }
    }

    class AtividadeViewModel {
        private CpuDM _cpu;

        public AtividadeViewModel(CpuDM cpu) {
            // `Entry` is a shared cursor over the report's byte model. Every read below sets
            // `Entry.Index` first, because the fields read from whichever entry the cursor points
            // at.
            Entry.Model = cpu.Relatorio.Atividades.Model;
            _cpu = cpu;
        }

        public string GetDate(int index) {
            Entry.Index = index;
            int mes = Entry.Mes;
            int dia = Entry.Dia;
            int h = Entry.Hora;
            int m = Entry.Minuto;

            return string.Format("{0:D2}/{1:D2} - {2:D2}:{3:D2}", dia, mes, h, m);
        }

        protected void SetDate(int index, int mes, int dia, int hora, int min) {
            Entry.Index = index;
            Entry.Mes = mes;
            Entry.Dia = dia;
            Entry.Hora = hora;
            Entry.Minuto = min;
        }

        public int Length {
            get {
                // The number of entries is the model's byte count divided by the fixed entry size,
                // or 0 when there is no model.
                return (_cpu.Relatorio.Atividades.Model != null) ? (_cpu.Relatorio.Atividades.Model.Length / Common.Constants.Sharp.Log.EntrySize) : 0;
            }
        }

        private string GetRecEvent(int stt, int arg1) {
            String FormatEvent(string s) {
                // `arg1` is a zero-based formula index and is shown 1-based. An index past the
                // formula list shows as "F[n]" instead of a name.
                var formulaName = (arg1 > _cpu.Formulas.Count - 1) ? "F[" + arg1 + "]" : _cpu.Formulas[arg1].Nome;
                return string.Format("R{0} - {1} {2}", arg1 + 1, formulaName.Trim(), s);
            };

            // The status's data bits choose the recipe event; any other value throws
            // `ArgumentException`.
            switch (stt & (int)LogStatus.DataMask) {
                case (int)LogStatus.RecInicio:
                    return FormatEvent("iniciou");
                case (int)LogStatus.RecFim:
                    return FormatEvent("terminou");
                case (int)LogStatus.RecBlecaute:
                    return FormatEvent("parou por queda de energia");
                case (int)LogStatus.RecCancelMan:
                    return FormatEvent("foi cancelada manualmente");
                case (int)LogStatus.RecCancelMaq:
                    return FormatEvent("foi cancelada pela máquina");
                default:
                    throw new ArgumentException("RecEvent desconhecido");
            }
        }

        public string GetEventDesc(int index) {
            Entry.Index = index;
            int status = (int)Entry.Status;
            int arg1 = Entry.Arg1;
            int arg2 = Entry.Arg2;

            // The type bits of the status choose the category, and the data bits carry details
            // such as the recipe event or the product number.
            switch (status & (int)LogStatus.TypeMask) {
                case (int)LogStatus.Rec:
                    return GetRecEvent(status, arg1);
                case (int)LogStatus.MdDos: {
                        var prodIndex = status & (int)LogStatus.DataMask;
                        // The amount is 16-bit little-endian: `arg1` 44 and `arg2` 1 give 1*256+44
                        // = 300 ml. `prodIndex` is 1-based against `Produtos`.
                        var amt = arg2 * 256 + arg1;
                        return string.Format("D{0} - {1} - {2}ml", prodIndex, _cpu.Cadastro.Produtos[prodIndex - 1].s, amt);
                    }
                case (int)LogStatus.ClearLog:
                    return "Dados apagados";
                default:
                    return "Indefinido";

            }
        }
    }
}
