/*
 * Stores one agency's profile as a SQLite row keyed by CustomerID, so inserting a second row with
 * the same CustomerID fails instead of adding one.
 */
using SQLite;

namespace InmateRoster.Abstraction.Model
{
    /// <summary>
    /// The chosen agency's information; MobileLogin is its mobile user name.
    /// </summary>
    public class CustomerDetail
    {
        [PrimaryKey]
        public int CustomerID { get; set; }
        public string MobileLogin { get; set; }
        public string CustomerName { get; set; }
        /// <summary>
        /// Picture bytes, kept as a blob column.
        /// </summary>
        public byte[] Logo { get; set; }
        public string Address { get; set; }
        public string ContactPhone { get; set; }
        public string Hours { get; set; }
        public string Website { get; set; }
        public string VisitationRules { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
