/*
 * An IAsyncResult that the working code finishes by calling Complete or Fail. Each of these sets
 * the wait handle, if one was ever requested, and then runs the callback on the calling thread.
 * AsyncWaitHandle creates the handle lazily under a lock and starts it set if the work has already
 * finished, so a late waiter does not block. Failure and completion are separate flags. A failed
 * result reports IsCompleted false unless Completed was also set.
 */
using System;
using System.Threading;

namespace DrunkLib.Util
{
    /// <summary>
    /// Utilizzato per il async BeatGame, permette l'uso della AsyncWaitHandle
    /// </summary>
    public class DrunkAsyncResult : IAsyncResult, IDisposable
    {

        #region member

        AsyncCallback callback;

        object state;

        /// <summary>
        /// Set only by Fail; it never touches completed.
        /// </summary>
        volatile bool failed;

        /// <summary>
        /// Holds the message given to Fail(string); Fail() without a message leaves it unchanged.
        /// </summary>
        public volatile string error = string.Empty;

        volatile ManualResetEvent wait_handle;

        object locker = new object();

        volatile bool completed;

        #endregion

        #region constructors

        public DrunkAsyncResult()
            : this(null, null)
        { }

        public DrunkAsyncResult(AsyncCallback callback, object state)
        {
            this.callback = callback;
            this.state = state;
            this.failed = false;
            this.error = string.Empty;
        }

        #endregion
        #region metodi
        /// <summary>
        /// asincrononi
        /// </summary>
        public void Fail(string msg)
        {
            error = msg;
            // The message is stored before Fail signals or calls back, so waiters and the callback
            // can read it.
            Fail();
        }

        /// <summary>
        /// asincrononi
        /// </summary>
        public void Fail()
        {
            failed = true;

            if (wait_handle != null)
            {
                wait_handle.Set();
            }

            if (callback != null)
            {
                callback(this);
            }
        }

        /// <summary>
        /// asincrononi
        /// </summary>
        public void Complete()
        {
            // The flag is set before signalling, so anything woken by the handle or run as the
            // callback reads IsCompleted as true.
            completed = true;

            if (wait_handle != null)
            {
                wait_handle.Set();
            }

            if (callback != null)
            {
                callback(this);
            }
        }
        #endregion

        #region IAsyncResult Members

        public object AsyncState
        {
            get { return state; }
        }

        public WaitHandle AsyncWaitHandle
        {
            get
            {
                lock (locker)
                {
                    // A handle created after Complete or Fail starts already set.
                    if (wait_handle == null)
                    {
                        wait_handle = new ManualResetEvent(false);

                        if (completed || failed)
                        {
                            wait_handle.Set();
                        }
                    }
                }
                return wait_handle;
            }
        }

        public bool CompletedSynchronously { get; set; }

        public bool IsFailed
        {
            get { return failed; }
        }

        public bool IsCompleted
        {
            get { return completed; }
        }

        /// <summary>
        /// Set by the thread that does the work; read back as IsCompleted.
        /// </summary>
        public bool Completed
        {
            get { return completed; }
            // Setting this directly neither signals the handle nor runs the callback; only
            // Complete and Fail do.
            set { completed = value; }
        }

        /// <summary>
        /// Whether the work succeeded.
        /// </summary>
        public bool Result { get; set; }

        #endregion
        #region IDisposable Members

        /// <summary>
        /// if (Syncronous) using var.Complete()
        /// else using var.AsyncWaitHandle.WaitOne()
        /// </summary>
        public void Dispose()
        {
            // The handle exists only if AsyncWaitHandle was read, so there may be nothing to
            // close.
            if (wait_handle != null)
            {
                wait_handle.Close();
            }
        }

        #endregion
    }
}
