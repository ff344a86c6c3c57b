using System;
using System.Collections.ObjectModel;

namespace UICommon
{
	/// <summary>
	/// Queue-like class based on ObservableCollection
	/// </summary>
	public class ObservableQueue<T> : ObservableCollection<T>
	{
		int _capacity;
		object locker = new object();

		String _description = "";

		/// <summary>
		/// Constructor.
		/// </summary>
		public ObservableQueue( int capacity )
		{
			_capacity = capacity;
		}
		public ObservableQueue( int capacity, String description) : this ( capacity )
		{
			_description = description;
		}
		/// <summary>
		/// Same functionality as Enqueue
		/// </summary>
		new public void Add( T item )
		{
			// A negative capacity turns off trimming; zero or positive keeps the newest items,
			// e.g. capacity 3 holding a,b,c then Add(d) leaves b,c,d; capacity 0 keeps
			// only the item just added.
			if ( _capacity >= 0 )
			{
				while ( this.Count > 0 && this.Count >= _capacity )
					this.RemoveAt( 0 );
			}
			base.Add( item );
		}
		public void Enqueue( T item)
		{
			if ( _capacity >= 0 )
			{
				while ( this.Count > 0 && this.Count >= _capacity )
					this.RemoveAt( 0 );
			}
			base.Add( item );
		}

		/// <summary>
		/// Returns default(T) on an empty queue, so for reference types null cannot be told apart
		/// from a stored null.
		/// </summary>
		public T Dequeue()
		{
			T t = default(T);
			if( Count > 0 )
			{
				t = this[0];
				RemoveAt(0);
			}
			return t;
		}
		public int Capacity
		{
			get 
			{
				return _capacity;

			}
			// Lowering the capacity does not trim at once; excess items go only on the next Add or
			// Enqueue.
			set
			{
				_capacity = value;
			}
		}

	}
}
