/*
 * Implements IUserRepositery over one InsaniyatDBEntities2 context, created with each repository
 * and shared by every method. Entities read in one call stay tracked, so a later SaveChanges
 * writes edits made to them. Passwords are hashed with Crypto.HashPassword and checked with
 * VerifyHashedPassword. Single-record lookups use First, which throws InvalidOperationException
 * when no row matches and takes the first row when several match; the list methods load whole
 * tables into memory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Data.Entity;
namespace MVC_Project.Models
{
    public class UserRepositery : IUserRepositery
    {
        InsaniyatDBEntities2 db = new InsaniyatDBEntities2();
        public void save_User(User u)
        {
            // The hash replaces the plain password before the entity is added, so only the hash is
            // saved.
            u.password = System.Web.Helpers.Crypto.HashPassword(u.password);
            db.Users.Add(u);
            db.SaveChanges();
        }
        public void save_Person(FindPerson p)
        {
            db.FindPersons.Add(p);
            db.SaveChanges();
        }


        public void save_Family(FindFamily p)
        {
            db.FindFamilies.Add(p);
            db.SaveChanges();
        }
        public void check_user(User u)
        {
            User us = new User();
            try
            {
                us = db.Users.First(x => x.userName == u.userName);
                // A missing user name (First throws) and a wrong password both end as
                // InvalidOperationException, so callers cannot tell them apart; a null password is
                // checked as an empty string.
                if (!System.Web.Helpers.Crypto.VerifyHashedPassword(us.password, u.password ?? ""))
                    throw new InvalidOperationException();
            }
            catch (InvalidOperationException)
            {
                throw;
            }
           
           

        }
        /// <summary>
        /// Same check as check_user, but against the Admins table.
        /// </summary>
        public void check_Admin(User u)
        {
            
            Admin us = new Admin();
            try
            {

                us = db.Admins.First(x => x.userName == u.userName);
                if (!System.Web.Helpers.Crypto.VerifyHashedPassword(us.password, u.password ?? ""))
                    throw new InvalidOperationException();
            }
            catch (InvalidOperationException)
            {
                throw;
            }
        }
        public List<FindPerson> getPeople()
        {
            List<FindPerson> f= db.FindPersons.ToList() ;
           
            return f;
        }
        public List<FindFamily> getFamily()
        {
            List<FindFamily> f = db.FindFamilies.ToList();

            return f;
        } 
        /// <summary>
        /// Returns one entry per record in query order, null paths included.
        /// </summary>
        public List<string> getPeopleImages()
        {
            List<FindPerson> f = db.FindPersons.ToList();
            List<string> ls = new List<string>();
            foreach(FindPerson p in f)
            {
                ls.Add(p.imageSrc);
            }
            
            return ls;
        }
        public List<string> getFamilyImages()
        {
            List<FindFamily> f = db.FindFamilies.ToList();
            List<string> ls = new List<string>();
            foreach (FindFamily p in f)
            {
                ls.Add(p.imageSrc);
            }

            return ls;
        }
        public int getID(string userName)
        {
            User u = new User();
            u = db.Users.First(x => x.userName == userName);

            return u.Id;
        }
        public int getAdminId(string userName)
        {
            Admin u = new Admin();
            u = db.Admins.First(x => x.userName == userName);

            return u.Id;
        }
        public int getPersonId(string name)
        {
            FindPerson u = new FindPerson();
            u = db.FindPersons.First(x => x.name == name);

            return u.Id;
        }
        public void updateAdmin(Admin a,int id)
        {
            Admin A = new Admin();
            // Find returns null for an unknown id, so the id must exist before the fields below
            // are copied.
            A = db.Admins.Find(id);
            A.fname = a.fname;
            A.lname = a.lname;
            A.userName = a.userName;
            // The password is rehashed on every update, even when unchanged, and a null password
            // becomes the hash of an empty string; the random salt gives a different hash each
            // time.
            A.password = System.Web.Helpers.Crypto.HashPassword(a.password ?? "");
          
            // The edited entity is already tracked, so SaveChanges detects the changes without any
            // Attach or state change.
            db.SaveChanges();
           
        }
        public Admin getAdmin(int id)
        {
            Admin a = new Admin();
            a = db.Admins.First(x => x.Id == id);
            return a;
        }
        public Details getOnePeople(string src)
        {
            FindPerson f = new FindPerson();
            // Takes the first person whose imageSrc equals src, then loads its owner by the UID
            // key; findF stays null in the result.
            f = db.FindPersons.First(x => x.imageSrc == src);
            User u = new User();
            u = db.Users.Find(f.UID);
            Details d = new Details();
            d.u = u;
            d.findP = f;
           
            return d;
        }
        public Details getOnePeopleF(string src)
        {
            FindFamily f = new FindFamily();
            // Family version of getOnePeople; here findP stays null.
            f = db.FindFamilies.First(x => x.imageSrc == src);
            User u = new User();
            u = db.Users.Find(f.UID);
            Details d = new Details();
            d.u = u;
            d.findF = f;

            return d;
        }
        public List<User> getUser()
        {
            List<User> f= db.Users.ToList();
            return f;
        }
        public List<FindFamily> searchByTimeFamily( DateTime dateTime)
        {
            // Keeps records dated at or after dateTime; rows with a null dateTime fail the
            // comparison in SQL and are left out.
            List<FindFamily> f = db.FindFamilies.Where(x => x.dateTime >= dateTime).ToList();
            return f;
        }
        public List<FindPerson> searchByTimePerson(DateTime dateTime)
        {
            List<FindPerson> f = db.FindPersons.Where(x => x.dateTime >= dateTime).ToList();
            return f;
        }

        public User getFullUser(string userName)
        {
            User u = new User();
            u = db.Users.First(x => x.userName == userName);

            return u;
        }


        public void updateRecordPerson(FindPerson f, string id)
        {
            try
            {

                FindPerson u = new FindPerson();
                // Convert.ToInt32 turns "42" into record 42, throws FormatException for
                // non-numeric text, and turns a null string into 0.
                u = db.FindPersons.Find(Convert.ToInt32(id));
                // Only age, color and name are copied; every other stored field keeps its value.
                u.age = f.age;
                u.color = f.color;
                u.name = f.name;
                db.SaveChanges();
            }
            catch (Exception)
            {

                throw;
            }

        }


        public void deleteRecordPerson(FindPerson f, string id)
        {
            try
            {
                FindPerson u = new FindPerson();
                u = db.FindPersons.Find(Convert.ToInt32(id));
                // Removes the record by id alone; Remove fails if Find returned null for an
                // unknown id.
                db.FindPersons.Remove(u);
                db.SaveChanges();
            }
            catch (Exception)
            {

                throw;
            }
        }


    }
}
