/*
 * Top-level view model that holds the configuration being edited and moves it between files, a
 * crash backup and the USB-connected unit. The constructor builds the commands the view binds to.
 * The file commands replace SelectedCpuVm, either from a path or with a blank model. The USB
 * commands are enabled only after PlugCpu has created the CommManager and its State reaches
 * Plugged or Connected. Property changes on the manager become the OnCpuConnecting, OnCpuPlugged,
 * OnCpuConnected and OnCpuDisconnected events, and dialogs requested through DialogUtils are
 * re-raised to the view through Message.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;

using Sharp.Domain.Common;
using Sharp.Domain.DomainModels;
using Sharp.Domain.Properties;
using Sharp.Infra.Common;
using Sharp.Infra.Services;
using Sharp.Infra.ViewModelHelpers;

namespace Sharp.Domain.ViewModels
{
    /// <summary>
    /// Application ViewModel
    /// </summary>
    public class AppViewModel
    {
        public AppViewModel()
        {
            // New and open are given no can-execute predicate, save needs a selected
            // configuration, while connect and edit use the async command type with state-based
            // predicates.
            NewCpuViewModel = new RelayCommand(ExecuteNewCpu, null);
            OpenCpuViewModel = new RelayCommand<string>(ExecuteOpenCpuFile, null);
            SaveCpuViewModel = new RelayCommand<string>(ExecuteSaveCpu, path => SelectedCpuVm != null);
            ConnectCpu = new RelayCommandAsync(ExecuteConnectCpu, CanExecuteConnectCpu);
            EditConnectedCpu = new RelayCommandAsync(ExecuteEditUsbCpu, CanExecuteEditUsbCpu);
            SendToConnectedCpu = new RelayCommand(ExecuteSendToUsbCpu, CanExecuteSendToUsbCpu);
            // Registers RaiseMessage so that every dialog request sent through DialogUtils comes
            // out of this object's Message event.
            DialogUtils.SubcribeReceiver(RaiseMessage);
        }

        #region app tunning
        /// <summary>
        /// Reads and writes shared helper state rather than a field, so the flag is seen by all
        /// code that reads Common.Helpers.Obj.
        /// </summary>
        public bool AdmMode
        {
            get { return Common.Helpers.Obj.IsinAdmMode; }
            set { Common.Helpers.Obj.IsinAdmMode = value; }
        }

        /// <summary>
        /// When true, ExecuteEditUsbCpu opens a connected unit without asking for its password.
        /// </summary>
        public bool ReportOnly
        {
            get { return Common.Helpers.Obj.IsReportOnlyEnabled; }
            set { Common.Helpers.Obj.IsReportOnlyEnabled = value; }
        }

        private void RaiseMessage(DialogViewModel e)
        {
            Message?.Invoke(this, e);
        }

        public event EventHandler<DialogViewModel> Message;
        #endregion app tunning

        public string FileName { get; protected set; }


        public CpuViewModel SelectedCpuVm { get; set; }

        /// <summary>
        /// Viewmodels of the CpuVm
        /// </summary>
        public BindableCollection<CpuViewModel> Cpus { get; }

        #region Cpu de/serialization

        public RelayCommand NewCpuViewModel { get; }
        public RelayCommand<string> OpenCpuViewModel { get; }
        public RelayCommand<string> SaveCpuViewModel { get; }


        private void ExecuteNewCpu()
        {
            SelectedCpuVm = new CpuViewModel();
            // The label is for display only; saving still needs an explicit path passed to
            // SaveCpuViewModel.
            FileName = "Novo Arquivo";
        }

        /// <summary>
        /// The model is built from the file before SelectedCpuVm or FileName is touched, so a
        /// failed read leaves the current selection as it was. Both failure branches show a dialog
        /// first and then rethrow, so the caller still receives the exception.
        /// </summary>
        private void ExecuteOpenCpuFile(string path)
        {
            try
            {
                CpuDM cpu = CpuDM.Build(path);
                SelectedCpuVm = new CpuViewModel(cpu);
                FileName = path;
            }
            catch (VersionNotSupportedException ex)
            {
                DialogUtils.VersaoNaoSuportada(ex.CpuInfo);
                throw ex;
            }
            catch (Exception ex)
            {
                DialogUtils.SendMessage(new DialogViewModel(null, ex.Message, MessageBoxImage.Hand, null, MessageBoxButton.OK));
                throw ex;
            }
        }

        /// <summary>
        /// Writes the selected model to path; the command can execute only once SelectedCpuVm is
        /// set by New, Open, a loaded backup or a connected unit.
        /// </summary>
        private void ExecuteSaveCpu(string path)
        {
            SelectedCpuVm.Model.Unbuild(path);
        }


        #endregion Cpu de/serialization

        #region Usb hardware communication

        private CommManager _commMng;
        /// <summary>
        /// Reads _commMng directly, so it is only usable after PlugCpu has run at least once.
        /// </summary>
        public CommState CommState { get { return _commMng.State; } }

        /// <summary>
        /// The manager is created on the first call only, and its events and status callback are
        /// wired then; later calls reuse it and only plug again with the given window handle.
        /// StatusSender is copied when the manager is created, so assigning StatusSender afterwards
        /// does not reach the manager.
        /// </summary>
        public void PlugCpu(IntPtr pHostWin)
        {
            if (_commMng == null)
            {
                _commMng = new CommManager();
                _commMng.PropertyChanged += new PropertyChangedEventHandler(OnCpuManagerPropertyChanged);
                _commMng.StatusSender = StatusSender;
            }

            _commMng.PlugCpu(pHostWin);
        }

        /// <summary>
        /// Allows three attempts. An attempt passes only when the dialog closed with OK and the
        /// entered text equals cpuPass exactly; a cancelled dialog also counts as a miss and shows
        /// the error. Example: wrong, cancel, correct returns true on the third attempt, while
        /// three misses return false.
        /// </summary>
        protected bool CheckPass(string cpuPass)
        {
            string pass = "";
            for ( int i = 0; i < 3; i++)
            {
                DialogUtils.RequestPassword(out pass);
                if (DialogUtils.LastResult == MessageBoxResult.OK && pass == cpuPass)
                {
                    return true;
                }
                DialogUtils.Err("Senha inválida");
            }
            return false;
        }

        /// <summary>
        /// Try to comm with the cpu hardware through usb
        /// First it will try to discover witch type of hardware its connectedf
        /// </summary>
        private void ExecuteConnectCpu()
        {
            if (_commMng.State == CommState.Plugged)
                _commMng.ConnectCpu();
        }
        /// <summary>
        /// False until PlugCpu has created the manager, then true only while the unit is plugged
        /// but not yet connected.
        /// </summary>
        private bool CanExecuteConnectCpu()
        {
            if (_commMng == null) return false;
            return _commMng.State == CommState.Plugged;
        }

        public RelayCommandAsync ConnectCpu { get; }

        public RelayCommandAsync EditConnectedCpu { get; }
        /// <summary>
        /// The selection is cleared first, so a rejected password or an unsupported version leaves
        /// nothing selected. The password is asked for only outside report-only mode and only when
        /// the unit has its password enabled; after three failed attempts the method returns
        /// without creating a view model.
        /// </summary>
        private void ExecuteEditUsbCpu()
        {
            SelectedCpuVm = null;
            CpuDM cpu = _commMng.ConnectedCpu;
            if (cpu.Info.IsSupported() == true)
            {
                if( ReportOnly == false && cpu.Params.SenhaEnable == true )
                {
                    if( CheckPass(cpu.Params.Senha) == false )
                    {
                        return;
                    }
                }

                SelectedCpuVm = new CpuViewModel(cpu);
            }
            else
            {
                DialogUtils.VersaoNaoSuportada(cpu.Info);
            }
        }
        /// <summary>
        /// Editing and sending both require state Connected, not merely Plugged.
        /// </summary>
        private bool CanExecuteEditUsbCpu()
        {
            if (_commMng == null) return false;
            return _commMng.State == CommState.Connected;
        }

        public RelayCommand SendToConnectedCpu { get; }
        private void ExecuteSendToUsbCpu()
        {
            _commMng.Write();
        }
        private bool CanExecuteSendToUsbCpu()
        {
            if (_commMng == null) return false;
            return _commMng.State == CommState.Connected;
        }

        /// <summary>
        /// An event to allow the view to refresh connectin progress screen
        /// </summary>
        public event Action<int> OnCpuConnecting;
        public void RaiseOnCpuConnecting(int progressPercent)
        {
            if (OnCpuConnecting != null) { OnCpuConnecting(progressPercent); }
        }
        public event Action OnCpuConnected;
        public event Action OnCpuPlugged;
        public event Action OnCpuDisconnected;

        /// <summary>
        /// Progress changes forward the manager's current percentage. Each State value fires its
        /// own event, and Connecting is reported as 0 percent so the progress screen starts from
        /// zero. States that are not listed in the switch raise nothing.
        /// </summary>
        private void OnCpuManagerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Progress" && OnCpuConnecting != null)
            {
                OnCpuConnecting(_commMng.Progress);
            }
            if (e.PropertyName == "State")
            {
                switch (_commMng.State)
                {
                    case CommState.Disconnected:
                        if (OnCpuDisconnected != null) { OnCpuDisconnected(); }
                        break;
                    case CommState.Plugged:
                        if (OnCpuPlugged != null) { OnCpuPlugged(); }
                        break;
                    case CommState.Connected:
                        if (OnCpuConnected != null) { OnCpuConnected(); }
                        break;
                    case CommState.Connecting:
                        if (OnCpuConnecting != null) { OnCpuConnecting(0); }
                        break;
                }
            }
        }

        #endregion Usb hardware communication

        #region USB Status / util functions
        private Loggger log = new Loggger("", "logApp");
        /// <summary>
        /// The backup file sits next to the executable, so SaveBackup can only succeed if that
        /// folder is writable.
        /// </summary>
        protected readonly string _backupFileFullPath =
                                         Path.Combine( Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                                         "_temp.bk");
        public Action<string> StatusSender;

        public string GetAppVersionString()
        {
            return Common.Helpers.Obj.GetAppVersionString();
        }

        public string GetAppVersionDateString()
        {
            return Common.Helpers.Obj.GetAppVersionDateString();
        }

        /// <summary>
        /// Does nothing when no configuration is open, so no backup file is written in that case.
        /// </summary>
        public void SaveBackup()
        {
            if (SelectedCpuVm != null)
            {
                SelectedCpuVm.Model.Unbuild(_backupFileFullPath);
            }
        }

        protected void DeleteBackupFile()
        {
            System.IO.File.Delete(_backupFileFullPath);
        }

        /// <summary>
        /// Opens the backup through the same command as a normal file, which sets FileName to the
        /// backup path, and then deletes the file so the backup is used only once.
        /// </summary>
        public void LoadBackup()
        {
            OpenCpuViewModel.Execute(_backupFileFullPath);
            DeleteBackupFile();
        }

        public void IgnoreBackup()
        {
            DeleteBackupFile();
        }

        /// <summary>
        /// Does nothing while no StatusSender has been assigned.
        /// </summary>
        protected void Usbstatus(string msg)
        {
            StatusSender?.Invoke(msg);
        }
        #endregion USB Status / util functions
    }
}
