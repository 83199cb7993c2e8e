namespace InmateRoster.Abstraction.Enums
{
    /// <summary>
    /// The inmate lists. Mugshot is the page MasterDetailPageView opens first; it shares Current's
    /// value, so that page is the in-jail list.
    /// </summary>
    public enum ePageType
    {
        Current = 1,
        Arrest = 2,
        Release = 3,
        Mugshot = Current
    }
}
