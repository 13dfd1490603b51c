/*
 * Lists saved accounts in an editable grid over the config's accounts table and refreshes each row
 * from its server whenever the page loads.
 */
using System.Data;
using System.Windows.Controls;

namespace belreren
{
    public class AccountInit : Page
    {
        public AccountInit()
        {
            var grid = new DataGrid { ItemsSource = MainWindow.ConfigMng.Instance.AccountsDataTable.DefaultView };
            grid.MouseDoubleClick += (s, e) =>
            {
                // Commits a pending edit first, so an address typed just before the double-click
                // is read; a row with no address leaves the page as it is.
                grid.CommitEdit(DataGridEditingUnit.Row, true);
                if (!(grid.SelectedItem is DataRowView row) || row["List"].ToString() == "") return;
                MainWindow.ConfigMng.Instance.DefaultList = row["List"].ToString();
                MainWindow.Instance.Content = MainWindow.Instance.PlayerPage;
            };
            Content = grid;
            Loaded += (s, e) => ReLoadAccounts();
        }

        public void ReLoadAccounts() => IptvDataTable.ReloadAccounts(MainWindow.ConfigMng.Instance.AccountsDataTable);
    }
}
