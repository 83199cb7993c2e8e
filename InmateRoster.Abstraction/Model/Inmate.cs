using System;
using System.ComponentModel;
using InmateRoster.Abstraction.Enums;
using SQLite;

namespace InmateRoster.Abstraction.Model
{
    /// <summary>
    /// An inmate in one of the lists. LocalID is the store's own key, since one inmate can be stored
    /// under several page types.
    /// </summary>
    public class Inmate : INotifyPropertyChanged
    {
        private byte[] _ImageBlob;

        public event PropertyChangedEventHandler PropertyChanged;

        [PrimaryKey, AutoIncrement]
        public int LocalID { get; set; }
        public int InmateID { get; set; }
        public int ImageID { get; set; }
        public string AgencyName { get; set; }
        public ePageType Inmatetype { get; set; }
        public bool IsCurrent { get; set; }
        public bool IsRecent { get; set; }
        public bool IsReleased { get; set; }
        public bool IsinmateDetailDownloaded { get; set; }
        public string FullName { get; set; }
        public string RaceSexAge { get; set; }
        public string Address { get; set; }
        public DateTime ArrestDate { get; set; }
        public DateTime? ReleaseDate { get; set; }
        public byte[] Thumbnail { get; set; }

        [Ignore]
        public string FormatedReleasedDate => ReleaseDate.HasValue ? "Released: " + ReleaseDate.Value.ToString("MM/dd/yyyy hh:mm tt") : string.Empty;

        /// <summary>
        /// The full-size photo, kept in InmatePhoto; it arrives after the detail page is bound.
        /// </summary>
        [Ignore]
        public byte[] ImageBlob
        {
            get { return _ImageBlob; }
            set
            {
                _ImageBlob = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ImageBlob)));
            }
        }
    }
}
