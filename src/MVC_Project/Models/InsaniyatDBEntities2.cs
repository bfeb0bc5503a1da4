/*
 * Entity Framework context exposing the Admin, FindFamily, FindPerson and User tables. Its model
 * comes from the mapping named by the InsaniyatDBEntities2 connection string, and OnModelCreating
 * throws UnintentionalCodeFirstException rather than build a model from these classes.
 */
namespace MVC_Project.Models
{
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    using System.ComponentModel.DataAnnotations.Schema;
    
    public class InsaniyatDBEntities2 : DbContext
    {
        public InsaniyatDBEntities2()
            : base("name=InsaniyatDBEntities2")
        {
        }
    
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            throw new UnintentionalCodeFirstException();
        }
    
        public virtual DbSet<Admin> Admins { get; set; }
        public virtual DbSet<FindFamily> FindFamilies { get; set; }
        public virtual DbSet<FindPerson> FindPersons { get; set; }
        public virtual DbSet<User> Users { get; set; }
    }
}
