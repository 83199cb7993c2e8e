/*
 * One charge row keyed by ChargeID, linked to its inmate by InmateID.
 */
using SQLite;

namespace InmateRoster.Abstraction.Model
{
    public class InmateCharge
    {
        [PrimaryKey]
        public int ChargeID { get; set; }
        public int InmateID { get; set; }
        public string Charge { get; set; }
    }
}
