/*
 * Runs end-to-end checks against the running site over HTTP, reading the returned HTML for fixed
 * fragments. Helpers create cookie-keeping clients, sign up users with generated names, log them
 * in, and post record forms with images. Tests then read the public lists, logged-in lists, detail
 * pages and admin pages back through those clients. One test also queries PostgreSQL with psql to
 * inspect how a password is stored. Admin tests log in to one shared admin account, and the
 * profile test puts that account back as it was.
 */
using System.Diagnostics;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

// Each test uses the site as a browser does, against the one that ./start.sh runs (127.0.0.1, port $PORT or 8080).
public class SiteTests
{
    /// <summary>
    /// The PORT environment variable overrides the default 8080, so the tests follow whatever port
    /// the site was started on.
    /// </summary>
    static readonly Uri Site = new Uri("http://127.0.0.1:" + (Environment.GetEnvironmentVariable("PORT") ?? "8080"));

    /// <summary>
    /// Each call gets its own cookie container, so a login holds only for that client, and a user,
    /// an admin and a visitor never share a session.
    /// </summary>
    static HttpClient Browser() => new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = Site };

    /// <summary>
    /// Format "N" gives 32 hex digits with no dashes, and the first 12 are kept, so Unique("user")
    /// yields "user" plus 12 hex digits and names don't clash across tests or runs.
    /// </summary>
    static string Unique(string prefix) => prefix + Guid.NewGuid().ToString("N").Substring(0, 12);

    static Task<string> Get(HttpClient browser, string url) => browser.GetStringAsync(url);

    /// <summary>
    /// The fields go as a URL-encoded form body, the same as a plain HTML form submit.
    /// </summary>
    static async Task<HttpResponseMessage> Post(HttpClient browser, string url, params (string Name, string Value)[] fields) =>
        await browser.PostAsync(url, new FormUrlEncodedContent(fields.Select(f => KeyValuePair.Create(f.Name, f.Value))));

    /// <summary>
    /// HttpClient follows redirects by default, so the request message is the last one sent, and
    /// its path shows where the site finally sent the browser.
    /// </summary>
    static string PathOf(HttpResponseMessage response) => response.RequestMessage.RequestUri.AbsolutePath;

    static async Task<(string Name, string Path)> SignUp(HttpClient browser, string fname = "Amna", string name = null)
    {
        // A caller passes a name only to reuse one that is already taken, to test that a duplicate
        // is refused.
        name ??= Unique("user");
        var response = await Post(browser, "/Home/signup2", ("fname", fname), ("lname", "Khan"), ("userName", name), ("password", "pw"),
            ("address", "Lahore"), ("phoneNo", "0300"), ("email", name + "@mail.pk"));
        // The path of the final request tells the outcome: /Home/Login after success, or
        // /Home/SignUp when the form is refused.
        return (name, response.RequestMessage.RequestUri.PathAndQuery);
    }

    /// <summary>
    /// Returns the raw body, which is a JSON string: "1" for a taken name and "0" for a free one,
    /// quotes included.
    /// </summary>
    static async Task<string> CheckUserName(HttpClient browser, string name) =>
        await (await Post(browser, "/Home/check_userName", ("userName", name))).Content.ReadAsStringAsync();

    /// <summary>
    /// The "login" field picks the account kind, User by default and Admin for the admin account.
    /// </summary>
    static Task<HttpResponseMessage> Login(HttpClient browser, string name, string password, string type = "User") =>
        Post(browser, "/Home/Login2", ("userName", name), ("password", password), ("login", type));

    /// <summary>
    /// Signs up and logs in on the same client, so its cookie carries the session; the password
    /// "pw" matches what SignUp posts.
    /// </summary>
    static async Task<(HttpClient Browser, string Name)> LoggedInUser()
    {
        var browser = Browser();
        var (name, _) = await SignUp(browser);
        await Login(browser, name, "pw");
        return (browser, name);
    }

    /// <summary>
    /// Logs in with the fixed admin credentials, which AdminUpdatesTheProfile restores after
    /// changing them.
    /// </summary>
    static async Task<HttpClient> Admin()
    {
        var browser = Browser();
        await Login(browser, "admin", "admin", "Admin");
        return browser;
    }

    // Posts the Add_Person or Add_Family form; the record's name is its image's content and, unless one is given, its file name.
    static async Task<string> Upload(HttpClient browser, string action, string extension, string file = null)
    {
        string name = Unique("rec");
        var form = new MultipartFormDataContent();
        // Every record gets the same fixed field values, so tests can match whole table rows such
        // as <td>fair</td><td>7</td>.
        foreach (var (field, value) in new[] { ("name", name), ("color", "fair"), ("age", "7"), ("placeWF", "Park"), ("placeWM", "Bazaar"), ("gender", "Male"), ("detail", "near the gate") })
            form.Add(new StringContent(value), field);
        form.Add(new StringContent(name), "file", (file ?? name) + extension);
        (await browser.PostAsync(action, form)).EnsureSuccessStatusCode();
        return name;
    }

    /// <summary>
    /// Gives local time in the yyyy-MM-ddTHH:mm format; one minute back is a bound that a record
    /// uploaded just now falls after, and one minute ahead is a bound it falls before.
    /// </summary>
    static string Time(int minutesFromNow) => DateTime.Now.AddMinutes(minutesFromNow).ToString("yyyy-MM-ddTHH:mm");

    [Fact]
    public async Task HomePagesRenderThroughTheLayout()
    {
        var browser = Browser();
        Assert.Contains("Report a person you found", await Get(browser, "/"));
        Assert.Contains("Hello Home", await Get(browser, "/Home/Home"));
        Assert.Contains("Your contact page.", await Get(browser, "/Home/Contact"));
        string about = await Get(browser, "/Home/About");
        Assert.Contains("Your application description page.", about);
        Assert.Contains("<a href=\"/Home/SignUp\">", about);
    }

    [Fact]
    public async Task PublicGalleriesShowUploadedImages()
    {
        var (user, _) = await LoggedInUser();
        string person = await Upload(user, "/Home/Add_Person", ".jpg");
        string family = await Upload(user, "/Home/Add_Family", ".png");
        var visitor = Browser();
        // The visitor has no login, so each image links to Login with the image path URL-encoded
        // in src (%7e for ~, %2f for /).
        Assert.Contains($"<a href=\"/Home/Login?src=%7e%2fimages%2f{person}.jpg\"><img src=\"/images/{person}.jpg\"", await Get(visitor, "/Home/FindPerson"));
        Assert.Contains($"<img src=\"/images/{family}.png\"", await Get(visitor, "/Home/FindFamily"));
    }

    [Fact]
    public async Task SignUpStoresTheUserAndGoesToLogin()
    {
        var browser = Browser();
        var (name, path) = await SignUp(browser);
        Assert.Equal("/Home/Login", path);
        // Reads the stored password straight from the database, bypassing the site.
        var psql = Process.Start(new ProcessStartInfo("psql") { ArgumentList = { "-h", "127.0.0.1", "-U", "insaniyat", "-tAc",
            $"SELECT password FROM dbo.\"User\" WHERE \"userName\" = '{name}'" }, RedirectStandardOutput = true, Environment = { ["PGPASSWORD"] = "insaniyat" } });
        string stored = psql.StandardOutput.ReadToEnd().Trim();
        Assert.NotEmpty(stored);
        // The stored value must exist and differ from the posted "pw", so the password is not kept
        // as typed.
        Assert.NotEqual("pw", stored);
        // Logging in with the original password must still work after the stored form has changed.
        Assert.EndsWith("/Home/FindPerson_Login", PathOf(await Login(browser, name, "pw")));
    }

    [Fact]
    public async Task CheckUserNameTellsTakenFromFree()
    {
        var (browser, name) = await LoggedInUser();
        Assert.Equal("\"1\"", await CheckUserName(browser, name));
        Assert.Equal("\"0\"", await CheckUserName(browser, Unique("free")));
    }

    [Fact]
    public async Task UserAndAdminLogIn()
    {
        var (user, _) = await LoggedInUser();
        // Once logged in, the layout links to the logged-in list instead of the public one.
        Assert.Contains("<a href=\"/Home/FindPerson_Login\">Find Person</a>", await Get(user, "/Home/Index"));
        Assert.EndsWith("/Admin/Admin_index", PathOf(await Login(Browser(), "admin", "admin", "Admin")));
    }

    [Fact]
    public async Task ListsSearchByTime()
    {
        var (user, _) = await LoggedInUser();
        string person = await Upload(user, "/Home/Add_Person", ".jpg");
        string family = await Upload(user, "/Home/Add_Family", ".jpg");
        // A record counts as uploaded after the earlier bound and before the later one, so it
        // appears only in the first search.
        Assert.Contains(person, await Get(user, "/Home/FindPerson_Login?searchbytime=" + Time(-1)));
        Assert.DoesNotContain(person, await Get(user, "/Home/FindPerson_Login?searchbytime=" + Time(1)));
        Assert.Contains(family, await Get(user, "/Home/FindFamily_Login?searchbytime=" + Time(-1)));
        Assert.DoesNotContain(family, await Get(user, "/Home/FindFamily_Login?searchbytime=" + Time(1)));
        // An empty value or a date with no time can't be read as a time, so the list must fall
        // back to showing everything, these records included.
        foreach (string unreadable in new[] { "", DateTime.Now.ToString("yyyy-MM-dd") })
        {
            Assert.Contains(person, await Get(user, "/Home/FindPerson_Login?searchbytime=" + unreadable));
            Assert.Contains(family, await Get(user, "/Home/FindFamily_Login?searchbytime=" + unreadable));
        }
    }

    [Fact]
    public async Task DetailsShowTheRecordAndItsReporter()
    {
        var (user, name) = await LoggedInUser();
        string person = await Upload(user, "/Home/Add_Person", ".jpg");
        string family = await Upload(user, "/Home/Add_Family", ".jpg");
        // Detail takes the image path as src and shows the reporter, whose email is the signup
        // name plus @mail.pk.
        string page = await Get(user, $"/Home/Detail?src=~/images/{person}.jpg");
        Assert.Contains($"<h2>{person}</h2>", page);
        Assert.Contains($"Email: {name}@mail.pk", page);
        Assert.Contains("<a href=\"/Home/FindFamily_Login\">Find Family</a>", page);
        page = await Get(user, $"/Home/DetailF?src=~/images/{family}.jpg");
        Assert.Contains("Place where missing: Bazaar", page);
        Assert.Contains($"Email: {name}@mail.pk", page);
    }

    [Fact]
    public async Task AddPersonAndAddFamilyStoreTheRecordAndItsImage()
    {
        var (user, _) = await LoggedInUser();
        // An upper-case .JPEG extension is accepted and kept as-is in the image URL.
        string person = await Upload(user, "/Home/Add_Person", ".JPEG");
        string family = await Upload(user, "/Home/Add_Family", ".png");
        // Cells must come in the order name, color, age, place, gender for persons; the family row
        // holds name, color, place and gender.
        Assert.Contains($"<td>{person}</td><td>fair</td><td>7</td><td>Park</td><td>Male</td>", await Get(user, "/Home/FindPerson_Login"));
        Assert.Contains($"<td>{family}</td><td>fair</td><td>Bazaar</td><td>Male</td>", await Get(user, "/Home/FindFamily_Login"));
        Assert.Equal(person, await Get(user, $"/images/{person}.JPEG"));
        Assert.Equal(family, await Get(user, $"/images/{family}.png"));
    }

    [Fact]
    public async Task UploadsOfOneFileNameKeepEachImage()
    {
        var (user, _) = await LoggedInUser();
        string file = Unique("photo");
        string first = await Upload(user, "/Home/Add_Person", ".jpg", file);
        string second = await Upload(user, "/Home/Add_Person", ".jpg", file);
        string family = await Upload(user, "/Home/Add_Family", ".jpg", file);
        // The first upload keeps the shared file name, and later uploads of the same name must not
        // overwrite its image.
        Assert.Equal(first, await Get(user, $"/images/{file}.jpg"));
        foreach (var (record, list) in new[] { (second, "/Home/FindPerson_Login"), (family, "/Home/FindFamily_Login") })
        {
            // The later records are stored under other paths, so each path is read from the img
            // tag that sits in the cell before its record's name.
            string image = Regex.Match(await Get(user, list), $"<img src=\"([^\"]+)\" width=\"100\" /></a></td>\\s*<td>{record}<").Groups[1].Value;
            Assert.Equal(record, await Get(user, image));
        }
    }

    [Fact]
    public async Task LogOffEndsTheSession()
    {
        var (user, _) = await LoggedInUser();
        var response = await user.GetAsync("/Home/LogOff");
        Assert.EndsWith("/Home/Login", PathOf(response));
        // After logging off, the layout shows the public Find Person link again.
        Assert.Contains("<a href=\"/Home/FindPerson\">Find Person</a>", await response.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task AdminListsAndDetailsShowTheRecords()
    {
        var (user, name) = await LoggedInUser();
        string person = await Upload(user, "/Home/Add_Person", ".jpg");
        string family = await Upload(user, "/Home/Add_Family", ".jpg");
        var admin = await Admin();
        // Admin links encode the slashes in src as %2F but keep ~ as it is.
        Assert.Contains($"/Admin/Detail?src=~%2Fimages%2F{person}.jpg", await Get(admin, "/Admin/Admin_index"));
        Assert.Contains($"/Admin/Detail?src=~%2Fimages%2F{person}.jpg", await Get(admin, "/Admin/View_All_users"));
        Assert.Contains($"/Admin/DetailF?src=~%2Fimages%2F{family}.jpg", await Get(admin, "/Admin/FindFamily"));
        // Admin detail pages show the same reporter email and record heading as the user pages.
        Assert.Contains($"Email: {name}@mail.pk", await Get(admin, $"/Admin/Detail?src=~/images/{person}.jpg"));
        Assert.Contains($"<h2>{family}</h2>", await Get(admin, $"/Admin/DetailF?src=~/images/{family}.jpg"));
    }

    [Fact]
    public async Task AdminUpdatesTheProfile()
    {
        var admin = await Admin();
        string fname = Unique("Site"), name = Unique("boss");
        await Post(admin, "/Admin/update", ("fname", fname), ("lname", "Admin"), ("userName", name), ("password", "admin"));
        string profile = await Get(admin, "/Admin/update_profile");
        // The profile is restored before any assertion runs, so a failing check can't leave the
        // shared admin account renamed.
        await Post(admin, "/Admin/update", ("fname", "Site"), ("lname", "Admin"), ("userName", "admin"), ("password", "admin"));
        Assert.Contains($"value=\"{fname}\"", profile);
        Assert.Contains($"value=\"{name}\"", profile);
        // The old login name must no longer appear as a field value.
        Assert.DoesNotContain("value=\"admin\"", profile);
    }

    [Fact]
    public async Task AdminPagesAreOnlyForTheLoggedInAdmin()
    {
        var (user, _) = await LoggedInUser();
        var admin = await Admin();
        // Logging off must end the admin session, so all three clients — a fresh one, a plain user
        // and the logged-off admin — get sent to Login.
        await admin.GetAsync("/Home/LogOff");
        foreach (var browser in new[] { Browser(), user, admin })
            Assert.EndsWith("/Home/Login", PathOf(await browser.GetAsync("/Admin/Admin_index")));
    }

    [Fact]
    public async Task AdminUpdatesAndDeletesAPersonRecord()
    {
        var (user, _) = await LoggedInUser();
        string person = await Upload(user, "/Home/Add_Person", ".jpg");
        var admin = await Admin();
        // The update and delete posts name no record, so this Detail visit comes first in the same
        // admin session.
        await Get(admin, $"/Admin/Detail?src=~/images/{person}.jpg");
        await Post(admin, "/Admin/updateRecordP", ("name", person + "b"), ("age", "9"), ("color", "dark"));
        Assert.Contains($"<td>{person}b</td><td>dark</td><td>9</td>", await Get(admin, "/Admin/Admin_index"));
        // The delete posts an empty form.
        await Post(admin, "/Admin/deleteRecordP");
        Assert.DoesNotContain(person, await Get(admin, "/Admin/Admin_index"));
    }

    [Fact]
    public async Task RefusedInputStoresNothing()
    {
        var browser = Browser();
        var (name, _) = await SignUp(browser);
        // A wrong password brings back the login form and leaves the client logged out, as the
        // public link on Index shows.
        string page = await (await Login(browser, name, "wrong")).Content.ReadAsStringAsync();
        Assert.Contains("action=\"/Home/Login2\"", page);
        Assert.Contains("<a href=\"/Home/FindPerson\">Find Person</a>", await Get(browser, "/Home/Index"));

        // An empty first name is refused, and the name it tried stays free.
        var (empty, path) = await SignUp(browser, fname: "");
        Assert.EndsWith("/Home/SignUp", path);
        Assert.Equal("\"0\"", await CheckUserName(browser, empty));
        // Signing up again with a taken name is refused the same way.
        Assert.EndsWith("/Home/SignUp", (await SignUp(browser, name: name)).Path);
        // An upload with no login must still answer with a success status, since Upload checks the
        // status.
        await Upload(browser, "/Home/Add_Person", ".jpg");

        await Login(browser, name, "pw");
        // Even when logged in, a .txt file is refused, so its record is missing from the list.
        string text = await Upload(browser, "/Home/Add_Person", ".txt");
        Assert.DoesNotContain(text, await Get(browser, "/Home/FindPerson_Login"));
    }
}
