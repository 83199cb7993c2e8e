/*
 * Bond amount row keyed by BondSourceID, tied to an inmate by InmateID.
 */
using SQLite;

namespace InmateRoster.Abstraction.Model
{
    public class InmateBond
    {
        [PrimaryKey]
        public int BondSourceID { get; set; }
        public int InmateID { get; set; }
        public decimal BondAmount { get; set; }
    }
}
