/*
 * A dialog for choosing a network connection (description, host address and port) that keeps a
 * list of recent connections, read from and written back to RecentConnectionsListAsAString.
 * RestoreSettings parses that string into ListOfConnections, which the list view is bound to, and
 * then merges the current field values in through AddFieldsToList. Picking a list entry copies it
 * into the fields. Connect calls SaveSettings, which merges the fields once more and rewrites the
 * string. The _updateWithDlgValues flag decides whether a matching entry is overwritten with the
 * field values or left as it is.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.ComponentModel;

namespace UICommon
{
    public partial class CommonConnectionDialog : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// False during the constructor's first RestoreSettings, so a stored entry that matches the
        /// defaults keeps its stored values; set to true afterwards so that Add, Connect and any
        /// later restore overwrite the matching entry.
        /// </summary>
        private bool _updateWithDlgValues;

        /// <summary>
        /// These defaults fill the fields, and RestoreSettings inserts them as the first entry when
        /// no stored entry matches them by name or by address and port.
        /// </summary>
        private string _connectionDescription = "Local";
        private int _portNumber = 11111;
        private string _hostAddress = "127.0.0.1";

        public string ConnectionDescription
        {
            get { return _connectionDescription; }
            set { _connectionDescription = value; NotifyPropertyChanged("ConnectionDescription"); }
        }

        public int PortNumber
        {
            get { return _portNumber; }
            set { _portNumber = value; NotifyPropertyChanged("PortNumber"); }
        }

        public string HostAddress
        {
            get
            {
                return _hostAddress;
            }
            set
            {
                _hostAddress = value.Replace(" ", string.Empty);
                NotifyPropertyChanged("HostAddress");
            }
        }

        /// <summary>
        /// Holds entries as "desc,address,port" joined by '|'; after Connect it holds the list as
        /// SaveSettings rebuilt it.
        /// </summary>
        public string RecentConnectionsListAsAString { get; set; }

        public CommonConnectionDialog()
        {
            InitializeComponent();
            // The string is still null here unless a caller passed it in, so this first restore
            // yields only the default entry; the Loaded handler restores again and picks up a list
            // assigned before the window is shown.
            RestoreSettings();
            _updateWithDlgValues = true;
            Loaded += CommonConnectionDialog_Loaded;
        }

        /// <summary>
        /// With the list given up front, no Loaded handler is added. The update flag is set once
        /// the list is restored, so Add and Connect write the edited fields into the matching entry.
        /// </summary>
        public CommonConnectionDialog(string list)
        {
            RecentConnectionsListAsAString = list;
            InitializeComponent();
            RestoreSettings();
            _updateWithDlgValues = true;
        }

        void CommonConnectionDialog_Loaded(object sender, RoutedEventArgs e)
        {
            RestoreSettings();
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a modal dialog already ends it; Close also covers a window
            // that was not shown modally.
            this.DialogResult = false;
            this.Close();
        }

        private void buttonConnect_Click(object sender, RoutedEventArgs e)
        {
            SaveSettings();
            // Setting DialogResult to true closes a dialog opened with ShowDialog, after the list
            // string has been rebuilt.
            this.DialogResult = true;
        }

        public string GetConnectionDescription(string address, int port)
        {
            var connDescription = "LocalMachine";
            var index = -1;
            // look if the given values are part of any of the stored connection descriptions
            for (var i = 0; i < this.ListOfConnections.Count; i++)
            {
                var connDesc = this.ListOfConnections[i];
                var strAddress = connDesc.String2;
                var strPort = connDesc.String3;
                if (strAddress.Equals(address) && strPort.Equals(port.ToString()))
                {
                    index = i;
                    break;
                }
            }
            if (index != -1)
            {
                var desc = this.ListOfConnections[index].String1;
                if (desc.Length == 0)
                    desc = address;
                connDescription = desc;
            }

            if (index == -1 && address != "127.0.0.1")
                connDescription = address + " (" + port + ")";
            return connDescription;
        }

        #region Connection Settings Management

        // Restore from string loaded from file
        private void RestoreSettings()
        {
            // A new collection on every call, so restoring twice (constructor and Loaded) does not
            // duplicate entries.
            this.ListOfConnections = new SynchronizedObservableCollection<StringTuple>();

            if (this.RecentConnectionsListAsAString != null)
            {
                // The format is "desc,address,port|desc,address,port". Entries without exactly
                // three comma fields are skipped; SaveSettings writes commas and bars in a
                // description as spaces, so such an entry is kept. An empty string yields no entries.
                var connections = this.RecentConnectionsListAsAString.Split('|');
                foreach (var connection in connections)
                {
                    var pieces = connection.Split(',');
                    if (pieces.Length == 3)
                    {
                        // Spaces are stripped from the address and port but not from the
                        // description.
                        var desc = new StringTuple(pieces[0], pieces[1].Replace(" ", string.Empty), pieces[2].Replace(" ", string.Empty));
                        this.ListOfConnections.Add(desc);
                    }
                }
            }
            AddFieldsToList();
        }

        // Add the current constraints to list of connections
        private void AddFieldsToList()
        {
            // Test to see if there is already a connection in the list to be updated
            var index = -1;
            for (var i = 0; i < this.ListOfConnections.Count; i++)
            {
                var connDesc = this.ListOfConnections[i];
                var name = connDesc.String1;
                var address = connDesc.String2;
                var port = connDesc.String3;
                if (name.Equals(this.ConnectionDescription))
                {
                    index = i;
                    break;
                }
                if (address.Equals(this.HostAddress) && port.Equals(this.PortNumber.ToString()))
                {
                    index = i;
                    break;
                }
            }
            if (index != -1)
            {
                if (_updateWithDlgValues)
                {
                    this.ListOfConnections[index].String1 = ConnectionDescription;
                    this.ListOfConnections[index].String2 = HostAddress;
                    this.ListOfConnections[index].String3 = PortNumber.ToString();
                    // called to force the listbox control to display updated values
                    ForceUpdateOfListOfConnections();
                }
            }
            else
            {
                var desc = new StringTuple(ConnectionDescription, HostAddress, PortNumber.ToString());
                this.ListOfConnections.Insert(0, desc);
                // Selecting the new entry raises SelectionChanged, which copies the same values
                // back into the fields.
                listViewForNetworkAddresses.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// The tuples are changed in place, which the list view does not notice; setting the
        /// property to null and then to a new collection makes it change value twice, so the
        /// binding reloads the items.
        /// </summary>
        private void ForceUpdateOfListOfConnections()
        {
            var collection = new SynchronizedObservableCollection<StringTuple>();
            foreach (var elem in this.ListOfConnections)
            {
                collection.Add(elem);
            }
            this.ListOfConnections = null;
            this.ListOfConnections = collection;
        }

        void SaveSettings()
        {
            // Merges the current fields first, so the saved string always contains the connection
            // being used.
            AddFieldsToList();

            var s = "";
            for (var i = 0; i < this.ListOfConnections.Count; i++)
            {
                var connDesc = this.ListOfConnections[i];
                var name = connDesc.String1;
                var address = connDesc.String2;
                var port = connDesc.String3;
                s += name.Replace(',', ' ').Replace('|', ' ') + "," + address + "," + port;
                if (i < this.ListOfConnections.Count - 1)
                {
                    s += "|";
                }
            }
            RecentConnectionsListAsAString = s;
        }

        // The list of connections which is dynamically added to in the above functions
        SynchronizedObservableCollection<StringTuple> ListOfConnections
        {
            get {return (SynchronizedObservableCollection<StringTuple>)GetValue(ListOfConnectionsProperty);}
            set {SetValue(ListOfConnectionsProperty, value);}
        }

        // The manager for all the display changes to the IP/Port listview control
        public static readonly DependencyProperty ListOfConnectionsProperty
        = DependencyProperty.Register("ListOfConnections", typeof(SynchronizedObservableCollection<StringTuple>),
            typeof(CommonConnectionDialog), new UIPropertyMetadata(null));

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;
        void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        private void listViewForNetworkAddresses_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // SelectedValue is null when nothing is selected, for example while the list is being
            // replaced or after an entry is removed.
            var stringTuple = listViewForNetworkAddresses.SelectedValue as StringTuple;
            if (stringTuple == null)
            {
                return;
            }
            ConnectionDescription = stringTuple.String1;
            HostAddress = stringTuple.String2;
            // The port text comes from the list, either parsed from the stored string or written
            // from PortNumber.
            PortNumber = int.Parse(stringTuple.String3);
        }

        private void buttonDelete_Click(object sender, RoutedEventArgs e)
        {
            var stringTuple = listViewForNetworkAddresses.SelectedValue as StringTuple;
            var index = ListOfConnections.IndexOf(stringTuple);
            if (index != -1)
            {
                ListOfConnections.RemoveAt(index);
                if (ListOfConnections.Count > 0)
                {
                    // Reselects the first entry so that the fields show a connection that still
                    // exists.
                    listViewForNetworkAddresses.SelectedIndex = 0;
                }
            }
        }

        private void buttonAdd_Click(object sender, RoutedEventArgs e)
        {
            AddFieldsToList();
        }

        private void textBoxPort_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // This function is used to stop any non-integer values being entered in this dialog.
            var a = 0;
            // Marks non-numeric input as handled, so it never reaches the text box; each typed
            // character must parse as an integer on its own.
            if (!int.TryParse(e.Text, out a))
                e.Handled = true;
        }
    }
}
