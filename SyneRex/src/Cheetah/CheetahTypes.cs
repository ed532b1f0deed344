namespace SyneRex.Cheetah
{
    /// <summary>
    /// System error reported by the controller.
    /// </summary>
    public enum SysErrorCode
    {
    }

    /// <summary>
    /// Controller UART used for the protocol link or for tracing.
    /// </summary>
    public enum MtgmCommPort
    {
        Ttl,
        Ch340
    }
}
