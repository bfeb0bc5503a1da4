/*
 * Pairs a found-person or found-family record with the user who owns it.
 */
using System.Web;

namespace MVC_Project.Models
{
    public class Details
    {
        public FindFamily findF { get; set; }
        public FindPerson findP { get; set; }
        public User u { get; set; }
    }
}
