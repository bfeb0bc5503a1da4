using System.Net;
using Xunit;

// Each test uses the site as a browser does, against the one that ./start.sh runs (127.0.0.1, port $PORT or 8080).
public class SiteTests
{
    static readonly Uri Site = new Uri("http://127.0.0.1:" + (Environment.GetEnvironmentVariable("PORT") ?? "8080"));

    static HttpClient Browser() => new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = Site };

    static string Unique(string prefix) => prefix + Guid.NewGuid().ToString("N").Substring(0, 12);

    static Task<string> Get(HttpClient browser, string url) => browser.GetStringAsync(url);

    static async Task<HttpResponseMessage> Post(HttpClient browser, string url, params (string Name, string Value)[] fields) =>
        await browser.PostAsync(url, new FormUrlEncodedContent(fields.Select(f => KeyValuePair.Create(f.Name, f.Value))));

    static string PathOf(HttpResponseMessage response) => response.RequestMessage.RequestUri.AbsolutePath;

    static async Task<(string Name, string Path)> SignUp(HttpClient browser, string fname = "Amna")
    {
        string name = Unique("user");
        var response = await Post(browser, "/Home/signup2", ("fname", fname), ("lname", "Khan"), ("userName", name), ("password", "pw"),
            ("address", "Lahore"), ("phoneNo", "0300"), ("email", name + "@mail.pk"));
        return (name, PathOf(response));
    }

    static async Task<string> CheckUserName(HttpClient browser, string name) =>
        await (await Post(browser, "/Home/check_userName", ("userName", name))).Content.ReadAsStringAsync();

    static Task<HttpResponseMessage> Login(HttpClient browser, string name, string password, string type = "User") =>
        Post(browser, "/Home/Login2", ("userName", name), ("password", password), ("login", type));

    static async Task<(HttpClient Browser, string Name)> LoggedInUser()
    {
        var browser = Browser();
        var (name, _) = await SignUp(browser);
        await Login(browser, name, "pw");
        return (browser, name);
    }

    static async Task<HttpClient> Admin()
    {
        var browser = Browser();
        await Login(browser, "admin", "admin", "Admin");
        return browser;
    }

    // Posts the Add_Person or Add_Family form; the record's name is also its image's file name.
    static async Task<string> Upload(HttpClient browser, string action, string extension)
    {
        string name = Unique("rec");
        var form = new MultipartFormDataContent();
        foreach (var (field, value) in new[] { ("name", name), ("color", "fair"), ("age", "7"), ("placeWF", "Park"), ("placeWM", "Bazaar"), ("gender", "Male"), ("detail", "near the gate") })
            form.Add(new StringContent(value), field);
        form.Add(new ByteArrayContent(new byte[] { 1, 2, 3 }), "file", name + extension);
        await browser.PostAsync(action, form);
        return name;
    }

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
        Assert.Contains($"<a href=\"/Home/Login?src=%7e%2fimages%2f{person}.jpg\"><img src=\"/images/{person}.jpg\"", await Get(visitor, "/Home/FindPerson"));
        Assert.Contains($"<img src=\"/images/{family}.png\"", await Get(visitor, "/Home/FindFamily"));
    }

    [Fact]
    public async Task SignUpStoresTheUserAndGoesToLogin()
    {
        var browser = Browser();
        var (name, path) = await SignUp(browser);
        Assert.StartsWith("/Home/Login/", path);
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
        Assert.Contains("<a href=\"/Home/FindPerson_Login\">Find Person</a>", await Get(user, "/Home/Index"));
        Assert.EndsWith("/Admin/Admin_index", PathOf(await Login(Browser(), "admin", "admin", "Admin")));
    }

    [Fact]
    public async Task ListsSearchByTime()
    {
        var (user, _) = await LoggedInUser();
        string person = await Upload(user, "/Home/Add_Person", ".jpg");
        string family = await Upload(user, "/Home/Add_Family", ".jpg");
        Assert.Contains(person, await Get(user, "/Home/FindPerson_Login?searchbytime=" + Time(-1)));
        Assert.DoesNotContain(person, await Get(user, "/Home/FindPerson_Login?searchbytime=" + Time(1)));
        Assert.Contains(family, await Get(user, "/Home/FindFamily_Login?searchbytime=" + Time(-1)));
        Assert.DoesNotContain(family, await Get(user, "/Home/FindFamily_Login?searchbytime=" + Time(1)));
    }

    [Fact]
    public async Task DetailsShowTheRecordAndItsReporter()
    {
        var (user, name) = await LoggedInUser();
        string person = await Upload(user, "/Home/Add_Person", ".jpg");
        string family = await Upload(user, "/Home/Add_Family", ".jpg");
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
        string person = await Upload(user, "/Home/Add_Person", ".jpeg");
        string family = await Upload(user, "/Home/Add_Family", ".png");
        Assert.Contains($"<td>{person}</td><td>fair</td><td>7</td><td>Park</td><td>Male</td>", await Get(user, "/Home/FindPerson_Login"));
        Assert.Contains($"<td>{family}</td><td>fair</td><td>Bazaar</td><td>Male</td>", await Get(user, "/Home/FindFamily_Login"));
        Assert.Equal(new byte[] { 1, 2, 3 }, await user.GetByteArrayAsync($"/images/{person}.jpeg"));
        Assert.Equal(new byte[] { 1, 2, 3 }, await user.GetByteArrayAsync($"/images/{family}.png"));
    }

    [Fact]
    public async Task LogOffEndsTheSession()
    {
        var (user, _) = await LoggedInUser();
        var response = await user.GetAsync("/Home/LogOff");
        Assert.EndsWith("/Home/Login", PathOf(response));
        Assert.Contains("<a href=\"/Home/FindPerson\">Find Person</a>", await response.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task AdminListsAndDetailsShowTheRecords()
    {
        var (user, name) = await LoggedInUser();
        string person = await Upload(user, "/Home/Add_Person", ".jpg");
        string family = await Upload(user, "/Home/Add_Family", ".jpg");
        var admin = await Admin();
        Assert.Contains($"/Admin/Detail?src=~%2Fimages%2F{person}.jpg", await Get(admin, "/Admin/Admin_index"));
        Assert.Contains($"/Admin/Detail?src=~%2Fimages%2F{person}.jpg", await Get(admin, "/Admin/View_All_users"));
        Assert.Contains($"/Admin/DetailF?src=~%2Fimages%2F{family}.jpg", await Get(admin, "/Admin/FindFamily"));
        Assert.Contains($"Email: {name}@mail.pk", await Get(admin, $"/Admin/Detail?src=~/images/{person}.jpg"));
        Assert.Contains($"<h2>{family}</h2>", await Get(admin, $"/Admin/DetailF?src=~/images/{family}.jpg"));
    }

    [Fact]
    public async Task AdminUpdatesTheProfile()
    {
        var admin = await Admin();
        string fname = Unique("Site");
        await Post(admin, "/Admin/update", ("fname", fname), ("lname", "Admin"), ("userName", "admin"), ("password", "admin"));
        Assert.Contains($"value=\"{fname}\"", await Get(admin, "/Admin/update_profile"));
    }

    [Fact]
    public async Task AdminUpdatesAndDeletesAPersonRecord()
    {
        var (user, _) = await LoggedInUser();
        string person = await Upload(user, "/Home/Add_Person", ".jpg");
        var admin = await Admin();
        await Get(admin, $"/Admin/Detail?src=~/images/{person}.jpg");
        await Post(admin, "/Admin/updateRecordP", ("name", person + "b"), ("age", "9"), ("color", "dark"));
        Assert.Contains($"<td>{person}b</td><td>dark</td><td>9</td>", await Get(admin, "/Admin/Admin_index"));
        await Post(admin, "/Admin/deleteRecordP");
        Assert.DoesNotContain(person, await Get(admin, "/Admin/Admin_index"));
    }

    [Fact]
    public async Task RefusedInputStoresNothing()
    {
        var browser = Browser();
        var (name, _) = await SignUp(browser);
        string page = await (await Login(browser, name, "wrong")).Content.ReadAsStringAsync();
        Assert.Contains("action=\"/Home/Login2\"", page);
        Assert.Contains("<a href=\"/Home/FindPerson\">Find Person</a>", await Get(browser, "/Home/Index"));

        var (empty, path) = await SignUp(browser, fname: "");
        Assert.EndsWith("/Home/SignUp", path);
        Assert.Equal("\"0\"", await CheckUserName(browser, empty));

        await Login(browser, name, "pw");
        string text = await Upload(browser, "/Home/Add_Person", ".txt");
        Assert.DoesNotContain(text, await Get(browser, "/Home/FindPerson_Login"));
    }
}
