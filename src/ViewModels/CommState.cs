namespace Sharp.Domain.ViewModels
{
    /// <summary>Enumeração do estado da comunicação.</summary>
    public enum CommState : int
    {
        /// <summary>Desconectado</summary>
        Disconnected,

        /// <summary>Dispositivo conectado na rede, não comunicado</summary>
        Plugged,

        /// <summary>Conectando</summary>
        Connecting,

        /// <summary>Conectado</summary>
        Connected,
    }
}
