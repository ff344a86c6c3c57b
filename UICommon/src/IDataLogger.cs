namespace UICommon
{
    /// <summary>
    /// A sink for log lines.
    /// </summary>
    public interface IDataLogger
    {
        void Log(string msg);
    }
}
