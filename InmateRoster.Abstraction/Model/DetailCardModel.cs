namespace InmateRoster.Abstraction.Model
{
    /// <summary>
    /// What one card on the detail page shows.
    /// </summary>
    public class DetailCardModel
    {
        public string DescriptionHeader { get; set; }
        public string Description { get; set; }
    }
}
