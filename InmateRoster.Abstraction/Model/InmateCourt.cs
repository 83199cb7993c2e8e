/*
 * One court row keyed by CourtDateID; InmateID ties it to an inmate.
 */
using SQLite;

namespace InmateRoster.Abstraction.Model
{
    public class InmateCourt
    {
        [PrimaryKey]
        public int CourtDateID { get; set; }
        public int InmateID { get; set; }
        public string CourtName { get; set; }
    }
}
