/*
 * Keeps a dosing board connection alive and turns it into a CpuDM model. Run loops every half
 * second over a state machine. While Disconnected it tries the serial transport and then the USB
 * transport, and a successful Connect moves it to Plugged. ConnectCpu moves Plugged to Connecting,
 * and the next pass reads the whole board through a CpuUsbStream and reaches Connected. In any
 * state but Disconnected, an unplugged device seen twice 200 ms apart drops the transports and
 * goes back to Disconnected, so detection starts over. Write sends ConnectedCpu back to the board
 * while a progress dialog is shown.
 */
using System;
using System.Threading.Tasks;
using System.Windows;

using Sharp.Infra.Comm.NewComm;
using Sharp.Domain.DomainModels;
using Sharp.Domain.Common;

using Sharp.Infra.ViewModelHelpers;
using Sharp.Infra.Comm.NewComm.Transport;

using Sharp.Infra.Common;
using Sharp.Infra.Services;
using Sharp.Domain.Models;

namespace Sharp.Domain.ViewModels
{
    internal class CommManager : BindableBase, ITransportProtocolEvents, IDisposable
    {
        /// <summary>
        /// Candidate transports probed on each Disconnected pass; both are recreated after
        /// StopCommnunicator clears them.
        /// </summary>
        private UsbBoardEb43Comm _usbComm;
        private SerialBoardEb43Comm _serialComm;
        /// <summary>
        /// The transport that won detection; null whenever no board is attached, and the only
        /// transport released by StopCommnunicator.
        /// </summary>
        private BoardEb43Comm _communicator;
        private bool _usbLogEn = false;
        private Sharp.Infra.Services.Loggger log;
        private Task _task;

        /// <summary>
        /// Window handle given to PlugCpu and passed to every Connect attempt.
        /// </summary>
        private IntPtr _pHostWin;

        private CommState _state;
        private CpuDM _ConnectedCpu;
        private int _progress;
        /// <summary>
        /// Tags the log lines of one connecting attempt; raised in OnUsbTaskConnecting and lowered
        /// again at the end of BuildUsbCpu.
        /// </summary>
        private int _usbTaskCounter = 0;
        /// <summary>
        /// Receives status text for the user; an empty string is sent after a successful read and
        /// when an unplug is confirmed.
        /// </summary>
        public Action<string> StatusSender;
        //-----------------------------
        public CommManager()
        {
            log = new Sharp.Infra.Services.Loggger("","logApp");
            log.Enable = false;

            State = CommState.Disconnected;
        }

        protected void StartCommnunicator(BoardEb43Comm comm)
        {
            _communicator = comm;

            // Once the state is Plugged the Run loop stops probing; reading the board waits for
            // ConnectCpu.
            State = CommState.Plugged;
        }

        protected void StopCommnunicator()
        {
            if (_communicator != null)
            {
                // ConnectedCpu is cleared first and the transport disposed next; then both
                // candidates are dropped so the next Disconnected pass builds fresh ones.
                ConnectedCpu = null;
                _communicator.Dispose();
                _communicator = null;
                _serialComm = null;
                _usbComm = null;
            }
        }
        private CpuUsbStream CreateCommstream(Action<int> onProgress)
        {
            CpuUsbStream inStream = new CpuUsbStream(_communicator);
            inStream.OnProgressChanged = onProgress;
            // The stream timeout grows with the board's formula count: CalcSize of that count with
            // 1500, doubled, in milliseconds.
            int maxTimeMs = Common.Constants.Sharp.Cpu.CalcSize(inStream.GetFormulasCount(), Common.Constants.Sharp.Log.Count) * 2;
            inStream.Setup(maxTimeMs);
            return inStream;
        }

        public async void Run()
        {
            while (!disposedValue)
            {
                switch (State)
                {
                    case CommState.Disconnected:
                        OnUsbTaskDisconnect();
                        break;
                    case CommState.Connecting:
                        OnUsbTaskConnecting();
                        break;
                    case CommState.Connected:
                        break;
                }

                // Disconnected has no communicator, so the unplug check is skipped there.
                if (State != CommState.Disconnected)
                {
                    // A single false reading is not trusted: the device is checked again after 200
                    // ms, and only a second false reading disconnects.
                    if (_communicator?.IsDeviceConnected == false)
                    {
                        await Task.Delay(200);
                        if (_communicator?.IsDeviceConnected == false)
                        {
                            SendStatus("");
                            OnDisconnected();
                        }
                    }
                }

                await Task.Delay(500);
            }
        }
        /// <summary>
        /// Stores the host window and starts the polling loop only once; calling it again while the
        /// loop exists forces a disconnect, so the loop detects the board again with the new
        /// handle.
        /// </summary>
        public void PlugCpu(IntPtr pHostWin)
        {
            _pHostWin = pHostWin;
            if (_task != null)
            {
                OnDisconnected();
            }

            if (_task == null)
            {
                _task = Task.Run(Run);
            }
        }


        /// <summary>
        /// Only a Plugged board can start a read; in any other state the call does nothing.
        /// </summary>
        public void ConnectCpu()
        {
            if (State == CommState.Plugged)
            {
                State = CommState.Connecting;
            }
        }
        //-----------------------------
        public CommState State
        {
            get => _state;
            protected set => SetProperty(ref _state, value);
        }

        public CpuDM ConnectedCpu
        {
            get => _ConnectedCpu;
            protected set => SetProperty(ref _ConnectedCpu, value);
        }

        public int Progress
        {
            get => _progress;
            protected set=>SetProperty(ref _progress ,value);
        }

        /// <summary>
        /// Runs the upload on a worker task that reports progress to the dialog and sets its Result
        /// to OK when done, on success or failure; an exception caught there is rethrown here after
        /// SendMessage returns.
        /// </summary>
        public void Write()
        {
            DialogViewModel msg = new DialogViewModel("Enviando dandos",
                                                      "Mantenha a cpu conectada", MessageBoxImage.Warning, null, MessageBoxButton.OK);
            msg.MaxProgress = 100;
            Exception exceptionInWriting = null;
            Task.Factory.StartNew(() =>
            {
                try
                {
                    var inStream = CreateCommstream((progress)=> msg.CurrentProgress = progress);
                    // Unbuild receives two streams over the same communicator; only the first has
                    // the progress callback and the size-based timeout.
                    ConnectedCpu.Unbuild(inStream, new CpuUsbStream(_communicator));
                }
                catch (Exception ex)
                {
                    // Packet validation failures also get a status line; every exception is still
                    // kept for rethrowing.
                    if(ex is CommException)
                    {
                        SendStatus("ERRO NA COMUNICAÇÂO: falha em validar o pacote.");
                    }
                    exceptionInWriting = ex;
                }
                msg.Result = MessageBoxResult.OK;
            });

            DialogUtils.SendMessage(msg);
            if (exceptionInWriting != null)
            {
                throw exceptionInWriting;
            }
        }

        //---------  EVENTS HANDLERS ------------------
        public void OnConnected() { }

        /// <summary>
        /// Probes serial first, then USB only when serial did not connect, with the stored host
        /// window. A successful Connect disposes the other candidate and makes the connected one
        /// the communicator, which moves the state to Plugged.
        /// </summary>
        protected void OnUsbTaskDisconnect()
        {
            if (_communicator == null)
            {
                if (_serialComm == null)
                {
                    _serialComm = new SerialBoardEb43Comm();
                }

                if (_usbComm == null)
                {
                    _usbComm = new UsbBoardEb43Comm();
                }
            }

            if (_serialComm.Connect(_pHostWin))
            {
                _usbComm?.Dispose();
                StartCommnunicator(_serialComm);
            }
            else if (_usbComm.Connect(_pHostWin))
            {
                _serialComm?.Dispose();
                StartCommnunicator(_usbComm);
            }

            log.ArmazenaEvento("_usb.Connect();");
        }

        /// <summary>
        /// Resets Progress to zero and reads the board synchronously inside the loop, so Run makes
        /// no further pass until BuildUsbCpu returns.
        /// </summary>
        protected void OnUsbTaskConnecting()
        {
            _usbTaskCounter++;
            log.ArmazenaEvento("Início da comunicação" + _usbTaskCounter);
            log.ArmazenaEvento("OnCpuConnecting();" + _usbTaskCounter);
            Progress = 0;

            log.ArmazenaEvento("new Task(BuildUsbCpu);" + _usbTaskCounter);
            BuildUsbCpu();
        }

        public void OnDisconnected()
        {
            // Disconnected is set before the transport is released, so the next Run pass starts
            // probing again.
            State = CommState.Disconnected;

            StopCommnunicator();
        }

        /// <summary>
        /// Gives the user three attempts. An attempt passes only when the dialog closed with OK and
        /// the text equals cpuPass exactly, so a cancelled dialog also counts as a failure and
        /// shows the error; after three failures it returns false.
        /// </summary>
        protected bool CheckPass(string cpuPass)
        {
            string userPass = "";
            int MAX_RETRIES = 3;
            for (int retry = 0; retry < MAX_RETRIES; retry++)
            {
                DialogUtils.RequestPassword(out userPass);
                if (DialogUtils.LastResult == MessageBoxResult.OK && userPass == cpuPass)
                {
                    return true;
                }
                DialogUtils.Err("Senha inválida");
            }
            return false;
        }

        private void BuildUsbCpu()
        {
            try
            {
                log.ArmazenaEvento("BuildUsbCpu" + _usbTaskCounter);
                // Nothing is read unless the state is still Connecting; otherwise only the end of
                // the attempt is logged.
                if (State == CommState.Connecting)
                {
                    var inStream = CreateCommstream((x) => Progress = x);
                    ConnectedCpu = CpuDM.Build(inStream);
                    // The progress callback is detached once the read is done, so later use of the
                    // stream no longer touches Progress.
                    inStream.OnProgressChanged = null;
                    log.RegistraEvento("Fim da comunicação" + _usbTaskCounter);
                    // A copy of the board just read is saved as usbCpu plus the file extension
                    // resource in the application folder before the state becomes Connected.
                    ConnectedCpu.Unbuild(AppDomain.CurrentDomain.BaseDirectory + "usbCpu" + Domain.Properties.Resources.FileExtension);

                    State = CommState.Connected;

                    SendStatus("");
                }
                else
                {
                    log.RegistraEvento("BuildUsbCpu Fim" + _usbTaskCounter);
                }
            }
            catch (Exception ex)
            {
                // Any failure writes a fixed message and the stack trace to err.log, then picks
                // one status message by exception type, checking specific types before falling
                // back to a catch-all message.
                var errLog = new Loggger("", "err.log");
                errLog.RegistraEvento("Infelizmente não foi possível se conectar à cpu.");
                errLog.RegistraEvento("Envie este erro para o e-mail suporte@fornecedor.example");
                errLog.RegistraEvento(ex.StackTrace);


                if (ex is VersionNotSupportedException)
                {
                    DialogUtils.VersaoNaoSuportada((ex as VersionNotSupportedException).CpuInfo);

                    log.RegistraEvento("Fim da comunicação: cpu com versão no suportada");
                }
                else if (ex is TransportProtocolAbortedException)
                {
                    log.RegistraEvento("Comunicação abortada" + _usbTaskCounter);
                    SendStatus("Comunicação abortada: " + ex.Message);
                }
                else if (ex is System.TimeoutException)
                {
                    SendStatus("CPU NÃO RESPONDE: tente desconectar e reconectar o cabo.");
                }
                else if (ex is CommException)
                {
                    SendStatus("ERRO NA COMUNICAÇÂO: falha em validar o pacote.");
                }
                else
                {
                    SendStatus("Comunicação abortada por erro desconhecido");
                }
                // Every failure ends in Disconnected, so the Run loop goes back to probing for the
                // board.
                OnDisconnected();
            }
            // Undoes the increment made in OnUsbTaskConnecting, after success and failure alike.
            _usbTaskCounter -= 1;
        }

        protected void SendStatus(string msg)
        {
            StatusSender?.Invoke(msg);
        }
        //---------------------------------------------


        #region IDisposable
        private bool disposedValue;

        ~CommManager()
        {
            // Não altere este código. Coloque o código de limpeza no método 'Dispose(bool disposing)'
            Dispose(disposing: false);
        }

        /// <summary>
        /// Only managed cleanup exists: a Dispose call releases the communicator and both
        /// candidates and ends the Run loop at its next pass, while the finalizer path only marks
        /// the object disposed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    _communicator?.Dispose();
                    _serialComm?.Dispose();
                    _usbComm?.Dispose();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // Não altere este código. Coloque o código de limpeza no método 'Dispose(bool disposing)'
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
