/*
 * Tests the license handler and its physical licenses: checkout and checkin through a licence
 * server, merging catalog definitions, lookups by search type and change subscriptions. TestServer
 * is a provider whose public fields tests flip to refuse checkout, deny grants or stop reporting
 * keys as active. CatalogFactory lets a test register a factory whose list a delegate fills and
 * which also answers the model's bundled-feature filter. Each test uses its own feature keys in
 * the shared handler; in finally, Release hands licenses a refusing server, marks them unlicensed
 * and notifies their removal, so later tests do not find them active.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Agilent.SA.LicenseCommonInterfaces;
using Agilent.SA.LicenseHandlerInterfaces;
using Agilent.SA.PhysicalLicenseInterfaces;
using Agilent.SA.PhysicalLicenses;
using LicenseServer;
using Xunit;
using Ctx = Agilent.SA.PhysicalLicenseInterfaces.PhysLicCheckoutContextState;
using In = Agilent.SA.PhysicalLicenseInterfaces.PhysLicCheckinContext;
using Out = Agilent.SA.PhysicalLicenseInterfaces.PhysLicCheckoutContext;
using State = Agilent.SA.PhysicalLicenseInterfaces.PhysicalLicenseState;

namespace Security.Tests
{
    /// <summary>The tests' own licence server: the given features (all without any) are installed.</summary>
    internal class TestServer : IPhysicalLicenseProvider
    {
        /// <summary>
        /// Active decides whether keys count as installed, Grants whether checkout and checkin
        /// succeed, and Allows whether the server permits checkout at all.
        /// </summary>
        public bool Active = true, Grants = true, Allows = true;
        public string[] Features;
        /// <summary>
        /// The state a key reports; it starts checked in, and only a granted Move changes it.
        /// </summary>
        public PhysLicCheckoutState Checkout = PhysLicCheckoutState.IsInTransaction;

        public string Name
        {
            get { return "TestServer"; }
        }

        public bool AllowsCheckout
        {
            get { return Allows; }
        }

        public PhysLicCheckoutState GetCheckoutState(PhysicalLicenseKey key)
        {
            return Checkout;
        }

        public bool IsActiveLicense(PhysicalLicenseKey key)
        {
            // A null feature list makes every key active while Active is true; otherwise only the
            // listed features are.
            return Active && (Features == null || Features.Contains(key.Feature));
        }

        public bool TryCheckout(PhysicalLicenseKey key)
        {
            return Move(PhysLicCheckoutState.OutForInstrument);
        }

        public bool TryCheckin(PhysicalLicenseKey key)
        {
            return Move(PhysLicCheckoutState.IsInTransaction);
        }

        private bool Move(PhysLicCheckoutState to)
        {
            // A refused move leaves Checkout unchanged, so the state reported stays where the last
            // granted move put it.
            if (Grants)
            {
                Checkout = to;
            }
            return Grants;
        }
    }

    /// <summary>A catalog of the test's own that is also the model's filter of bundled features.</summary>
    internal class CatalogFactory : PhysicalLicenseFactoryBase, IModelPhysicalLicenseFactory
    {
        /// <summary>
        /// Static because PopulateLicenseList takes no arguments; Add stores the delegate just
        /// before creating the factory, so each factory fills from the delegate of its own Add
        /// call.
        /// </summary>
        private static Action<CatalogFactory> _populate;
        /// <summary>
        /// Records the firmware version of each filter query, in order, for tests that check what
        /// the handler passed.
        /// </summary>
        public readonly List<string> FilterFwVersions = new List<string>();
        public string Rejected;

        public static CatalogFactory Add(Action<CatalogFactory> populate, string rejected = null)
        {
            var handler = TestHost.Handler; // the host first: the factory base caches its model number
            _populate = populate;
            var factory = new CatalogFactory { Rejected = rejected };
            handler.AddFactory(factory);
            return factory;
        }

        public static PhysicalLicenseCreationInfo Definition(string feature, string version = "1.000", EnablesUiType ui = EnablesUiType.None, int level = 0)
        {
            // The level table gives each definition its enhancement level, which a merge with a
            // later definition of the same key can raise.
            return new PhysicalLicenseCreationInfo(feature, version, "Test option", ui, PhysicalLicenseOS.All, new EnhancementVersionToLevelTable("test", level));
        }

        public static PhysicalLicenseBase Held(string feature, string version = "1.000")
        {
            return (PhysicalLicenseBase)TestHost.Handler.GetPhysicalLicenseInfo(new PhysicalLicenseKey(feature, version));
        }

        public void Add(PhysicalLicenseCreationInfo info)
        {
            AddFeature(info);
        }

        protected override void PopulateLicenseList()
        {
            _populate(this);
        }

        public bool PassesLicenseFilter(string fwVersion, string feature, bool isBundledEntry)
        {
            FilterFwVersions.Add(fwVersion);
            // Only the feature named by Rejected fails; with Rejected left null, any non-null
            // feature passes.
            return feature != Rejected;
        }
    }

    public class HandlerTests
    {
        private static readonly Agilent.SA.LicenseHandler.LicenseHandler H = TestHost.Handler;

        private sealed class Heard
        {
            /// <summary>
            /// Handlers may run off the test thread, so Events is locked, and tests wait on
            /// Returned instead of reading Events straight after a checkin.
            /// </summary>
            public readonly List<PhysicalLicenseEventType> Events = new List<PhysicalLicenseEventType>();
            public readonly ManualResetEventSlim Returned = new ManualResetEventSlim();

            public void On(PhysicalLicenseKey key, PhysicalLicenseChangedEventArgs args)
            {
                lock (Events)
                {
                    Events.Add(args.EventType);
                }
                if (args.EventType == PhysicalLicenseEventType.Returned)
                {
                    Returned.Set();
                }
            }
        }

        private static string[] Found(string id, GroupByEnum type)
        {
            // Keeps only the feature names, so tests can check membership without versions.
            return H.GetPhysicalLicenseList(id, type).Select(key => key.Feature).ToArray();
        }

        private static void Release(PhysicalLicenseBase license)
        {
            // The refusing server, unlicensed state and Removed event together leave the shared
            // handler with the key inactive for later tests.
            license.Provider = new RefusingLicenseServer();
            license.State = State.NotLicensed;
            license.Notify(PhysicalLicenseEventType.Removed);
        }

        // J5: behind the licence server a license is checked out and in, with notifications.
        [Fact]
        public void License_ChecksOutAndIn()
        {
            PhysicalLicenseBase license = TestHost.AddFactory(f => f.Feature("N9099B-Q2A"), "N9099B-Q2A");
            var heard = new Heard();
            license.Changed += heard.On;
            try
            {
                // A license that is not available cannot be checked out.
                Assert.False(license.TryCheckout(Out.MeasureStart));
                license.State = State.Available;
                // Even when available, checkout fails with no server assigned, and the checkout
                // state stays unassigned.
                Assert.False(license.TryCheckout(Out.MeasureStart));
                Assert.Equal(PhysLicCheckoutState.UnAssigned, license.CheckoutState);

                license.Provider = new TestServer();
                Assert.True(license.TryCheckout(Out.MeasureStart));
                Assert.Equal(State.EnabledInUse, license.State);
                Assert.True(license.IsCheckedOut);
                Assert.Equal(Ctx.Measurement, license.CheckoutContext);
                // A granted checkout raises Validated and nothing else; Returned comes only from
                // the checkin below.
                Assert.Equal(new[] { PhysicalLicenseEventType.Validated }, heard.Events);

                Assert.True(license.TryCheckin(In.MeasureEnd));
                // Returned may arrive after TryCheckin returns, so the test waits for it with a
                // time limit.
                Assert.True(heard.Returned.Wait(2000));
                Assert.Equal(State.Available, license.State);
                Assert.False(license.IsCheckedOut);
                Assert.Equal(Ctx.None, license.CheckoutContext);
            }
            finally
            {
                license.Changed -= heard.On;
                Release(license);
            }
        }

        // J5 rules: no checkout unless the server allows and grants it; a checkin must name the
        // context of its checkout, which only rises (None < Immediate < Measurement < Acquisition);
        // a forced checkin always does, without Returned.
        [Fact]
        public void TryCheckin_FollowsTheCheckoutContext()
        {
            PhysicalLicenseBase license = TestHost.AddFactory(f => f.Feature("N9099B-Q2B"), "N9099B-Q2B");
            var heard = new Heard();
            var server = new TestServer { Allows = false };
            license.Provider = server;
            license.Changed += heard.On;
            try
            {
                // No checkout while the server disallows it, nor while it refuses the grant; a
                // failed grant leaves the state Available.
                Assert.False(license.TryCheckout(Out.MeasureStart));
                server.Allows = true;
                server.Grants = false;
                Assert.False(license.TryCheckout(Out.MeasureStart));
                Assert.Equal(State.Available, license.State);
                server.Grants = true;
                license.State = State.NotLicensed;
                // An unlicensed key is refused even though the server would grant it, and none of
                // the three refusals raised any event.
                Assert.False(license.TryCheckout(Out.MeasureStart));
                Assert.Empty(heard.Events);
                license.State = State.Available;

                var starts = new[] { Out.ImmediateOperationStart, Out.MeasureStart, Out.AcquisitionStart };
                var ends = new[] { In.ImmediateOperationEnd, In.MeasureEnd, In.AcquisitionEnd };
                var contexts = new[] { Ctx.Immediate, Ctx.Measurement, Ctx.Acquisition };
                for (int i = 0; i < starts.Length; i++)
                {
                    Assert.True(license.TryCheckout(starts[i]));
                    Assert.Equal(contexts[i], license.CheckoutContext);
                    // Every end except the matching one is refused, and the license stays checked
                    // out until the right one arrives.
                    Assert.All(ends.Where((end, j) => j != i), end => Assert.False(license.TryCheckin(end)));
                    Assert.True(license.IsCheckedOut);
                    Assert.True(license.TryCheckin(ends[i]));
                    Assert.Equal(Ctx.None, license.CheckoutContext);
                    Assert.True(heard.Returned.Wait(2000));
                    // The event is reset so the next pass waits for its own Returned.
                    heard.Returned.Reset();
                }

                // A license checked out for an acquisition lends its context to a merge.
                var other = new PhysicalLicenseBaseEx(H, "N9099B-Q2B", "1.000", "Test option");
                other.Provider = new TestServer();
                Assert.True(other.TryCheckout(Out.AcquisitionStart));
                // Merging takes the other license's acquisition checkout, so the immediate
                // checkout below reports Acquisition and an immediate end cannot check it in.
                Assert.True(license.MergeDefinition((IPhysicalLicenseInfo)other));
                Assert.True(license.TryCheckout(Out.ImmediateOperationStart));
                Assert.Equal(Ctx.Acquisition, license.CheckoutContext);
                Assert.False(license.TryCheckin(In.ImmediateOperationEnd));

                // A checked-out license moves to another server: checked in at the old, out at the new.
                var next = new TestServer();
                license.Provider = next;
                // Changing the provider returns the key to the old server, while the license stays
                // checked out under the acquisition context.
                Assert.Equal(PhysLicCheckoutState.IsInTransaction, server.Checkout);
                Assert.True(license.IsCheckedOut);
                Assert.Equal(Ctx.Acquisition, license.CheckoutContext);
                Assert.True(license.TryCheckin(In.Forced));
                Assert.Equal(State.Available, license.State);
                // A forced checkin frees the license without raising Returned, so this short wait
                // times out.
                Assert.False(heard.Returned.Wait(200));
            }
            finally
            {
                license.Changed -= heard.On;
                Release(license);
            }
        }

        // J6: the one handler makes the catalog's licenses, one per key, and hands them its licence servers.
        [Fact]
        public void Handler_HoldsTheCatalogAndItsServers()
        {
            // The handler reached through the helper is the same instance the tests use.
            Assert.Same(H, LicenseHandlerHelper.GetLicenseHandler());
            CatalogFactory.Add(f =>
            {
                f.Add(CatalogFactory.Definition("N9099B-Q2D"));
                // Two definitions of one key give one license that takes the higher level and the
                // given UI.
                f.Add(CatalogFactory.Definition("N9099B-Q2D", ui: EnablesUiType.Full, level: 2));
            });
            PhysicalLicenseBase license = CatalogFactory.Held("N9099B-Q2D");
            var server = new TestServer { Features = new[] { "N9099B-Q2D", "N9099B-Q2E" } };
            try
            {
                Assert.Equal(State.NotLicensed, license.State);
                Assert.Equal(2, license.EnhancementLevel);
                Assert.Equal(EnablesUiType.Full, license.EnablesUI);

                // The provider is cleared so that AddProvider can hand the license the new server.
                license.Provider = null;
                H.AddProvider(server);
                Assert.Same(server, license.Provider);
                // The new server lists this feature and is active, so the license becomes
                // available and counts as installed.
                Assert.Equal(State.Available, license.State);
                Assert.True(H.IsLicenseInstalled(license));

                CatalogFactory.Add(f =>
                {
                    f.Add(CatalogFactory.Definition("N9099B-Q2D", ui: EnablesUiType.Constrained, level: 3));
                    f.Add(CatalogFactory.Definition("N9099B-Q2E"));
                    f.Add(CatalogFactory.Definition("N9099B-Q2F"));
                });
                // A later factory's definition merges into the existing license: same instance,
                // level 2 rises to 3, and the UI flags are ORed together.
                Assert.Same(license, CatalogFactory.Held("N9099B-Q2D"));
                Assert.Equal(3, license.EnhancementLevel);
                Assert.Equal(EnablesUiType.Full | EnablesUiType.Constrained, license.EnablesUI);
                // Keys a later factory adds get the handler's server: Q2E is listed and becomes
                // available, while Q2F is not listed and stays unlicensed.
                Assert.Same(server, CatalogFactory.Held("N9099B-Q2E").Provider);
                Assert.Equal(State.Available, CatalogFactory.Held("N9099B-Q2E").State);
                Assert.Contains("State=NotLicensed", CatalogFactory.Held("N9099B-Q2F").StateSummary);
            }
            finally
            {
                // The server is made inactive so no key of this test stays installed behind it.
                server.Active = false;
                Release(license);
                Release(CatalogFactory.Held("N9099B-Q2E"));
            }
        }

        // J6 rules: licenses are found by each search type; only an active one counts as
        // installed, except for PotentialPhysicalLicenseOrNot.
        [Fact]
        public void Lookups_FindLicensesByEachSearchType()
        {
            CatalogFactory.Add(f =>
            {
                f.Add(CatalogFactory.Definition("N9099B-Q2G"));
                f.Add(CatalogFactory.Definition("N9097A-2FP"));
                f.Add(CatalogFactory.Definition("N9097B-2FP"));
            });
            PhysicalLicenseBase option = CatalogFactory.Held("N9099B-Q2G");
            // Lookup needs both feature and version; the same feature at another version is not
            // found.
            Assert.Null(H.GetPhysicalLicenseInfo(new PhysicalLicenseKey("N9099B-Q2G", "2.000")));
            var searches = new Dictionary<GroupByEnum, string>
            {
                { GroupByEnum.Feature, "N9099B-Q2G:1.000" }, { GroupByEnum.TemplateId, "n9099b-q2g" }, { GroupByEnum.LicenseGroupId, "Q2G" },
            };
            try
            {
                foreach (var search in searches)
                {
                    // The feature search includes the version after a colon, the template search
                    // ignores case, and the group search uses the option alone.
                    Assert.Equal(new[] { option.Key }, H.GetPhysicalLicenseList(search.Value, search.Key));
                    // The license is still unlicensed, so each search finds it but none counts it
                    // as installed.
                    Assert.False(H.IsLicenseInstalled(search.Value, search.Key));
                }
                // This search type counts the key as installed without its being active.
                Assert.True(H.IsLicenseInstalled("N9099B-Q2G", GroupByEnum.PotentialPhysicalLicenseOrNot));
                // A group id used as a template id finds nothing, and search type None finds
                // nothing at all.
                Assert.Empty(H.GetPhysicalLicenseList("Q2G", GroupByEnum.TemplateId));
                Assert.Empty(H.GetPhysicalLicenseList("N9099B-Q2G", GroupByEnum.None));

                // A license id names one generation, so A's key is found and B's is not, while a
                // base id finds keys of any generation.
                Assert.Contains("N9097A-2FP", Found("N9097A", GroupByEnum.LicenseId));
                Assert.DoesNotContain("N9097B-2FP", Found("N9097A", GroupByEnum.LicenseId));
                Assert.Contains("N9097B-2FP", Found("9097", GroupByEnum.LicenseBaseId));
                // A generation aggregate id spans generations but must include the prefix: with it
                // both keys are found, and without it A's is not.
                Assert.Contains("N9097A-2FP", Found("N9097", GroupByEnum.GenerationAggregateId));
                Assert.Contains("N9097B-2FP", Found("N9097", GroupByEnum.GenerationAggregateId));
                Assert.DoesNotContain("N9097A-2FP", Found("9097", GroupByEnum.GenerationAggregateId));

                option.State = State.Available;
                // Once available, each of the three searches counts the license as installed.
                Assert.All(searches, search => Assert.True(H.IsLicenseInstalled(search.Value, search.Key)));
            }
            finally
            {
                Release(option);
            }
        }

        // J6 rules: a plain subscription hears the license; a secure one only with the license's
        // token; a group subscriber hears each matching license a factory adds, until it leaves.
        [Fact]
        public void Subscriptions_HearTheirLicensesAndGroups()
        {
            PhysicalLicenseBase license = TestHost.AddFactory(f => f.Feature("N9099B-Q2H"), "N9099B-Q2H");
            // A token that does not belong to the license, so the secure subscription under it
            // hears nothing.
            const string wrong = "fedcba9876543210";
            var heard = new List<string>();
            PhysicalLicenseChangeEventDelegate plain = (key, args) => heard.Add("plain " + args.EventType);
            PhysicalLicenseChangeEventDelegate secure = (key, args) => heard.Add("secure " + args.EventType);
            PhysicalLicenseGroupChangeEventDelegate group = (id, key, lic, type) => heard.Add(id + " " + key + " " + type);
            H.SubscribeToPhysicalLicense(license.Key, plain);
            H.SubscribeSecurelyToPhysicalLicense(license.Key, secure, wrong);
            // The group subscription uses an option search, so it hears only licenses whose option
            // is Q2J.
            H.SubscribeToPhysicalLicenseGroup("Q2J", GroupByEnum.Option, group);
            try
            {
                // Only the plain subscription hears this first notice, since the secure one was
                // made with the wrong token.
                license.Notify(PhysicalLicenseEventType.Changed);
                // The license's own token: it has none.
                H.SubscribeSecurelyToPhysicalLicense(license.Key, secure, license.PublicKeyToken);
                // With both the wrong and the right token subscribed, removing the wrong one
                // leaves the right one, so the next notice reaches both subscriptions.
                H.UnSubscribeSecurelyFromPhysicalLicense(license.Key, secure, wrong);
                license.Notify(PhysicalLicenseEventType.Changed);
                // After the right token is removed, the third notice reaches only the plain
                // subscription.
                H.UnSubscribeSecurelyFromPhysicalLicense(license.Key, secure, license.PublicKeyToken);
                license.Notify(PhysicalLicenseEventType.Changed);
                Assert.Equal(new[] { "plain Changed", "plain Changed", "secure Changed", "plain Changed" }, heard);

                heard.Clear();
                // Of the two keys the factory adds, only Q2J matches the group's option, so only
                // its Added is heard.
                CatalogFactory.Add(f =>
                {
                    f.Add(CatalogFactory.Definition("N9099B-Q2J"));
                    f.Add(CatalogFactory.Definition("N9099B-Q2K"));
                });
                H.UnSubscribeToPhysicalLicenseGroup("Q2J", group);
                // After unsubscribing, the group is not told when a factory adds Q2J at a new
                // version.
                CatalogFactory.Add(f => f.Add(CatalogFactory.Definition("N9099B-Q2J", "2.000")));
                Assert.Equal(new[] { "Q2J N9099B-Q2J:1.000 Added" }, heard);
            }
            finally
            {
                license.Changed -= plain;
                H.UnSubscribeToPhysicalLicenseGroup("Q2J", group);
            }
        }
    }
}
