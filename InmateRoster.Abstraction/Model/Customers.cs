using SQLite;

namespace InmateRoster.Abstraction.Model
{
    /// <summary>
    /// An agency in the agency list. Distance is in miles from the location the list was asked for.
    /// </summary>
    public class Customers
    {
        [PrimaryKey]
        public string MobileUserName { get; set; }
        public string CustomerName { get; set; }
        public double Distance { get; set; }
        public byte[] Logo { get; set; }
    }
}
