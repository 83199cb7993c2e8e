namespace InmateRoster.Abstraction.Model
{
    /// <summary>
    /// The position the agency list is asked for; (0, 0) stands for no position.
    /// </summary>
    public class Location
    {
        public double Lat { get; set; }
        public double Lon { get; set; }
    }
}
