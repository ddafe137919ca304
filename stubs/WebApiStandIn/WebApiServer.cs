// Stand-in for the product's web API (not the real service): a small HTTP server on 127.0.0.1 that
// answers the XML calls the 007 library posts to "<server url><group>/<method>". It keeps its
// state in memory, starting from webapi-data.xml: accounts with their child profiles, reports and
// unblock requests, and the catalogue lists. Log-in takes the MD5 of the password, session tokens
// give "001" when wrong or missing, and every list a call stores (accounts, profiles, devices,
// per-profile filter settings, integrations and user maps ...) is what a later call reads. A
// device's hash is the MD5 of its two signatures; its MDM profile is the one it last got a token
// for. Subscription calls answer as for an account with no paid order. A plain GET
// serves the older clients' update check: UpdateInfo.meta and placeholder installers (see Get).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace WebApiStandIn
{
    public class WebApiServer : IDisposable
    {
        class Account
        {
            public string Email, PasswordMd5;
            public List<XElement> Profiles = new List<XElement>();
            public Dictionary<string, List<XElement>> Lists = new Dictionary<string, List<XElement>>();
            public Dictionary<string, XElement> Values = new Dictionary<string, XElement>();
        }

        readonly HttpListener listener = new HttpListener();
        readonly List<Account> accounts = new List<Account>();
        readonly Dictionary<string, Account> sessions = new Dictionary<string, Account>();
        readonly XElement catalogue;
        readonly object gate = new object();
        int nextId = 100;

        public string Url { get; }

        /// <summary>Serves on 127.0.0.1:port (a free one for 0); the client's server URL is <see cref="Url"/>.</summary>
        public WebApiServer(int port, string dataFile)
        {
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Url = "http://127.0.0.1:" + port + "/api/";
            catalogue = XDocument.Load(dataFile).Root;
            foreach (XElement a in catalogue.Elements("account"))
            {
                Account account = new Account { Email = (string)a.Attribute("email"), PasswordMd5 = Md5((string)a.Attribute("password")) };
                account.Profiles.AddRange(a.Elements("profile").Select(p => new XElement(p)));
                account.Lists["reports"] = a.Elements("report").Select(r => new XElement(r)).ToList();
                account.Lists["unblockRequests"] = a.Elements("unblockRequest").Select(r => new XElement(r)).ToList();
                accounts.Add(account);
            }
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            // The update check's URLs name hosts on port 443 (its metadata) and 80 (the downloads),
            // which the Windows hosts file maps here.
            if (port == 80)
            {
                foreach (XElement host in catalogue.Element("update").Elements("host"))
                {
                    listener.Prefixes.Add("http://" + (string)host + "/");
                    listener.Prefixes.Add("https://" + (string)host + "/");
                }
            }
        }

        public WebApiServer Start()
        {
            listener.Start();
            Task.Run(Serve);
            return this;
        }

        public void Dispose()
        {
            listener.Close();
        }

        async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                if (context.Request.HttpMethod == "GET")
                {
                    Get(context);
                    continue;
                }
                string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                XElement reply;
                try
                {
                    string api = context.Request.Url.AbsolutePath.Substring(new Uri(Url).AbsolutePath.Length);
                    lock (gate)
                        reply = Answer(api, XDocument.Parse(body).Root);
                }
                catch (Exception e)
                {
                    reply = Status("500", e.Message);
                }
                byte[] bytes = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?>" + reply.ToString(SaveOptions.DisableFormatting));
                context.Response.ContentType = "application/xml; charset=utf-8";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        /// <summary>
        /// A path ending in UpdateInfo.meta gets the update entry as the older clients read it, one
        /// "Name: value" a line; a download URL of that entry gets a placeholder, not an installer.
        /// </summary>
        void Get(HttpListenerContext context)
        {
            XElement update = catalogue.Element("update");
            string path = context.Request.Url.AbsolutePath;
            string[] downloads = update.Elements("downloadUrl").Select(u => (string)u).ToArray();
            string text = null;
            if (path.EndsWith("UpdateInfo.meta"))
                text = "Version: " + (string)update.Element("version") + "\nVersionInfo: " + (string)update.Element("versionInfo") + "\nDownloadUrl: " + string.Join(",", downloads) + "\n";
            else if (downloads.Any(u => new Uri(u).AbsolutePath == path))
                text = "Placeholder of the web API stand-in, not a real installer.\n";
            if (text == null)
                context.Response.StatusCode = 404;
            else
                context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(text));
            context.Response.Close();
        }

        static string Md5(string text)
        {
            return Convert.ToHexString(MD5.HashData(Encoding.ASCII.GetBytes(text))).ToLowerInvariant();
        }

        static XElement Status(string code, string message, params object[] parts)
        {
            return new XElement("response", new XElement("status", new XElement("code", code), new XElement("message", message)), parts);
        }

        static XElement Ok(params object[] parts)
        {
            return Status("000", "Success", parts);
        }

        string NewId()
        {
            return (nextId++).ToString();
        }

        string NewSession(Account account)
        {
            string token = Guid.NewGuid().ToString("N");
            sessions[token] = account;
            return token;
        }

        XElement CatalogueList(string wrapper)
        {
            return new XElement(catalogue.Element(wrapper));
        }

        static XElement Wrap(string wrapper, IEnumerable<XElement> items)
        {
            return new XElement(wrapper, items.Select(i => new XElement(i)));
        }

        static XElement Renamed(XElement element, string name)
        {
            XElement copy = new XElement(element);
            copy.Name = name;
            return copy;
        }

        /// <summary>The account with that e-mail (case ignored), or null; createUser keeps e-mails unique.</summary>
        Account Registered(string email)
        {
            return accounts.FirstOrDefault(a => string.Equals(a.Email, email, StringComparison.OrdinalIgnoreCase));
        }

        IEnumerable<XElement> Categories()
        {
            return catalogue.Element("categories").Elements("category");
        }

        /// <summary>The account's reports that the call's filters select: profile, and dates from and to (inclusive).</summary>
        IEnumerable<XElement> Reports(Account account, XElement req)
        {
            XElement filters = req.Element("reportFilters");
            string profileId = (string)filters?.Element("profileId"), from = (string)filters?.Element("from"), to = (string)filters?.Element("to");
            return List(account, "reports").Where(r => (profileId == null || (string)r.Element("profileId") == profileId)
                && (from == null || string.CompareOrdinal((string)r.Element("date"), from) >= 0)
                && (to == null || string.CompareOrdinal((string)r.Element("date"), to) <= 0));
        }

        /// <summary>The call's range: count items from start.</summary>
        static IEnumerable<XElement> Range(IEnumerable<XElement> items, XElement req)
        {
            XElement range = req.Element("range");
            items = items.Skip((int?)range?.Element("start") ?? 0);
            return range?.Element("count") == null ? items : items.Take((int)range.Element("count"));
        }

        List<XElement> List(Account account, string key)
        {
            if (!account.Lists.TryGetValue(key, out List<XElement> list))
                account.Lists[key] = list = new List<XElement>();
            return list;
        }

        /// <summary>Answers one call; <paramref name="api"/> is "group/method", <paramref name="req"/> the posted &lt;request&gt;.</summary>
        XElement Answer(string api, XElement req)
        {
            if (api == "user/createUser")
            {
                XElement sent = req.Element("account");
                if (Registered((string)sent?.Element("email")) != null)
                    return Status("002", "Email already registered");
                Account created = new Account { Email = (string)sent?.Element("email"), PasswordMd5 = (string)sent?.Element("password") };
                created.Values["newsletter"] = new XElement("newsletter", (string)sent?.Element("newsletter"));
                accounts.Add(created);
                return Ok(new XElement("session", new XElement("token", NewSession(created))), new XElement("system"));
            }
            if (api == "authentication/doLogin")
            {
                string email = (string)req.Element("user")?.Element("email");
                string password = (string)req.Element("user")?.Element("password");
                Account known = Registered(email);
                if (known == null || known.PasswordMd5 != password)
                    return Status("002", "Invalid email or password");
                return Ok(new XElement("session", new XElement("token", NewSession(known))));
            }
            // For a parent who cannot log in: no session.
            if (api == "user/resetPasswordRequest")
            {
                if (Registered((string)req.Element("user")?.Element("email")) == null)
                    return Status("002", "Unknown email");
                return Ok();
            }
            string token = (string)req.Element("session")?.Element("token");
            if (token == null || !sessions.TryGetValue(token, out Account account))
                return Status("001", "Session expired");

            // Calls on a child profile keep their data per profile.
            string profileKey = ":" + (string)req.Element("profile")?.Element("id");
            string method = api.Substring(api.IndexOf('/') + 1);
            switch (api)
            {
                case "user/requestAccountCaptcha":
                    {
                        string id = NewId();
                        return Ok(new XElement("captcha", new XElement("id", id), new XElement("image", Convert.ToBase64String(Encoding.ASCII.GetBytes(id)))));
                    }
                case "user/createProfile":
                    {
                        XElement profile = new XElement("profile", new XElement("id", NewId()), new XElement("name", (string)req.Element("profile")?.Element("name")));
                        account.Profiles.Add(profile);
                        return Ok(new XElement(profile));
                    }
                case "user/updateProfile":
                case "user/deleteProfile":
                    {
                        XElement profile = account.Profiles.FirstOrDefault(p => (string)p.Element("id") == (string)req.Element("profile")?.Element("id"));
                        if (profile == null)
                            return Status("002", "Profile not found");
                        if (method == "deleteProfile")
                            account.Profiles.Remove(profile);
                        else
                            profile.SetElementValue("name", (string)req.Element("profile").Element("name"));
                        return Ok();
                    }
                case "user/listAllProfiles":
                    return Ok(Wrap("profiles", account.Profiles));
                case "user/receiveNewsLetter":
                    account.Values["newsletter"] = new XElement("newsletter", (string)req.Element("account")?.Element("newsletter"));
                    return Ok();
                case "user/getAccountInfo":
                    {
                        account.Values.TryGetValue("newsletter", out XElement newsletter);
                        return Ok(new XElement("account", new XElement("email", account.Email), newsletter == null ? null : new XElement(newsletter)));
                    }

                case "device/registerDevice":
                    {
                        XElement device = Renamed(req.Element("device") ?? new XElement("device"), "device");
                        device.SetElementValue("id", NewId());
                        List(account, "devices").Add(device);
                        return Ok(new XElement(device));
                    }
                case "device/getMDMProfileForHash":
                    {
                        XElement device = List(account, "devices").FirstOrDefault(d => Md5((string)d.Element("signature1") + (string)d.Element("signature2")) == (string)req.Element("hash")?.Element("value"));
                        XElement profile = account.Profiles.FirstOrDefault(p => device != null && (string)p.Element("id") == (string)device.Element("profileId"));
                        if (profile == null)
                            return Status("002", "No profile for this hash");
                        return Ok(new XElement(profile));
                    }
                case "device/getTokenForDevice":
                    {
                        string profileId = (string)req.Element("profile")?.Element("id");
                        XElement sent = req.Element("device");
                        List(account, "devices").FirstOrDefault(d => (string)d.Element("signature1") == (string)sent?.Element("signature1") && (string)d.Element("signature2") == (string)sent?.Element("signature2"))
                            ?.SetElementValue("profileId", profileId);
                        return Ok(new XElement("tokens", new XElement("token", new XElement("profileId", profileId), new XElement("value", NewSession(account)))));
                    }
                case "device/getServerList":
                    {
                        string region = (string)req.Element("regions")?.Element("region");
                        return Ok(Wrap("regions", catalogue.Element("regions").Elements().Where(r => region == null || (string)r.Element("id") == region)));
                    }
                case "device/lockDeviceToApp":
                case "device/unlockDeviceFromApp":
                    account.Values["deviceLock"] = new XElement("locked", method == "lockDeviceToApp");
                    return Ok();

                case "filterconfig/listTopLevelCategories":
                    return Ok(Wrap("categories", Categories().Where(c => c.Attribute("parent") == null)));
                case "filterconfig/listAllCategories":
                    return Ok(CatalogueList("categories"));
                case "filterconfig/listSubCategories":
                    return Ok(Wrap("categories", Categories().Where(c => (string)c.Attribute("parent") == (string)req.Element("category")?.Element("id"))));
                case "filterconfig/listBlockedCategoriesForFilterLevel":
                    {
                        XElement level = catalogue.Element("filterLevels").Elements().FirstOrDefault(l => (string)l.Element("id") == (string)req.Element("filterLevel")?.Element("id"));
                        if (level == null)
                            return Status("002", "No such filter level");
                        string[] blocked = ((string)level.Attribute("blocked")).Split(' ');
                        return Ok(Wrap("categories", Categories().Where(c => blocked.Contains((string)c.Element("id")))));
                    }
                case "filterconfig/listFilterLevels":
                    return Ok(CatalogueList("filterLevels"));
                case "filterconfig/setCategoryOverridesForProfile":
                    account.Lists["categoryOverrides" + profileKey] = req.Element("categoryOverrides")?.Elements().ToList() ?? new List<XElement>();
                    return Ok();
                case "filterconfig/listCategoryOverridesForProfile":
                    return Ok(Wrap("categoryOverrides", List(account, "categoryOverrides" + profileKey)));
                case "filterconfig/setTimeZoneForProfile":
                case "filterconfig/setWhitelistOnlyModeForProfile":
                    {
                        XElement value = req.Element(method == "setTimeZoneForProfile" ? "timeZone" : "whitelistOnly");
                        account.Values[value.Name + profileKey] = new XElement(value);
                        return Ok();
                    }
                case "filterconfig/getTimeZoneForProfile":
                case "filterconfig/getWhitelistOnlyModeForProfile":
                    {
                        string name = method == "getTimeZoneForProfile" ? "timeZone" : "whitelistOnly";
                        if (!account.Values.TryGetValue(name + profileKey, out XElement value))
                            return Status("002", name + " not set");
                        return Ok(new XElement(value));
                    }
                case "filterconfig/listTimeLimitsForProfile":
                    return Ok(Wrap("timeLimits", List(account, "timeLimits" + profileKey)));
                case "filterconfig/listUrlOverridesForProfile":
                    {
                        account.Values.TryGetValue("whitelistOnly" + profileKey, out XElement whitelistOnly);
                        return Ok(Wrap("urlOverrides", List(account, "urlOverrides" + profileKey)), whitelistOnly == null ? null : new XElement(whitelistOnly));
                    }
                case "filterconfig/listPhraseOverridesForProfile":
                    return Ok(Wrap("phraseOverrides", List(account, "phraseOverrides" + profileKey)));
                case "filterconfig/addTimeLimitsForProfile":
                    List(account, "timeLimits" + profileKey).AddRange(req.Element("timeLimits")?.Elements() ?? Enumerable.Empty<XElement>());
                    return Ok();
                case "filterconfig/addUrlOverrideForProfile":
                case "filterconfig/addPhraseOverrideForProfile":
                    {
                        string name = method == "addUrlOverrideForProfile" ? "urlOverride" : "phraseOverride";
                        XElement item = new XElement(req.Element(name));
                        item.SetElementValue("id", NewId());
                        List(account, name + "s" + profileKey).Add(item);
                        return Ok(new XElement(item));
                    }
                case "filterconfig/removeTimeLimitsForProfile":
                case "filterconfig/removeUrlOverridesForProfile":
                case "filterconfig/removePhraseOverridesForProfile":
                    {
                        string wrapper = method.Substring("remove".Length, method.Length - "removeForProfile".Length);
                        wrapper = char.ToLowerInvariant(wrapper[0]) + wrapper.Substring(1);
                        List<XElement> stored = List(account, wrapper + profileKey);
                        foreach (XElement item in req.Element(wrapper)?.Elements() ?? Enumerable.Empty<XElement>())
                        {
                            // An item names the stored one by its id, or else is matched whole.
                            XElement match = stored.FirstOrDefault(s => item.Element("id") != null ? (string)s.Element("id") == (string)item.Element("id") : XNode.DeepEquals(s, item));
                            if (match == null)
                                return Status("002", "No such " + item.Name);
                            stored.Remove(match);
                        }
                        return Ok();
                    }

                case "reports/listAllReports":
                    {
                        IEnumerable<XElement> reports = Reports(account, req);
                        string field = (string)req.Element("sort")?.Element("field");
                        if (field != null)
                            reports = (string)req.Element("sort").Element("order") == "desc"
                                ? reports.OrderByDescending(r => (string)r.Element(field), StringComparer.Ordinal)
                                : reports.OrderBy(r => (string)r.Element(field), StringComparer.Ordinal);
                        return Ok(Wrap("reports", Range(reports, req)));
                    }
                case "reports/getUsageGraph":
                    return Ok(new XElement("graph", new XElement("points", Reports(account, req).GroupBy(r => (string)r.Element("date")).OrderBy(g => g.Key, StringComparer.Ordinal)
                        .Select(g => new XElement("point", new XElement("date", g.Key), new XElement("count", g.Count()))))));
                case "reports/requestDownloadableReport":
                    account.Values["downloadReport"] = new XElement("downloadReport", new XElement("url", Url + "reports/download/" + NewId()));
                    return Ok();
                case "reports/getDownloadableReport":
                    if (!account.Values.TryGetValue("downloadReport", out XElement report))
                        return Status("002", "No report was requested");
                    return Ok(new XElement(report));
                case "reports/listEmailReportFrequencies":
                    return Ok(CatalogueList("reportFrequencies"));
                case "reports/listEmailReportTypes":
                    return Ok(CatalogueList("reportTypes"));
                case "reports/createEmailReportConfig":
                case "reports/updateEmailReportConfig":
                    if (account.Values.ContainsKey("emailReportConfig") != (method == "updateEmailReportConfig"))
                        return Status("002", method == "createEmailReportConfig" ? "Email report config exists" : "No email report config");
                    account.Values["emailReportConfig"] = new XElement(req.Element("emailReportConfig"));
                    return Ok();
                case "reports/getEmailReportConfig":
                    if (!account.Values.TryGetValue("emailReportConfig", out XElement config))
                        return Status("002", "No email report config");
                    return Ok(new XElement(config));
                case "reports/deleteEmailReportConfig":
                    if (!account.Values.Remove("emailReportConfig"))
                        return Status("002", "No email report config");
                    return Ok();
                case "reports/getReportSummary":
                    {
                        List<XElement> reports = Reports(account, req).ToList();
                        int blocked = reports.Count(r => (bool)r.Element("blocked"));
                        return Ok(new XElement("reportSummary", new XElement("allowed", reports.Count - blocked), new XElement("blocked", blocked)));
                    }
                case "reports/updateReportNotification":
                    account.Values["reportNotification"] = new XElement(req.Element("reportNotification"));
                    return Ok();

                case "subscription/listAllOrders":
                    return Ok(new XElement("orders"));
                case "subscription/createOrder":
                    return Status("002", "Payment not completed");
                case "subscription/cancelOrder":
                case "subscription/updateCreditCardForOrder":
                    return Status("002", "No paid order");
                case "subscription/listDeviceTypes":
                    return Ok(CatalogueList("deviceTypes"));
                case "subscription/listSubscriptionTypes":
                    return Ok(CatalogueList("subscriptionTypes"));
                case "subscription/getAmountForOrder":
                    return Ok(new XElement("amount", new XElement("total", "0.00")), new XElement("amountDetails"));

                case "request_list/getUnblockRequestSummary":
                    return Ok(new XElement("unblockRequestSummary", new XElement("pending", List(account, "unblockRequests").Count(u => (string)u.Element("status") == "pending"))));
                case "request_list/getUnblockRequestSettings":
                    account.Values.TryGetValue("unblockRequestSetting", out XElement setting);
                    return Ok(new XElement(setting ?? new XElement("unblockRequestSetting")));
                case "request_list/updateUnblockRequestSettings":
                    account.Values["unblockRequestSetting"] = new XElement(req.Element("unblockRequestSetting"));
                    return Ok();
                case "request_list/listAllUnblockRequests":
                    {
                        string status = (string)req.Element("unblockRequestFilters")?.Element("status");
                        return Ok(Wrap("unblockRequests", Range(List(account, "unblockRequests").Where(u => status == null || (string)u.Element("status") == status), req)));
                    }
                case "request_list/updateUnblockRequest":
                    {
                        XElement unblockRequest = List(account, "unblockRequests").FirstOrDefault(u => (string)u.Element("id") == (string)req.Element("unblockRequest")?.Element("id"));
                        if (unblockRequest == null)
                            return Status("002", "No such unblock request");
                        unblockRequest.SetElementValue("status", (string)req.Element("unblockRequest").Element("status"));
                        return Ok();
                    }

                case "integration/requestIntegration":
                    {
                        XElement wanted = req.Element("integration");
                        List<XElement> integrations = List(account, "integrations");
                        XElement integration = integrations.FirstOrDefault(i => (string)i.Element("type") == (string)wanted.Element("type")
                            && (string)i.Element("domain")?.Element("name") == (string)wanted.Element("domain")?.Element("name"));
                        if (integration == null)
                        {
                            integration = new XElement(wanted);
                            integration.SetElementValue("id", NewId());
                            integrations.Add(integration);
                        }
                        return Ok(new XElement("integration", new XElement("id", (string)integration.Element("id"))));
                    }
                case "integration/listExternalUserMapping":
                case "integration/createExternalUserMapping":
                case "integration/updateExternalUserMapping":
                case "integration/deleteExternalUserMapping":
                    return UserMaps(account, method, req);
                default:
                    return Status("404", "Unknown call " + api);
            }
        }

        XElement UserMaps(Account account, string method, XElement req)
        {
            string integrationId = (string)req.Element("integration")?.Element("id");
            if (!List(account, "integrations").Any(i => (string)i.Element("id") == integrationId))
                return Status("002", "Unknown integration");
            List<XElement> maps = List(account, "userMaps:" + integrationId);
            List<XElement> changed = new List<XElement>();
            foreach (XElement map in req.Element("userMaps")?.Elements() ?? Enumerable.Empty<XElement>())
            {
                XElement stored = maps.FirstOrDefault(m => (string)m.Element("id") == (string)map.Element("id"));
                if (method == "createExternalUserMapping")
                {
                    stored = new XElement("userMap", new XElement("id", NewId()));
                    maps.Add(stored);
                }
                else if (stored == null)
                    return Status("002", "No such user map");
                if (method == "deleteExternalUserMapping")
                {
                    maps.Remove(stored);
                    continue;
                }
                foreach (string field in new[] { "name", "organisationUnit", "email", "childId" })
                    stored.SetElementValue(field, (string)map.Element(field));
                stored.SetElementValue("childName", (string)account.Profiles.FirstOrDefault(p => (string)p.Element("id") == (string)map.Element("childId"))?.Element("name"));
                changed.Add(stored);
            }
            switch (method)
            {
                case "listExternalUserMapping":
                    return Ok(Wrap("userMaps", maps));
                case "createExternalUserMapping":
                case "updateExternalUserMapping":
                    return Ok(Wrap("userMaps", changed));
                default:
                    return Ok();
            }
        }
    }
}
