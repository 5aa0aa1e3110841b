/*
 * Completion handle that carries the caller's object and a completed flag set by MarkAsCompleted.
 * It supplies no wait handle, so callers poll IsCompleted.
 */
using System;
using System.Threading;

namespace SwordFish.GameUtil
{
	// Stores info pertaining to task completion.
	public class AsyncTaskResult : IAsyncResult
	{
		protected bool _isCompleted;
		protected object _asyncUserObject;

		#region IAsyncResult Members

		public virtual object AsyncState
		{
			get { return _asyncUserObject; }
		}

		public virtual WaitHandle AsyncWaitHandle
		{
			get { return null; }
		}

		public virtual bool CompletedSynchronously
		{
			get { return false; }
		}

		public virtual bool IsCompleted
		{
			get { return _isCompleted; }
		}
		
		#endregion

		public AsyncTaskResult(object userObject)
		{
			_asyncUserObject = userObject;
		}

		// Marks this async task as completed.
		internal void MarkAsCompleted()
		{
			_isCompleted = true;
		}
	}
}
