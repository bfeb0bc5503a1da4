/*
 * Entity for an account holder whose Required attributes make MVC model validation reject a
 * missing first or last name, user name, password, phone number or email with the listed messages;
 * address is optional. The constructor starts both record collections as empty sets, so a new user
 * has empty collections rather than null ones. password holds whatever was typed until save_User
 * replaces it with a hash.
 */
namespace MVC_Project.Models
{
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    public class User
    {
        public User()
        {
            this.FindFamilies = new HashSet<FindFamily>();
            this.FindPersons = new HashSet<FindPerson>();
        }
    
        public int Id { get; set; }
        [Required(ErrorMessage = "Please Enter First Name")]
        public string fname { get; set; }
        [Required(ErrorMessage = "Please Enter Last Name")]
        public string lname { get; set; }
        [Required(ErrorMessage = "Please Enter User Name")]
        public string userName { get; set; }
        [Required(ErrorMessage = "Please Enter Password")]
        public string password { get; set; }
        public string address { get; set; }
        [Required(ErrorMessage = "Please Enter Phone #")]
        public string phoneNo { get; set; }
        [Required(ErrorMessage = "Please Enter Email")]
        public string email { get; set; }
    
        public virtual ICollection<FindFamily> FindFamilies { get; set; }
        public virtual ICollection<FindPerson> FindPersons { get; set; }
    }
}
