/*
 * Keeps the local copy of the inmate lists for three page types: current, recent arrests and
 * recent releases. UpsertInmate replaces a whole list at once. It clears the stored rows of that
 * page type, stamps the new rows with the agency and type, then inserts them. GetAll reads them
 * back filtered by the SelectedAgency setting and that same type. GetAgencyName and the photo
 * methods are plain lookups by key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using InmateRoster.Abstraction;
using InmateRoster.Abstraction.Enums;
using InmateRoster.Abstraction.Model;

namespace InmateRoster.DataAccessLayer
{
    public class InmateData
    {
        public void UpsertInmate(List<Inmate> inmates, ePageType pageType)
        {
            // A null or empty list returns at once, so stored rows of that type are left in place.
            if (inmates != null && inmates.Count > 0)
            {
                switch (pageType)
                {
                    // The delete matches on type alone, not on agency, so rows of this type saved
                    // under any agency are removed.
                    case ePageType.Current:
                        DBAccess.Instance.Delete<Inmate>(i => i.Inmatetype == ePageType.Current);
                        break;
                    case ePageType.Arrest:
                        DBAccess.Instance.Delete<Inmate>(i => i.Inmatetype == ePageType.Arrest);
                        break;
                    case ePageType.Release:
                        DBAccess.Instance.Delete<Inmate>(i => i.Inmatetype == ePageType.Release);
                        break;
                }
                inmates.ForEach(i =>
                              {
                                  // Stamping AgencyName here is what lets GetAll find these rows
                                  // again; it takes the setting's value at call time.
                                  i.AgencyName = Helpers.Settings.SelectedAgency;
                                  i.Inmatetype = pageType;
                                  // Only the flag matching the page type is set to true; the other
                                  // two keep whatever the incoming object carried.
                                  switch (pageType)
                                  {
                                      case ePageType.Current:
                                          i.IsCurrent = pageType == ePageType.Current;
                                          break;
                                      case ePageType.Arrest:
                                          i.IsRecent = pageType == ePageType.Arrest;
                                          break;
                                      case ePageType.Release:
                                          i.IsReleased = pageType == ePageType.Release;
                                          break;
                                  }
                              });
                DBAccess.Instance.InsertAll<Inmate>(inmates);
            }
        }

        public void UpdateInmate(Inmate inmate)
        {
            DBAccess.Instance.Update<Inmate>(inmate);
        }

        public List<Inmate> GetAll(ePageType PageType)
        {
            List<Inmate> inmates = null;

            // Current and Arrest lists come newest arrest first, and Release lists newest release
            // first. Any other page type returns null rather than an empty list.
            switch (PageType)
            {
                case ePageType.Current: inmates = DBAccess.Instance.GetRecords<Inmate>(i => i.AgencyName == Helpers.Settings.SelectedAgency && i.Inmatetype == PageType).OrderByDescending(o => o.ArrestDate).ToList();
                    break;
                case ePageType.Arrest: inmates = DBAccess.Instance.GetRecords<Inmate>(i => i.AgencyName == Helpers.Settings.SelectedAgency && i.Inmatetype == PageType).OrderByDescending(o => o.ArrestDate).ToList();
                    break;
                case ePageType.Release: inmates = DBAccess.Instance.GetRecords<Inmate>(i => i.AgencyName == Helpers.Settings.SelectedAgency && i.Inmatetype == PageType).OrderByDescending(o => o.ReleaseDate).ToList();
                    break;
            }
            return inmates;
        }

        public String GetAgencyName()
        {
            // Prefers the CustomerName stored for the selected agency and falls back to the
            // SelectedAgencyName setting when no row matches.
            return DBAccess.Instance.GetRecords<Customers>(c => c.MobileUserName == Helpers.Settings.SelectedAgency).FirstOrDefault()?.CustomerName ?? Helpers.Settings.SelectedAgencyName;
        }

        public void UpsertPhoto(List<InmatePhoto> inmatePhotos)
        {
            DBAccess.Instance.InsertAll<InmatePhoto>(inmatePhotos);
        }

        public InmatePhoto GetPhoto(int ImageID)
        {
            return DBAccess.Instance.GetRecords<InmatePhoto>(c => c.ImageID == ImageID).FirstOrDefault();
        }
    }
}
