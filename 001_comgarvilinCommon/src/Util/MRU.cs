using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace com.garvilin.Common.Util
{
    /// <summary>
    /// Menu item whose children list recent items, newest first, capped at Maxnum.
    /// </summary>
    public class MRU : MenuItem
    {
        public class OpenMRUEventArgs : EventArgs
        {
            public string Name { get; set; }
        }

        public delegate void OpenMRUEventHandler(object sender, OpenMRUEventArgs e);
        public event OpenMRUEventHandler OpenMRU;

        //**************************************************
        // Class Variables
        //**************************************************
        private List<string> _items = new List<string>();

        public int Maxnum { get; set; }

        //*********************************************
        // Constructor
        //*********************************************
        /// <summary>
        /// Class initializer.
        /// </summary>
        public MRU()
        {
            // With Maxnum 0, Load reads nothing, no entries are shown, and UseItem leaves the list
            // empty. Set Maxnum before Load.
            Maxnum = 0;
            ConstructMenu();
        }

        //*********************************************
        // Public Methods
        //*********************************************
        /// <summary>
        /// Add new item to the MRU, remove old ones if necessary.
        /// </summary>
        /// <param name="item">item path</param>
        public void UseItem(String item)
        {
            // An item already present keeps its position; it is not moved to the top.
            if (_items.Contains(item)) return;
            _items.Insert(0, item);
            if (_items.Count > Maxnum)
                _items.RemoveRange(Maxnum, _items.Count - Maxnum);
            ConstructMenu();
        }

        /// <summary>
        /// Remove item from the MRU.
        /// </summary>
        /// <param name="item">item path</param>
        public void RemoveItem(String item)
        {
            _items.Remove(item);
            ConstructMenu();
        }

        /// <summary>
        /// Load a MRU information.
        /// </summary>
        /// <param name="config"></param>
        public void Load(Config config)
        {
            // Reads keys name1 to nameMaxnum from section MRU and appends them to the current
            // list. Empty values are skipped, so gaps close up.
            for (int i = 0; i < Maxnum; ++i)
            {
                String item = config.GetString("MRU", "name" + (i + 1), "");
                if (item != "")
                {
                    _items.Add(item);
                }
            }
            ConstructMenu();
        }

        /// <summary>
        /// Save a MRU information.
        /// </summary>
        /// <param name="config"></param>
        public void Save(Config config)
        {
            // Blanks unused keys so that entries from an earlier, longer list are cleared. For
            // example, with Maxnum 5 and 2 items, name1 and name2 are written and name3 to name5
            // are set to "".
            for (int i = 0; i < Math.Max(Maxnum, _items.Count); ++i)
            {
                config.SetString("MRU", "name" + (i + 1), i < _items.Count ? _items[i] : "");
            }
        }

        //********************************************
        // Private Methods
        //********************************************
        /// <summary>
        /// Construct MRU menu.
        /// </summary>
        private void ConstructMenu()
        {
            this.Items.Clear();
            for (int i = 0; i < Math.Min(Maxnum, _items.Count); ++i)
            {
                // The first nine get an underscore so their digit acts as the access key. For
                // example, "_3 report.txt" shows as "3 report.txt".
                MenuItem item = new MenuItem() { Header = (i < 9 ? "_" : "") + (i + 1).ToString() + " " + _items[i] };
                item.Click += new RoutedEventHandler(OnClick);
                this.Items.Add(item);
            }

            // Enabled state follows the full item count, not the number of entries shown.
            IsEnabled = (_items.Count > 0);
        }

        /// <summary>
        /// Called when item is activated.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnClick(object sender, RoutedEventArgs e)
        {
            // Splits only at the first space, so names that contain spaces survive. For example,
            // "_1 my file.txt" gives "my file.txt".
            var name = (sender as MenuItem).Header.ToString().Split(new char[] { ' ' }, 2)[1];
            OpenMRU(this, new OpenMRUEventArgs() { Name = name });
        }
    }
}
