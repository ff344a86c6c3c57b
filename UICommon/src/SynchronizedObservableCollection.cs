using System.Collections.ObjectModel;

namespace UICommon
{
    /// <summary>
    /// Collection that notifies a bound view when items are added, inserted or removed.
    /// </summary>
    public class SynchronizedObservableCollection<T> : ObservableCollection<T>
    {
    }
}
