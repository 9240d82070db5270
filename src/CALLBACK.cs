/*
 * Lists two callback kinds, for file download progress and file upload progress.
 */
namespace DllDataMan
{
    public enum CALLBACK
    {
        CALLBACK_NOTIFY_FILE_DOWNLOAD_PROGRESS,
        CALLBACK_NOTIFY_FILE_UPLOAD_PROGRESS,
    }
}
