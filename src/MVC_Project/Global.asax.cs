/*
 * Configures the MVC app once at start-up. It maps one default route, and it installs a resolver
 * that builds every controller with a repository passed to its constructor.
 */
using System;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using MVC_Project.Models;

namespace MVC_Project
{
    public class MvcApplication : HttpApplication
    {
        protected void Application_Start()
        {
            // A path like /Admin/Detail maps to controller Admin and action Detail, and an empty
            // path falls back to Home/Index.
            RouteTable.Routes.MapRoute(
                name: "Default",
                url: "{controller}/{action}/{id}",
                defaults: new { controller = "Home", action = "Index", id = UrlParameter.Optional });
            // HomeController and AdminController take an IUserRepositery: each request gets a new UserRepositery.
            DependencyResolver.SetResolver(
                type => typeof(Controller).IsAssignableFrom(type) ? Activator.CreateInstance(type, new UserRepositery()) : null,
                type => new object[0]);
        }
    }
}
