/*
 * Lists three login kinds: admin, agency, or no login.
 */
namespace InmateRoster.Abstraction.Enums
{
    public enum AuthType
    {
        AdminLogin,
        AgencyLogin,
        NoLogin
    }
}
