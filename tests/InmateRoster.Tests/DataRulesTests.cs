/*
 * Checks the app's data layer and view models on their stored rows and lists: upserts that insert
 * new keys and overwrite stored ones, inmate rows kept apart by agency and page type and read back
 * newest first, name filtering, wrap-around paging, and CustomCachedImage sizing from a picture's
 * header. Where a read depends on the agency, a test first sets Settings.SelectedAgency. Objects
 * that need the UI thread are built through MainThread.Invoke. The paging test first sets
 * PHONE_OFFLINE so that Connectivity reports no network.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using InmateRoster.Abstraction.Enums;
using InmateRoster.Abstraction.Model;
using InmateRoster.CustomControl;
using InmateRoster.DataAccessLayer;
using InmateRoster.Helpers;
using InmateRoster.ViewModels;
using Phone;
using Xamarin.Forms;
using Xunit;

namespace InmateRoster.Tests
{
    /// <summary>
    /// The rules the jobs rest on, through the app's own classes on a real SQLite file.
    /// </summary>
    public class DataRulesTests : AppTest
    {
        [Fact]
        public void UpsertsInsertNewKeysAndUpdateStoredOnes()
        {
            var customers = new CustomerData();
            customers.UpsertCustomer(new List<Customers> { new Customers { MobileUserName = "alpha", CustomerName = "Old" } });
            // The second batch repeats alpha with a new name and adds the new key beta, so the two
            // names read back show one update in place and one insert.
            customers.UpsertCustomer(new List<Customers>
            {
                new Customers { MobileUserName = "alpha", CustomerName = "Alpha" },
                new Customers { MobileUserName = "beta", CustomerName = "Beta" }
            });
            Assert.Equal(new[] { "Alpha", "Beta" }, customers.GetAll().OrderBy(c => c.MobileUserName).Select(c => c.CustomerName));

            Settings.SelectedAgency = "alpha";
            // getCustomerDetail and getCustomerImage take no agency argument, so they are checked
            // after SelectedAgency names alpha, the MobileLogin these details are stored under.
            customers.UpsertCustomerDetail(new CustomerDetail { CustomerID = 1, MobileLogin = "alpha", Hours = "9-5" });
            customers.UpsertCustomerDetail(new CustomerDetail { CustomerID = 1, MobileLogin = "alpha", Hours = "24 hours", Logo = new byte[] { 7 } });
            Assert.Equal("24 hours", customers.getCustomerDetail().Hours);
            // The logo that came with the second detail is returned, so the update replaced the
            // stored row, including its logo that was null before.
            Assert.Equal(new byte[] { 7 }, customers.getCustomerImage());

            var detail = new InmateDetailData();
            detail.UpsertInmateCharges(new List<InmateCharge> { new InmateCharge { ChargeID = 1, Charge = "Theft" } }, 5);
            // Charge 1 is overwritten, and charge 2 carries its own InmateID 9. GetAllCharges(5)
            // still returns both, so the inmate ID passed to the upsert decides where they are
            // filed.
            detail.UpsertInmateCharges(new List<InmateCharge>
            {
                new InmateCharge { ChargeID = 1, Charge = "Burglary" },
                new InmateCharge { ChargeID = 2, Charge = "Forgery", InmateID = 9 }
            }, 5);
            Assert.Equal(new[] { "Burglary", "Forgery" }, detail.GetAllCharges(5).OrderBy(c => c.ChargeID).Select(c => c.Charge));
            detail.UpsertInmateBonds(new List<InmateBond> { new InmateBond { BondSourceID = 3, BondAmount = 100 } }, 5);
            detail.UpsertInmateBonds(new List<InmateBond> { new InmateBond { BondSourceID = 3, BondAmount = 250 } }, 5);
            // Single also proves that the second upsert on bond key 3 replaced the row instead of
            // adding one.
            Assert.Equal(250, detail.GetAllBonds(5).Single().BondAmount);
            detail.UpsertInmatePhoto(new InmatePhoto { ImageID = 11, ImageBlob = new byte[] { 1 } });
            detail.UpsertInmatePhoto(new InmatePhoto { ImageID = 11, ImageBlob = new byte[] { 2 } });
            // The photo is keyed by ImageID, so the second blob for 11 replaces the first.
            Assert.Equal(new byte[] { 2 }, detail.GetInmatePhoto(11).ImageBlob);
        }

        [Fact]
        public void UpsertInmateReplacesOnePageTypeAndGetAllKeepsToTheAgencyInDateOrder()
        {
            var data = new InmateData();
            var now = DateTime.Now;
            Settings.SelectedAgency = "beta";
            // Beta's Arrest row shares the table with alpha's rows, so the reads below also test
            // the agency filter.
            data.UpsertInmate(new List<Inmate> { new Inmate { InmateID = 9, ArrestDate = now } }, ePageType.Arrest);
            Settings.SelectedAgency = "alpha";
            data.UpsertInmate(new List<Inmate> { new Inmate { InmateID = 8, ArrestDate = now } }, ePageType.Current);
            // Inmate 8 is only in the first Current batch for alpha. The expected result of 2 and
            // 1 shows that this batch replaces the whole Current set.
            data.UpsertInmate(new List<Inmate>
            {
                new Inmate { InmateID = 1, ArrestDate = now.AddHours(-5) },
                new Inmate { InmateID = 2, ArrestDate = now.AddHours(-1) }
            }, ePageType.Current);
            // Inmate 1 now also has a Release row, while its Current row stays, so the two page
            // types are kept as separate rows.
            data.UpsertInmate(new List<Inmate>
            {
                new Inmate { InmateID = 1, ArrestDate = now.AddHours(-5), ReleaseDate = now.AddHours(-3) },
                new Inmate { InmateID = 3, ArrestDate = now.AddHours(-9), ReleaseDate = now.AddHours(-1) }
            }, ePageType.Release);

            var current = data.GetAll(ePageType.Current);
            // Current rows come newest arrest first: inmate 2 was arrested 1 hour ago, inmate 1
            // five hours ago.
            Assert.Equal(new[] { 2, 1 }, current.Select(i => i.InmateID));
            Assert.All(current, i => Assert.True(i.IsCurrent && !i.IsReleased && i.AgencyName == "alpha"));
            var released = data.GetAll(ePageType.Release);
            // Release rows come newest release first: inmate 3 was released 1 hour ago and inmate
            // 1 three hours ago, even though 3's arrest is the older.
            Assert.Equal(new[] { 3, 1 }, released.Select(i => i.InmateID));
            Assert.All(released, i => Assert.True(i.IsReleased && i.Inmatetype == ePageType.Release));
            // Beta's Arrest row is not returned while alpha is the selected agency.
            Assert.Empty(data.GetAll(ePageType.Arrest));
            // An inmate with no ReleaseDate formats its release date as an empty string.
            Assert.Equal(string.Empty, current[0].FormatedReleasedDate);

            // The row that was read is the one updated, not the same inmate under another page type.
            current[1].IsinmateDetailDownloaded = true;
            data.UpdateInmate(current[1]);
            Assert.True(data.GetAll(ePageType.Current).Single(i => i.InmateID == 1).IsinmateDetailDownloaded);
            Assert.False(data.GetAll(ePageType.Release).Single(i => i.InmateID == 1).IsinmateDetailDownloaded);
        }

        [Fact]
        public void FilterListIgnoresCaseFiltersTheFullListAndRestoresOnEmpty()
        {
            var all = new List<Inmate> { new Inmate { FullName = "Adams, Zoe" }, new Inmate { FullName = "Brown, Al" } };
            var vm = new InmateViewModel { InmateList = all };
            // "ADA" finds "Adams, Zoe" only through a case-insensitive match.
            vm.FilterList("ADA");
            Assert.Equal(new[] { "Adams, Zoe" }, vm.InmateList.Select(i => i.FullName));
            // Each filter runs on the full list, not on the last result: after "ADA" left only
            // Adams, "al" still finds Brown.
            vm.FilterList("al");
            Assert.Equal(new[] { "Brown, Al" }, vm.InmateList.Select(i => i.FullName));
            vm.FilterList("");
            // An empty filter restores the same list object that was first assigned, which is
            // checked by reference.
            Assert.Same(all, vm.InmateList);
        }

        [Fact]
        public void NextPreviousWrapsAtBothEnds()
        {
            // With PHONE_OFFLINE set to 1, Connectivity reports NetworkAccess.None while the view
            // model runs.
            Environment.SetEnvironmentVariable("PHONE_OFFLINE", "1");
            var list = new List<Inmate> { new Inmate { InmateID = 1 }, new Inmate { InmateID = 2 }, new Inmate { InmateID = 3 } };
            var vm = MainThread.Invoke(() => new InmateDetailViewModel { InmateList = list, InmateDetail = list[0] });
            // From the first of three items, Previous wraps to the last, then Next from the last
            // wraps back to the first.
            vm.NextPrevious(Common.eMove.Previous);
            Assert.Same(list[2], vm.InmateDetail);
            vm.NextPrevious(Common.eMove.Next);
            Assert.Same(list[0], vm.InmateDetail);
            vm.NextPrevious(Common.eMove.Next);
            Assert.Same(list[1], vm.InmateDetail);
        }

        [Theory]
        [InlineData("portrait.png", -1, 150)]
        [InlineData("landscape.png", 200, -1)]
        public async Task CustomCachedImageSizesPortraitByHeightAndLandscapeByWidth(string picture, double width, double height)
        {
            // The bounds are 200 wide and 150 high. The inline data expect a portrait picture to
            // get HeightRequest 150 with WidthRequest left at -1, and a landscape picture the
            // reverse.
            var image = MainThread.Invoke(() => new CustomCachedImage { CustomWidth = 200, CustomHeight = 150 });
            var loaded = new TaskCompletionSource<bool>();
            image.Success += (sender, e) => loaded.TrySetResult(true);
            var bytes = File.ReadAllBytes(Sample(picture));
            // Setting Source starts the stub's asynchronous load, which reads the picture's header
            // and raises Success on the main thread.
            MainThread.Invoke(() => image.Source = ImageSource.FromStream(() => new MemoryStream(bytes)));
            // The load task wins WhenAny only if Success fired within ten seconds; otherwise the
            // delay wins and the assert fails.
            Assert.Same(loaded.Task, await Task.WhenAny(loaded.Task, Task.Delay(10000)));
            // -1 is the default for an unset size request in Xamarin.Forms, so only the side
            // chosen for the picture's shape is set.
            Assert.Equal(width, image.WidthRequest);
            Assert.Equal(height, image.HeightRequest);
        }
    }
}
