/*
 * Serves admin pages backed by the repository passed to the constructor: lists of people and
 * families, one record's details, the logged-in admin's profile, and updating or deleting a person
 * record. OnActionExecuting runs before every action. Detail stores the record id in
 * Session["id"], and updateRecordP and deleteRecordP read it back, so those two depend on Detail
 * having run earlier in the session.
 */
using MVC_Project.Models;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;

namespace MVC_Project.Controllers
{
    public class AdminController : Controller
    {
        IUserRepositery inter;
        public AdminController(IUserRepositery u)
        {
            inter = u;
        }

        /// <summary>
        /// Setting filterContext.Result stops the action from running. Both checks must pass: type
        /// must equal "Admin" exactly, and a user name must be present.
        /// </summary>
        protected override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            if (Session["type"] as string != "Admin" || Session["userName"] == null)
            {
                filterContext.Result = RedirectToAction("Login", "Home");
            }
        }

        public ActionResult Admin_index()
        {
            List<FindPerson> people = inter.getPeople();

            return View(people);
        }
        public ActionResult FindFamily()
        {
            List<FindFamily> families = inter.getFamily();

            return View(families);

        }

        public ActionResult Detail( string src)
        {
            Details details = new Details();
            
            details = inter.getOnePeople(src);
            // Saved so the later update and delete posts know which record to change. DetailF does
            // not set it.
            Session["id"] = details.findP.Id;
            return View(details);
        }
        public ActionResult DetailF(string src)
        {
            

            Details details = new Details();

            details = inter.getOnePeopleF(src);

            return View("Detail", details);
        }
    
        public ActionResult update_profile()
        {

            string userName = Session["userName"] as string;
            // The id comes from the session user name, not from the posted form.
            int adminId = inter.getAdminId(userName);
            MVC_Project.Models.Admin p = new MVC_Project.Models.Admin();
            p = inter.getAdmin(adminId);
            return View(p);
        }

        public ActionResult update(MVC_Project.Models.Admin a)
        {

            string userName = Session["userName"] as string;
            int adminId = inter.getAdminId(userName);


            inter.updateAdmin(a, adminId);
            // Later getAdminId lookups use the new name.
            Session["userName"] = a.userName;

            return Redirect("Admin_index");
        }

        public ActionResult View_All_users()
        {
            List<FindPerson> people = inter.getPeople();
            return View(people);
        }

        public ActionResult updateRecordP(FindPerson fp)
        {
            try
            {
                // If Session["id"] was never set, ToString throws inside the try, and the catch
                // redirects to Detail.
                inter.updateRecordPerson(fp, Session["id"].ToString());
                return RedirectToAction("Admin_index", "Admin");
            }
            catch (Exception)
            {

                return Redirect("Detail");
            }
        }

        public ActionResult deleteRecordP(FindPerson fp)
        {
            try
            {
                inter.deleteRecordPerson(fp, Session["id"].ToString());
                return RedirectToAction("Admin_index", "Admin");

            }
            catch (Exception)
            {

                return Redirect("Detail");
            }

        }

    }
}
