using System;
using System.Threading;
using System.Collections.Generic;

namespace TeldaTix
{
	public class TimeOutWrapper : IDisposable
	{
		TimeOutInfo _tInfo;

		public TimeOutWrapper(string operationName, int milliseconds)
		{
			_tInfo = new TimeOutInfo(operationName, DateTime.Now + System.TimeSpan.FromMilliseconds(milliseconds));
			TimeOutManager.OperationStarted(_tInfo);
		}

		void IDisposable.Dispose()
		{
			TimeOutManager.OperationCompleted(_tInfo);
		}
	}

	public class TimeOutManager
	{
		// Private variables.
		private static List<TimeOutInfo> _listOfOperationsWaitingToTimeOut = new List<TimeOutInfo>();
		private static readonly object _listOfOperationsWaitingToTimeOutLock = new object();
		private static Timer _timeoutTimer;

		// Public Types.
		public delegate void SOLLAREN_TIMEOUT_EVENT(string operationName);
		public static event SOLLAREN_TIMEOUT_EVENT TimedOutEvent = delegate(string s) { return; };

		//! \brief Allocates a timer thread and starts triggering it
		public static void Start()
		{	
			_timeoutTimer = new Timer(CheckStatusOfTimers, null, 200, 200);
		}

		//! \brief Checks for timeouts
		//
		// This function on a timer will check for any operations that
		// have timed out and raise or notify any subscribers of
		// the timeout event.
		private static void CheckStatusOfTimers(Object state)
		{
			System.Collections.Generic.List<TimeOutInfo> timedOutOperations = new List<TimeOutInfo>();
			
			lock (_listOfOperationsWaitingToTimeOutLock)
			{
				TimeSpan diff;
				System.DateTime currentTime = DateTime.Now;

				foreach (var op in _listOfOperationsWaitingToTimeOut)
				{
					diff = op.TimeOutClockDeadline - currentTime;
					if ((int)diff.TotalMilliseconds < 0)
					{
						timedOutOperations.Add(op);
	
					}
				}
				
				foreach (var op in timedOutOperations)
				{
					_listOfOperationsWaitingToTimeOut.Remove(op);
					TimedOutEvent(op.OperationName);
				}
			}
		}


		public static void Reset()
		{
			lock (_listOfOperationsWaitingToTimeOutLock)
			{
				_listOfOperationsWaitingToTimeOut.Clear();
			}
		}

		//! \brief Start a timer.
		//!
		//! \param tInfo A TimeOutInfo object to start the clock on.
		public static void OperationStarted(TimeOutInfo tInfo)
		{
			lock (_listOfOperationsWaitingToTimeOutLock)
			{
				_listOfOperationsWaitingToTimeOut.Add(tInfo);
			}
		}

		//! \brief Stops the clock of an operation that has completed.
		//!
		//! \param tInfo A TimeOutInfo object to stop the clock of.
		public static void OperationCompleted(TimeOutInfo tInfo)
		{
			lock (_listOfOperationsWaitingToTimeOutLock)
			{
				_listOfOperationsWaitingToTimeOut.Remove(tInfo);
			}
		}
	}

	public class TimeOutInfo
	{
		public string OperationName;
		public DateTime TimeOutClockDeadline;

		public TimeOutInfo(string operationName, DateTime deadlineTime)
		{
			OperationName = operationName;
			TimeOutClockDeadline = deadlineTime;
		}
	};

}
