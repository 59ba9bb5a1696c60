using System;
using System.Collections.Generic;
using System.Threading;

namespace RALBEREN.EvmeFen.Utils
{
    /// <summary>
    /// Worker thread
    /// </summary>
    public class Worker
    {
        #region Serializable Types

        /// <summary>
        /// Worker DoWork
        /// Delegate for the worker to call
        /// </summary>
        public delegate void DoWorkDelegate();

        /// <summary>
        /// Worker State Changed
        /// </summary>
        public delegate void StateChangedDelegate(WorkerState oldState, WorkerState newState);

        /// <summary>
        /// Worker Machine States
        /// </summary>
        [Serializable]
        public enum WorkerState
        {
            /// <summary>
            /// Only the pairs in _validStateTransitions may occur; Final is reachable from every
            /// other state and has no way out.
            /// </summary>
            Initial,
            /// <summary>
            /// Waiting for Run or Exit.
            /// </summary>
            Idle,
            /// <summary>
            /// Run was signalled; now waiting out WaitTime.
            /// </summary>
            Running,
            /// <summary>
            /// DoWork handlers are executing.
            /// </summary>
            Working,
            Final
        }

        #endregion
        #region Private Data

        /// <summary>
        /// DoWork Delegate the user passes in.
        /// </summary>
        private DoWorkDelegate _doWork;

        /// <summary>
        /// Wait time between runs of the worker.
        /// </summary>
        private TimeSpan _waitTime = TimeSpan.FromMinutes(10);

        /// <summary>
        /// Worker State
        /// </summary>
        private WorkerState _state;

        /// <summary>
        /// Delegate the user passes in for State Change notifications.
        /// </summary>
        private StateChangedDelegate _stateChanged;

        /// <summary>
        /// Table of valid state transitions.
        /// </summary>
        private readonly List<Tuple<WorkerState, WorkerState>> _validStateTransitions = new List<Tuple<WorkerState, WorkerState>>()
        {
            Tuple.Create(WorkerState.Initial, WorkerState.Idle),
            Tuple.Create(WorkerState.Initial, WorkerState.Final),

            Tuple.Create(WorkerState.Idle,    WorkerState.Running),
            Tuple.Create(WorkerState.Idle,    WorkerState.Final),

            Tuple.Create(WorkerState.Running, WorkerState.Working),
            Tuple.Create(WorkerState.Running, WorkerState.Final),

            Tuple.Create(WorkerState.Working, WorkerState.Idle),
            Tuple.Create(WorkerState.Working, WorkerState.Final),
        };

        /// <summary>
        /// Initialization event/handle.
        /// <para>User must set before creating the worker thread.</para>
        /// </summary>
        private ManualResetEvent _initialize = new ManualResetEvent(false);

        /// <summary>
        /// Worker Exit event/handle.
        /// <para>User must set before creating the worker thread.</para>
        /// </summary>
        private ManualResetEvent _exit = new ManualResetEvent(false);

        /// <summary>
        /// Run event/handle. Worker won't run unless this event is set.
        /// <para>User must set before creating the worker thread.</para>
        /// </summary>
        private ManualResetEvent _run = new ManualResetEvent(false);

        #endregion
        #region Constructor

        /// <summary>
        /// Setup before a worker can be started.
        /// </summary>
        public Worker()
        {
            // The loop starts on a pool thread at once and blocks on Initialize or Exit, so events
            // and handles must be configured before signalling, and swapping a handle after the
            // wait starts has no effect on it.
            ThreadPool.QueueUserWorkItem(WorkerThreadProcedure);
        }

        #endregion
        #region Public Member Functions

        /// <summary>
        /// Gets or sets the wait time between runs of the worker.
        /// </summary>
        public TimeSpan WaitTime
        {
            // Read fresh each cycle, so a change applies at the next wait.
            get => _waitTime;
            set => _waitTime = value;
        }

        /// <summary>
        /// DoWork Delegate Event
        /// </summary>
        public event DoWorkDelegate DoWork
        {
            // Lock-free add: retry until no other thread replaced _doWork between read and swap.
            add
            {
                DoWorkDelegate initial, computed;
                do
                {
                    initial = _doWork;
                    computed = (DoWorkDelegate)System.Delegate.Combine(initial, value);
                } while (initial != Interlocked.CompareExchange(ref _doWork, computed, initial));
            }
            // Lock-free remove with the same retry as add.
            remove
            {
                DoWorkDelegate initial, computed;
                do
                {
                    initial = _doWork;
                    computed = (DoWorkDelegate)System.Delegate.Remove(initial, value);
                } while (initial != Interlocked.CompareExchange(ref _doWork, computed, initial));
            }
        }

        /// <summary>
        /// Gets the Worker state
        /// </summary>
        public WorkerState State => _state;

        /// <summary>
        /// State Changed Delegate Event
        /// </summary>
        public event StateChangedDelegate StateChanged
        {
            // Same compare-and-swap retry as DoWork, so subscribers can change while the worker
            // thread raises the event.
            add
            {
                StateChangedDelegate initial, computed;
                do
                {
                    initial = _stateChanged;
                    computed = (StateChangedDelegate)System.Delegate.Combine(initial, value);
                } while (initial != Interlocked.CompareExchange(ref _stateChanged, computed, initial));
            }
            // Compare-and-swap retry, as for add.
            remove
            {
                StateChangedDelegate initial, computed;
                do
                {
                    initial = _stateChanged;
                    computed = (StateChangedDelegate)System.Delegate.Remove(initial, value);
                } while (initial != Interlocked.CompareExchange(ref _stateChanged, computed, initial));
            }
        }

        #endregion
        #region Local Functions

        /// <summary>
        /// Function to handle state changes.
        /// <para>Must be called before the next handle index.
        /// Other index ordering will result in exceptions. </para>
        /// </summary>
        /// <param name="state"></param>
        private void handleStateChange(WorkerState state)
        {
            // First test for a valid state transition
            if (!_validStateTransitions.Contains(Tuple.Create(_state, state)))
                throw new ArgumentException($"Invalid state transition, current state: {_state}, new state: {state}", nameof(state));

            // What's the old state
            WorkerState old = _state;

            // Update to the new state
            _state = state;

            // Deferred Notification
            StateChangedDelegate stateChanged = _stateChanged;
            // Local copy keeps a handler removed at the same time from leaving a null to invoke.
            if (stateChanged == null)
                return;

            // Handlers run on the worker thread; an exception here escapes WorkerThreadProcedure on a pool
            // thread.
            stateChanged.Invoke(old, state);
        }

        /// <summary>
        /// Gets or sets the Initialize event/handle.
        /// <para>User must set before creating the worker thread.</para>
        /// </summary>
        public ManualResetEvent Initialize { get => _initialize; set => _initialize = value; }

        /// <summary>
        /// Gets or sets the Worker Exit event/handle.
        /// <para>User must set before creating the worker thread.</para>
        /// </summary>
        public ManualResetEvent Exit { get => _exit; set => _exit = value; }

        /// <summary>
        /// Gets or sets the Run event/handle. Worker won't run unless this event is set.
        /// <para>User must set before creating the worker thread.</para>
        /// </summary>
        public ManualResetEvent Run { get => _run; set => _run = value; }

        /// <summary>
        /// Worker thread procedure, runs on the thread pool.
        /// </summary>
        /// <param name="state"></param>
        private void WorkerThreadProcedure(object state)
        {
            // Worker Initialize Wait for Signal, an Exit signal goes straight to Final
            if (WaitHandle.WaitAny(new WaitHandle[] { Exit, Initialize }) == 1)
            {
                // Initialization Complete - Ready to Run
                handleStateChange(WorkerState.Idle);

                // Worker Loop
                bool done = false;
                // Run is a ManualResetEvent, so while it stays set the loop repeats each WaitTime
                // without new signals.
                while (!done)
                {
                    // Wait for the Worker To Run or Exit - If the Exit event is signaled stop running.
                    WaitHandle[] handles = { Exit, Run };
                    // WaitAny returns the lowest signalled index, so Exit wins over Run when both
                    // are set.
                    if (Exit == null || Run == null || WaitHandle.WaitAny(handles) == 0)
                    {
                        // Leaves through Final, skipping the remaining steps of this pass.
                        done = true;
                        continue; // Make sure the Worker isn't signaled.
                    }

                    // Run the Worker
                    handleStateChange(WorkerState.Running);

                    // Wait for the wait time to elapse, or until exit is signaled.
                    if (Exit == null)
                    {
                        // Exit became null after Running; Running to Final is a valid transition.
                        done = true;
                        continue; // Make sure the Worker isn't signaled.
                    }

                    // Exit signalled during the wait; the loop restarts and the next check catches
                    // Exit, going Running to Final.
                    if (Exit.WaitOne(WaitTime, false))
                        continue; // Make sure the Worker isn't signaled.

                    // Execute the Work
                    handleStateChange(WorkerState.Working);

                    // Snapshot so concurrent add/remove cannot change the list mid-invocation.
                    DoWorkDelegate doWork = _doWork;
                    if (doWork != null)
                    {
                        // Any handler exception is swallowed so the loop and state sequence
                        // continue; a throwing handler also stops later handlers in that run.
                        try
                        {
                            doWork.Invoke();
                        }
// ReSharper disable once EmptyGeneralCatchClause
                        catch
                        { 
                        }
                    }

                    // Stop running
                    handleStateChange(WorkerState.Idle);
                }
            }

            // Final
            handleStateChange(WorkerState.Final);
        }

        #endregion
    }
}
