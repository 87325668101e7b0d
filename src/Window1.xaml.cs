/*
 * Builds the window, fills a list with seven sample strings and makes the window its own data
 * context so the XAML can bind to that list.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace DranoTra
{
    /// <summary>
    /// Interaction logic for Window1.xaml
    /// </summary>
    public partial class Window1 : Window
    {

        private List<String> listCollection;

        public List<String> ListCollection
        {
            get { return listCollection; }
            set { listCollection = value; }
        }

        public Window1()
        {
            InitializeComponent();

            // Populate the list with sample items
            ListCollection = new List<String> { "Item1", "item2", "item3", "item4", "Item5", "Item6","Item7" };

            // Bindings in the XAML resolve ListCollection against this window, and the list is
            // already filled by then.
            this.DataContext = this;
        }
      
    }
}
