/*
 * Declares the wizard step identifiers used by ChangeIndex and delegate signatures matching
 * MainWindow's finish and log handlers.
 */
namespace DirectoryAutoBackUp
{
    internal enum StepMode
    {
        /// <summary>
        /// ChangeIndex has no case for Null, so passing it changes nothing.
        /// </summary>
        Null,
        Detect,
        Start,
        CopyProcess,
        Finish,
    }

    public delegate void LogStatusHandle(LogClass logComment);
    public delegate bool ReadFilesHandle();
    public delegate bool CopyFilesHandle();
}
