namespace SyneRex.Hardware
{
    /// <summary>
    /// Status byte of an ACK frame (type 0x02).
    /// </summary>
    public enum ACK_STATUS : byte
    {
        ACK_OK = 0,
        ACK_INVALID = 1
    }

    /// <summary>
    /// Status byte of a RESULT frame (type 0x03).
    /// </summary>
    public enum RESULT_STATUS : byte
    {
        RES_OK = 0,
        RES_FAIL = 1
    }
}
