/*
 * Routes dialog requests from domain code to the UI that subscribed. DialogUtils holds one
 * MessageSender whose single receiver, set by SubcribeReceiver, gets each DialogViewModel; after
 * the receiver returns, the dialog's Result is kept as LastResult. The helpers build three kinds
 * of dialog: errors with OK only; confirmations that run an action on Yes; and dialogs that edit
 * an object and leave the button choice in LastResult for the caller to check.
 */
using System;
using System.Linq;
using Sharp.Domain.Models;
using Sharp.Infra.Common;
using Sharp.Infra.ViewModelHelpers;
using System.Windows;

namespace Sharp.Domain.Common
{
    interface IMessageSender
    {
        void SendMessage(DialogViewModel msg);
    }

    class MessageSender: IMessageSender
    {
        /// <summary>
        /// Holds one receiver; assigning replaces the previous one.
        /// </summary>
        public Action<DialogViewModel> OnAvailableNotice;
        public void SendMessage(DialogViewModel msg)
        {
            // Throws NullReferenceException when no receiver has been set, so SubcribeReceiver
            // must run before any dialog is sent.
            OnAvailableNotice.Invoke(msg);
        }
    }

    static class DialogUtils
    {
        internal static MessageSender _sender = new MessageSender();
        internal static void SendMessage(DialogViewModel msg)
        {
            _sender.SendMessage(msg);
            // Result is read as soon as the receiver returns, so the receiver must finish the
            // dialog and set Result before returning.
            _lastResult = msg.Result;
        }

        internal static void SubcribeReceiver(Action<DialogViewModel> receiver)
        {
            // Assigns rather than adds, so only the latest subscriber receives dialogs.
            _sender.OnAvailableNotice = receiver;
        }

        /// <summary>
        /// Shared by all helpers; each dialog overwrites it.
        /// </summary>
        private static MessageBoxResult _lastResult;
        internal static MessageBoxResult LastResult => _lastResult;

        /// <summary>
        /// Holds the text typed in RequestPassword's dialog and starts empty.
        /// </summary>
        private class Password
        {
            [System.ComponentModel.DataAnnotations.Display(Name = "")]
            [StringLcd(LcdCharsMask.All, 4, 4)]
            public string Value { get; set; } = "";
        }
        /// <summary>
        /// Error dialog with an OK button only; the result is stored but not acted on.
        /// </summary>
        internal static void Err(string msgText)
        {
            DialogViewModel msg =
            new DialogViewModel(
                "Erro",
                msgText,
                System.Windows.MessageBoxImage.Error,
                null,
                System.Windows.MessageBoxButton.OK);

            SendMessage(msg);
        }

        /// <summary>
        /// Runs yesAction only on Yes. ClearAll, ClearFormulas and ClearRelatorio call yesAction
        /// directly, so with a null action a Yes answer throws NullReferenceException.
        /// </summary>
        internal static void ClearAll(Action yesAction)
        {
            DialogViewModel msg =
            new DialogViewModel(
                "Confirmação",
                "Deseja realmente apagar tudo?",
                System.Windows.MessageBoxImage.Warning,
                null,
                System.Windows.MessageBoxButton.YesNo);

            SendMessage(msg);
            _lastResult = msg.Result;

            if (_lastResult == System.Windows.MessageBoxResult.Yes)
                yesAction();
        }

        /// <summary>
        /// Same pattern as ClearAll, with text warning that the Relatorio is deleted along with the
        /// formulas.
        /// </summary>
        internal static void ClearFormulas(Action yesAction)
        {
            DialogViewModel msg =
            new DialogViewModel(
                "Confirmação",
                "Deseja realmente apagar todas as fórmulas?\n\nTodo o relatório será apagado junto.",
                System.Windows.MessageBoxImage.Warning,
                null,
                System.Windows.MessageBoxButton.YesNo);

            SendMessage(msg);
            _lastResult = msg.Result;

            if (_lastResult == System.Windows.MessageBoxResult.Yes)
                yesAction();
        }

        /// <summary>
        /// Same pattern, for deleting the totals and the activity log together.
        /// </summary>
        internal static void ClearRelatorio(Action yesAction)
        {
            DialogViewModel msg =
            new DialogViewModel(
                "Confirmação",
                "Deseja realmente apagar todo o Relatório (Totais + Atividade)?",
                System.Windows.MessageBoxImage.Warning,
                null,
                System.Windows.MessageBoxButton.YesNo);

            SendMessage(msg);
            _lastResult = msg.Result;

            if (_lastResult == System.Windows.MessageBoxResult.Yes)
                yesAction();
        }

        /// <summary>
        /// yesAction is optional here; with null, the answer is only left in LastResult.
        /// </summary>
        internal static void ClearRelatorioOnFormRemove(Action yesAction = null)
        {
            DialogViewModel msg =
            new DialogViewModel(
                "Confirmação",
                "Todo o Relatório será apagado se essa fórmula for excluída. \n\n" +
                    "Deseja realmente exclui-la?",
                System.Windows.MessageBoxImage.Warning,
                null,
                System.Windows.MessageBoxButton.YesNo);

            SendMessage(msg);
            _lastResult = msg.Result;

            if (_lastResult == System.Windows.MessageBoxResult.Yes)
                yesAction?.Invoke();
        }

        /// <summary>
        /// Same as ClearRelatorioOnFormRemove, worded for moving a formula.
        /// </summary>
        internal static void ClearRelatorioOnFormMove(Action yesAction = null)
        {
            DialogViewModel msg =
            new DialogViewModel(
                "Confirmação",
                "Todo o Relatório será apagado se essa fórmula for movida. \n\n" +
                    "Deseja realmente move-la?",
                System.Windows.MessageBoxImage.Warning,
                null,
                System.Windows.MessageBoxButton.YesNo);

            SendMessage(msg);
            _lastResult = msg.Result;

            if (_lastResult == System.Windows.MessageBoxResult.Yes)
                yesAction?.Invoke();
        }

        /// <summary>
        /// Checks yesAction for null before calling it, so a Yes with no action does nothing.
        /// </summary>
        internal static void ClearCpu(Action yesAction = null)
        {
            DialogViewModel msg =
            new DialogViewModel(
                "Confirmação",
                "Deseja realmente excluir tudo?",
                System.Windows.MessageBoxImage.Warning,
                null,
                System.Windows.MessageBoxButton.YesNo);

            SendMessage(msg);
            _lastResult = msg.Result;

            if (_lastResult == System.Windows.MessageBoxResult.Yes && yesAction != null)
                yesAction();
        }

        /// <summary>
        /// The receiver edits objectToEdit in the dialog. The caller then reads its choices from
        /// that object and OK or Cancel from LastResult.
        /// </summary>
        internal static void ImportOptions(object objectToEdit)
        {
            DialogViewModel msg =
            new DialogViewModel(
                "Importação",
                "O que deseja copiar?",
                System.Windows.MessageBoxImage.Question,
                objectToEdit,
                System.Windows.MessageBoxButton.OKCancel);

            SendMessage(msg);
            _lastResult = msg.Result;
        }

        internal static void RequestPassword(out string pass)
        {
            Password pw = new Password();
            var msg = new DialogViewModel(
                "Senha",
                "Digite a senha da cpu",
                System.Windows.MessageBoxImage.Question,
                pw,
                System.Windows.MessageBoxButton.OKCancel);

            SendMessage(msg);
            // pass is set from the dialog's object whichever button was pressed, so callers check
            // LastResult for OK before using it.
            pass = pw.Value;
            _lastResult = msg.Result;
        }

        /// <summary>
        /// No action is passed; the caller decides from LastResult whether to continue.
        /// </summary>
        internal static void ClearRelatorioOnImportData()
        {
            DialogViewModel msg =
            new DialogViewModel(
                "Confirmação",
                "Todo o Relatório será apagado se as fórmulas forem excluídas. \n\n" +
                    "Deseja continuar?",
                System.Windows.MessageBoxImage.Warning,
                null,
                System.Windows.MessageBoxButton.YesNo);

            SendMessage(msg);
            _lastResult = msg.Result;
        }

        /// <summary>
        /// Adjusts its wording to the source: "cpu" with article "a" for a CPU, otherwise "arquivo"
        /// with "o". Shows the source's version next to the highest supported one from Helpers.
        /// </summary>
        internal static void VersaoNaoSuportada(Domain.Models.CpuInfo ci)
        {
            string src = ci.SourceType == CpuInfo.Type.Cpu ? "cpu" : "arquivo";
            string letter = ci.SourceType == CpuInfo.Type.Cpu ? "a" : "o";
            SendMessage(new DialogViewModel(
                $"Versão de {src} não suportada",
                $"Esta {src} é de uma versão não suportada por este aplicativo\n" +
                "Entre em contato com o seu forneceder para obter a última versão.\n\n" +
                $"Versão d{letter} {src}: {ci.GetVersionString()}\n" +
                $"Versão máxima suportada: {Domain.Common.Helpers.Obj.GetAppVersionString()}",
                MessageBoxImage.Error,
                null,
                MessageBoxButton.OK
                ));
        }
    }
}
