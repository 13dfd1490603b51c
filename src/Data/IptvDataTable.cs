/*
 * GetDataFromFile calls GetAccount first, which stores the list address and the authorisation
 * result, and parses the M3U list only when the account is authorised; GetEpgDataTable builds
 * guide requests from that stored address. All requests block on .Result. CategoryFilter and
 * InView state one visibility rule, once as a DataView filter and once as a check on a single row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace belreren
{
    // The list split into live, film and series tables (a row per category with no Url, then the streams),
    // the account from player_api.php and the guide.
    public class IptvDataTable
    {
        public const string LocalCategory = "Local";
        public static readonly HttpClient Http = new HttpClient();
        public readonly DataTable CategoryLiveDataTable = NewTable("Live");
        public readonly DataTable CategoryVodDataTable = NewTable("Vod");
        public readonly DataTable CategorySeriesDataTable = NewTable("Series");
        public string AccountName, AccountExpireDate, Connections, AccountMaxConnections, AccountStatus;
        public bool StillThere;
        private string _listUrl, _userName;

        public static DataTable NewTable(string name) => new DataTable(name) { Columns = { "Category", "Name", "Url", "Logo" } };

        public void GetDataFromFile(string url)
        {
            GetAccount(url);
            if (!StillThere) return;
            var lines = Http.GetStringAsync(url).Result.Split('\n');
            var categories = new HashSet<string>();
            // Stops one short of the end so each #EXTINF has a following address line; one on the
            // last line is skipped.
            for (var i = 0; i < lines.Length - 1; i++)
            {
                var info = lines[i];
                if (!info.StartsWith("#EXTINF")) continue;
                var address = lines[i + 1].Trim();
                var table = address.Contains("/movie/") ? CategoryVodDataTable : address.Contains("/series/") ? CategorySeriesDataTable : CategoryLiveDataTable;
                var category = Attribute(info, "group-title");
                // The key pairs table and group, so a group gets one header row per table, placed
                // before its first stream there, counted within this call.
                if (categories.Add(table.TableName + "\n" + category)) table.Rows.Add(category, category, null, null);
                // The name follows the first comma after the last quote, so group-title="News,
                // World",BBC, One gives BBC, One; with no quote the first comma is used.
                table.Rows.Add(category, info.Substring(info.IndexOf(',', info.LastIndexOf('"') + 1) + 1).Trim(), address, Attribute(info, "tvg-logo"));
            }
        }

        private static string Attribute(string info, string name) => Regex.Match(info, name + "=\"([^\"]*)\"").Groups[1].Value;

        public void GetAccount(string url)
        {
            _listUrl = url;
            // The account endpoint is the list URL with get.php replaced by player_api.php,
            // keeping the credentials in the query; a reply without user_info throws.
            var user = JsonDocument.Parse(Http.GetStringAsync(url.Replace("get.php", "player_api.php")).Result).RootElement.GetProperty("user_info");
            StillThere = Value(user, "auth") == "1";
            _userName = Value(user, "username");
            Connections = Value(user, "active_cons");
            AccountMaxConnections = Value(user, "max_connections");
            AccountStatus = Value(user, "status");
            // exp_date is taken as Unix seconds and shown as a local short date; null, missing or
            // non-numeric gives an empty string.
            AccountExpireDate = long.TryParse(Value(user, "exp_date"), out var exp) ? DateTimeOffset.FromUnixTimeSeconds(exp).LocalDateTime.ToShortDateString() : "";
        }

        private static string Value(JsonElement element, string name) =>
            !element.TryGetProperty(name, out var value) || value.ValueKind == JsonValueKind.Null ? "" : value.ValueKind == JsonValueKind.String ? value.GetString() : value.GetRawText();

        public void UpdateAccountName() => AccountName = _userName;

        public void ClearRow()
        {
            CategoryLiveDataTable.Clear();
            CategoryVodDataTable.Clear();
            CategorySeriesDataTable.Clear();
        }

        public DataTable GetEpgDataTable(string streamUrl, bool wholeDay)
        {
            var table = new DataTable("Epg") { Columns = { { "Start", typeof(DateTime) }, { "End", typeof(DateTime) }, "Title", "Description" } };
            try
            {
                var id = Path.GetFileNameWithoutExtension(new Uri(streamUrl).AbsolutePath);
                var api = _listUrl.Replace("get.php", "player_api.php") + (wholeDay ? "&action=get_simple_data_table" : "&action=get_short_epg") + "&stream_id=" + id;
                foreach (var item in JsonDocument.Parse(Http.GetStringAsync(api).Result).RootElement.GetProperty("epg_listings").EnumerateArray())
                {
                    table.Rows.Add(DateTime.Parse(Value(item, "start"), CultureInfo.InvariantCulture), DateTime.Parse(Value(item, "end"), CultureInfo.InvariantCulture),
                        Encoding.UTF8.GetString(Convert.FromBase64String(Value(item, "title"))), Encoding.UTF8.GetString(Convert.FromBase64String(Value(item, "description"))));
                }
            }
            catch (Exception)
            {
                // Any failure, including a stream with no guide or a bad base64 field, returns the
                // empty table with its columns, dropping rows already added.
                table.Clear();
            }
            return table;
        }

        /// <summary>
        /// Single quotes are doubled for the filter syntax, so It's becomes 'It''s'; the category
        /// is ignored in category view.
        /// </summary>
        public static string CategoryFilter(bool categoryView, string category) =>
            categoryView ? "Url IS NULL" : $"Category = '{category?.Replace("'", "''")}' AND Url IS NOT NULL";

        public static bool InView(DataRowView row, bool categoryView, string category) =>
            categoryView ? row["Url"] is DBNull : row["Category"].ToString() == category && !(row["Url"] is DBNull);

        public DataRow AddLocal(IEnumerable<string> paths)
        {
            if (CategoryLiveDataTable.Select(CategoryFilter(true, null) + $" AND Category = '{LocalCategory}'").Length == 0)
                CategoryLiveDataTable.Rows.Add(LocalCategory, LocalCategory, null, null);
            // ToList runs the lazy Select so every path is added; the first added row is returned,
            // or null for no paths.
            return paths.Select(path => CategoryLiveDataTable.Rows.Add(LocalCategory, Path.GetFileName(path.TrimEnd('/')), path, null)).ToList().FirstOrDefault();
        }

        // The rows are added again, so that the default view follows the new order.
        public static void MoveRow(DataTable table, DataRow row, DataRow target)
        {
            var rows = table.Rows.Cast<DataRow>().ToList();
            rows.Remove(row);
            // Moving A onto C in A,B,C leaves B,C, and C's old index 2 puts A last: B,C,A; moving
            // up takes the target's place.
            rows.Insert(table.Rows.IndexOf(target), row);
            var values = rows.Select(r => r.ItemArray).ToList();
            table.Rows.Clear();
            values.ForEach(v => table.Rows.Add(v));
        }

        public static void ReloadAccounts(DataTable accounts)
        {
            // Iterates a copy so rows can be removed; a row whose request fails, such as an empty
            // address, stays unchanged, an unauthorised one is removed and the others are
            // rewritten keeping the address.
            foreach (var row in accounts.Rows.Cast<DataRow>().ToList())
            {
                var account = new IptvDataTable();
                try { account.GetAccount(HtmlDecode.DecodeUrlString(row[0].ToString())); }
                catch (Exception) { continue; }
                if (!account.StillThere)
                {
                    accounts.Rows.Remove(row);
                    continue;
                }
                account.UpdateAccountName();
                row.ItemArray = new object[] { row[0], account.AccountName, account.Connections, account.AccountExpireDate, account.AccountMaxConnections, account.AccountStatus };
            }
        }
    }
}
