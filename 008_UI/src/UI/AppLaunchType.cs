namespace UI
{
    /// <summary>
    /// Why the program was started: by hand (None), by the notifier with the page to open, by
    /// the older client's migration (-migrate), or by the uninstaller (-u).
    /// </summary>
    public enum AppLaunchType
    {
        None,
        ViewMyAccount,
        DisableParentMode,
        EnableParentMode,
        ReassignChildUser,
        CheckUpdates,
        AboutValtedor,
        Migration,
        Uninstall
    }
}
