namespace BriroNex
{
    /// <summary>
    /// How an offer's installer is run: an EXE with its arguments, or an MSI through msiexec.
    /// </summary>
    public enum InstallType
    {
        Exe,
        Msi
    }
}
