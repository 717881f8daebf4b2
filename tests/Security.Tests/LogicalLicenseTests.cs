/*
 * Checks that a hardware logical license tracks one physical license. Each test registers a
 * physical license on the static TestHost, creates and initializes the logical license, then sets
 * the physical State and raises Notify to drive it. The first test also records the Changed events
 * to confirm that Added and Removed are reported with the matching state. The second makes the
 * license available before Initialize and waits for State to turn on.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Agilent.SA.LogicalLicenseInterfaces;
using Agilent.SA.LogicalLicenses;
using Agilent.SA.PhysicalLicenseInterfaces;
using Agilent.SA.PhysicalLicenses;
using Xunit;

namespace Security.Tests
{
    public class LogicalLicenseTests
    {
        // J7: a simple HW logical license follows its physical license.
        [Fact]
        public void SimpleHwLicense_FollowsItsPhysicalLicense()
        {
            PhysicalLicenseBase physical = TestHost.AddFactory(f => f.Feature(TestFactory.Model + "-TVT", "TV trigger"), "N9099B-TVT");
            var tvTrigger = new TvTrigger();
            var changes = new List<LogicalLicenseChangedEventArgs>();
            // Subscribed before Initialize so every change from then on is recorded; the cast
            // assumes all events carry LogicalLicenseChangedEventArgs.
            tvTrigger.Changed += (sender, args) => changes.Add((LogicalLicenseChangedEventArgs)args);
            tvTrigger.Initialize();

            Assert.False(tvTrigger.State);
            // Initialize alone leaves it off, yet the physical key is already among its
            // dependencies.
            Assert.Contains(physical.Key, tvTrigger.DependentLicenses);

            // Setting State and then raising the matching event is how these tests simulate
            // installing a license.
            physical.State = PhysicalLicenseState.Available;
            physical.Notify(PhysicalLicenseEventType.Added);
            Assert.True(tvTrigger.State);
            Assert.Equal("N9099B-TVT", tvTrigger.Id);
            Assert.Equal("1.000", tvTrigger.Version.VersionText);
            Assert.Contains(changes, change => change.EventType == LogicalLicenseEventType.Added && change.Info.State);

            physical.State = PhysicalLicenseState.NotLicensed;
            physical.Notify(PhysicalLicenseEventType.Removed);
            Assert.False(tvTrigger.State);
            Assert.Contains(changes, change => change.EventType == LogicalLicenseEventType.Removed && !change.Info.State);
            tvTrigger.Dispose();
        }

        // J7 rules: a license already available when the logical license subscribes turns it on.
        [Fact]
        public void SimpleHwLicense_InitializedAfterItsLicenseIsAvailable_IsOn()
        {
            PhysicalLicenseBase physical = TestHost.AddFactory(f => f.Feature(TestFactory.Model + "-RF4", "RF input 4"), "N9099B-RF4");
            physical.State = PhysicalLicenseState.Available;
            var rf4 = new RF4();
            try
            {
                rf4.Initialize();
                // Polls State for up to two seconds instead of asserting it at once.
                Assert.True(SpinWait.SpinUntil(() => rf4.State, 2000));
                Assert.Equal("N9099B-RF4", rf4.Id);
            }
            finally
            {
                // The physical license lives on the shared TestHost, so it is turned back off and
                // Removed is raised before disposal, even when an assert failed.
                physical.State = PhysicalLicenseState.NotLicensed;
                physical.Notify(PhysicalLicenseEventType.Removed);
                rf4.Dispose();
            }
        }
    }
}
