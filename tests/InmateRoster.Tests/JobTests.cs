/*
 * Runs the phone app the way a person would: each test starts its own roster service, then one or
 * more phone sessions that share the test's data folder, so a later session sees what an earlier
 * one stored. Between typed commands, tests change the service's data with Service.Edit.
 * Service.Requests then shows whether a download was repeated or the stored copy was used. Screens
 * are checked by the text they contain and by the order in which it appears.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace InmateRoster.Tests
{
    /// <summary>
    /// The jobs, run as a person runs the app: the phone stand-in against the service stand-in,
    /// driven by typed commands.
    /// </summary>
    public class JobTests : AppTest
    {
        /// <summary>
        /// Passed to the phone as PHONE_LOCATION; from here the list shows Beta Parish Jail at 9.1
        /// miles, ahead of Alpha County Jail.
        /// </summary>
        const string NearBeta = "30.9,-90.9";
        /// <summary>
        /// xUnit builds a new class instance for each test, so each test gets a fresh service whose
        /// request counts start at zero.
        /// </summary>
        readonly Service _Service = new Service();

        /// <summary>
        /// Passing location: null leaves PHONE_LOCATION unset, so the phone has no position fix.
        /// </summary>
        PhoneSession Start(string location = NearBeta, bool offline = false) => new PhoneSession(_Service, DataDir, location, offline);

        /// <summary>
        /// Fails when first is missing, or when second is missing (IndexOf gives -1) or comes
        /// earlier; the whole screen is the failure message.
        /// </summary>
        static void Before(string screen, string first, string second) =>
            Assert.True(screen.IndexOf(first) >= 0 && screen.IndexOf(first) < screen.IndexOf(second), screen);

        [Fact]
        public void FirstStartListsAgenciesByDistanceThenFromTheStore()
        {
            // The first session downloads the agencies and stores them.
            using (var phone = Start())
            {
                Before(phone.Screen, "Beta Parish Jail | Distance: 9.1 Miles", "Alpha County Jail | Distance:");
            }
            // With the network off, the second session still lists agencies from the store and
            // shows no alert.
            using (var phone = Start(offline: true))
            {
                Assert.Contains("Beta Parish Jail", phone.Screen);
                Assert.DoesNotContain("[alert]", phone.Screen);
            }
            // A single GetMobileList request over both sessions shows that the offline session
            // used the store.
            Assert.Equal(1, _Service.Requests("GetMobileList"));
        }

        [Fact]
        public void WithoutNetworkOrPositionFixTheAgencyListSaysSoOrGoesByName()
        {
            // With nothing stored yet and the network off, there is nothing to list, so only the
            // alert appears.
            using (var phone = Start(offline: true))
            {
                Assert.Contains("[alert] Information: No Internet Connection.", phone.Screen);
                Assert.DoesNotContain("Jail", phone.Screen);
            }
            // Online but without a position fix, agencies are ordered by name and no distance is
            // shown.
            using (var phone = Start(location: null))
            {
                Before(phone.Screen, "Alpha County Jail", "Beta Parish Jail");
                Assert.DoesNotContain("Distance", phone.Screen);
            }
        }

        [Fact]
        public void PullToRefreshDownloadsTheAgenciesAgain()
        {
            using var phone = Start();
            // The name changes on the service only; the list changes only after "pull" downloads
            // again.
            _Service.Edit(data => data.Replace("Alpha County Jail", "Alpha Regional Jail"));
            Assert.Contains("Alpha Regional Jail | Distance:", phone.Send("pull"));
            Assert.DoesNotContain("Alpha County Jail", phone.Screen);
        }

        [Fact]
        public void ChoosingAnAgencyOpensItsRosterAndTheMenuOpensEachList()
        {
            using (var phone = Start())
            {
                var roster = phone.Tap("Alpha County Jail");
                Assert.StartsWith("== Inmates In-Jail (2) ==", roster);
                Assert.Contains("Alpha County Jail", roster);
                Assert.Matches(@"\[1\] \(100 bytes\) \| Adams, Zoe \| W/F/30 \| 2 Oak St \| Arrested: \d\d/\d\d/\d{4} \d\d:\d\d [AP]M", roster);
                var menu = phone.Send("menu");
                // The menu shows the "(82 bytes)" line above the agency name.
                Before(menu, "(82 bytes)", "Alpha County Jail");
                var arrests = phone.Tap("24-hours Arrests");
                Assert.StartsWith("== 24-hour Arrested (2) ==", arrests);
                Assert.Matches(@"Cole, Ray \| H/M/25 \| 4 Pine St \| Arrested: .* \| Released: ", arrests);
                phone.Send("menu");
                Assert.StartsWith("== 24-hour Released (1) ==", phone.Tap("24-hours Release"));
            }
            // A new session opens straight into the last chosen agency's roster; the count staying
            // at 1 shows the inmates came from the store.
            using (var phone = Start())
            {
                Assert.StartsWith("== Inmates In-Jail (2) ==", phone.Screen);
                Assert.Contains("Alpha County Jail", phone.Screen);
                Assert.Equal(1, _Service.Requests("GetCurrentInmates"));
                phone.Send("menu");
                phone.Tap("Choose Another Jail");
                var roster = phone.Tap("Beta Parish Jail");
                Assert.StartsWith("== Inmates In-Jail (1) ==", roster);
                Assert.Contains("Dunn, Kim", roster);
            }
            // After the store file is deleted, the next session still opens the last chosen
            // agency, Beta Parish Jail.
            File.Delete(Path.Combine(DataDir, "InmateRosterDB"));
            using (var phone = Start())
            {
                Assert.StartsWith("== Inmates In-Jail (1) ==", phone.Screen);
                Assert.Contains("Beta Parish Jail", phone.Screen);
            }
        }

        [Fact]
        public void PullToRefreshAnInmateListDownloadsOnlyANewUpload()
        {
            using var phone = Start();
            phone.Tap("Alpha County Jail");
            // A pull with the service data unchanged must not send a second GetCurrentInmates
            // request.
            Assert.Equal(1, _Service.Requests("GetCurrentInmates"));
            Assert.StartsWith("== Inmates In-Jail (2) ==", phone.Send("pull"));
            Assert.Equal(1, _Service.Requests("GetCurrentInmates"));
            // Once the data changes, the next pull downloads again, and the count rises to 2.
            _Service.Edit(data => data.Replace("\"Brown, Al\"", "\"Brown, Alan\""));
            Assert.Contains("Brown, Alan", phone.Send("pull"));
            Assert.Equal(2, _Service.Requests("GetCurrentInmates"));
        }

        [Fact]
        public void SearchFiltersTheListByNameAndClearingRestoresIt()
        {
            using var phone = Start();
            phone.Tap("Alpha County Jail");
            // "aDA" finds "Adams, Zoe", so the name search ignores case.
            var found = phone.Send("type aDA");
            Assert.Contains("Adams, Zoe", found);
            Assert.DoesNotContain("Brown, Al", found);
            Assert.DoesNotContain("Adams", phone.Send("type nobody"));
            // "Brown, Alan" also satisfies the later Contains("Brown, Al") check.
            _Service.Edit(data => data.Replace("\"Brown, Al\"", "\"Brown, Alan\""));
            phone.Send("pull");
            // Typing with no text clears the search and shows every inmate again.
            var all = phone.Send("type");
            Assert.Contains("Adams, Zoe", all);
            Assert.Contains("Brown, Al", all);
            Assert.Contains("Brown, Alan", all);
        }

        [Fact]
        public void InmateDetailStepsWrapsRefreshesAndShowsThePicture()
        {
            using var phone = Start();
            phone.Tap("Alpha County Jail");
            var detail = phone.Tap("Adams, Zoe");
            Assert.StartsWith("== Detail ==", detail);
            // The Charges, Bonds, Court and PBR sections show their counts in brackets, followed
            // by their entries.
            foreach (var text in new[] { "[1] (photo 30x40)", "Adams, Zoe", "Race/Sex/Age: W/F/30", "Location: 2 Oak St", "Arrested Date: ",
                "Charges(2)", " >>Burglary", " >>Theft", "Bonds(1)", "$100", "Court(1)", " >>District Court", "PBR(1)", "$50" })
            {
                Assert.Contains(text, detail);
            }
            // Next moves from Adams to Brown, whose photo is 40x30; next again wraps round to
            // Adams, and previous wraps back to Brown.
            Assert.Contains("Brown, Al", phone.Tap("ic_next.png"));
            Assert.Contains("(photo 40x30)", phone.Screen);
            Assert.Contains("Adams, Zoe", phone.Tap("ic_next.png"));
            Assert.Contains("Brown, Al", phone.Tap("ic_previous.png"));
            // Revisiting Adams must not download that inmate's charges a second time.
            Assert.Equal(1, _Service.Requests("GetChargesByInmateID/1"));
            // Adds a charge to the entry holding only "Forgery"; a pull on Brown's detail
            // downloads its charges again, so the count for inmate 2 becomes 2.
            _Service.Edit(data => data.Replace("[ \"Forgery\" ]", "[ \"Forgery\", \"Fraud\" ]"));
            var pulled = phone.Send("pull");
            Assert.Contains("Charges(2)", pulled);
            Assert.Contains(" >>Fraud", pulled);
            Assert.Equal(2, _Service.Requests("GetChargesByInmateID/2"));

            // Tapping the photo opens it larger, so "(photo 40x30)" appears twice on the screen.
            var picture = phone.Send("tap 1");
            Assert.Equal(2, Regex.Matches(picture, @"\(photo 40x30\)").Count);
            // Removing the image, or going back from it, closes the enlarged view.
            Assert.DoesNotContain("ic_removeimage.png", phone.Tap("ic_removeimage.png"));
            phone.Send("tap 1");
            Assert.DoesNotContain("ic_removeimage.png", phone.Send("back"));
            // A second "back" returns to the roster.
            Assert.StartsWith("== Inmates In-Jail (2) ==", phone.Send("back"));
        }

        [Fact]
        public void AgencyInformationAndMapDirectionOpenTheirApps()
        {
            using var phone = Start();
            phone.Tap("Beta Parish Jail");
            phone.Send("menu");
            var info = phone.Tap("Agency Information");
            Assert.StartsWith("== Agency Information ==", info);
            // The name comes before "(82 bytes)" here, the reverse of the menu's order.
            Before(info, "Beta Parish Jail", "(82 bytes)");
            Before(info, "Address: ", "9 Hill Rd");
            // The Hours and Visitation Rule lines are left out in this case.
            Assert.DoesNotContain("Hours:", info);
            Assert.DoesNotContain("Visitation Rule:", info);
            // Tapping the address opens maps with no travel mode, while Map Direction in the menu
            // asks for Driving.
            Assert.Contains("[maps] 31,-91 Beta Parish Jail (None)", phone.Tap("9 Hill Rd"));
            // The phone number opens as a tel: link, and the web address opens as it is.
            Assert.Contains("[open] tel:555-0202", phone.Tap("555-0202"));
            Assert.Contains("[open] https://beta.example", phone.Tap("https://beta.example"));
            _Service.Edit(data => data.Replace("555-0202", "555-0303"));
            // A pull on the information screen downloads the agency again.
            Assert.Contains("555-0303", phone.Send("pull"));
            phone.Send("menu");
            Assert.Contains("[maps] 31,-91 Beta Parish Jail (Driving)", phone.Tap("Map Direction"));
        }

        [Fact]
        public void AWrongLoginShowsTheServicesMessage()
        {
            using var phone = Start();
            phone.Tap("Alpha County Jail");
            // Renaming "alpha" in the service data means the service no longer accepts the phone's
            // login for Alpha County Jail.
            _Service.Edit(data => data.Replace("\"alpha\"", "\"alpha2\""));
            Assert.Contains("[alert] Information: The agency login was not accepted.", phone.Send("pull"));
            phone.Send("menu");
            // Opening another list from the menu shows the same service message.
            Assert.Contains("[alert] Information: The agency login was not accepted.", phone.Tap("24-hours Arrests"));
        }

        public override void Dispose()
        {
            // The service is stopped before the base class clears PHONE_OFFLINE.
            _Service.Dispose();
            base.Dispose();
        }
    }
}
