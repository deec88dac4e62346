/*
 * Guide variant of the connect page: reports "Guide" as its connect method and the Mode grid as
 * its root. Its Description is always empty and ignores writes.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace com.garvilin.Lobby.view
{
    /// <summary>
    /// PageGuide.xaml の相互作用ロジック
    /// </summary>
    public partial class PageGuide : PageConnect
    {
        public String Description {
            get {
                return "";
            }

            set {
            }
        }
        protected override string GetConnectMethod()
        {
            return "Guide";
        }
        protected override Grid GetRoot()
        {
            return Mode;
        }

        public PageGuide(PageMain parent) : base(parent)
        {
            InitializeComponent();
            DataContext = this;
        }
    }
}
