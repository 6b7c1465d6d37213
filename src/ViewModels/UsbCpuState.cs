namespace Sharp.Domain.ViewModels
{
    /// <summary>USB enum para estado atual da comunicação</summary>
    public enum UsbCpuState : int
    {
        /// <summary>Desconectado</summary>
        Disconnected,

        /// <summary>Conectando</summary>
        Connecting,

        /// <summary>Conectado</summary>
        Connected,

        /// <summary>Parado</summary>
        Stopped
    }
}
