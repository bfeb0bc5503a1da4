/*
 * Form model holding one required user name, shown with the label "User name".
 */
using System.ComponentModel.DataAnnotations;

namespace MVC_Project.Models
{
    public class ExternalLoginConfirmationViewModel
    {
        [Required]
        [Display(Name = "User name")]
        public string UserName { get; set; }
    }
}
