/*
 * A fixed-capacity ring buffer that overwrites its oldest item when full and reports changes to
 * bound views through CollectionChanged. Items live in one array, and logical index i maps to slot
 * (startIndex + i) % capacity, so index 0 is always the oldest item. Add, Clear, the indexer
 * setter and the Capacity setter each end by raising an event. With throttling on, Adds are
 * counted, and either a DispatcherTimer tick or crossing a quarter of capacity raises a single
 * Reset in place of one event per item. The constructor creates the timer in InitBuffering before
 * the EnableNotifyThrottling setter uses it, so that order is required.
 */
using System;

using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Threading;

namespace UICommon
{
    public class CircularList<T> :
        INotifyCollectionChanged, ICollection<T>
    {


        /// <summary>
        /// Tick interval in milliseconds; while the timer runs, buffered adds are flushed within
        /// about this long.
        /// </summary>
        const int TIMER_INTERVAL = 100;
        /// <summary>
        /// Each list has its own timer. It stops on a tick with nothing to notify, and a throttled
        /// Add starts it again, so an idle list is not kept alive by its timer.
        /// </summary>
        DispatcherTimer _pulseNotifyDataChanged;



        /// <summary>
        /// Counts adds and indexer writes since the last Reset; IssueNotify sets it back to zero.
        /// </summary>
        int _pointsAddedOrModifiedSinceLastNotify = 0;
        /// <summary>
        /// Replaced in InitBuffering by capacity / 4, with a minimum of 1.
        /// </summary>
        int _pointsToBufferBeforeNotifying = 1;

        bool _enableNotifyThrottling;


        /// <summary>
        /// Throttling is off here, so each Add that does not overwrite raises its own Add event.
        /// </summary>
        public CircularList(int capacity)
            : this(capacity, false)
        {

        }

        public CircularList(int capacity, string description)
            : this(capacity, false)
        {
            _description = description;
        }


        /// <summary>
        /// Allocates the array and creates the timer before setting EnableNotifyThrottling, whose
        /// setter starts or stops that timer.
        /// </summary>
        public CircularList(int capacity, bool enableNotifyThrottling)
        {
            _capacity = capacity;
            _array = new T[capacity];

            InitBuffering();

            EnableNotifyThrottling = enableNotifyThrottling;
        }


        bool EnableNotifyThrottling
        {
            get { return _enableNotifyThrottling; }
            set
            {
                _enableNotifyThrottling = value;
                if (_enableNotifyThrottling)
                {
                    _pulseNotifyDataChanged.IsEnabled = true;
                    _pulseNotifyDataChanged.Start();
                }
                else
                {
                    _pulseNotifyDataChanged.IsEnabled = false;
                    _pulseNotifyDataChanged.Stop();
                }
            }
        }



        void InitBuffering()
        {

            _pulseNotifyDataChanged = new DispatcherTimer();
            _pulseNotifyDataChanged.Interval = TimeSpan.FromMilliseconds(TIMER_INTERVAL);
            _pulseNotifyDataChanged.Tick += new EventHandler(_pulseNotifyDataChanged_Tick);
            // Example: capacity 100 gives 25, so the 26th pending add raises Reset at once;
            // capacity 3 gives 0, which is raised to 1.
            _pointsToBufferBeforeNotifying = _capacity / 4;
            if (_pointsToBufferBeforeNotifying < 1)
                _pointsToBufferBeforeNotifying = 1;
        }



        /// <summary>
        /// Flushes pending changes as one Reset; a tick with nothing pending stops the timer until
        /// the next throttled Add starts it.
        /// </summary>
        void _pulseNotifyDataChanged_Tick(object sender, EventArgs e)
        {
            if (_pointsAddedOrModifiedSinceLastNotify > 0)
                IssueNotify();
            else
                _pulseNotifyDataChanged.Stop();
        }



        int hitcountAdd = 0;
        public void Add(T item)
        {
            hitcountAdd++;
            // Example: with capacity 4, start 2 and count 4, the item goes to slot (2 + 4) % 4 =
            // 2, the oldest slot, and the start becomes 3.
            var insertionIndex = (startIndex + _count) % _capacity;
            // When full, the start moves past the overwritten item and the count stays at
            // capacity. The start is wrapped too, so it cannot overflow on a long stream.
            bool overwritten = startIndex + _count >= _capacity;
            if (overwritten)
            {
                startIndex = (startIndex + 1) % _capacity;
            }
            else
            {
                _count++;
            }
            _array[insertionIndex] = item;

            if (_enableNotifyThrottling)
            {
                _pointsAddedOrModifiedSinceLastNotify++;
                _pulseNotifyDataChanged.Start();

                // The test is strictly greater, so with a threshold of 25 the Reset fires on the
                // 26th pending change; smaller bursts wait for the tick.
                if (_pointsAddedOrModifiedSinceLastNotify > _pointsToBufferBeforeNotifying)

                    IssueNotify();
            }
            else
            {
                // An overwrite also drops the oldest item, so it raises Reset rather than Add.
                if (overwritten)
                    IssueNotify();
                else if (CollectionChanged!=null)
                    CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item));
            }
        }

        int hitcountIssueNotify = 0;
        /// <summary>
        /// Only a Reset is ever sent, so listeners must rebuild from the enumerator; the pending
        /// counter is cleared even when there are no subscribers.
        /// </summary>
        void IssueNotify()
        {
            hitcountIssueNotify++;
            if (CollectionChanged != null)
            {
                CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset ));
            }

            _pointsAddedOrModifiedSinceLastNotify = 0;
        }



        public void RaiseListChanged()
        {
            IssueNotify();
        }


        int startIndex;
        public T this[int index]
        {
            get
            {
                lock (locker)
                {
                    // Callers must keep index within 0 to Count - 1; for any non-negative index,
                    // the modulo picks a slot inside the array.
                    return _array[(startIndex + index) % _capacity];
                }
            }
            set
            {
                lock (locker)
                {
                    _array[(startIndex + index) % _capacity] = value;
                    _pointsAddedOrModifiedSinceLastNotify++;
                }
                // A write raises a Reset immediately, even with throttling on.
                IssueNotify();
            }
        }

        public void Clear()
        {
            lock (locker)
            {
                // The array is kept, so old items remain referenced until overwritten. Contains
                // and IndexOf look only at the first Count slots, so they no longer find them.
                _count = 0;
                startIndex = 0;
            }
            IssueNotify();
        }
        string _description = "";

        public IEnumerator<T> GetEnumerator()
        {
            lock (locker)
            {
                // The lock stays held across each yield, until enumeration finishes or the
                // enumerator is disposed.
                for (int ctr = 0; ctr < _count; ctr++)
                {
                    var idx = (ctr + startIndex) % _capacity;
                    yield return _array[idx];
                }
            }
        }

        // Member count tracking
        int _count;
        public int Count
        {
            get { return _count; }
        }

        T[] _array;
        int _capacity;

        public int Capacity
        {
            get { return _capacity; }
            // Resizing drops every item, allocates a new array and raises a Reset.
            set
            {
                _capacity = value;
                _count = 0;
                startIndex = 0;
                _array = new T[_capacity];
                IssueNotify();
            }
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        #region Some of these are problematic for this implementation
        public int IndexOf(T item)
        {
            var index = Array.IndexOf(_array, item, 0, _count);
            // Maps the physical slot back to a logical position: with capacity 4 and start 3, slot
            // 1 gives ((1 - 3) + 4) % 4 = 2.
            return index == -1 ?
                    -1 :
                (((index - startIndex % _capacity) + _capacity) % _capacity);
        }

        object locker = new object();
        public bool Contains(T item)
        {
            // Until the list is full the start is 0, so the items are the first Count slots.
            return Array.IndexOf(_array, item, 0, _count) > -1;
        }

        /// <summary>
        /// Copies in logical order, oldest first; the target must have room for Count items from
        /// arrayIndex onward.
        /// </summary>
        public void CopyTo(T[] array, int arrayIndex)
        {
            foreach (T item in this)
            {
                array[arrayIndex++] = item;
            }
        }

        public bool IsReadOnly { get; set; }

        public bool Remove(T item)
        {
            throw new NotSupportedException();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        #endregion
    }
}
