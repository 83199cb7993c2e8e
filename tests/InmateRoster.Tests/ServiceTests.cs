/*
 * Calls WebAPICalls inside the test process against a service process started for each test;
 * INMATEROSTER_SERVICE_URL is set before any call, so the calls reach that service.
 * Settings.SelectedAgency chooses which agency login is sent. Dispose stops the service and clears
 * the variable.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using InmateRoster.Helpers;
using InmateRoster.Services;
using Xunit;

namespace InmateRoster.Tests
{
    /// <summary>
    /// The app's own WebAPICalls against the web service stand-in, through the service-address
    /// setting.
    /// </summary>
    public class ServiceTests : AppTest
    {
        readonly Service _Service = new Service();

        public ServiceTests()
        {
            Environment.SetEnvironmentVariable("INMATEROSTER_SERVICE_URL", _Service.Url);
        }

        [Fact]
        public async Task AnAgencyGetsItsInJailListAndAnInmatesCharges()
        {
            // "alpha" is the login the service data accepts for Alpha County Jail.
            Settings.SelectedAgency = "alpha";
            var api = new WebAPICalls();
            var inJail = await api.GetCurrentInmateList();
            Assert.Equal(new[] { "Adams, Zoe", "Brown, Al" }, inJail.Select(i => i.FullName));
            // Every inmate in the list comes with a non-empty thumbnail.
            Assert.All(inJail, i => Assert.NotEmpty(i.Thumbnail));
            var charges = await api.GetChargesByInmateID(1);
            Assert.Equal(new[] { "Burglary", "Theft" }, charges.Select(c => c.Charge));
        }

        [Fact]
        public async Task AWrongLoginReachesTheAppWithTheServicesMessage()
        {
            Settings.SelectedAgency = "nobody";
            // A rejected login comes back as a plain Exception whose message is the service's own
            // text.
            var error = await Assert.ThrowsAsync<Exception>(() => new WebAPICalls().GetCurrentInmateList());
            Assert.Equal("The agency login was not accepted.", error.Message);
        }

        public override void Dispose()
        {
            _Service.Dispose();
            Environment.SetEnvironmentVariable("INMATEROSTER_SERVICE_URL", null);
            base.Dispose();
        }
    }
}
