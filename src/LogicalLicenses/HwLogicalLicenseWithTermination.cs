/*
 * Drives a delayed forced restart when a hardware license that was once enabled loses its enabled
 * state. OnChanged records the event type and calls UpdateTerminationStatus, which latches the
 * enabled state and, once RequiresExit holds, calls IssueTerminationWarning to add an entry due 24
 * hours later to a static list. IssueTerminationWarning also starts a single background monitor
 * thread. That thread sleeps until the next countdown warning is due or until it is signalled,
 * drops entries whose licenses no longer require exit, shows the warnings, and at the earliest
 * deadline logs the affected features and asks the host to exit and restart. All static state, and
 * each instance's record of issued warnings, is guarded by one shared lock; SetExiting stops the
 * monitor.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Threading;
using Agilent.SA.InstInterfaces;
using Agilent.SA.LicenseCommonInterfaces;
using Agilent.SA.LogicalLicenseInterfaces;
using Agilent.SA.LogicalLicenses;
using Agilent.SA.PhysicalLicenseInterfaces;
using Agilent.SA.SystemInternal;
using Agilent.SA.Utils;
using Keysight.Ccl.Api;

namespace Agilent.SA.LogicalLicenses
{
    public abstract class HwLogicalLicenseWithTermination : LogicalLicenseBase
    {
        /// <summary>
        /// Thirty minutes in milliseconds: the longest the monitor sleeps, so license status is
        /// rechecked at least this often even when nothing signals it.
        /// </summary>
        const int MaxWaitBeforeStatusCheck = 1800000;          // Cannot be more than about 24 days (WaitOne takes an int)
        /// <summary>
        /// Guards every static field here and each instance's _messagesIssued; callers such as the
        /// monitor re-enter it, which the reentrant Monitor lock allows.
        /// </summary>
        protected static object _termStaticStateLock = new object();
        /// <summary>
        /// The only monitor thread, or null when none runs; the thread clears it itself when the
        /// list empties or an exit is forced, so the next warning can start a new one.
        /// </summary>
        static Thread _terminationThread = null;
        /// <summary>
        /// Manual-reset event that cuts the monitor's wait short; it stays set until the monitor
        /// calls Reset under the lock, so a Set made while the monitor is busy is not lost.
        /// </summary>
        static ManualResetEvent _terminationCheckEvent = new ManualResetEvent(false);
        /// <summary>
        /// Chooses between the expired and removed message keys when warnings are displayed.
        /// </summary>
        protected LogicalLicenseEventType _lastChangeEvent = LogicalLicenseEventType.ChangeUnknown;
        /// <summary>
        /// Once true, the monitor leaves its loop at the next check, and any later monitor thread
        /// ends before its first pass.
        /// </summary>
        static bool _exiting = false;
        /// <summary>
        /// One-way latch: set when State is first seen true and never cleared here, so a later
        /// false State means lost functionality.
        /// </summary>
        protected bool _everEnabled = false;
        /// <summary>
        /// List entry with the smallest ForceExitTime, which schedules every wait and warning; null
        /// when the list is empty.
        /// </summary>
        static TerminationEntry _earliestForceExit = null;
        /// <summary>
        /// Ordered and de-duplicated by TerminationEntry.CompareTo (Feature, then Version), so
        /// licenses with the same feature and version share one entry.
        /// </summary>
        static SortedSet<TerminationEntry> _expiredLicenses = new SortedSet<TerminationEntry>();
        /// <summary>
        /// Warning schedule shared by all licenses, ordered by descending TimeBeforeExit, so
        /// enumeration runs from 24 h down to 1 s.
        /// </summary>
        static SortedSet<TerminationMessage> _messages = new SortedSet<TerminationMessage>();
        /// <summary>
        /// Warnings this license has already shown; it is cleared when the license leaves the list
        /// and pruned when the earliest deadline moves.
        /// </summary>
        SortedSet<TerminationMessage> _messagesIssued = new SortedSet<TerminationMessage>();

        static HwLogicalLicenseWithTermination()
        {
            // Thirteen distinct thresholds: 24 h to 1 h use the PleaseRestartXSA key and 15 min to
            // 1 s use AutoRestartXSA, with a finer rounding granularity as the deadline nears.
            _messages.Add(new TerminationMessage(new TimeSpan(24, 0, 0), "PleaseRestartXSA", TerminationMessage.RoundToHours));
            _messages.Add(new TerminationMessage(new TimeSpan(12, 0, 0), "PleaseRestartXSA", TerminationMessage.RoundToHours));
            _messages.Add(new TerminationMessage(new TimeSpan(5, 0, 0), "PleaseRestartXSA", TerminationMessage.RoundToHalfHours));
            _messages.Add(new TerminationMessage(new TimeSpan(2, 0, 0), "PleaseRestartXSA", TerminationMessage.RoundToHalfHours));
            _messages.Add(new TerminationMessage(new TimeSpan(1, 0, 0), "PleaseRestartXSA", TerminationMessage.RoundToMinutes));
            _messages.Add(new TerminationMessage(new TimeSpan(0, 15, 0), "AutoRestartXSA", TerminationMessage.RoundToMinutes));
            _messages.Add(new TerminationMessage(new TimeSpan(0, 10, 0), "AutoRestartXSA", TerminationMessage.RoundToMinutes));
            _messages.Add(new TerminationMessage(new TimeSpan(0, 5, 0), "AutoRestartXSA", TerminationMessage.RoundToMinutes));
            _messages.Add(new TerminationMessage(new TimeSpan(0, 1, 0), "AutoRestartXSA", TerminationMessage.RoundToSeconds));
            _messages.Add(new TerminationMessage(new TimeSpan(0, 0, 15), "AutoRestartXSA", TerminationMessage.RoundToSeconds));
            _messages.Add(new TerminationMessage(new TimeSpan(0, 0, 10), "AutoRestartXSA", TerminationMessage.RoundToSeconds));
            _messages.Add(new TerminationMessage(new TimeSpan(0, 0, 5), "AutoRestartXSA", TerminationMessage.RoundToSeconds));
            _messages.Add(new TerminationMessage(new TimeSpan(0, 0, 1), "AutoRestartXSA", TerminationMessage.RoundToSeconds));
        }

        public HwLogicalLicenseWithTermination()
        {
        }

        // Start both the License State Check and the 'restart' check
        protected override void IssueTerminationWarning()
        {
            // The entry, the earliest-deadline update and the thread start happen under one lock,
            // so at most one monitor thread is created.
            lock (_termStaticStateLock)
            {
                // Don't add something to the expired list if it's already there
                //      This avoids resetting the fields to the defaults
                TerminationEntry term = new TerminationEntry(this);
                // Contains matches by Feature and Version, so a listed license keeps its original
                // deadline and the fresh 24-hour one is discarded.
                if (!_expiredLicenses.Contains(term))
                {
                    // Adds the entry with its deadline 24 hours from now.
                    _expiredLicenses.Add(term);

                    if (DebugSwitch.TraceVerbose)
                    {
                        Trace.WriteLine("Adding termination entry " + term.ToString(), this.GetType().Name);
                    }
                }

                // Runs even when nothing was added, so the earliest entry is always consistent
                // with the list.
                UpdateEarliestForceExit();

                if (_terminationThread == null)
                {
                    // The new thread blocks on this same lock before it reads any shared state, so
                    // it starts only after this method has finished updating the list.
                    _terminationThread = new Thread(TerminationMonitorThread);
                    // A background thread does not keep the process alive on shutdown.
                    _terminationThread.IsBackground = true;
                    _terminationThread.Name = "HwOptionTerminationMonitor";
                    _terminationThread.Priority = ThreadPriority.BelowNormal;
                    _terminationThread.Start();
                    Thread.Sleep(50);           // Give the thread a moment to start it's wait state before you proceed with anything else.
                }
            }
        }

        protected override void DisplayTerminationWarningMessage(int seconds)
        {
            // seconds is the time left before the earliest forced exit, as rounded by the monitor.
            lock (_termStaticStateLock)
            {
                // Several overdue thresholds with the same key produce one display. For example,
                // with 10 minutes left and nothing issued, the 24 h to 1 h entries give one Please
                // message and the 15 and 10 minute entries give one Auto message.
                string lastKey = string.Empty;          // Make sure to only do one on a timeslot
                foreach (TerminationMessage msg in _messages)
                {
                    // A threshold is due once the remaining time has fallen to or below it;
                    // already issued thresholds are skipped.
                    if (msg.TimeBeforeExit.TotalSeconds >= seconds && !_messagesIssued.Contains(msg))
                    {
                        string key = (_lastChangeEvent == LogicalLicenseEventType.Expired) ?
                                                msg.ExpiredMessageKey : msg.RemovedMessageKey;

                        if (lastKey != key)
                        {
                            lastKey = key;
                            // Uses the rounding of the first, and largest, due threshold for this
                            // key.
                            DisplayTerminationWarningMessage(seconds, lastKey, msg.RoundTo);
                        }
                        // Due thresholds are marked as issued even when their display was merged
                        // into an earlier one, so they never show later.
                        _messagesIssued.Add(msg);           // Prevent repeats
                    }
                }
            }
        }

        public override void OnChanged(PhysicalLicenseKey key, PhysicalLicenseChangedEventArgs args)
        {
            // Stored before base processing so that any warning shown afterward uses the expired
            // or removed wording for this event.
            _lastChangeEvent = TranslateEventType(args.EventType);
            base.OnChanged(key, args);
            UpdateTerminationStatus();
        }

        public static void SetExiting()
        {
            // The flag is set before the event, so the woken thread sees it right after WaitOne
            // returns.
            _exiting = true;
            _terminationCheckEvent.Set();
            try
            {
                if (_terminationThread != null)
                {
                    // Blocks until the monitor leaves its loop; the exit checks after WaitOne and
                    // after its one-second sleep keep this wait short.
                    _terminationThread.Join();
                    _terminationThread = null;
                }
            }
            catch
            {
                // mostly to catch the Join calling myself :(
            }
        }

        #region Protected methods

        protected virtual void UpdateTerminationStatus()
        {
            // Updates the latch first so that RequiresExit below sees the current enabled history.
            if (RecordHighFunctionality())
            {
                if (DebugSwitch.TraceInfo)
                {
                    Trace.WriteLine(string.Format("{0} new high functionality; {1}", this.ToString(), 
                                                    HighFunctionalityDisplayText), DebugSwitch.DisplayName);
                }
            }
            // A license that was enabled and is now off is listed once; IssueTerminationWarning
            // also guards against duplicates by Feature and Version.
            if (RequiresExit && !InTerminationList)
            {
                IssueTerminationWarning();
            }
            // Prompts a running monitor to recheck at once, so a restored license is dropped
            // without waiting out the current timeout.
            if (_terminationThread != null)
            {
                _terminationCheckEvent.Set();
            }
        }

        /// <summary>
        /// Text for trace output; derived classes can replace it to describe their own latch.
        /// </summary>
        protected virtual String HighFunctionalityDisplayText
        {
            get { return "ever enabled = " + _everEnabled.ToString(); }
        }



        protected bool InTerminationList
        {
            get
            {
                // Searches by license object rather than the set's Feature and Version comparison,
                // so it answers for this instance specifically.
                bool res = false;

                lock (_termStaticStateLock)
                {
                    foreach (TerminationEntry entry in _expiredLicenses)
                    {
                        if (object.Equals(entry.License, this))
                        {
                            res = true;
                            break;
                        }
                    }
                }

                return res;
            }
        }

        protected virtual bool RecordHighFunctionality()
        {
            bool changed = false;

            // Returns true only on the first false-to-true transition; later calls return false.
            lock (_termStaticStateLock)
            {
                // Logic for normal (once high functionality, always high functionality)
                if (State && !_everEnabled)
                {
                    _everEnabled = true;
                    changed = true;
                }
            }
            return changed;
        }



        /// <summary>
        /// CheckStatus also uses this to decide whether a listed license may leave the list;
        /// derived classes may redefine when an exit is needed.
        /// </summary>
        protected virtual bool RequiresExit
        {
            get
            {
                // Typical case: tell if it has been reduced
                if (_everEnabled && !State)
                {
                    return true;
                }

                return false;
            }
        }
        #endregion

        #region Termination Processing (static)

        /// <summary>
        /// A list of items which have high functionality but whose license status has been removed,
        /// increased in expiration time, or made permanent.  This issues restart warnings, and eventually
        /// restarts the system.
        /// </summary>
        static void TerminationMonitorThread()
        {
            // Services are no longer referenceable after the instrument has exited
            //      Hold onto diag runtime data here for those critical messages
            IDiagRuntimeData diags = InstrumentServiceProvider.GetService<IDiagRuntimeData>();
            // Diagnostics may be absent; every use below checks for null.
            if (diags != null)
            {
                diags.AddCodeMarkerIf(DebugSwitch.TraceInfo, DiagRuntimeCategory.MeasurementDataInc, "Starting thread ...");
            }

            // Each pass waits, rechecks license status, then either warns or forces the exit.
            while (!_exiting)
            {
                TimeSpan waitAmount = TimeSpan.Zero;
                int timeout = 0;
                lock (_termStaticStateLock)
                {
                    // Nothing is scheduled, so the thread ends.
                    if (_earliestForceExit == null)
                    {
                        break;
                    }

                    waitAmount = _earliestForceExit.ForceExitTime - DateTime.Now;
                    // Computed under the lock so that the earliest entry and its issued warnings
                    // cannot change while being read.
                    timeout = ComputeWaitMS();
                }

                if (DebugSwitch.TraceVerbose)
                {
                    Trace.WriteLine
                        (string.Format("HwOptionTerminationMonitor entering WaitOne({0} ms)", timeout),
                        DebugSwitch.DisplayName);
                }

                // Either we moved past one another, or someone asked us to check status
                _terminationCheckEvent.WaitOne(timeout);
                // Checked both before and after the settle delay, so SetExiting's Join waits at
                // most about one second.
                if (_exiting)
                {
                    break;
                }
                Thread.Sleep(1000);     // Give things a moment to settle;
                if (_exiting)
                {
                    break;
                }

                // Only do a status check about once every ... maybe more
                bool doForceExit = false;
                lock (_termStaticStateLock)
                {
                    // Reset before the status check: a Set arriving after this point triggers
                    // another pass, and any earlier one is covered by this check.
                    _terminationCheckEvent.Reset();
                    
                    CheckStatus();      // Removes an entry from the termination list if the option has been restored and reduces the time if its been reduced.
                    // When every entry has been restored, the thread ends and clears its reference
                    // so IssueTerminationWarning can start a new one.
                    if (_exiting || _expiredLicenses.Count == 0 || _earliestForceExit == null)
                    {
                        if (DebugSwitch.TraceInfo)
                        {
                            Trace.WriteLine("No licenses left in termination list, exiting monitor loop", DebugSwitch.DisplayName);
                        }
                        _terminationThread = null;		// Will be recreated if needed next time around
                        break;
                    }

                    DateTime now = DateTime.Now;
                    // Before the deadline only warnings are shown; at or after it the exit is
                    // forced.
                    if (_earliestForceExit.ForceExitTime > now)
                    {
                        // Display warning
                        waitAmount = _earliestForceExit.ForceExitTime - now;
                        // Rounded to whole seconds, for example 299.6 s gives 300; every listed
                        // license is warned with the earliest deadline's remaining time, not its
                        // own.
                        int seconds = (int)Math.Round(waitAmount.TotalSeconds);
                        foreach (TerminationEntry entry in _expiredLicenses)
                        {
                            if (_exiting) break;        // Interrupt out of the loop
                            entry.License.DisplayTerminationWarningMessage(seconds);
                        }
                    }
                    else
                    {
                        // Do the logging and force exit outside of the lock

                        doForceExit = true;
                        // Cleared here while still under the lock, before ForceExit runs.
                        _terminationThread = null;		// Will be recreated if needed next time around
                    }
                }       // The static state lock
                if (doForceExit)
                {
                    // ForceExit takes the lock again only to read the list, then calls host
                    // services.
                    ForceExit();
                    break;
                }
            }
            if (diags != null)
            {
                diags.AddCodeMarkerIf(DebugSwitch.TraceInfo, DiagRuntimeCategory.MeasurementDataInc, "Exiting thread");
            }
        }

        /// <summary>
        /// Milliseconds until the earliest entry's next unissued message is due, at least 1000, at
        /// most the time left before exit (0 once it has passed), capped at 30 minutes. Example:
        /// exit in 3 h with the 5 h message issued: wait is 1 h, until the 2 h message.
        /// </summary>
        static int ComputeWaitMS()
        {
            // Without an earliest entry the cap is returned.
            int msToWait = MaxWaitBeforeStatusCheck;
            if (_earliestForceExit != null)
            {
                // In descending order, the first threshold the earliest license has not issued is
                // the next one due.
                foreach (TerminationMessage msg in _messages)
                {
                    if (!_earliestForceExit.License._messagesIssued.Contains(msg))
                    {
                        // For example, with an exit 20 h away and only the 24 h warning issued,
                        // the 12 h warning falls 8 h from now, 28,800,000 ms, which the cap below
                        // cuts to 1,800,000.
                        DateTime nextMessageTime = _earliestForceExit.ForceExitTime.Subtract(msg.TimeBeforeExit);
                        msToWait = (int)Math.Ceiling((nextMessageTime - DateTime.Now).TotalMilliseconds);
                        // Both branches stop at the first unissued threshold.
                        if (msToWait >= 1000)   // Don't ring things too close together
                        {
                            break;
                        }
                        else
                        {
                            // Times under one second, including negative ones for thresholds
                            // already passed, become 1000 ms so the monitor does not spin.
                            msToWait = 1000;
                            break;
                        }
                    }
                }

                // Once past the exit time this is negative or zero, and the wait is then zero.
                int msToExit = (int)Math.Ceiling((_earliestForceExit.ForceExitTime - DateTime.Now).TotalMilliseconds);
                // Never sleeps past the deadline; deadlines lie at most 24 hours ahead, so these
                // millisecond counts fit in an int.
                if (msToWait > msToExit)
                {
                    msToWait = Math.Max(msToExit, 0);
                }
            }
            // When every warning has been issued, the wait stays at this cap unless the deadline
            // is nearer.
            if (msToWait > MaxWaitBeforeStatusCheck)
            {
                msToWait = MaxWaitBeforeStatusCheck;
            }

            return msToWait;
        }

        static void ForceExit()
        {
            StringBuilder logMsg = new StringBuilder();     // Description for windows event log
            StringBuilder diagMsg = new StringBuilder();    // Key information for the instrument log
            // The event-log text puts one line per entry with its deadline; the diagnostic text is
            // a single comma-separated Feature:Version list.
            logMsg.Append("Forcing exit due to removal or expiration of the following:");
            diagMsg.Append("Forcing exit due to removal or expiration of the following: ");
            bool isFirstEntry = true;
            lock (_termStaticStateLock)
            {
                // Lists every entry in the termination list, including those whose own deadline
                // has not yet passed.
                foreach (TerminationEntry entry in _expiredLicenses)
                {
                    logMsg.AppendLine();
                    logMsg.AppendFormat("{0}:{1} - {2}, exit by {3}", 
                        entry.License.Feature, entry.License.VersionText, entry.License.DisplayFeature, entry.ForceExitTime.ToString());

                    // Format: FeatureName:Version description,
                    if (isFirstEntry)
                    {
                        isFirstEntry = false;
                    }
                    else
                    {
                        diagMsg.Append(", ");
                    }
                    diagMsg.AppendFormat("{0}:{1}", entry.License.Feature, entry.License.VersionText);
                }
            }
            // Published before the exit request, so the cause is recorded even if the restart
            // fails.
            MessageLogger.Instance.PublishData(logMsg.ToString(), EventLogEntryType.Warning);

            // Services should all be available still, using first interface for tracing and restart
            // Also, put in the more detailed event log
            IDiagRuntimeData diags = InstrumentServiceProvider.GetService<IDiagRuntimeData>();
            // Without the diagnostic service the summary goes to the trace output instead.
            if (diags != null)
            {
                diags.AddCodeMarker(DiagRuntimeCategory.MeasurementDataInc, diagMsg.ToString());
            } 
            else
            {
                Trace.WriteLine(diagMsg.ToString(), DebugSwitch.DisplayName);
            }

            try
            {
                // If no host life-cycle service is found, nothing is exited and _exiting stays
                // false.
                IHostLifeCycle lifeCycle = InstrumentServiceProvider.GetService<IHostLifeCycle>();
                if (lifeCycle != null)
                {
                    // Specific flags which work even when shutting down
                    lifeCycle.XSARestart = true;
                    // Restart is requested without a confirmation prompt, so the exit proceeds
                    // with nobody at the instrument.
                    lifeCycle.IsConfirmationMessageNeeded = false;

                    // Application exit
                    lifeCycle.Exit();
                    // Stops any monitor thread started later from running a pass.
                    _exiting = true;
                }
            }
            catch (Exception ex)
            {
                // Handle errors that have occured in the exit/restart path.
                MessageLogger.Instance.PublishException("Failed to restart instrument", ex);
                // Only when a message service is available is the failure also shown to the user;
                // it is always logged above.
                if (m_messageService != null)
                {
                    // Post the 'Windows callback error' to the big display (and maybe the log in some cases)
                    m_messageService.PostErrorMsg(ScpiStatusNumber.ExecutionError, "Execution Error; Failed to restart; See details in Windows Event Log under SA");
                }
            }
        }


        /// <summary>
        /// Check whether the items are still within the termination list, removing ones if the
        /// status allows it.
        /// </summary>
        static void CheckStatus()
        {
            // Already held when the monitor calls this; re-entering the lock is allowed.
            lock (_termStaticStateLock)
            {
                // Entries are collected first and removed afterward, because a SortedSet cannot be
                // changed while it is being enumerated.
                List<TerminationEntry> normalGuys = new List<TerminationEntry>();
                foreach (TerminationEntry entry in _expiredLicenses)
                {
                    // An entry no longer requires exit when its license is enabled again.
                    if (!entry.License.RequiresExit)
                    {
                        normalGuys.Add(entry);
                    }
                }

                if (normalGuys.Count > 0)
                {
                    StringBuilder msg = new StringBuilder();
                    msg.Append("Licenses have been re-enabled, removing from termination list:");

                    // Remove the normal guys from the list
                    bool updateEarliest = false;
                    foreach (TerminationEntry entry in normalGuys)
                    {
                        msg.AppendLine();
                        msg.Append("\t");
                        msg.Append(entry.ToString());
                        _expiredLicenses.Remove(entry);
                        // Clearing the issued warnings means that a later loss of this license
                        // restarts the countdown messages from the top.
                        entry.License._messagesIssued.Clear();
                        // The earliest entry is recomputed only when the removed entry was the one
                        // driving the schedule.
                        if (_earliestForceExit == entry)
                        {
                            msg.Append(" (prior earliest)");
                            updateEarliest = true;
                        }
                    }

                    if (DebugSwitch.TraceInfo)
                    {
                        Trace.WriteLine(msg.ToString(), DebugSwitch.DisplayName);
                    }
                    if (updateEarliest)
                    {
                        // Note: I'm ignoring the case where the timeleft is GREATER than we think because of a new license installation
                        // update earliest, turn a player off, turn back on (extend), update earliest

                        UpdateEarliestForceExit();
                    }
                }
            }
        }

        static void UpdateEarliestForceExit()
        {
            lock (_termStaticStateLock)
            {
                // Kept so that the trace and message re-enabling happen only when the earliest
                // entry actually changes.
                TerminationEntry previousEarliest = _earliestForceExit;
                _earliestForceExit = null;
                foreach (TerminationEntry item in _expiredLicenses)
                {
                    // The strict comparison keeps the first of tied deadlines in Feature and
                    // Version order.
                    if (_earliestForceExit == null || _earliestForceExit.ForceExitTime > item.ForceExitTime)
                    {
                        _earliestForceExit = item;
                    }
                }

                if (_earliestForceExit != null && previousEarliest != _earliestForceExit)
                {
                    // Remaining time for the new earliest entry; it can be negative once that
                    // deadline has passed.
                    TimeSpan waitingTime = _earliestForceExit.ForceExitTime - DateTime.Now;
                    StringBuilder msg = new StringBuilder();
                    msg.Append("Updating termination list, new earliest: ");
                    msg.Append(_earliestForceExit.ToString());
                    msg.Append(", time remaining before exit: ");
                    msg.Append(waitingTime);

                    // Enable messages based on the new waiting time
                    foreach (TerminationEntry e in _expiredLicenses)
                    {
                        bool first = false;
                        foreach (TerminationMessage messageItem in _messages)
                        {
                            // Warnings whose threshold still lies ahead under the new earliest
                            // deadline are made due again. For example, with 20 h left the issued
                            // 12 h to 1 s warnings are cleared and the 24 h warning stays issued.
                            if (messageItem.TimeBeforeExit < waitingTime && e.License._messagesIssued.Contains(messageItem))
                            {
                                e.License._messagesIssued.Remove(messageItem);
                                if (!first)
                                {
                                    msg.AppendLine();
                                    msg.Append("\t");
                                    msg.Append(e.License.Feature);
                                    msg.Append(" re-enabling messages at: ");
                                    first = true;
                                }
                                else
                                {
                                    msg.Append(", ");
                                }
                                msg.AppendFormat("{0}", messageItem.TimeBeforeExit);
                            }
                        }
                    }

                    if (DebugSwitch.TraceInfo)
                    {
                        Trace.WriteLine(msg.ToString(), DebugSwitch.DisplayName);
                    }
                }
            }
        }

        public static void WakeMonitor()
        {
            // Without a running monitor the event simply stays set until a monitor next resets it.
            _terminationCheckEvent.Set();
        }

        public static string ListTerminatingLicenses()
        {
            // Diagnostic text with each entry's remaining time, its issued warnings and its next
            // due warning.
            StringBuilder res = new StringBuilder();
            lock (_termStaticStateLock)
            {
                // Pluralizes: 1 gives "license", any other count gives "licenses".
                res.AppendFormat("{0} license{1} in the termination list", _expiredLicenses.Count, _expiredLicenses.Count==1 ? "" : "s");
                res.AppendLine((_expiredLicenses.Count > 0) ? ":" : ".");
                foreach (TerminationEntry entry in _expiredLicenses)
                {
                    res.Append("    ");
                    res.Append(entry.ToString());
                    // Remaining time per entry; it is shown negative once the deadline has passed.
                    res.AppendFormat(" (+{0})", entry.ForceExitTime - DateTime.Now);
 
                    // State details
                    if (entry.License._messagesIssued.Count > 0)
                    {
                        res.AppendFormat(", {0} of {1} messages published:", entry.License._messagesIssued.Count, _messages.Count);
                        res.AppendLine();
                        // In descending order, the first threshold not yet issued is the next one
                        // due.
                        TerminationMessage nextGuy = null; 
                        foreach (TerminationMessage msg in _messages)
                        {
                            if (entry.License._messagesIssued.Contains(msg))
                            {
                                res.Append("        ");
                                res.AppendLine(msg.ToString());
                            }
                            else
                            {
                                if (nextGuy == null)
                                {
                                    nextGuy = msg;                                
                                }
                            }
                        }

                        // Next message time
                        if (nextGuy != null && _earliestForceExit != null)
                        {
                            // Measured from the earliest entry's deadline, matching how the
                            // monitor schedules warnings for every license.
                            DateTime nextTime = _earliestForceExit.ForceExitTime.Subtract(nextGuy.TimeBeforeExit);
                            TimeSpan diff = nextTime - DateTime.Now;
                            // An overdue next warning is shown as zero rather than as a negative
                            // time.
                            if (diff.TotalMilliseconds < 0)
                            {
                                diff = TimeSpan.Zero;
                            }
                            res.AppendFormat("        Next: {0} at {1} (+{2})", nextGuy.ToString(), nextTime, diff);
                            res.AppendLine();
                        }
                    }
                    else
                    {
                        res.AppendLine(", no messages published yet");
                    }
                    res.AppendLine();
                }
            }

            return res.ToString();
        }

        #endregion
        #region Helper types - Termination and message
        /// <summary>
        /// Pairs a license with a deadline fixed at creation; ordering and set equality use
        /// Feature, then Version, never the deadline.
        /// </summary>
        protected class TerminationEntry : IComparable<TerminationEntry>
        {
            HwLogicalLicenseWithTermination _license;
            DateTime _forceExitTime;

            public TerminationEntry(HwLogicalLicenseWithTermination license)
            {
                _license = license;
                // Every forced exit comes 24 hours after the license is first listed.
                _forceExitTime = DateTime.Now.AddHours(24);
            }

            public int CompareTo(TerminationEntry other)
            {
                int res = 0;

                // Feature decides the order; Version only breaks ties.
                res = _license.Feature.CompareTo(other._license.Feature);
                if (res != 0)
                {
                    return res;
                }
                res = _license.Version.CompareTo(other._license.Version);

                return res;
            }

            public override string ToString()
            {
                return string.Format("{0} exit {1}", _license.Feature, _forceExitTime.ToString());
            }

            public DateTime ForceExitTime
            {
                get { return _forceExitTime; }
            }

            public HwLogicalLicenseWithTermination License
            {
                get { return _license; }
            }
        }

        /// <summary>
        /// One countdown warning: the threshold before exit, the base for the expired and removed
        /// message keys, and the rounding granularity in seconds.
        /// </summary>
        protected class TerminationMessage : IComparable<TerminationMessage>
        {
            /// <summary>
            /// Granularities are in seconds: 3600, 1800, 60 and 1.
            /// </summary>
            public const int RoundToHours = 3600;
            public const int RoundToHalfHours = 1800;
            public const int RoundToMinutes = 60;
            public const int RoundToSeconds = 1;

            TimeSpan _timeBeforeExit;
            string _keyBase;
            string _expiredMessageKey;
            string _removedMessageKey;
            int _roundTo;

            public TerminationMessage(TimeSpan timeBeforeExit, string keyBase, int roundTo)
            {
                _timeBeforeExit = timeBeforeExit;
                _keyBase = keyBase;
                // Both full keys are built once, from the same base, in the constructor.
                _expiredMessageKey = "Licensing.Expired" + keyBase;
                _removedMessageKey = "Licensing.Removed" + keyBase;
                _roundTo = roundTo;
            }

            /// <summary>
            /// Reversed comparison sorts longer thresholds first (24 h before 12 h); equal
            /// thresholds compare as 0, so a SortedSet keeps only one of them.
            /// </summary>
            public int CompareTo(TerminationMessage other)
            {
                int res = _timeBeforeExit.CompareTo(other._timeBeforeExit); 
                if (res != 0)
                {
                    return -res;
                }
                return 0;
            }

            public TimeSpan TimeBeforeExit { get { return _timeBeforeExit; } }
            public string KeyBase { get { return _keyBase; } }
            public string ExpiredMessageKey { get { return _expiredMessageKey; } }
            public string RemovedMessageKey { get { return _removedMessageKey; } }
            public int RoundTo { get { return _roundTo; } }

            public override string ToString()
            {
                // Shows the threshold and key base, as in the listing of issued warnings.
                return string.Format("{0} - {1}", _timeBeforeExit, _keyBase);
            }
       }
        #endregion
    }
}
