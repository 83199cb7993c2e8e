/*
 * Names each server endpoint the app uses and the type its JSON is read into, leaving request
 * building, authentication and error handling to WebApiExtension. Every call except GetAgencyList
 * sends agency Basic credentials, so Settings.SelectedAgency must be set before those calls are
 * made.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using InmateRoster.Abstraction.Enums;
using InmateRoster.Abstraction.Model;
namespace InmateRoster.Services
{
    public class WebAPICalls : WebApiExtension
    {
        public async Task<List<Customers>> GetAgencyList(Location loc)
        {
            // Posts the Location as JSON with no Authorization header, because PostAsync defaults
            // to NoLogin.
            return await PostAsync<Location, List<Customers>>("GetMobileList", loc);
        }

        public async Task<List<Inmate>> GetCurrentInmateList()
        {
            // The query string is part of the controller text and is appended to the base URL
            // unchanged.
            return await GetAsync<List<Inmate>>("GetCurrentInmates?WithThumbnail=True", AuthType.AgencyLogin);
        }

        public async Task<List<Inmate>> GetRecentArrestList()
        {
            return await GetAsync<List<Inmate>>("GetRecentInmates?WithThumbnail=True", AuthType.AgencyLogin);
        }

        public async Task<List<Inmate>> GetRecentReleasesInmateList()
        {
            return await GetAsync<List<Inmate>>("GetRecentReleases?WithThumbnail=True", AuthType.AgencyLogin);
        }

        public async Task<DateTime> GetLastUploadDate()
        {
            return await GetAsync<DateTime>("GetLastUploadDate", AuthType.AgencyLogin);
        }

        public async Task<CustomerDetail> GetCustomerDetail()
        {
            return await GetAsync<CustomerDetail>("GetCustomerDetails", AuthType.AgencyLogin);
        }

        public async Task<InmatePhoto> GetPhoto(int ImageID)
        {
            // The ID is joined to the route with a backslash by plain string concatenation; the
            // four per-inmate calls below use the same pattern.
            return await GetAsync<InmatePhoto>("GetPhoto\\" + ImageID, AuthType.AgencyLogin);
        }

        public async Task<List<InmateCharge>> GetChargesByInmateID(int inmateID)
        {
            return await GetAsync<List<InmateCharge>>("GetChargesByInmateID\\" + inmateID, AuthType.AgencyLogin);
        }

        public async Task<List<InmateCourt>> GetCourtDatesByInmateID(int inmateID)
        {
            return await GetAsync<List<InmateCourt>>("GetCourtDatesByInmateID\\" + inmateID, AuthType.AgencyLogin);
        }

        public async Task<List<InmateBond>> GetBondsByInmateID(int inmateID)
        {
            return await GetAsync<List<InmateBond>>("GetBondsByInmateID\\" + inmateID, AuthType.AgencyLogin);
        }

        public async Task<List<InmatePBR>> GetPBRByInmateID(int inmateID)
        {
            return await GetAsync<List<InmatePBR>>("GetPBRByInmateID\\" + inmateID, AuthType.AgencyLogin);
        }
    }
}
