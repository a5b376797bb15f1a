/// <summary>
/// Counts the loaders that have finished out of a known number, and whether all succeeded.
/// </summary>
public class IVDownloadFlag
{
    #region Fields
    private readonly int _count;
    private int _doneCount;
    private bool _allSucceeded = true;

    /// <summary>
    /// True until every loader has set its flag.
    /// </summary>
    public bool Downloading => _doneCount < _count;

    /// <summary>
    /// True once every loader has set its flag, each with success.
    /// </summary>
    public bool DownloadSuccess => !Downloading && _allSucceeded;
    #endregion

    #region Public Methods
    public IVDownloadFlag(int count)
    {
        _count = count;
    }

    /// <summary>
    /// One loader has finished, with or without success.
    /// </summary>
    public void SetDownloadFlag(bool isSuccess)
    {
        _doneCount++;
        _allSucceeded &= isSuccess;
    }
    #endregion
}
