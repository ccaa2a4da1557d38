/*
 * The kinds of file-system change that the file watcher reports.
 */
namespace SOLNOTEC.Support
{
    public enum SOLNOTECFileChange
    {
        Created,
        Deleted,
        Changed,
        Renamed
    }
}
