/*
 * Mirrors the Win32 WTS_INFO_CLASS enumeration, which selects the session detail that
 * WTSQuerySessionInformation returns.
 */
namespace Valtedor.Native.Enum
{
    public enum WTS_INFO_CLASS
    {
        /// <summary>
        /// The members rely on implicit numbering from zero. Their order must match the native
        /// enumeration exactly, because inserting or reordering a member would query the wrong
        /// information.
        /// </summary>
        WTSInitialProgram,
        WTSApplicationName,
        WTSWorkingDirectory,
        WTSOEMId,
        WTSSessionId,
        WTSUserName,
        WTSWinStationName,
        WTSDomainName,
        WTSConnectState,
        WTSClientBuildNumber,
        WTSClientName,
        WTSClientDirectory,
        WTSClientProductId,
        WTSClientHardwareId,
        WTSClientAddress,
        WTSClientDisplay,
        WTSClientProtocolType,
        WTSIdleTime,
        WTSLogonTime,
        WTSIncomingBytes,
        WTSOutgoingBytes,
        WTSIncomingFrames,
        WTSOutgoingFrames,
        WTSClientInfo,
        WTSSessionInfo
    }
}
