/*
 * Holds an administrator account with a numeric id, first and last name, login name and password.
 */
namespace MVC_Project.Models
{
    public class Admin
    {
        public int Id { get; set; }
        public string fname { get; set; }
        public string lname { get; set; }
        public string userName { get; set; }
        public string password { get; set; }
    }
}
