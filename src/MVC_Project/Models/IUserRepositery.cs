/*
 * Contract for the data access used by the models: storing users and person or family records,
 * checking user and admin credentials, looking up ids, records and image paths, searching by date,
 * and updating admins and persons. In UserRepositery, lookups by name throw when nothing matches,
 * and the void check methods report a failed login only by throwing.
 */
using System;
using System.Collections.Generic;
using System.Web;

namespace MVC_Project.Models
{
    public interface IUserRepositery
    {
        void save_User(User u);

        void save_Person(FindPerson p);

        void save_Family(FindFamily p);

        void  updateAdmin(Admin a,int id);

        void check_user(User u);

        void check_Admin(User u);

        Admin getAdmin(int id);
        Details getOnePeople(string src);
        Details getOnePeopleF(string src);
        int getAdminId(string userName);

        int getPersonId(string name);
        List<FindPerson> getPeople();
        List<FindFamily> getFamily();
        List<string> getPeopleImages();
        List<string> getFamilyImages();
        int getID(string userName);
        List<User> getUser();
        User getFullUser(string userName);
        List<FindFamily> searchByTimeFamily(DateTime dateTime);
        List<FindPerson> searchByTimePerson(DateTime dateTime);
        void updateRecordPerson(FindPerson f, string id);
        void deleteRecordPerson(FindPerson f, string id);
    }
}
