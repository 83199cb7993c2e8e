/*
 * Persists agency records and the signed-in agency's detail record through the shared DBAccess
 * instance. UpsertCustomer splits an incoming list by MobileUserName into inserts and updates, and
 * UpsertCustomerDetail does the same by CustomerID. The two detail readers match MobileLogin
 * against the SelectedAgency setting, so that setting must hold a value before they can find
 * anything.
 */
using System.Collections.Generic;
using System.Linq;
using InmateRoster.Abstraction;
using InmateRoster.Abstraction.Model;
using InmateRoster.Helpers;

namespace InmateRoster.DataAccessLayer
{
    public class CustomerData
    {
        public void UpsertCustomer(List<Customers> customers)
        {
            // A null or empty list writes nothing.
            if (customers != null && customers.Count > 0)
            {
                // MobileUserName is the key. ids is replaced by the names that GetRecords returns,
                // and the incoming list is split on membership in it. With incoming a and b where
                // only b is returned, a is inserted and b is updated.
                var ids = customers.Select(s => s.MobileUserName);
                ids = DBAccess.Instance.GetRecords<Customers>(c => ids.Contains(c.MobileUserName)).Select(s => s.MobileUserName);
                var IdsForInsert = customers.Where(c => !ids.Contains(c.MobileUserName)).Select(s => s.MobileUserName);
                var IdsForUpdate = customers.Where(c => ids.Contains(c.MobileUserName)).Select(s => s.MobileUserName);

                if (IdsForInsert != null && IdsForInsert.Count() > 0)
                {
                    DBAccess.Instance.InsertAll<Customers>(customers.Where(c => IdsForInsert.Contains(c.MobileUserName)));
                }
                if (IdsForUpdate != null && IdsForUpdate.Count() > 0)
                {
                    DBAccess.Instance.UpdateRange<Customers>(customers.Where(c => IdsForUpdate.Contains(c.MobileUserName)).ToList(), true);
                }
            }
        }

        public List<Customers> GetAll()
        {
            return DBAccess.Instance.GetAll<Customers>();
        }

        public void DeleteAll()
        {
            DBAccess.Instance.DeleteAll<Customers>();
        }

        public void UpsertCustomerDetail(CustomerDetail customerDetail)
        {
            // CustomerID decides the branch: an existing row with the same ID is updated, and
            // otherwise a new row is inserted.
            if (DBAccess.Instance.GetRecords<CustomerDetail>(c => customerDetail.CustomerID == c.CustomerID).Any())
            {
                DBAccess.Instance.Update<CustomerDetail>(customerDetail);
            }
            else
            {
                DBAccess.Instance.Insert<CustomerDetail>(customerDetail);

            }
        }

        public CustomerDetail getCustomerDetail()
        {
            return DBAccess.Instance.GetRecords<CustomerDetail>(c => c.MobileLogin == Settings.SelectedAgency).FirstOrDefault();
        }

        public byte[] getCustomerImage()
        {
            // Returns the Logo of the first matching detail, or null when no detail matches
            // SelectedAgency.
            return DBAccess.Instance.GetRecords<CustomerDetail>(c => c.MobileLogin == Settings.SelectedAgency).Any() ? DBAccess.Instance.GetRecords<CustomerDetail>(c => c.MobileLogin ==  Settings.SelectedAgency).FirstOrDefault().Logo : null;
        }
    }
}
