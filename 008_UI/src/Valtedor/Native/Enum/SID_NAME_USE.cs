/*
 * Mirrors the Win32 SID_NAME_USE enumeration, which LookupAccountName reports through. It starts
 * at 1 so that each member keeps its native numeric value.
 */
namespace Valtedor.Native.Enum
{
    public enum SID_NAME_USE
    {
        SidTypeUser = 1,
        SidTypeGroup,
        SidTypeDomain,
        SidTypeAlias,
        SidTypeWellKnownGroup,
        SidTypeDeletedAccount,
        SidTypeInvalid,
        SidTypeUnknown,
        SidTypeComputer
    }
}
