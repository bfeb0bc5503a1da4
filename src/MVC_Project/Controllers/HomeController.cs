/*
 * Serves the site's public pages, login, sign-up and the listings of found people and families. It
 * uses an injected IUserRepositery (field inter) for most reads and writes, and an
 * InsaniyatDBEntities2 context for the user-name lookups. Most page actions read
 * Session["userName"] and fill ViewBag.link/link1, and sometimes detail, so the view's navigation
 * points either to the public actions (FindPerson, FindFamily) or to their _Login variants. Login2
 * writes Session["type"] and Session["userName"], which later requests read, and LogOff clears the
 * user name. Add_Person and Add_Family require that session name, store the upload under ~/images
 * and save a record through the repository before redirecting to the matching listing.
 */
namespace MVC_Project.Controllers
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Web;
    using System.Web.Mvc;
    using MVC_Project.Models;

    public class HomeController : Controller
    {
        /// <summary>
        /// Set only by the constructor; listings, searches, login checks, ID lookup and saves all
        /// go through it.
        /// </summary>
        IUserRepositery inter;
        /// <summary>
        /// Created with each controller instance and queried directly only for Users in signup2 and
        /// check_userName.
        /// </summary>
        InsaniyatDBEntities2 insaniyat = new InsaniyatDBEntities2();
        /// <summary>
        /// With no parameterless constructor, MVC can only create this controller through a
        /// dependency resolver that can supply an IUserRepositery.
        /// </summary>
        public HomeController(IUserRepositery u)
        {
            inter = u;
        }

        public ActionResult Index()
        {
            // The "as" cast yields null when no user name is in the session, which selects the
            // guest link.
            string user = Session["userName"] as string;
            if (user == null)
            {
                ViewBag.link = "FindPerson";
            }
            else
            {
                ViewBag.link = "FindPerson_Login";
            }
            return View();
        }



        public ActionResult About()
        {
            ViewBag.Message = "Your application description page.";
            return View();
        }

        public ActionResult Contact()
        {
            ViewBag.Message = "Your contact page.";
            return View();
        }
        public ActionResult Home()
        {
            string user = Session["userName"] as string;
            if (user == null)
            {
                ViewBag.link = "FindPerson";
                // Guests get the Login URL for details, logged-in users the Detail page.
                ViewBag.detail = "/Home/Login";

                ViewBag.link1 = "FindFamily";
            }
            else
            {
                ViewBag.link = "FindPerson_Login";
                ViewBag.detail = "/Home/Detail";
                ViewBag.link1 = "FindPerson_Login";
            }
            ViewBag.Message = "Hello Home";

            return View();
        }

        public ActionResult FindFamily()
        {
            string user = Session["userName"] as string;
            if (user == null)
            {
                ViewBag.link = "FindPerson";
                ViewBag.detail = "/Home/Login";
                ViewBag.link1 = "FindFamily";
            }
            else
            {
                ViewBag.link = "FindPerson_Login";
                ViewBag.detail = "/Home/Detail";
                ViewBag.link1 = "FindPerson_Login";

            }
            // The list of image strings from the repository is the view's model.
            List<string> images = inter.getFamilyImages();
            return View(images);
        }
        public ActionResult FindPerson()
        {
            string user = Session["userName"] as string;
            if (user == null)
            {
                ViewBag.link = "FindPerson";
                ViewBag.detail = "/Home/Login";
                ViewBag.link1 = "FindFamily";
            }
            else
            {
                ViewBag.link = "FindPerson_Login";
                ViewBag.detail = "/Home/Detail";
                ViewBag.link1 = "FindFamily_Login";
            }
            List<string> images = inter.getPeopleImages();
            return View(images);
        }

        /// <summary>
        /// Exactly "Admin" in login runs check_Admin and goes to the admin area; any other value,
        /// null included, runs check_user and goes to FindPerson_Login. Session keys are written
        /// only after the check returns normally, and an InvalidOperationException from it
        /// re-renders the Login view instead.
        /// </summary>
        public ActionResult Login2(User u,string login)
        {
            if (login == "Admin")
            {
                try
                {
                    inter.check_Admin(u);
                    Session["type"] = "Admin";
                    Session["userName"] = u.userName;
                }
                catch (System.InvalidOperationException)
                {
                    return View("Login");
                }
                return RedirectToAction("Admin_index", "Admin");
            }
            else
            {
                try
                {
                    inter.check_user(u);
                    Session["type"] = "User";
                    Session["userName"] = u.userName;
                }
                catch (System.InvalidOperationException)
                {
                    return View("Login");
                }
                return RedirectToAction("FindPerson_Login", "Home");
            }
        }

        public ActionResult Login()
        {
            string user = Session["userName"] as string;
            if (user == null)
            {
                ViewBag.link = "FindPerson";
                ViewBag.link1 = "FindFamily";
            }
            else
            {
                ViewBag.link = "FindPerson_Login";
                ViewBag.link1 = "FindFamily_Login";
            }
            return View();
        }

        [HttpPost]
        public ActionResult signup2(User u)
        {
            // Saving happens only when model binding validated the User and no Users row already
            // has this userName; otherwise the browser is redirected to SignUp, resolved relative
            // to the current URL.
            if (ModelState.IsValid && !insaniyat.Users.Any(x => x.userName == u.userName))
            {
                inter.save_User(u);


                return RedirectToAction("Login", "Home");
            }
            return Redirect("SignUp");
        }
        public ActionResult SignUp()
        {

            string user = Session["userName"] as string;
            if (user == null)
            {
                ViewBag.link = "FindPerson";
                ViewBag.link1 = "FindFamily";
            }
            else
            {
                ViewBag.link = "FindPerson_Login";
                ViewBag.link1 = "FindFamily_Login";
            }
            return View();
        }


        [HttpPost]
        public JsonResult check_userName(string userName)
        {
            string a = "0";
            var user = new User();
            try
            {
                user = insaniyat.Users.First(x => x.userName == userName);

            }
            catch (System.InvalidOperationException)
            {
                return Json(a, JsonRequestBehavior.AllowGet);
            }
            a = "1";
            return Json(a, JsonRequestBehavior.AllowGet);
        }

        public ActionResult FindPerson_Login()
        {
            string user = Session["userName"] as string;
            if (user == null)
            {
                ViewBag.link = "FindPerson";
                ViewBag.link1 = "FindFamily";
            }
            else
            {
                ViewBag.link = "FindPerson_Login";
                ViewBag.link1 = "FindFamily_Login";
            }

             // Optional filter taken from the query string or form; when absent the full list is
             // shown.
             string s = Request["searchbytime"];
            if (s != null)
            {
                try
                {
                    // For a value like "2020-05-17T14:30", splitting on T gives "2020-05-17" and
                    // "14:30". The date splits into year, month and day, and anything after a
                    // comma in the time is dropped, so k becomes "05/17/2020 14:30", which the
                    // invariant culture reads as month/day/year.
                    string[] f = s.Split("T".ToCharArray());
                    string[] ds = f[0].Split("-".ToCharArray());
                    string[] dss = f[1].Split(",".ToCharArray());
                    string k = ds[1] + "/" + ds[2] + "/" + ds[0] + " " + dss[0];
                    System.DateTime dateTime = System.DateTime.Parse(k, System.Globalization.CultureInfo.InvariantCulture);
                    List<FindPerson> found = inter.searchByTimePerson(dateTime);

                    return View(found);
                }
                catch (System.IndexOutOfRangeException)
                {
                }
                catch (System.FormatException)
                {
                }
            }




                // Reached with no filter or after a failed parse: a value without a T or with too
                // few date parts throws IndexOutOfRangeException, an unparsable date throws
                // FormatException, and both fall through to the unfiltered list.
                List<FindPerson> people = inter.getPeople();
                return View(people);

        }
        public ActionResult FindFamily_Login()
        {

            string user = Session["userName"] as string;
            if (user == null)
            {
                ViewBag.link = "FindPerson";
            }
            else
            {
                ViewBag.link = "FindPerson_Login";

            }


            // Parsed exactly as in FindPerson_Login, but the time goes to searchByTimeFamily and
            // the fallback lists families.
            string s = Request["searchbytime"];
            if (s != null)
            {
                try
                {
                    string[] f = s.Split("T".ToCharArray());
                    string[] ds = f[0].Split("-".ToCharArray());
                    string[] dss = f[1].Split(",".ToCharArray());
                    string k = ds[1] + "/" + ds[2] + "/" + ds[0] + " " + dss[0];
                    System.DateTime dateTime = System.DateTime.Parse(k, System.Globalization.CultureInfo.InvariantCulture);
                    List<FindFamily> found = inter.searchByTimeFamily(dateTime);

                    return View(found);
                }
                catch (System.IndexOutOfRangeException)
                {
                }
                catch (System.FormatException)
                {
                }
            }


                List<FindFamily> families = inter.getFamily();
                return View(families);

        }

        public ActionResult Detail(string src)
        {

            string user = Session["userName"] as string;
            if (user == null)
            {
                ViewBag.link = "FindPerson";
                ViewBag.link1 = "FindFamily";
            }
            else
            {
                ViewBag.link = "FindPerson_Login";
                ViewBag.link1 = "FindFamily_Login";
            }

            // The new Details instance is replaced by whatever getOnePeople returns for src.
            Details d = new Details();
            d = inter.getOnePeople(src);
            return View(d);
        }
        public ActionResult DetailF(string src)
        {
            string user = Session["userName"] as string;
            if (user == null)
            {
                ViewBag.link = "FindPerson";
                ViewBag.link1 = "FindFamily";
            }
            else
            {
                ViewBag.link = "FindPerson_Login";
                ViewBag.link1 = "FindFamily_Login";
            }


            Details f = new Details();
            // Same flow as Detail, using getOnePeopleF for the family record.
            f = inter.getOnePeopleF(src);
            return View(f);
        }

        public ActionResult Add_Person()
        {
            // ViewBag.place hands the view the field name placeWF, which the POST action reads
            // back from Request.
            var s = "placeWF";
            ViewBag.title = "Add Person";
            ViewBag.Message = "Place Where Found";
            ViewBag.place = s;

            return View();
        }

        [HttpPost]
        public ActionResult Add_Person(FormCollection fc, HttpPostedFileBase file)
        {
            // A logged-in user is required; the session name is turned into the UID stored on the
            // record.
            string session = Session["userName"] as string;
            if (session == null)
                return RedirectToAction("Login", "Home");


            FindPerson p = new FindPerson();
            p.UID = inter.getID(session);
            string[] extensions = { ".Jpg", ".png", ".jpg", ".jpeg" };

            // Fields are read from Request rather than fc. The value for placeWF is assigned
            // directly, so a missing field leaves it null, while the other fields call ToString
            // and need to be present.
            p.name = Request["name"].ToString();
            p.imageSrc = file.ToString();
            p.color = Request["color"].ToString();
            p.age = Request["age"].ToString();
            p.placeWF = Request["placeWF"];
            p.gender = Request["gender"].ToString();
            p.details = Request["detail"].ToString();
            p.dateTime = System.DateTime.Now;

            var filename = System.IO.Path.GetFileName(file.FileName);
            string extension = System.IO.Path.GetExtension(file.FileName);
            // The extension is lowercased before the check, so "photo.JPG" passes as ".jpg"; any
            // other type skips both saving the record and writing the file.
            if (extensions.Contains(extension.ToLower()))
            {
                string name = System.IO.Path.GetFileNameWithoutExtension(filename);
                string existingName = name + extension;
                // If ~/images/cat.jpg already exists, the name becomes cat_ plus the GUID's 32 hex
                // digits ("N" format) plus .jpg, so an existing image keeps its file.
                if (System.IO.File.Exists(Server.MapPath("~/images/" + existingName)))
                    existingName = name + "_" + System.Guid.NewGuid().ToString("N") + extension;
                var path = System.IO.Path.Combine(Server.MapPath("~/images"), existingName);
                // imageSrc stores the app-relative "~/images/..." form, while path holds the
                // physical location used by SaveAs.
                p.imageSrc = System.IO.Path.Combine("~/images/", existingName);
                inter.save_Person(p);
                file.SaveAs(path);
            }
            else
            {
                // A rejected upload creates no record; the action still redirects to the person
                // listing.
                ViewBag.message = "Please choose only Image file";
            }
            return RedirectToAction("FindPerson_Login", "Home");
        }

        public ActionResult Add_Family()
        {
            return View();
        }

        [HttpPost]
        public ActionResult Add_Family(FormCollection fc, HttpPostedFileBase file)
        {
            string session = Session["userName"] as string;
            if (session == null)
                return RedirectToAction("Login", "Home");
            // Same steps as Add_Person, with placeWM in place of placeWF, details read without
            // ToString, and save_Family storing the record.
            FindFamily f = new FindFamily();
            string[] extensions = { ".Jpg", ".png", ".jpg", ".jpeg" };
            

            f.UID = inter.getID(session);
            f.name = Request["name"].ToString();
            f.imageSrc = file.ToString();
            f.color = Request["color"].ToString();
            f.placeWM = Request["placeWM"];
            f.gender = Request["gender"].ToString();
            f.details = Request["detail"];
            f.dateTime = System.DateTime.Now;

var filename = System.IO.Path.GetFileName(file.FileName);
            string extension = System.IO.Path.GetExtension(file.FileName);
            if (extensions.Contains(extension.ToLower()))
            {
                string name = System.IO.Path.GetFileNameWithoutExtension(filename);
                string existingName = name + extension;
                if (System.IO.File.Exists(Server.MapPath("~/images/" + existingName)))
                    existingName = name + "_" + System.Guid.NewGuid().ToString("N") + extension;
                var path = System.IO.Path.Combine(Server.MapPath("~/images"), existingName);
                f.imageSrc = System.IO.Path.Combine("~/images/", existingName);
                inter.save_Family(f);
                file.SaveAs(path);
            }
            else
            {
                ViewBag.message = "Please choose only Image file";
            }
            return RedirectToAction("FindFamily_Login", "Home");
        }

        public ActionResult LogOff()
        {
            // Only userName is cleared; the pages here test that key, so they render guest links
            // afterward. Redirect("Login") resolves against the current URL, so /Home/LogOff leads
            // to /Home/Login.
            Session["userName"] = null;
            return Redirect("Login");
        }

    }
}
