/*
 * Keeps named text snapshots, each taken from a data check point interop call, lists their names,
 * and shows the selected snapshots in one or two panes. AddCheckPoint captures a snapshot and
 * selects it in whichever pane holds keyboard focus. Double-clicking a list entry opens a rename
 * dialog and moves the snapshot to the new name, updating the list and both selections. The
 * compare button writes both panes' text to freshly named files and opens them in an external
 * compare program. CheckPoints and _dataCheckPoints must stay in step, because the selection
 * setters look every selected name up in the dictionary.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Spreadsheet.Controls.Tests;

namespace Spreadsheet.Controls.Tests
{
    /// <summary>
    /// Interaction logic for DataCheckPointView.xaml
    /// </summary>
    public partial class DataCheckPointView : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Both selections start empty, and the setters only compare against them and look up the
        /// new value.
        /// </summary>
        private string _selectedItem1 = string.Empty;
        private string _selectedItem2 = string.Empty;

        /// <summary>
        /// Bound list of snapshot names in creation order; a rename replaces an entry at its index,
        /// so order is kept.
        /// </summary>
        public ObservableCollection<string> CheckPoints
        {
            get;
            set;
        } = new ObservableCollection<string>();

       /// <summary>
       /// Maps each snapshot name to its captured text; its keys match the names in CheckPoints.
       /// </summary>
       System.Collections.Generic.Dictionary<string, string> _dataCheckPoints = new System.Collections.Generic.Dictionary<string, string>();

        /// <summary>
        /// Plain auto-property with no notification of its own, so ShowSecondPane_Clicked raises
        /// the change by hand after setting it.
        /// </summary>
        public Visibility SecondaryControlsVisibility
        {
            get;
            set;
        } = Visibility.Collapsed;

        public DataCheckPointView()
        {
            InitializeComponent();
            // XAML bindings resolve against the control itself.
            DataContext = this;
        }

        #region Public
        public bool ShowSecondPane { get; set; }


        public string SelectedItem1
        {
            get { return _selectedItem1; }
            set
            {
                // An unchanged name skips the lookup, so reselecting the same snapshot keeps any
                // edits already typed into the pane.
                if (value != _selectedItem1)
                {
                    _selectedItem1 = value;
                    RaisePropertyChanged("SelectedItem1");
                    // The value must be an existing snapshot name, or the dictionary indexer
                    // throws.
                    TextBlox1.Text = _dataCheckPoints[_selectedItem1];
                }
            }
        }

        public string SelectedItem2
        {
            get { return _selectedItem2; }
            set
            {
                if (value != _selectedItem2)
                {
                    _selectedItem2 = value;
                    RaisePropertyChanged("SelectedItem2");
                    TextBox2.Text = _dataCheckPoints[_selectedItem2];
                }
            }
        }
        #endregion Public

        #region events

        public event PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void ShowSecondPane_Clicked(object sender, RoutedEventArgs e)
        {
            // Column 0 is the first pane, 1 a splitter and 2 the second pane: hidden gives widths
            // star, 0, 0, shown gives star, 5 pixels, star.
            ShowSecondPane = !ShowSecondPane;
            SecondaryControlsVisibility = ShowSecondPane ? Visibility.Visible : Visibility.Collapsed;
            ContentGrid.ColumnDefinitions[2].Width = !ShowSecondPane ? new GridLength(0) : new GridLength(1, GridUnitType.Star);
            ContentGrid.ColumnDefinitions[1].Width = !ShowSecondPane ? new GridLength(0) : new GridLength(5);
            ContentGrid.ColumnDefinitions[0].Width = new GridLength(1, GridUnitType.Star);
            // Raised only after both values are set, so bindings see a consistent state.
            RaisePropertyChanged("ShowSecondPane");
            RaisePropertyChanged("SecondaryControlsVisibility");
        }

        internal void AddCheckPoint()
        {
            // Names follow the list count, so with three snapshots the next one is named "4",
            // unless that name is already taken, in which case the count keeps going up.
            string name = (CheckPoints.Count+1).ToString();
            int next = CheckPoints.Count + 1;
            while (_dataCheckPoints.ContainsKey(name))
            {
                name = (++next).ToString();
            }
            CheckPoints.Add(name);
            // The text is stored before the name is selected, because the selection setters read
            // it from the dictionary.
            _dataCheckPoints.Add(name, ExcelLibInterop.ExcelLib.DataCheckPoint());
            // The new snapshot goes to the second pane only when focus is inside it, otherwise to
            // the first.
            if (Control2.IsKeyboardFocusWithin)
            {
                SelectedItem2 = name;
            }
            else
            {
                SelectedItem1 = name;
            }

        }
        #endregion events


        private void CheckPoint_Clicked(object sender, RoutedEventArgs e)
        {
            AddCheckPoint();
        }
        void DoRunWinMerge(string expected, string actual)
        {
            System.Diagnostics.Process winMerge = new System.Diagnostics.Process();
            winMerge.StartInfo.FileName = @"C:\Program Files\WinMerge\WinMergeU.exe";
            // The /e switch comes first and both paths are quoted so spaces in them survive.
            winMerge.StartInfo.Arguments = @"/e """ + expected + @""" """ + actual + @"""";
            winMerge.StartInfo.UseShellExecute = true;
            // Start returns without waiting for the program to exit.
            winMerge.Start();
        }


        private void WinMerge_Clicked(object sender, RoutedEventArgs e)
        {
            // Falls back to this folder unless the configured directory is non-empty.
            string testname = @"C:\temp";

            if (!string.IsNullOrEmpty(MiraLor.AppConfiguration.SheetsTestTempDir))
            {
                testname = MiraLor.AppConfiguration.SheetsTestTempDir;
            }
            // A new GUID on every click gives fresh file names, so earlier comparisons are not
            // overwritten.
            string file1 = testname + @"\" + _selectedItem1 +"---"+ System.Guid.NewGuid().ToString();
            string file2 = testname + @"\" + _selectedItem2 + "---" + System.Guid.NewGuid().ToString();

            // The panes' current text is written, including edits, not the stored snapshot.
            System.IO.File.WriteAllText(file2, TextBox2.Text);
            System.IO.File.WriteAllText(file1, TextBlox1.Text);

            DoRunWinMerge(file1, file2);
         }

        /// <summary>
        /// Shows a modal dialog prefilled with the name and returns the edited text on OK, or null
        /// when the window is closed any other way.
        /// </summary>
        string Rename(string key)
        {
            Window window = new Window() { Title = "Rename", SizeToContent = SizeToContent.WidthAndHeight, WindowStartupLocation = WindowStartupLocation.CenterOwner };
            Grid grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });

            TextBox renameTextBox = new TextBox() { Text = key, Width = 240, Margin = new Thickness(10) };
            grid.Children.Add(renameTextBox);

            Button okButton = new Button() { Content = "OK", HorizontalAlignment = HorizontalAlignment.Center, Margin = new Thickness(5), Padding = new Thickness(20, 5, 20, 5) };

            okButton.SetValue(Grid.RowProperty, 1);
            okButton.Click += (object sender,RoutedEventArgs e) => { window.DialogResult = true; };
            grid.Children.Add(okButton);
            window.Content = grid;
            // ShowDialog yields null or false unless OK set DialogResult, so GetValueOrDefault
            // treats those as cancel.
            if (window.ShowDialog().GetValueOrDefault())
            {
                System.Diagnostics.Debug.WriteLine(SelectedItem1);
                var index = CheckPoints.IndexOf(key);
                return renameTextBox.Text;
            }
            return null;
        }
        private void ListBox1_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            string key = (sender as ListBox).SelectedItem as string;
            if (key == null)
                return;
            var str = Rename(key);
            if (str != null)
            { 
                var index = CheckPoints.IndexOf(key);
                // A name already in use, including the unchanged name, leaves everything as it
                // was.
                if (!_dataCheckPoints.ContainsKey(str))
                {
                    // Adding under the new key before removing the old one moves the text; the
                    // list entry is then replaced at the same index.
                    _dataCheckPoints.Add(str, _dataCheckPoints[key]);
                    _dataCheckPoints.Remove(key);
                    CheckPoints[index] = str;
                    // Selecting the new name reloads this pane from the stored snapshot; the other
                    // pane follows only if it showed the old name.
                    SelectedItem1 = str;
                    if (SelectedItem2 == key)
                    {
                        SelectedItem2 = str;
                    }
                }
            }
        }

        private void ListBox2_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            string key = (sender as ListBox).SelectedItem as string;
            if (key == null)
                return;
            var str = Rename(key);
            if (str != null)
            {
                var index = CheckPoints.IndexOf(key);
                if (!_dataCheckPoints.ContainsKey(str))
                {
                    _dataCheckPoints.Add(str, _dataCheckPoints[key]);
                    _dataCheckPoints.Remove(key);
                    CheckPoints[index] = str;
                    // Same steps as the first list's handler, with the panes' roles swapped.
                    if (SelectedItem1 == key)
                    {
                        SelectedItem1 = str;
                    }
                    SelectedItem2 = str;
                    
                }
            }
        }
    }
}
