/*
 * Stores the selected agency's key and name, plus three per-list update timestamps, in the
 * platform settings store through the Settings plugin. Each property reads or writes its own key
 * on every access and caches nothing in memory, so a value set here is seen by the next reader at
 * once. The data layer and the web calls read SelectedAgency to filter rows and to build
 * credentials.
 */
using System;
using Plugin.Settings.Abstractions;

namespace InmateRoster.Helpers
{
    /// <summary>
    /// This is the Settings static class that can be used in your Core solution or in any
    /// of your client applications. All settings are laid out the same exact way with getters
    /// and setters.
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// Resolves CrossSettings.Current on each access rather than holding a reference.
        /// </summary>
        private static ISettings AppSettings
        {
            get
            {
                return Plugin.Settings.CrossSettings.Current;
            }
        }
        #region Setting Constants

        private const string SelectedAgencyKey = "selected_agency_key";
        private const string LastLocalUpdateDateKey = "last_Local_UpdateDate";
        private const string SelectedAgencyNameKey = "selected_agencyName_key";

        private const string LastLocalUpdateDateKey_Release = "last_Local_UpdateDate_Release";
        private const string LastLocalUpdateDateKey_Arrest = "last_Local_UpdateDate_Arrest";
        private const string LastLocalUpdateDateKey_Current = "last_Local_UpdateDate_Current";

        #endregion


        /// <summary>
        /// Display name for the selected agency; InmateData.GetAgencyName falls back to it when no
        /// Customers row matches.
        /// </summary>
        public static string SelectedAgencyName
        {
            get
            {
                return AppSettings.GetValueOrDefault(SelectedAgencyNameKey, null);
            }
            set
            {
                AppSettings.AddOrUpdateValue(SelectedAgencyNameKey, value);
            }
        }

        public static string SelectedAgency
        {
            get
            {
                // Null until a value has been set.
                return AppSettings.GetValueOrDefault(SelectedAgencyKey, null);
            }
            set
            {
                AppSettings.AddOrUpdateValue(SelectedAgencyKey, value);
            }
        }

        public static DateTime LastLocalUpdateDate_Release
        {
            get
            {
                // When the key has never been written, the getter returns a fixed UTC date.
                return AppSettings.GetValueOrDefault(LastLocalUpdateDateKey_Release, new DateTime(1960, 07, 01, 0, 0, 0, DateTimeKind.Utc));
            }
            set
            {
                // SpecifyKind only relabels the Kind without shifting the clock value, so a local
                // 10:00 is stored as 10:00 UTC.
                value = DateTime.SpecifyKind(value, DateTimeKind.Utc);
                AppSettings.AddOrUpdateValue(LastLocalUpdateDateKey_Release, value);
            }
        }

        public static DateTime LastLocalUpdateDate_Current
        {
            get
            {
                return AppSettings.GetValueOrDefault(LastLocalUpdateDateKey_Current, new DateTime(1960, 07, 01, 0, 0, 0, DateTimeKind.Utc));
            }
            set
            {
                value = DateTime.SpecifyKind(value, DateTimeKind.Utc);
                AppSettings.AddOrUpdateValue(LastLocalUpdateDateKey_Current, value);
            }
        }

        public static DateTime LastLocalUpdateDate_Arrest
        {
            get
            {
                return AppSettings.GetValueOrDefault(LastLocalUpdateDateKey_Arrest, new DateTime(1960, 07, 01, 0, 0, 0, DateTimeKind.Utc));
            }
            set
            {
                value = DateTime.SpecifyKind(value, DateTimeKind.Utc);
                AppSettings.AddOrUpdateValue(LastLocalUpdateDateKey_Arrest, value);
            }
        }
    }
}
