namespace UI.Models
{
    /// <summary>
    /// Result of the uninstall query, telling whether sign-in is required first.
    /// </summary>
    public class UninstallInfo
    {
        public bool Aunthentication { get; }

        public UninstallInfo(bool authenticate)
        {
            Aunthentication = authenticate;
        }
    }
}
