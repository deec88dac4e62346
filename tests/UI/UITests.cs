/*
 * Builds custom Xamarin.Forms controls on a headless platform and drives them the way a user
 * would: setting picker indexes, entry text and switches, or sending clicks. Each test then checks
 * the bound model, the callbacks and the layout. The static constructor starts the headless
 * platform before the shared setup. Control work runs inside HeadlessForms.Invoke, which runs it
 * on the main thread. Find walks the logical tree to reach the inner controls each view builds.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using com.garvilin.Common.Resource;
using com.garvilin.Common.Test;
using com.garvilin.Common.UI;
using Headless;
using Xamarin.Forms;
using Xunit;
using PColor = com.garvilin.Common.Primitive.Color;

namespace Tests.UI
{
    public class UITests
    {
        static UITests()
        {
            HeadlessForms.Init();
            TestSetup.Init();
        }

        /// <summary>
        /// Searches depth-first in child order. Each child is tested before its own children, and
        /// the first match wins. The root itself is never tested, and the result is null when
        /// nothing matches.
        /// </summary>
        private static T Find<T>(Element root) where T : Element
        {
            foreach (Element child in ((IElementController)root).LogicalChildren)
            {
                if (child is T found)
                {
                    return found;
                }
                if (Find<T>(child) is T inner)
                {
                    return inner;
                }
            }
            return null;
        }

        /// <summary>
        /// A bare list item whose Rank the list assigns. Name and Score give the sorts something to
        /// compare.
        /// </summary>
        private class Row : ISmartListItem
        {
            public int Rank { get; set; }
            public string Name { get; set; }
            public int Score { get; set; }
        }

        [Fact]
        public void SmartListViewNumbersThenSortsItsItems()
        {
            HeadlessForms.Invoke(() =>
            {
                var rows = new ObservableCollection<ISmartListItem>
                {
                    new Row { Name = "b", Score = 10 }, new Row { Name = "a", Score = 30 }, new Row { Name = "c", Score = 20 },
                };
                var list = new SmartListView { DefaultSort = "Score" };
                list.InitCallback = v => v.Items = rows;
                // InitSource calls InitCallback, which hands the list its items. Ranks are then
                // numbered 1, 2, 3 in insertion order, before any sort.
                list.InitSource();
                Assert.Equal(new[] { 1, 2, 3 }, rows.Select(r => r.Rank));

                // Sorts the same collection in place rather than replacing it. By Score, a(30),
                // c(20) and b(10) give "acb", so the default order is descending.
                list.UpdateRank();
                Assert.Same(rows, list.Items);
                Assert.Equal("acb", string.Concat(rows.Cast<Row>().Select(r => r.Name)));

                list.DefaultSort = "Name";
                list.DefaultSortDirection = ListSortDirection.Ascending;
                // The new sort settings take effect only after InitSource runs again.
                list.InitSource();
                list.UpdateRank();
                Assert.Equal("abc", string.Concat(rows.Cast<Row>().Select(r => r.Name)));
            });
        }

        [Fact]
        public void LayoutConditionManagerSwitchesLayoutsAtTheWidthThreshold()
        {
            HeadlessForms.Invoke(() =>
            {
                // One manager drives both the menu and the button, so a single SizeChanged call
                // must reach every view registered with it.
                var manager = new LayoutConditionManager();
                var menu = new MenuItemTextBoxUI { BindingContext = new MenuItemTextBox(), LayoutManager = manager };
                var button = new MainButton();
                button.InitLayout(manager);
                var content = Find<StackLayout>(menu);

                manager.SizeChanged(500, 800, true);
                Assert.Equal(StackOrientation.Vertical, content.Orientation);
                Assert.True(button.FindByName<Button>("_buttonNarrow").IsVisible);
                Assert.False(button.FindByName<Button>("_buttonWide").IsVisible);

                // A width exactly equal to MinWidth already picks the wide layout, so the
                // threshold is inclusive.
                manager.SizeChanged(manager.MinWidth, 800);
                Assert.Equal(StackOrientation.Horizontal, content.Orientation);
                Assert.False(button.FindByName<Button>("_buttonNarrow").IsVisible);
                Assert.True(button.FindByName<Label>("_label").IsVisible);
            });
        }

        [Fact]
        public void MenuItemViewsReportUserChangesButNotTheirInitialValues()
        {
            HeadlessForms.Invoke(() =>
            {
                var changes = new List<string>();
                var items = new ObservableCollection<MenuItemPicker.Item> { new MenuItemPicker.Item { Name = "2" }, new MenuItemPicker.Item { Name = "3" } };
                var pick = new MenuItemPicker { Items = items, Selected = items[0], ComboChanged = (s, e) => changes.Add("pick:" + ((Picker)s).SelectedIndex) };
                var pickUI = new MenuItemPickerUI { BindingContext = pick };
                object help = null;
                var text = new MenuItemTextBox { Text = "Alice", MaxLength = 8, TextChanged = (s, e) => changes.Add("text:" + e.NewTextValue), HelpClicked = s => help = ((Element)s).BindingContext };
                var textUI = new MenuItemTextBoxUI { BindingContext = text };
                var sw = new MenuItemSwitch { Checked = false, Changed = (s, e) => changes.Add("switch") };
                var swUI = new MenuItemSwitchUI { BindingContext = sw };
                // Building the views with initial values fires no callbacks, and the entry still
                // shows the model's text.
                Assert.Empty(changes);
                Assert.Equal("Alice", Find<Entry>(textUI).Text);

                Find<Picker>(pickUI).SelectedIndex = 1;
                Find<Entry>(textUI).Text = "Bob";
                Find<Switch>(swUI).IsToggled = true;
                ((IButtonController)Find<Button>(textUI)).SendClicked();
                // Each user change reaches its callback once, in the order made, and is written
                // back to the model. The help click passes a sender whose BindingContext is the
                // text model.
                Assert.Equal(new[] { "pick:1", "text:Bob", "switch" }, changes);
                Assert.Same(items[1], pick.Selected);
                Assert.Equal("Bob", text.Text);
                Assert.True(sw.Checked);
                Assert.Same(text, help);

                var label = new MenuItemLabel();
                var labelUI = new MenuItemLabelUI { BindingContext = label };
                // The text is set after the view exists, so the label follows later changes and
                // not just its initial value.
                label.Text = "7";
                Assert.Contains(((IElementController)Find<StackLayout>(labelUI)).LogicalChildren, e => (e as Label)?.Text == "7");
            });
        }

        [Fact]
        public void ComboBoxMenuTakesTheChosenItemsNameAsItsText()
        {
            HeadlessForms.Invoke(() =>
            {
                var changes = new List<string>();
                var items = new ObservableCollection<MenuItemComboBox.Item> { new MenuItemComboBox.Item { Name = "10" }, new MenuItemComboBox.Item { Name = "50" } };
                var combo = new MenuItemComboBox
                {
                    Items = items, Text = "12", MaxLength = 5,
                    ComboChanged = (s, e) => changes.Add("combo"), TextChanged = (s, e) => changes.Add("text"),
                };
                var ui = new MenuItemComboBoxUI { BindingContext = combo };
                Assert.Empty(changes);

                // Choosing an item replaces the typed "12" with that item's name. The text
                // callback fires before the combo callback.
                ui.FindByName<ComboBox>("_combo").SelectedIndex = 1;
                Assert.Equal("50", combo.Text);
                Assert.Same(items[1], combo.Selected);
                Assert.Equal(new[] { "text", "combo" }, changes);
            });
        }

        [Fact]
        public void ColorMenuShowsTheNamedColourAndReturnsTheChosenOne()
        {
            HeadlessForms.Invoke(() =>
            {
                int changes = 0;
                // This colour equals the second entry in ColorSelector.Colors, so the picker opens
                // on that entry.
                var menu = new MenuItemColor { SelectedColor = new PColor(84, 230, 114), ColorChanged = (s, e) => changes++ };
                var ui = new MenuItemColorUI { BindingContext = menu };
                var picker = ui.FindByName<ColorSelector>("_picker").FindByName<Picker>("_selector");
                Assert.Same(ColorSelector.Colors[1], picker.SelectedItem);
                Assert.Equal(ResourceManager.Instance.GetString("ColorGreen"), ColorSelector.Colors[1].Name);

                int before = changes;
                picker.SelectedIndex = 0;
                // Choosing index 0 writes that entry's colour back into the model, and at least
                // one change notice is raised.
                Assert.Equal(245, menu.SelectedColor.R);
                Assert.Equal(98, menu.SelectedColor.G);
                Assert.True(changes > before);
            });
        }

        [Fact]
        public void MainButtonFollowsItsCommand()
        {
            HeadlessForms.Invoke(() =>
            {
                bool can = true;
                int runs = 0;
                var command = new DelegateCommand(p => runs++, p => can);
                var button = new MainButton { ButtonLabel = "Start Game", ClickCommand = command };
                var notices = new List<string>();
                button.PropertyChanged += (s, e) => notices.Add(e.PropertyName);
                var wide = button.FindByName<Button>("_buttonWide");
                // The wide button's test name comes from the label with its space removed plus a
                // suffix: "Start Game" becomes "StartGame_button".
                Assert.Equal("StartGame_button", TestEffect.GetName(wide));

                can = false;
                // When CanExecute turns false, the button raises a LabelOpacity change and dims to
                // 0.5. A click then does not run the command.
                command.RaiseCanExecuteChanged();
                Assert.Contains("LabelOpacity", notices);
                Assert.Equal(0.5, button.LabelOpacity);
                ((IButtonController)wide).SendClicked();
                Assert.Equal(0, runs);

                can = true;
                // After CanExecute turns true again, a click runs the command once and the opacity
                // returns to 1.0.
                command.RaiseCanExecuteChanged();
                ((IButtonController)wide).SendClicked();
                Assert.Equal(1, runs);
                Assert.Equal(1.0, button.LabelOpacity);
            });
        }

        [Fact]
        public void SelectorDeletesOnlyWhatItsOwnerAllows()
        {
            HeadlessForms.Invoke(() =>
            {
                var items = new ObservableCollection<Selector.Item> { new Selector.Item { Name = "builtin" }, new Selector.Item { Name = "mine" } };
                var deleted = new List<string>();
                var selector = new Selector { ItemsSource = items };
                selector.CanDelete += item => item.Name != "builtin";
                selector.Deleted += (s, item) => deleted.Add(item.Name);
                // The delete button is the last Button among the selector's direct children.
                var delete = selector.Children.OfType<Button>().Last();

                selector.SelectedItem = items[0];
                // The CanDelete handler refuses "builtin", so its delete button is disabled and a
                // click on it deletes nothing.
                Assert.False(delete.IsEnabled);
                ((IButtonController)delete).SendClicked();
                // Selecting through the inner picker updates SelectedItem and re-asks CanDelete,
                // which enables delete. Only "mine" is ever reported as deleted.
                Find<Picker>(selector).SelectedIndex = 1;
                Assert.Same(items[1], selector.SelectedItem);
                Assert.True(delete.IsEnabled);
                ((IButtonController)delete).SendClicked();
                Assert.Equal(new[] { "mine" }, deleted);
            });
        }

        [Fact]
        public void UIDispatchRunsOnTheMainThreadInlineOnlyThere()
        {
            bool? onMain = null;
            // Called off the main thread, the action is queued, and WaitIdle lets it run before
            // the check.
            UIDispatcher.UIDispatch(() => onMain = !Device.IsInvokeRequired);
            HeadlessForms.WaitIdle();
            Assert.True(onMain);
            HeadlessForms.Invoke(() =>
            {
                bool ran = false;
                // Called on the main thread, the action runs at once, before UIDispatch returns.
                UIDispatcher.UIDispatch(() => ran = true);
                Assert.True(ran);
            });

            // An action that throws hands its exception to the caller that awaits it.
            var task = UIDispatcherAsync<bool>.UIDispatchAsync(async () => { await System.Threading.Tasks.Task.Yield(); throw new System.InvalidOperationException("x"); });
            // Waits at most five seconds, so a task that never finishes fails the test instead of
            // hanging it.
            Assert.True(System.Threading.Tasks.Task.WhenAny(task, System.Threading.Tasks.Task.Delay(5000)).Result == task);
            Assert.IsType<System.InvalidOperationException>(task.Exception.InnerException);
        }

        [Fact]
        public void TabbedPageShowsThePageOfTheClickedTab()
        {
            HeadlessForms.Invoke(() =>
            {
                var tabs = new CustomTabbedPage { BarTextColor = Color.White };
                var first = new CustomTabPage { Title = "One" };
                var second = new CustomTabPage { Title = "Two" };
                tabs.Children.Add(first);
                tabs.Children.Add(second);
                tabs.CurrentPage = first;
                // The tab bar is the first StackLayout under the page. It holds one Button per
                // child page, titled from the page.
                var bar = Find<StackLayout>(tabs);
                Assert.Equal(new[] { "One", "Two" }, bar.Children.Cast<Button>().Select(b => b.Text));

                ((IButtonController)bar.Children[1]).SendClicked();
                Assert.Same(second, tabs.CurrentPage);
                // After a click, the chosen tab's text takes BarTextColor and the other tab turns
                // gray.
                Assert.Equal(Color.Gray, ((Button)bar.Children[0]).TextColor);
                Assert.Equal(Color.White, ((Button)bar.Children[1]).TextColor);
            });
        }
    }
}
