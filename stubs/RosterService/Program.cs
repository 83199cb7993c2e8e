// Stand-in for the roster web service that the app calls (src/Services/WebAPICalls.cs). It answers
// every call under /InmateRosterWebSvc/InmateRoster/ from the JSON data file named by its first
// argument, read again when the file changes; pictures and logos are files beside it. Times in the
// file are hours before now. Start: dotnet run --project stubs/RosterService -- DATAFILE --urls URL
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using InmateRoster.Abstraction.Model;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

var dataFile = Path.GetFullPath(args[0]);
var data = new RosterData(dataFile);
var app = WebApplication.CreateBuilder(args.Skip(1).ToArray()).Build();
var api = app.MapGroup("/InmateRosterWebSvc/InmateRoster");

api.MapPost("/GetMobileList", (Location loc) =>
    data.Agencies.Select(a => new Customers
    {
        MobileUserName = a.MobileUserName,
        CustomerName = a.Name,
        Logo = data.File(a.Logo),
        Distance = Miles(loc.Lat, loc.Lon, a.Latitude, a.Longitude)
    }));

// The calls below need the login "name:name" of an agency's mobile user name.
api.MapGet("/GetCurrentInmates", (HttpContext c, string WithThumbnail) =>
    Inmates(c, WithThumbnail, i => i.ReleasedHoursAgo == null));
api.MapGet("/GetRecentInmates", (HttpContext c, string WithThumbnail) =>
    Inmates(c, WithThumbnail, i => i.ArrestedHoursAgo <= 24));
api.MapGet("/GetRecentReleases", (HttpContext c, string WithThumbnail) =>
    Inmates(c, WithThumbnail, i => i.ReleasedHoursAgo <= 24));
api.MapGet("/GetLastUploadDate", (HttpContext c) =>
    Login(c) is AgencyData ? Results.Json(System.IO.File.GetLastWriteTimeUtc(dataFile)) : Denied());
api.MapGet("/GetCustomerDetails", (HttpContext c) =>
{
    if (!(Login(c) is AgencyData a)) return Denied();
    return Results.Json(new CustomerDetail
    {
        CustomerID = a.CustomerID, MobileLogin = a.MobileUserName, CustomerName = a.Name, Logo = data.File(a.Logo),
        Address = a.Address, ContactPhone = a.Phone, Hours = a.Hours, Website = a.Website,
        VisitationRules = a.VisitationRules, Latitude = a.Latitude, Longitude = a.Longitude
    });
});
api.MapGet("/GetPhoto/{id:int}", (HttpContext c, int id) =>
{
    if (!(Login(c) is AgencyData a)) return Denied();
    var inmate = a.Inmates.FirstOrDefault(i => i.ImageID == id);
    return inmate == null ? Results.NotFound() : Results.Json(new InmatePhoto { ImageID = id, ImageBlob = data.File(inmate.Picture) });
});
api.MapGet("/GetChargesByInmateID/{id:int}", (HttpContext c, int id) =>
    Records(c, id, i => i.Charges.Select((s, n) => new InmateCharge { ChargeID = i.InmateID * 100 + n, InmateID = i.InmateID, Charge = s })));
api.MapGet("/GetCourtDatesByInmateID/{id:int}", (HttpContext c, int id) =>
    Records(c, id, i => i.Courts.Select((s, n) => new InmateCourt { CourtDateID = i.InmateID * 100 + n, InmateID = i.InmateID, CourtName = s })));
api.MapGet("/GetBondsByInmateID/{id:int}", (HttpContext c, int id) =>
    Records(c, id, i => i.Bonds.Select((s, n) => new InmateBond { BondSourceID = i.InmateID * 100 + n, InmateID = i.InmateID, BondAmount = s })));
api.MapGet("/GetPBRByInmateID/{id:int}", (HttpContext c, int id) =>
    Records(c, id, i => i.PBR.Select((s, n) => new InmatePBR { PBRSourceID = i.InmateID * 100 + n, InmateID = i.InmateID, PBRAmount = s })));

app.Run();

AgencyData Login(HttpContext c)
{
    var header = c.Request.Headers.Authorization.ToString();
    if (!header.StartsWith("Basic ")) return null;
    string[] login;
    try { login = Encoding.ASCII.GetString(Convert.FromBase64String(header.Substring(6))).Split(':'); }
    catch (FormatException) { return null; }
    return login.Length == 2 && login[0] == login[1] ? data.Agencies.FirstOrDefault(a => a.MobileUserName == login[0]) : null;
}

IResult Denied() => Results.Text("The agency login was not accepted.", statusCode: 401);

IResult Inmates(HttpContext c, string withThumbnail, Func<InmateData, bool> filter)
{
    if (!(Login(c) is AgencyData a)) return Denied();
    var now = DateTime.Now;
    var thumbnails = string.Equals(withThumbnail, "True", StringComparison.OrdinalIgnoreCase);
    return Results.Json(a.Inmates.Where(filter).Select(i => new Inmate
    {
        InmateID = i.InmateID, ImageID = i.ImageID, FullName = i.FullName, RaceSexAge = i.RaceSexAge, Address = i.Address,
        ArrestDate = now.AddHours(-i.ArrestedHoursAgo),
        ReleaseDate = i.ReleasedHoursAgo == null ? null : now.AddHours(-i.ReleasedHoursAgo.Value),
        Thumbnail = thumbnails ? data.File(i.Picture) : null
    }));
}

IResult Records<T>(HttpContext c, int inmateID, Func<InmateData, IEnumerable<T>> select)
{
    if (!(Login(c) is AgencyData a)) return Denied();
    var inmate = a.Inmates.FirstOrDefault(i => i.InmateID == inmateID);
    return inmate == null ? Results.NotFound() : Results.Json(select(inmate));
}

// Great-circle distance in miles.
static double Miles(double lat1, double lon1, double lat2, double lon2)
{
    double Rad(double d) => d * Math.PI / 180;
    var h = Math.Pow(Math.Sin(Rad(lat2 - lat1) / 2), 2) + Math.Cos(Rad(lat1)) * Math.Cos(Rad(lat2)) * Math.Pow(Math.Sin(Rad(lon2 - lon1) / 2), 2);
    return 2 * 3958.8 * Math.Asin(Math.Sqrt(h));
}

/// <summary>
/// The data file, read again whenever its last write time changes.
/// </summary>
class RosterData(string path)
{
    readonly object _Lock = new object();
    DateTime _ReadAt;
    List<AgencyData> _Agencies;

    public List<AgencyData> Agencies
    {
        get
        {
            lock (_Lock)
            {
                var written = System.IO.File.GetLastWriteTimeUtc(path);
                if (_Agencies == null || written != _ReadAt)
                {
                    _Agencies = JsonSerializer.Deserialize<List<AgencyData>>(System.IO.File.ReadAllText(path), new JsonSerializerOptions(JsonSerializerDefaults.Web));
                    _ReadAt = written;
                }
                return _Agencies;
            }
        }
    }

    /// <summary>
    /// A picture or logo beside the data file; none when not named.
    /// </summary>
    public byte[] File(string name) =>
        string.IsNullOrEmpty(name) ? null : System.IO.File.ReadAllBytes(Path.Combine(Path.GetDirectoryName(path), name));
}

class AgencyData
{
    public int CustomerID { get; set; }
    public string Name { get; set; }
    public string MobileUserName { get; set; }
    public string Address { get; set; }
    public string Phone { get; set; }
    public string Hours { get; set; }
    public string Website { get; set; }
    public string VisitationRules { get; set; }
    public double Latitude { get; set; }
    public double Longitude { get; set; }
    public string Logo { get; set; }
    public List<InmateData> Inmates { get; set; } = new();
}

class InmateData
{
    public int InmateID { get; set; }
    public int ImageID { get; set; }
    public string FullName { get; set; }
    public string RaceSexAge { get; set; }
    public string Address { get; set; }
    public double ArrestedHoursAgo { get; set; }
    public double? ReleasedHoursAgo { get; set; }
    public string Picture { get; set; }
    public List<string> Charges { get; set; } = new();
    public List<string> Courts { get; set; } = new();
    public List<decimal> Bonds { get; set; } = new();
    public List<decimal> PBR { get; set; } = new();
}
