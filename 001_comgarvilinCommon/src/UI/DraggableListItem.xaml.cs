/*
 * List box item that raises OnClick on left mouse down, before the normal handling.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace com.garvilin.Common.UI
{
    public partial class DraggableListItem : ListBoxItem
    {
        public delegate void ClickHandler(DraggableListItem item);
        public event ClickHandler OnClick;
        public DraggableListItem()
        {
            InitializeComponent();
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            OnClick?.Invoke(this);
            base.OnMouseLeftButtonDown(e);
            // Reset after base handling so the mouse-down keeps routing to outer elements.
            e.Handled = false;
        }
    }
}
