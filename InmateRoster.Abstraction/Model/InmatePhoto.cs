/*
 * Photo bytes stored under the ImageID that Inmate.ImageID refers to.
 */
using SQLite;

namespace InmateRoster.Abstraction.Model
{
    public class InmatePhoto
    {
        [PrimaryKey]
        public int ImageID { get; set; }
        public byte[] ImageBlob { get; set; }
    }
}
