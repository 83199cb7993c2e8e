/*
 * PBR amount row keyed by PBRSourceID, tied to an inmate by InmateID.
 */
using SQLite;

namespace InmateRoster.Abstraction.Model
{
    public class InmatePBR
    {
        [PrimaryKey]
        public int PBRSourceID { get; set; }
        public int InmateID { get; set; }
        public decimal PBRAmount { get; set; }
    }
}
