/*
 * Reads and stores an inmate's charges, court dates, bonds, PBR rows and photos through the shared
 * DBAccess.Instance. Each Get method returns the rows whose InmateID matches. Each list upsert
 * first stamps every item with the given inmate ID. It then asks the store which of the incoming
 * keys already exist, inserts the items whose keys are new, and passes the rest to UpdateRange
 * with true. A null or empty list writes nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using InmateRoster.Abstraction;
using InmateRoster.Abstraction.Model;
namespace InmateRoster.DataAccessLayer
{
    public class InmateDetailData
    {
        public InmateDetailData()
        {
        }

        /// <summary>
        /// Returns an empty list when the inmate has no stored charges.
        /// </summary>
        public List<InmateCharge> GetAllCharges(int iInmateID)
        {
            return DBAccess.Instance.GetRecords<InmateCharge>(i => i.InmateID == iInmateID).ToList();
        }

        public void UpsertInmateCharges(List<InmateCharge> inmateCharges, int inmateID)
        {
            if (inmateCharges != null && inmateCharges.Count > 0)
            {
                // The ID is set before the split, so inserted and updated rows both carry it.
                inmateCharges.ForEach(i => i.InmateID = inmateID);
                var ids = inmateCharges.Select(I=> I.ChargeID);
                // The incoming keys are narrowed to those already stored. Example: incoming charge
                // IDs 1, 2 and 3 with only 2 stored leave 2 here, so 1 and 3 are inserted and 2 is
                // updated.
                ids = DBAccess.Instance.GetRecords<InmateCharge>(c => ids.Contains(c.ChargeID)).Select(s => s.ChargeID);
                var IdsForInsert = inmateCharges.Where(c=> !ids.Contains(c.ChargeID)).Select(s => s.ChargeID);
                var IdsForUpdate = inmateCharges.Where(c => ids.Contains(c.ChargeID)).Select(s => s.ChargeID);
                if(IdsForInsert!=null && IdsForInsert.Count()>0)
                {
                    // An incoming list that repeats a key passes every copy of that key on to the
                    // insert or update.
                    DBAccess.Instance.InsertAll<InmateCharge>(inmateCharges.Where(c=> IdsForInsert.Contains(c.ChargeID)));
                }
                if (IdsForUpdate != null && IdsForUpdate.Count() > 0)
                {
                    DBAccess.Instance.UpdateRange<InmateCharge>(inmateCharges.Where(c => IdsForUpdate.Contains(c.ChargeID)).ToList(), true);
                }
            }

        }


        public List<InmateCourt> GetAllCourts(int iInmateID)
        {
            return DBAccess.Instance.GetRecords<InmateCourt>(i => i.InmateID == iInmateID).ToList();
        }

        public void UpsertInmateCourts(List<InmateCourt> inmateCourtDates, int inmateID)
        {
            if (inmateCourtDates != null && inmateCourtDates.Count > 0)
            {
                // Court dates are matched on CourtDateID, in the same split as the charges.
                inmateCourtDates.ForEach(i => i.InmateID = inmateID);
                var ids = inmateCourtDates.Select(I => I.CourtDateID);
                ids = DBAccess.Instance.GetRecords<InmateCourt>(c => ids.Contains(c.CourtDateID)).Select(s => s.CourtDateID);
                var IdsForInsert = inmateCourtDates.Where(c => !ids.Contains(c.CourtDateID)).Select(s => s.CourtDateID);
                var IdsForUpdate = inmateCourtDates.Where(c => ids.Contains(c.CourtDateID)).Select(s => s.CourtDateID);
                if (IdsForInsert != null && IdsForInsert.Count() > 0)
                {
                    DBAccess.Instance.InsertAll<InmateCourt>(inmateCourtDates.Where(c => IdsForInsert.Contains(c.CourtDateID)));
                }
                if (IdsForUpdate != null && IdsForUpdate.Count() > 0)
                {
                    DBAccess.Instance.UpdateRange<InmateCourt>(inmateCourtDates.Where(c => IdsForUpdate.Contains(c.CourtDateID)).ToList(), true);
                }
            }

        }

        public List<InmateBond> GetAllBonds(int iInmateID)
        {
            return DBAccess.Instance.GetRecords<InmateBond>(i => i.InmateID == iInmateID).ToList();
        }

        public void UpsertInmateBonds(List<InmateBond> inmateBonds, int inmateID)
        {
            if (inmateBonds != null && inmateBonds.Count > 0)
            {
                // Bonds are matched on BondSourceID rather than on a row ID.
                inmateBonds.ForEach(i => i.InmateID = inmateID);
                var ids = inmateBonds.Select(I => I.BondSourceID);
                ids = DBAccess.Instance.GetRecords<InmateBond>(c => ids.Contains(c.BondSourceID)).Select(s => s.BondSourceID);
                var IdsForInsert = inmateBonds.Where(c => !ids.Contains(c.BondSourceID)).Select(s => s.BondSourceID);
                var IdsForUpdate = inmateBonds.Where(c => ids.Contains(c.BondSourceID)).Select(s => s.BondSourceID);
                if (IdsForInsert != null && IdsForInsert.Count() > 0)
                {
                    DBAccess.Instance.InsertAll<InmateBond>(inmateBonds.Where(c => IdsForInsert.Contains(c.BondSourceID)));
                }
                if (IdsForUpdate != null && IdsForUpdate.Count() > 0)
                {
                    DBAccess.Instance.UpdateRange<InmateBond>(inmateBonds.Where(c => IdsForUpdate.Contains(c.BondSourceID)).ToList(), true);
                }
            }

        }

        public List<InmatePBR> GetAllPBR(int iInmateID)
        {
            return DBAccess.Instance.GetRecords<InmatePBR>(i => i.InmateID == iInmateID).ToList();
        }

        public void UpsertInmatePBR(List<InmatePBR> inmatePBRs, int inmateID)
        {
            if (inmatePBRs != null && inmatePBRs.Count > 0)
            {
                // PBR rows are matched on PBRSourceID, following the same insert-or-update split.
                inmatePBRs.ForEach(i => i.InmateID = inmateID);
                var ids = inmatePBRs.Select(I => I.PBRSourceID);
                ids = DBAccess.Instance.GetRecords<InmatePBR>(c => ids.Contains(c.PBRSourceID)).Select(s => s.PBRSourceID);
                var IdsForInsert = inmatePBRs.Where(c => !ids.Contains(c.PBRSourceID)).Select(s => s.PBRSourceID);
                var IdsForUpdate = inmatePBRs.Where(c => ids.Contains(c.PBRSourceID)).Select(s => s.PBRSourceID);
                if (IdsForInsert != null && IdsForInsert.Count() > 0)
                {
                    DBAccess.Instance.InsertAll<InmatePBR>(inmatePBRs.Where(c => IdsForInsert.Contains(c.PBRSourceID)));
                }
                if (IdsForUpdate != null && IdsForUpdate.Count() > 0)
                {
                    DBAccess.Instance.UpdateRange<InmatePBR>(inmatePBRs.Where(c => IdsForUpdate.Contains(c.PBRSourceID)).ToList(), true);
                }
            }

        }

        public InmatePhoto GetInmatePhoto(int imageID)
        {
            // Returns null when no photo has that ImageID.
            return DBAccess.Instance.GetRecords<InmatePhoto>(i => i.ImageID == imageID).FirstOrDefault();
        }

        public void UpsertInmatePhoto(InmatePhoto inmatePhotos)
        {
            if (inmatePhotos != null)
            {
                // A single photo is inserted or updated depending on whether its ImageID is
                // already stored. A null photo does nothing.
                if (DBAccess.Instance.GetRecords<InmatePhoto>(c => inmatePhotos.ImageID == c.ImageID).Any())
                {
                    DBAccess.Instance.Update<InmatePhoto>(inmatePhotos);
                }
                else
                {
                    DBAccess.Instance.Insert<InmatePhoto>(inmatePhotos);
                }
            }

        }

    }
}
