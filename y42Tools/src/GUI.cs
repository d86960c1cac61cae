/*
 * Helpers that change WPF controls in place and keep no state between calls. Restoring a sort
 * needs a DataView source and column SortMemberPath values that match the names in the sort
 * string.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace y42Tools
{
    public static class GUI
    {
        public static void AktiviereButton(Button button, Boolean aktiv)
        {
            button.IsEnabled = aktiv;
        }

        /// <summary>
        /// Setzt eine gespeicherte Sortierung (DataView.Sort, z.B. "name ASC, id DESC") wieder und zeigt den Sortierpfeil der Spalten.
        /// </summary>
        public static void SortDataGrid(DataGrid dataGrid, String sort)
        {
            // Only a DataView source can take a sort string. With any other source or an empty
            // sort, nothing changes, not even the arrows.
            DataView view = dataGrid.ItemsSource as DataView;
            if (view == null || String.IsNullOrWhiteSpace(sort))
            {
                return;
            }
            view.Sort = sort;
            foreach (DataGridColumn column in dataGrid.Columns)
            {
                // All arrows are cleared first, so columns missing from the new sort show none.
                column.SortDirection = null;
            }
            foreach (String teil in sort.Split(','))
            {
                String[] worte = teil.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
                // Names may be wrapped in [ ] as DataView.Sort allows. The brackets are stripped
                // and the name is matched case-insensitively against SortMemberPath, and parts
                // that name no column are skipped.
                DataGridColumn column = dataGrid.Columns.FirstOrDefault(c => String.Equals(c.SortMemberPath, worte[0].Trim('[', ']'), StringComparison.OrdinalIgnoreCase));
                if (column != null)
                {
                    // Example: "name ASC, id DESC" gives name an ascending arrow and id a
                    // descending one; a part with no direction counts as ascending.
                    Boolean absteigend = worte.Length > 1 && worte[1].Equals("DESC", StringComparison.OrdinalIgnoreCase);
                    column.SortDirection = absteigend ? System.ComponentModel.ListSortDirection.Descending : System.ComponentModel.ListSortDirection.Ascending;
                }
            }
        }

        /// <summary>
        /// Versteckt den Überlauf-Button einer ToolBar, solange nichts überläuft.
        /// </summary>
        public static void VersteckeToolbarOverflow(ToolBar toolBar)
        {
            if (toolBar == null)
            {
                return;
            }
            // FindName looks inside the applied template; if it has no element of that name, the
            // toolbar stays as it is.
            FrameworkElement overflowGrid = toolBar.Template.FindName("OverflowGrid", toolBar) as FrameworkElement;
            if (overflowGrid != null)
            {
                overflowGrid.Visibility = toolBar.HasOverflowItems ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Beim Tippen wird der Eintrag gesucht, dessen angezeigter Text (DisplayMemberPath) so beginnt.
        /// </summary>
        public static void MakeComboBoxSearchable(ComboBox comboBox)
        {
            comboBox.IsTextSearchEnabled = true;
            TextSearch.SetTextPath(comboBox, comboBox.DisplayMemberPath);
        }
    }
}
