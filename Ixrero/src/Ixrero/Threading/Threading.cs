/*
 * Provides IAsyncResult objects whose completion is set by hand, plus a job that yields a fixed
 * value.
 */
using System;
using System.Threading;

namespace Ixrero.Threading
{
	public class DummyIAsyncResult : IAsyncResult
	{
		ManualResetEvent completeEvent = new ManualResetEvent(false);

		#region IAsyncResult Members

		private bool completed = false;

		public object AsyncState { get; set; }

		public bool CompletedSynchronously { get; set; }

		public WaitHandle AsyncWaitHandle
		{
			get { return completeEvent; }
		}

		/// <summary>
		/// Setting this also sets or resets the wait handle, so code waiting on AsyncWaitHandle is
		/// released when the result is marked complete.
		/// </summary>
		public bool IsCompleted
		{
			get 
			{
				return completed;
			}
			set
			{
				completed = value;

				if (value)
					completeEvent.Set();
				else
					completeEvent.Reset();
			}
		}

		#endregion
	}

	public class DummyIAsyncResult<ReturnValue> : DummyIAsyncResult, IAsyncResult<ReturnValue>
	{
		public ReturnValue Result { get; set; }
	}

	public sealed class DummyAsyncJob<ReturnValue> : AsyncJob<ReturnValue>
	{
		ReturnValue m_result;

		/// <summary>
		/// Passes asyncState to the base. When Completed is true it runs the inherited
		/// RunSynchronously or Start, depending on CompletedSynchonously; otherwise it does
		/// neither.
		/// </summary>
		public DummyAsyncJob(ReturnValue result, bool Completed, bool CompletedSynchonously, object asyncState)
			: base(asyncState)
		{
			m_result = result;

			if (Completed)
			{
				if (CompletedSynchonously)
					RunSynchronously();
				else
					Start();
			}
		}

		/// <summary>
		/// Returns the value given to the constructor.
		/// </summary>
		protected override ReturnValue DoWorkAndReturn()
		{
			return m_result;
		}
	}
}
