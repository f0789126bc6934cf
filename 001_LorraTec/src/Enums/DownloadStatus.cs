/*
 * Download states start at 1, so DOWNLOAD is 2 and IGNORE is 6.
 */
namespace LorraTec.Enums
{
    public enum DownloadStatus
    {
        ADD = 1,
        DOWNLOAD,
        PAUSE,
        IMPORT,
        FINISH,
        IGNORE,
    }
}
