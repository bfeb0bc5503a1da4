// Stand-in for Microsoft.AspNet.Identity.EntityFramework, which no registry here serves: only the members that
// src/MVC_Project/Models/IdentityModels.cs uses (nothing calls that template code at run time).
namespace Microsoft.AspNet.Identity.EntityFramework
{
    using System.Data.Entity;

    /// <summary>
    /// No members, unlike Identity's IdentityUser.
    /// </summary>
    public class IdentityUser
    {
    }

    public class IdentityDbContext<TUser> : DbContext where TUser : IdentityUser
    {
        public IdentityDbContext(string nameOrConnectionString) : base(nameOrConnectionString)
        {
        }
    }
}
