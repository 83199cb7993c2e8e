/*
 * Wraps one shared SQLite connection behind a singleton. Init must run before anything else,
 * because every other member uses _Connection and would hit a null connection without it. After
 * Init, each read, insert, update and delete takes the same lock before touching the connection,
 * so calls from several threads run one at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using InmateRoster.Abstraction.Model;
using SQLite;

namespace InmateRoster.Abstraction
{
    /// <summary>
    /// The app's one SQLite store. Every call takes the same lock, since the detail page's
    /// downloads write from several threads at once.
    /// </summary>
    public class DBAccess
    {
        #region Variables

        private static readonly DBAccess _Instance = new DBAccess();
        /// <summary>
        /// Guards _Connection, including its replacement in Init; every public member takes it.
        /// </summary>
        private readonly object _Lock = new object();
        private SQLiteConnection _Connection;

        #endregion

        public static DBAccess Instance => _Instance;

        /// <summary>
        /// Opens (or creates) the database file and a table for each stored model.
        /// </summary>
        public void Init(string path)
        {
            lock (_Lock)
            {
                // A second Init closes the earlier connection before opening the new path, so two
                // connections are never left open.
                _Connection?.Close();
                _Connection = new SQLiteConnection(path);
                // CreateTable creates a table only when it is missing and keeps any existing rows,
                // so reopening the same file keeps stored data.
                _Connection.CreateTable<Customers>();
                _Connection.CreateTable<CustomerDetail>();
                _Connection.CreateTable<Inmate>();
                _Connection.CreateTable<InmatePhoto>();
                _Connection.CreateTable<InmateCharge>();
                _Connection.CreateTable<InmateCourt>();
                _Connection.CreateTable<InmateBond>();
                _Connection.CreateTable<InmatePBR>();
            }
        }

        public List<T> GetRecords<T>(Expression<Func<T, bool>> predicate) where T : new()
        {
            lock (_Lock)
            {
                // ToList runs the query while the lock is held, so no lazily evaluated query
                // reaches the connection outside the lock.
                return _Connection.Table<T>().Where(predicate).ToList();
            }
        }

        public List<T> GetAll<T>() where T : new()
        {
            lock (_Lock)
            {
                return _Connection.Table<T>().ToList();
            }
        }

        public int Insert<T>(T item)
        {
            lock (_Lock)
            {
                // Returns the count of rows added, and sqlite-net writes an AutoIncrement key such
                // as Inmate.LocalID back into the item.
                return _Connection.Insert(item);
            }
        }

        public int InsertAll<T>(IEnumerable<T> items)
        {
            lock (_Lock)
            {
                return _Connection.InsertAll(items);
            }
        }

        public int Update<T>(T item)
        {
            lock (_Lock)
            {
                return _Connection.Update(item);
            }
        }

        public int UpdateRange<T>(List<T> items, bool runInTransaction)
        {
            lock (_Lock)
            {
                // With runInTransaction true, all rows are updated in one transaction, so a
                // failure leaves none of them changed; the result is the number updated.
                return _Connection.UpdateAll(items, runInTransaction);
            }
        }

        public int Delete<T>(Expression<Func<T, bool>> predicate) where T : new()
        {
            lock (_Lock)
            {
                // The predicate becomes the SQL where clause, and the result is how many rows were
                // removed.
                return _Connection.Table<T>().Delete(predicate);
            }
        }

        public int DeleteAll<T>()
        {
            lock (_Lock)
            {
                return _Connection.DeleteAll<T>();
            }
        }
    }
}
