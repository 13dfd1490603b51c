/*
 * Tests of the list data, settings and language lookup, run against a small HTTP server on the
 * loopback address that answers the list and account requests. The tests use the real shared
 * HttpClient, and the settings test writes through the shared ConfigMng.Instance into the real
 * settings file.
 */
using System;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace belreren.Tests
{
    public class DataTests
    {
        /// <summary>Answers the test's own requests on 127.0.0.1; gives the list's address.</summary>
        private static string Serve(Func<string, string> answer)
        {
            // Listening on port 0 lets the system pick a free port, which is released and then
            // given to HttpListener.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var listener = new HttpListener { Prefixes = { $"http://127.0.0.1:{port}/" } };
            listener.Start();
            // The server loop runs for the rest of the test process, answering each request with
            // answer(path and query).
            Task.Run(async () =>
            {
                while (true)
                {
                    var context = await listener.GetContextAsync();
                    context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(answer(context.Request.Url.PathAndQuery)));
                    context.Response.Close();
                }
            });
            // The address names get.php and username=u, so the account URL and the gone variant
            // are derived from it by text replacement.
            return $"http://127.0.0.1:{port}/get.php?username=u&password=p&type=m3u_plus";
        }

        /// <summary>
        /// Requests other than player_api.php get a four-entry list with commas inside a group and
        /// a name; the account reply has auth 1 and a string exp_date, or, for a query containing
        /// gone, auth 0 and a null exp_date; max_connections is a number.
        /// </summary>
        private static string Account(string query) => !query.StartsWith("/player_api.php") ? "#EXTM3U\n" +
            "#EXTINF:-1 tvg-logo=\"http://l/1.png\" group-title=\"News, World\",BBC, One\nhttp://h/u/p/101.ts\n#EXTINF:-1 group-title=\"Films\",Film A\n" +
            "http://h/movie/u/p/7.mkv\n#EXTINF:-1 group-title=\"Drama\",Show S1\nhttp://h/series/u/p/9.mp4\n#EXTINF:-1 group-title=\"News, World\",CNN\nhttp://h/u/p/102.ts\n"
            : "{\"user_info\":{\"username\":\"u\",\"auth\":" + (query.Contains("gone") ? 0 : 1) + ",\"status\":\"Active\",\"exp_date\":" + (query.Contains("gone") ? "null" : "\"1767225600\"") + ",\"active_cons\":\"0\",\"max_connections\":2}}";

        private static string Names(DataView view) => string.Join(",", view.Cast<DataRowView>().Select(r => r["Name"]));

        [Fact]
        public void GetDataFromFileSplitsTheListByTypeAndCategoryAndReadsTheAccount()
        {
            var data = new IptvDataTable();
            data.GetDataFromFile(Serve(Account));
            // Row 1, because row 0 is the header of the News, World category.
            Assert.Equal("News, World|BBC, One|http://h/u/p/101.ts|http://l/1.png", string.Join("|", data.CategoryLiveDataTable.Rows[1].ItemArray));
            // CNN follows BBC with no second header, as the group already has one.
            Assert.Equal("News, World,BBC, One,CNN", Names(data.CategoryLiveDataTable.DefaultView));
            Assert.Equal("Films,Film A", Names(data.CategoryVodDataTable.DefaultView));
            Assert.Equal("Drama,Show S1", Names(data.CategorySeriesDataTable.DefaultView));
            data.UpdateAccountName();
            Assert.Equal((true, "u", "0", "2", "Active"), (data.StillThere, data.AccountName, data.Connections, data.AccountMaxConnections, data.AccountStatus));
            // Only the date is compared, since the stored text is a short date.
            Assert.Equal(DateTimeOffset.FromUnixTimeSeconds(1767225600).LocalDateTime.Date, DateTime.Parse(data.AccountExpireDate));
        }

        [Fact]
        public void AnAccountTheServerDoesNotKnowIsGoneAndTheReloadRemovesIt()
        {
            var url = Serve(Account);
            var data = new IptvDataTable();
            data.GetDataFromFile(url.Replace("=u&", "=gone&"));
            // GetDataFromFile stops after the account check, and a null exp_date gives an empty
            // string.
            Assert.Equal((false, ""), (data.StillThere, data.AccountExpireDate));
            var accounts = new MainWindow.ConfigMng().AccountsDataTable;
            // The first address is stored with &amp; to check it is decoded before the request;
            // the empty address fails and leaves its row as it was.
            accounts.Rows.Add(url.Replace("&", "&amp;"), "old");
            accounts.Rows.Add(url.Replace("=u&", "=gone&"), "gone");
            accounts.Rows.Add("", "new");
            IptvDataTable.ReloadAccounts(accounts);
            // The known account is refreshed, the gone one removed and the empty one untouched,
            // its MaxConnections null.
            Assert.Equal("u|2,new|", string.Join(",", accounts.Rows.Cast<DataRow>().Select(r => r["Name"] + "|" + r["MaxConnections"])));
        }

        [Fact]
        public void TheGuideIsReadWithDecodedTextAndAStreamWithoutGuideGivesAnEmptyTable()
        {
            var data = new IptvDataTable();
            // Only the short guide of stream 101 has a listing; every other guide action gets an
            // empty list.
            data.GetDataFromFile(Serve(query => query.EndsWith("get_short_epg&stream_id=101")
                ? "{\"epg_listings\":[{\"title\":\"TmV3cyDDqQ==\",\"description\":\"VG9kYXk=\",\"start\":\"2026-12-14 10:00:00\",\"end\":\"2026-12-14 11:00:00\"}]}"
                : query.Contains("action=") ? "{\"epg_listings\":[]}" : Account(query)));
            // The base64 fields are expected back as the asserted text, and the times as DateTime
            // values without offset.
            Assert.Equal(new object[] { new DateTime(2026, 12, 14, 10, 0, 0), new DateTime(2026, 12, 14, 11, 0, 0), "News é", "Today" },
                data.GetEpgDataTable("http://h/u/p/101.ts", false).Rows[0].ItemArray);
            Assert.Equal(0, data.GetEpgDataTable("http://h/u/p/101.ts", true).Rows.Count);
            Assert.Equal(0, data.GetEpgDataTable("http://h/u/p/102.ts", false).Rows.Count);
        }

        [Fact]
        public void TheCategoryRuleShowsTheCategoriesOrTheStreamsOfTheChosenOne()
        {
            var data = new IptvDataTable();
            // The first added row is returned; the second AddLocal call must not add a second
            // Local header.
            Assert.Equal("a.mkv", data.AddLocal(new[] { "/v/a.mkv", "http://x/b.m3u8" })["Name"]);
            data.AddLocal(new[] { "/v/c.mkv" });
            data.CategoryLiveDataTable.Rows.Add("It's", "It's", null, null);
            data.CategoryLiveDataTable.Rows.Add("It's", "D", "http://x/d", null);
            // Each case is checked with both the DataView filter and InView, which must agree;
            // It's checks the quote doubling.
            foreach (var (categoryView, category, names) in new[] { (true, "", "Local,It's"), (false, "Local", "a.mkv,b.m3u8,c.mkv"), (false, "It's", "D") })
            {
                Assert.Equal(names, Names(new DataView(data.CategoryLiveDataTable, IptvDataTable.CategoryFilter(categoryView, category), "", DataViewRowState.CurrentRows)));
                Assert.Equal(names, string.Join(",", data.CategoryLiveDataTable.DefaultView.Cast<DataRowView>().Where(r => IptvDataTable.InView(r, categoryView, category)).Select(r => r["Name"])));
            }
        }

        [Fact]
        public void AMovedFavouriteTakesThePlaceItWasDroppedOn()
        {
            var favorites = new MainWindow.ConfigMng().FavoritesDataTable;
            foreach (var name in new[] { "A", "B", "C" }) favorites.Rows.Add("", name, "", "");
            IptvDataTable.MoveRow(favorites, favorites.Rows[0], favorites.Rows[2]);
            Assert.Equal("B,C,A", Names(favorites.DefaultView));
            // Row 2 is now A, and moving it onto row 0 restores the order.
            IptvDataTable.MoveRow(favorites, favorites.Rows[2], favorites.Rows[0]);
            Assert.Equal("A,B,C", Names(favorites.DefaultView));
        }

        [Fact]
        public void TheSettingsSurviveASaveAndALoad()
        {
            var settings = MainWindow.ConfigMng.Instance;
            // The address is stored HTML-encoded and decoded after loading.
            settings.DefaultList = "http://h/get.php?username=u&amp;password=p";
            settings.FavoritesDataTable.Rows.Add("News", "BBC", "http://h/1.ts", "");
            settings.Save();
            var loaded = MainWindow.ConfigMng.Load();
            Assert.Equal("http://h/get.php?username=u&password=p", HtmlDecode.DecodeUrlString(loaded.DefaultList));
            Assert.Equal("BBC", loaded.FavoritesDataTable.Rows[0]["Name"]);
        }

        [Fact]
        public void ALanguageKeyIsFoundAndAMissingOneFallsBackToTheKey()
        {
            Assert.Equal("Playing", LanguageManager.Instance.GetLanguageFromCurrentLanguage("playing", "DlgStrings"));
            Assert.Equal("nokey", LanguageManager.Instance.GetLanguageFromCurrentLanguage("nokey", "DlgStrings"));
        }
    }
}
