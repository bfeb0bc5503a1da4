/*
 * Entity for a person record, shaped like FindFamily except that age is text; UID optionally
 * points to the owning User, which getOnePeople loads through Users.Find.
 */
namespace MVC_Project.Models
{
    using System;
    
    public class FindPerson
    {
        public int Id { get; set; }
        public string name { get; set; }
        public string color { get; set; }
        public string age { get; set; }
        public string placeWF { get; set; }
        public string gender { get; set; }
        public Nullable<System.DateTime> dateTime { get; set; }
        public string details { get; set; }
        public string imageSrc { get; set; }
        public Nullable<int> UID { get; set; }
        
        public virtual User User { get; set; }
    }
}
