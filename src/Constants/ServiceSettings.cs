using System;

namespace InmateRoster.Constants
{
    /// <summary>
    /// Where the web service is: INMATEROSTER_SERVICE_URL (scheme, host and port) when set.
    /// </summary>
    public static class ServiceSettings
    {
        const string DefaultServiceUrl = "https://www.rosterservice.example/";

        public static string ServiceBaseUrl
        {
            get
            {
                var url = Environment.GetEnvironmentVariable("INMATEROSTER_SERVICE_URL");
                return (string.IsNullOrEmpty(url) ? DefaultServiceUrl : url.TrimEnd('/') + "/") + "InmateRosterWebSvc/InmateRoster/";
            }
        }
    }
}
