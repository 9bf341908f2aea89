using System.Windows.Controls;
using System.Windows.Data;

namespace Obbero.TFS.BranchIndicator
{
    /// <summary>
    /// Lists the branches of its BranchSettingsModel. Colours are edited as text, such as "Red" or
    /// "#FF336699", which the binding converts to a Color.
    /// </summary>
    public sealed class BranchSettingsView : UserControl
    {
        public BranchSettingsView()
        {
            var grid = new DataGrid { AutoGenerateColumns = false, CanUserAddRows = false, CanUserDeleteRows = false };
            grid.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("Branches"));
            grid.Columns.Add(new DataGridTextColumn { Header = "Branch", Binding = new Binding("Name"), IsReadOnly = true });
            grid.Columns.Add(new DataGridTextColumn { Header = "Title bar", Binding = new Binding("PrimaryColor") });
            grid.Columns.Add(new DataGridTextColumn { Header = "Title text", Binding = new Binding("SecondaryColor") });
            grid.Columns.Add(new DataGridCheckBoxColumn { Header = "Gradient", Binding = new Binding("Gradient") });
            Content = grid;
        }
    }
}
