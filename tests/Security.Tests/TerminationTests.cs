/*
 * Tests the termination warnings of hardware logical licenses by switching physical licenses on
 * and off with Set and reading what the shared MessageService posted. Posted matches messages by
 * feature text, and that service keeps messages from every test, so each check counts messages
 * first and skips that many. Warned records the seconds and the elapsed time of each warning it
 * shows. Countdown picks removal or expiry wording before showing a countdown. Warning times are
 * app settings, and tests that change them put them back to 0 afterwards.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Agilent.SA.InstInterfaces;
using Agilent.SA.LogicalLicenseInterfaces;
using Agilent.SA.LogicalLicenses;
using Agilent.SA.PhysicalLicenseInterfaces;
using Agilent.SA.PhysicalLicenses;
using Agilent.SA.Utils;
using Keysight.Ccl.Api;
using Xunit;

namespace Security.Tests
{
    public class TerminationTests
    {
        /// <summary>
        /// Feature name used both to match posted messages and to find the license in the list of
        /// terminating licenses.
        /// </summary>
        private const string Trx = "TrxSynchronization";

        // A simple HW license that records the seconds and time of each termination warning.
        private class Warned : SimpleHwLogicalLicense
        {
            /// <summary>
            /// Started at construction and restarted by Warn, so ShownMs holds times measured from
            /// the last Warn call.
            /// </summary>
            private readonly Stopwatch _clock = Stopwatch.StartNew();
            /// <summary>
            /// ShownSeconds and ShownMs get one entry each per shown warning, so the same index
            /// refers to the same warning.
            /// </summary>
            public readonly List<int> ShownSeconds = new List<int>();
            public readonly List<long> ShownMs = new List<long>();

            public Warned() : base("J1T", "J11Warned")
            {
            }

            public void Warn()
            {
                _clock.Restart();
                IssueTerminationWarning();
            }

            public void Show(int seconds, int roundTo)
            {
                DisplayTerminationWarningMessage(seconds, "Licensing.NoLicenseTerminate4", roundTo);
            }

            /// <summary>
            /// Records the warning and then calls the base, so the message is still posted and
            /// tests can check both the record and the text.
            /// </summary>
            protected override void DisplayTerminationWarningMessage(int seconds)
            {
                ShownSeconds.Add(seconds);
                ShownMs.Add(_clock.ElapsedMilliseconds);
                base.DisplayTerminationWarningMessage(seconds);
            }
        }

        // A license with termination whose countdown is shown for a removal or an expiry.
        private class Countdown : HwLogicalLicenseWithTermination
        {
            public Countdown()
            {
                // The posted text contains J11Countdown, which is the text Posted filters on.
                Feature = DisplayFeature = "J11Countdown";
            }

            public void Show(int seconds, bool expired)
            {
                // This event type chooses the wording: Expired gives "has expired", Removed gives
                // "has been removed".
                _lastChangeEvent = expired ? LogicalLicenseEventType.Expired : LogicalLicenseEventType.Removed;
                DisplayTerminationWarningMessage(seconds);
            }
        }

        // Reading the messages of the host stand-ins registers them before any license is made.
        private readonly MessageService _messages = TestHost.Messages;

        /// <summary>
        /// Returns every matching message ever posted, formatted as "key: text", so callers skip
        /// the count they took before acting.
        /// </summary>
        private string[] Posted(string feature)
        {
            return _messages.Messages.Where(m => m.Text.Contains(feature)).Select(m => m.MessageKey + ": " + m.Text).ToArray();
        }

        private static string Ends(string time)
        {
            return "Licensing.NoLicenseTerminate4: The license for J11Warned is no longer available; access to it ends in " + time + ".";
        }

        /// <summary>
        /// Switching on sets Available and notifies Added; switching off sets NotLicensed and
        /// notifies Removed.
        /// </summary>
        private static void Set(PhysicalLicenseBase license, bool on)
        {
            license.State = on ? PhysicalLicenseState.Available : PhysicalLicenseState.NotLicensed;
            license.Notify(on ? PhysicalLicenseEventType.Added : PhysicalLicenseEventType.Removed);
        }

        /// <summary>
        /// Polls up to 250 times, 20 ms apart (about 5 s), then checks once more, so a condition
        /// that becomes true during the last sleep still passes.
        /// </summary>
        private static bool Eventually(Func<bool> condition)
        {
            for (int i = 0; i < 250 && !condition(); i++)
            {
                Thread.Sleep(20);
            }
            return condition();
        }

        /// <summary>
        /// Values are written as strings, for example "2", under the three warning-time keys.
        /// </summary>
        private static void SetWarningTimes(int first, int second, int final)
        {
            XsaConfigUtil.AppSettings["LicensingService.FirstTerminationWarningTime"] = first.ToString();
            XsaConfigUtil.AppSettings["LicensingService.SecondTerminationWarningTime"] = second.ToString();
            XsaConfigUtil.AppSettings["LicensingService.FinalTerminationWarningTime"] = final.ToString();
        }

        private static bool IsTerminating()
        {
            return HwLogicalLicenseWithTermination.ListTerminatingLicenses().Contains(Trx);
        }

        // J11: a license that was on and is removed warns that access ends.
        [Fact]
        public void RemovedLicense_PostsTerminationWarnings()
        {
            // Registers a catalog holding only N9099B-J1T and returns the handler's version 1.000
            // physical license for it.
            PhysicalLicenseBase physical = TestHost.AddFactory(f => f.Feature(TestHost.Model + "-J1T"), TestHost.Model + "-J1T");
            var license = new Warned();
            license.Initialize();
            try
            {
                int before = Posted("J11Warned").Length;
                Set(physical, false);
                // The license was never on, so this removal must show no warning.
                Assert.Empty(license.ShownSeconds);
                Set(physical, true);
                Set(physical, false);
                // TestHost sets all three warning times to 0, so one removal gives three "0
                // second(s)" warnings.
                Assert.Equal(Enumerable.Repeat(Ends("0 second(s)"), 3), Posted("J11Warned").Skip(before));
            }
            finally
            {
                // Leaves the physical license off, so later tests start from NotLicensed.
                Set(physical, false);
                license.Dispose();
            }
        }

        [Fact]
        public void TerminationWarnings_ComeAtTheConfiguredTimes()
        {
            var license = new Warned();
            SetWarningTimes(2, 1, 0);
            try
            {
                int before = Posted("J11Warned").Length;
                license.Warn();
                // Checked straight after Warn, so all three warnings must have been shown by the
                // time Warn returns.
                Assert.Equal(new[] { 2, 1, 0 }, license.ShownSeconds);
                for (int i = 0; i < 3; i++)
                {
                    // Warning i should come about i seconds after Warn; for example, i = 1 accepts
                    // 950 to 1600 ms.
                    Assert.InRange(license.ShownMs[i], i * 1000 - 50, i * 1000 + 600);
                }
                Assert.Equal(new[] { 2, 1, 0 }.Select(t => Ends(t + " second(s)")), Posted("J11Warned").Skip(before));
            }
            finally
            {
                // Restores the zero times that TestHost sets for the other tests.
                SetWarningTimes(0, 0, 0);
                license.Dispose();
            }
        }

        [Fact]
        public void TerminationWarningText_RoundsAndWordsHoursMinutesSeconds()
        {
            var license = new Warned();
            // Traced cases: -5 shows as 0 seconds; 3601 omits the zero minutes; with roundTo 60,
            // 89 gives 1 minute and 90 gives 2 minutes.
            int[] seconds = { -5, 61, 3601, 86400, 89, 90 };
            int[] roundTo = { 1, 1, 1, 1, 60, 60 };
            string[] texts = { "0 second(s)", "1 minute(s) 1 second(s)", "1 hour(s) 1 second(s)", "24 hour(s)", "1 minute(s)", "2 minute(s)" };
            for (int i = 0; i < seconds.Length; i++)
            {
                license.Show(seconds[i], roundTo[i]);
                Assert.Equal(Ends(texts[i]), Posted("J11Warned").Last());
            }
            license.Dispose();
        }

        [Fact]
        public void Countdown_ShowsEachTimeSlotOnceWithRemovedOrExpiredWording()
        {
            var license = new Countdown();
            license.Show(24 * 3600, false);
            Assert.Equal("Licensing.RemovedPleaseRestartXSA: The license for J11Countdown has been removed; please restart the application within 24 hour(s).", Posted("J11Countdown").Single());
            // Still inside the 24 hour slot, so no second message is posted.
            license.Show(24 * 3600 - 1, false);
            Assert.Single(Posted("J11Countdown"));

            // 12 h and 5 h are both due: one message, in the wording of an expiry.
            license.Show(5 * 3600 - 10, true);
            Assert.EndsWith("has expired; please restart the application within 5 hour(s).", Posted("J11Countdown").Last());

            // 2 h and 1 h, then 15 min and 10 min: one message per wording.
            license.Show(599, false);
            // Four in total: 24 h, 5 h, one for 2 h and 1 h, and one for 15 min and 10 min.
            Assert.Equal(4, Posted("J11Countdown").Length);
            Assert.StartsWith("Licensing.RemovedPleaseRestartXSA:", Posted("J11Countdown")[2]);
            // From 10 minutes on, the wording changes from "please restart within" to "the
            // application restarts in".
            Assert.EndsWith("has been removed; the application restarts in 10 minute(s).", Posted("J11Countdown")[3]);
            license.Dispose();
        }

        [Fact]
        public void LostLicense_IsCountedDownUntilItReturnsAndSetExitingStopsTheMonitor()
        {
            // Registered so the test can see whether the monitor asked the host to exit.
            var lifeCycle = new HostLifeCycle();
            InstrumentServiceProvider.AddService<IHostLifeCycle>(lifeCycle);
            PhysicalLicenseBase physical = TestHost.AddFactory(f => f.Feature(TestHost.Model + "-XFP"), TestHost.Model + "-XFP");
            var license = new TrxSynchronization();
            license.Initialize();
            // Taken before any switching, so the checks below count only this test's Trx messages.
            int before = Posted(Trx).Length;
            try
            {
                // Never on: a removal does not count.
                Set(physical, false);
                // This license was never on, so the removal must not list it as terminating.
                Assert.False(IsTerminating());

                // On, then removed: listed, and the monitor posts the first (24 hour) countdown message.
                Set(physical, true);
                Set(physical, false);
                Assert.True(IsTerminating());
                Assert.True(Eventually(() => Posted(Trx).Length == before + 1));
                Assert.EndsWith(Trx + " has been removed; please restart the application within 24 hour(s).", Posted(Trx).Last());

                // Returned: taken off the list. Lost again: counted down afresh (by a new monitor, the last one having ended).
                Set(physical, true);
                Assert.True(Eventually(() => !IsTerminating()));
                Set(physical, false);
                Assert.True(Eventually(() => Posted(Trx).Length == before + 2));

                // The application exits: the monitor stops instead of waiting for its next message; no forced exit came.
                var exiting = new Thread(HwLogicalLicenseWithTermination.SetExiting);
                exiting.Start();
                Assert.True(exiting.Join(3000));
                // A stopped monitor must not request an exit.
                Assert.False(lifeCycle.ExitRequested);
            }
            finally
            {
                // Leaves the physical license off, so later tests start from NotLicensed.
                Set(physical, false);
                license.Dispose();
            }
        }
    }
}
