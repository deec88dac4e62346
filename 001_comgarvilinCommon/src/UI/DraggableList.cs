/*
 * A `ListBox` over a caller-owned `IList` whose selected rows can be reordered by drag and drop,
 * with a red marker line and height animations. Subclasses supply how items are copied,
 * initialised and freed. Mouse down arms a drag and mouse move collects the selected items and
 * starts `DoDragDrop`. While dragging, `OnDragOver` scrolls and moves the marker, and `OnDrop`
 * records the target index. `Drag` then inserts copies at the target and waits for the new
 * containers; it animates the copies growing and the originals shrinking, removes the originals,
 * waits again and raises `ItemChanged`. `Initialize` must run first: it sets the list and parent
 * panel that every hit test uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace com.garvilin.Common.UI
{
    public abstract class DraggableList<_T> : ListBox
    {
        /// <summary>
        /// This is the list that is read and changed. The code mixes `_items` indexes with
        /// `ContainerFromIndex`, so it relies on them matching the `ListBox`'s own item order.
        /// </summary>
        IList<_T> _items;
        /// <summary>
        /// All hit tests and marker positions are computed in this panel's coordinate space, and
        /// the panel also hosts the marker canvas.
        /// </summary>
        Panel _parent;
        /// <summary>
        /// Its only child is the marker rectangle; `ShowMarker` and `HideMarker` reach it as
        /// `Children[0]`.
        /// </summary>
        Canvas _markerui;
        /// <summary>
        /// A moved item is never moved itself. A copy made here and passed to `InitItem` is
        /// inserted, and the original is later removed and handed to `FreeItem`.
        /// </summary>
        public abstract _T CopyItem(_T src);
        public abstract void InitItem(_T item);
        public abstract void FreeItem(_T item);
        /// <summary>
        /// Applied to each dragged row; `DragCancel` undoes it with `UnHighlightItem`.
        /// </summary>
        protected virtual void HighlightItem(FrameworkElement container)
        {
            container.Opacity = 0.2;
        }
        protected virtual void UnHighlightItem(FrameworkElement container)
        {
            container.Opacity = 1.0;
        }

        public bool Draggable { get; set; }

        /// <summary>
        /// The mouse handlers act only in the state they expect. A new drag cannot begin until
        /// `RemoveCompleted` or `DragCancel` returns the state to None, and Animating covers the
        /// time while move animations run.
        /// </summary>
        enum DragState
        {
            None,
            StartDrag,
            Dragging,
            Animating
        }
        DragState State { get; set; }

        public delegate void ChangeItemEventHandler();
        public event ChangeItemEventHandler ItemChanged;

        //---------------
        // Initialize
        //---------------

        public void Initialize(IList<_T> items, Panel parent)
        {
            Draggable = true;
            State = DragState.None;
            _items = items;
            _parent = parent;
            _markerui = new Canvas();
            // The marker starts collapsed; `ShowMarker` sets its size and position.
            _markerui.Children.Add(new Rectangle() { Fill = Brushes.Red, Visibility = Visibility.Collapsed });
            parent.Children.Add(_markerui);
        }

        Storyboard _removestory = null;
        _T _removeitem;
        Storyboard _removeselectedstory = null;
        List<_T> _removeselecteditems;
        /// <summary>
        /// A row with no generated container is removed at once. Otherwise its height is animated
        /// to 0 over 0.1 s, and the removal happens in `OnRemoveAnimeCopmpleted` using
        /// `_removeitem`.
        /// </summary>
        public void RemoveItem(_T item)
        {
            _removestory = new Storyboard();
            FrameworkElement container = ItemContainerGenerator.ContainerFromItem(item) as FrameworkElement;
            if (container == null)
            {
                _items.Remove(item);
                FreeItem(item);
                // `_items` is a plain `IList`, so the view is refreshed so that it re-reads the
                // list.
                Items.Refresh();
                if (ItemChanged != null)
                    ItemChanged();
                return;
            }
            DoubleAnimation da = new DoubleAnimation
            {
                From = container.ActualHeight,
                To = 0,
                Duration = new Duration(TimeSpan.FromSeconds(0.1))
            };
            Storyboard.SetTarget(da, container);
            Storyboard.SetTargetProperty(da, new PropertyPath(FrameworkElement.HeightProperty));
            _removestory.Children.Add(da);
            _removeitem = item;
            _removestory.Completed += OnRemoveAnimeCopmpleted;
            _removestory.Begin();
        }
        private void OnRemoveAnimeCopmpleted(object sender2, EventArgs args)
        {
            _items.Remove(_removeitem);
            FreeItem(_removeitem);
            Items.Refresh();// Must refresh Items
            if (ItemChanged != null)
                ItemChanged();
            // The handler is detached so the finished storyboard keeps no reference to this list.
            _removestory.Completed -= OnRemoveAnimeCopmpleted;
            _removestory = null;
        }

        public void RemoveSelectedItem()
        {
            _removeselectedstory = new Storyboard();
            // Selected items are copied into their own list first, because removing them from
            // `_items` later can change `SelectedItems`. Rows without a container are still
            // removed, just not animated.
            _removeselecteditems = new List<_T>();
            foreach (_T item in SelectedItems)
            {
                _removeselecteditems.Add(item);
                FrameworkElement container = ItemContainerGenerator.ContainerFromItem(item) as FrameworkElement;
                if (container == null) continue;
                DoubleAnimation da = new DoubleAnimation
                {
                    From = container.ActualHeight,
                    To = 0,
                    Duration = new Duration(TimeSpan.FromSeconds(0.1))
                };
                Storyboard.SetTarget(da, container);
                Storyboard.SetTargetProperty(da, new PropertyPath(FrameworkElement.HeightProperty));
                _removeselectedstory.Children.Add(da);
            }
            _removeselectedstory.Completed += OnRemoveSelectedAnimeCopmpleted;
            _removeselectedstory.Begin();
        }

        private void OnRemoveSelectedAnimeCopmpleted(object sender2, EventArgs args)
        {
            foreach (_T item in _removeselecteditems)
            {
                _items.Remove(item);
                FreeItem(item);
            }
            _removeselecteditems = null;
            Items.Refresh();// Must refresh Items
            if (ItemChanged != null)
                ItemChanged();
            _removeselectedstory.Completed -= OnRemoveSelectedAnimeCopmpleted;
        }


        // Y座標から、アイテムのインデックスを得る
        public int GetItemIndexFromPos(Point pt)
        {
            // The result is the index of the visible row whose bounds contain the point,
            // `_items.Count` when the point lies below a visible last row, or -1 otherwise. For
            // example, with three rows of height 20 at Y 0, 20 and 40, Y=25 gives 1 and Y=70 gives
            // 3.
            int result = -1;

            for (int i = 0; i < _items.Count; ++i)
            {
                FrameworkElement container = ItemContainerGenerator.ContainerFromIndex(i) as FrameworkElement;
                if (container == null) continue;
                Point p = container.TransformToVisual(_parent).Transform(new Point(0, 0));
                // Rows whose top edge is above the parent or below its bottom are skipped, so a
                // row partly scrolled off the top never matches.
                if (p.Y < 0 || p.Y > _parent.ActualHeight) continue;
                if (new Rect(p.X, p.Y, container.ActualWidth, container.ActualHeight).Contains(pt)) result = i;
                if (i == _items.Count - 1 && p.Y + container.ActualHeight < pt.Y) result = _items.Count;
            }

            return result;
        }

        // ============================
        // ドラッグ＆ドロップ
        // ============================

        // ドラッグ対象を検知する
        protected override DependencyObject GetContainerForItemOverride()
        {
            DraggableListItem container = new DraggableListItem();
            // Each generated row reports its clicks here, so the drag set can be taken from the
            // selection as it is at click time.
            container.OnClick += new DraggableListItem.ClickHandler(OnClick);
            return container;
        }

        // ドラッグ対象クリック
        // ドラッグ開始
        void OnClick(DraggableListItem item)
        {
            if (State != DragState.None) return;
            if (!Draggable) return;
            // The drag set is replaced on every click. If the clicked row is not selected it stays
            // empty, and `OnMouseMove` gathers the selection instead.
            _drag_item = new DragItem();

            if (!item.IsSelected) return;
            foreach (_T i in SelectedItems)
            {
                FrameworkElement container = ItemContainerGenerator.ContainerFromItem(i) as FrameworkElement;
                // A row without a container gets height 0, so its later animations run between 0
                // and 0.
                _drag_item.Containts.Add(new DragItem.DragItemContaints
                {
                    Index = _items.IndexOf(i),
                    Height = container == null ? 0 : container.ActualHeight,
                    Data = i,
                });
            }
        }
        // ドラッグ準備
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if (State != DragState.None) return;
            if (_items == null) return;
            if (!Draggable) return;
            State = DragState.StartDrag;
            // The base `ListBox` handler is not called and the event is marked handled.
            e.Handled = true;
        }
        // ドラッグキャンセル
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // A press and release without any movement is a plain click. Releasing outside any row
            // or below the last one clears the selection.
            if (State != DragState.StartDrag) return;
            State = DragState.None;
            int index = GetItemIndexFromPos(e.GetPosition(_parent));
            if (index == -1 || index == _items.Count) UnselectAll();
        }

        // ドラッグ開始
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (State != DragState.StartDrag) return;
            State = DragState.Dragging;

            // This case arises when the pressed row was not yet selected at click time.
            if (_drag_item.Containts.Count == 0)
            {
                foreach (_T i in SelectedItems)
                {
                    FrameworkElement container = ItemContainerGenerator.ContainerFromItem(i) as FrameworkElement;
                    _drag_item.Containts.Add(new DragItem.DragItemContaints
                    {
                        Index = _items.IndexOf(i),
                        Height = container == null ? 0 : container.ActualHeight,
                        Data = i,
                    });
                }
            }
            if (_drag_item.Containts.Count == 0)
            {
                DragCancel();
                return;
            }
            // The ascending index order is relied on later. Copies are inserted in this order, and
            // the originals are removed from last to first so that the earlier indexes stay valid.
            _drag_item.Containts.Sort((x, y) =>
            {
                return x.Index - y.Index;
            });
            // The row under the pointer at drag start; `Drag` compares it with `_drag_to` to
            // detect drops that would change nothing.
            _drag_from = GetItemIndexFromPos(e.GetPosition(_parent));

            // `Drag` blocks inside `DoDragDrop` until the drop or cancel, while `OnDragOver` and
            // `OnDrop` run.
            Drag();
        }

        // ドラッグ中
        protected override void OnDragOver(DragEventArgs e)
        {
            if (State != DragState.Dragging) return;
            // Data that is not a `DragItem`, or that holds a null entry, is refused.
            if (GetData(e) == null)
            {
                e.Effects = DragDropEffects.None;
                return;
            }
            // Within 10 px of the top edge, the row above the first visible one is scrolled into
            // view; the bottom edge works the same way in the other direction.
            if (e.GetPosition(_parent).Y < 10) // scroll
            {
                int item = GetTopItem();
                if (item > 0)
                {
                    ScrollIntoView(Items.GetItemAt(item - 1));
                }
            }
            if (e.GetPosition(_parent).Y > _parent.ActualHeight - 10) // scroll
            {
                int item = GetBottomItem();
                if (item < _items.Count - 1)
                {
                    ScrollIntoView(Items.GetItemAt(item + 1));
                }
            }
            ShowMarker(e.GetPosition(_parent));
        }

        // ドロップ
        protected override void OnDrop(DragEventArgs e)
        {
            if (State != DragState.Dragging) return;
            _drag_item = GetData(e);
            if (_drag_item == null)
            {
                e.Effects = DragDropEffects.None;
                return;
            }
            // Recorded for `Drag` to read once `DoDragDrop` returns. The value can be -1 (no row)
            // or `_items.Count` (after the last row).
            _drag_to = GetItemIndexFromPos(e.GetPosition(_parent));
        }

        // ============================
        // マーカ処理
        // ============================

        // マーカーを指定位置に表示する
        private void ShowMarker(Point point)
        {
            int index = GetItemIndexFromPos(point);
            if (index == -1) return;

            FrameworkElement container = null;
            Point pos = new Point();
            // When the index is `_items.Count`, the marker goes on the bottom edge of the last
            // row; otherwise it goes on the top edge of the target row.
            if (index == _items.Count)
            {
                container = ItemContainerGenerator.ContainerFromIndex(index - 1) as FrameworkElement;
                pos = container.TransformToVisual(_parent).Transform(new Point(0, container.ActualHeight));
            }
            else
            {
                container = ItemContainerGenerator.ContainerFromIndex(index) as FrameworkElement;
                pos = container.TransformToVisual(_parent).Transform(new Point(0, 0));
            }
            FrameworkElement marker = _markerui.Children[0] as FrameworkElement;
            // Moving up by 1 px and using a height of 2 centres the line on that edge.
            marker.Margin = new Thickness(pos.X, pos.Y - 1, 0, 0);
            marker.Width = ActualWidth - Margin.Left - Margin.Right;
            marker.Height = 2;
            if (marker.Visibility == Visibility.Collapsed) marker.Visibility = Visibility.Visible;
        }

        // マーカーを隠す
        private void HideMarker()
        {
            FrameworkElement marker = _markerui.Children[0] as FrameworkElement;
            marker.Visibility = System.Windows.Visibility.Collapsed;
        }

        // 最上位のアイテムのインデックスを得る
        private int GetTopItem()
        {
            // Returns the first generated row whose top is at or below the parent's top, or 0 if
            // there is none.
            int result = 0;

            for (int i = 0; i < _items.Count; ++i)
            {
                FrameworkElement container = ItemContainerGenerator.ContainerFromIndex(i) as FrameworkElement;
                if (container == null) continue;
                if (container.TransformToVisual(_parent).Transform(new Point(0, 0)).Y >= 0)
                {
                    result = i;
                    break;
                }
            }

            return result;
        }

        // 最下位のアイテムのインデックスを得る
        private int GetBottomItem()
        {
            // Returns the last generated row whose bottom is above the parent's bottom, falling
            // back to the final index.
            int result = _items.Count - 1;

            for (int i = 0; i < _items.Count; ++i)
            {
                FrameworkElement container = ItemContainerGenerator.ContainerFromIndex(i) as FrameworkElement;
                if (container == null) continue;
                if (container.TransformToVisual(_parent).Transform(new Point(0, container.ActualHeight)).Y < _parent.ActualHeight)
                {
                    result = i;
                }
            }

            return result;
        }




        // ============================
        // ドラッグ＆ドロップ
        // ============================

        protected class DragItem
        {
            /// <summary>
            /// `Index` is the row's position in `_items` and is shifted as copies are inserted.
            /// `Height` is the height before the drag and drives both animations. `Data` is the
            /// original item.
            /// </summary>
            public class DragItemContaints
            {
                public int Index { get; set; }
                public double Height { get; set; }
                public _T Data { get; set; }
            }

            public List<DragItemContaints> Containts {get; set;}
            public DragItem()
            {
                Containts = new List<DragItemContaints>();
            }
        }

        DragItem _drag_item = new DragItem();
        /// <summary>
        /// -1 means no drag start or target is recorded.
        /// </summary>
        int _drag_from = -1;
        int _drag_to = -1;

        private DragItem GetData(DragEventArgs e)
        {
            if (!e.Data.GetDataPresent(typeof(DragItem))) return null;
            DragItem data = e.Data.GetData(typeof(DragItem)) as DragItem;
            foreach (var i in data.Containts) if (i.Data == null) return null;
            return data;
        }


        // ドラッグ
        private void Drag()
        {
            foreach (DragItem.DragItemContaints i in _drag_item.Containts)
            {
                ListBoxItem container = ItemContainerGenerator.ContainerFromItem(i.Data) as ListBoxItem;
                if (container != null)
                {
                    // Dragged rows are deselected and dimmed for the length of the drag.
                    container.IsSelected = false;
                    HighlightItem(container);
                }
            }

            // Drops are accepted only during this list's own drag; `RemoveCompleted` and
            // `DragCancel` turn this off again.
            AllowDrop = true;
            DragDropEffects e = DragDrop.DoDragDrop(this, _drag_item, DragDropEffects.Move);
            // Any result other than Move, such as a cancelled drag or one that was refused,
            // restores the rows.
            if (e != DragDropEffects.Move)
            {
                DragCancel();
                return;
            }
            // Dropping outside any row (-1), onto the start row or the row just after it leaves the
            // order unchanged, e.g. from 3 to 4.
            if (_drag_to == -1 || _drag_from == _drag_to || _drag_from + 1 == _drag_to)
            {
                DragCancel();
                return;
            }
            // For example, take A B C D E and drag B(1) and D(3) to index 0. The copy of B goes in
            // at 0 and the indexes become B:2, D:4. The copy of D goes in at 1, giving B' D' A B C
            // D E with B:3, D:5. Later, `RemoveAt(5)` then `RemoveAt(3)` leaves B' D' A C E.
            int count = 0;
            // move item to _drag_to
            foreach (DragItem.DragItemContaints i in _drag_item.Containts)
            {
                _T copy = CopyItem(_items[i.Index]);
                InitItem(copy);
                _items.Insert(_drag_to + count, copy);
                ++count;
                // Every original at or after the insertion point moves down by one, so each
                // `Index` still points at its original.
                foreach (DragItem.DragItemContaints j in _drag_item.Containts)
                {
                    if (_drag_to <= j.Index)
                    {
                        ++j.Index;
                    }
                }
            }
            // The handler is attached before `Refresh`, so it sees the status change once the new
            // containers exist.
            ItemContainerGenerator.StatusChanged += InsertCompleted;
            Items.Refresh();
        }

        // アイテムの移動が終了
        private void InsertCompleted(object sender, EventArgs e)
        {
            // Generatorの状態が変わるたびに呼ばれる
            if (ItemContainerGenerator.Status != GeneratorStatus.ContainersGenerated) return;
            ItemContainerGenerator.StatusChanged -= InsertCompleted;

            // From here until `RemoveCompleted`, the mouse handlers ignore input.
            State = DragState.Animating;
            _insertstory = new Storyboard();

            // HACK: 生成したコンテナを直接いじってる
            int count = 0;
            foreach (DragItem.DragItemContaints i in _drag_item.Containts)
            {
                // Each copy at `_drag_to + count` starts invisible and grows from 0 to its
                // original height, while its original at the updated `Index` shrinks to 0. All of
                // these run in one 0.1 s storyboard.
                FrameworkElement container = ItemContainerGenerator.ContainerFromIndex(+_drag_to + count) as FrameworkElement;
                if (container != null)
                {
                    container.Opacity = 0;
                    DoubleAnimation da = new DoubleAnimation
                    {
                        From = 0,
                        To = i.Height,
                        Duration = new Duration(TimeSpan.FromSeconds(0.1))
                    };
                    Storyboard.SetTarget(da, container);
                    Storyboard.SetTargetProperty(da, new PropertyPath(FrameworkElement.HeightProperty));
                    _insertstory.Children.Add(da);
                }

                container = ItemContainerGenerator.ContainerFromIndex(i.Index) as FrameworkElement;
                if (container != null)
                {
                    DoubleAnimation da = new DoubleAnimation
                    {
                        From = i.Height,
                        To = 0,
                        Duration = new Duration(TimeSpan.FromSeconds(0.1))
                    };
                    Storyboard.SetTarget(da, container);
                    Storyboard.SetTargetProperty(da, new PropertyPath(FrameworkElement.HeightProperty));
                    _insertstory.Children.Add(da);
                }
            }
            _insertstory.Completed += OnInsertCompleted;
            _insertstory.Begin();
            ItemContainerGenerator.StatusChanged -= InsertCompleted;
        }

        Storyboard _insertstory = null;

        private void OnInsertCompleted(object sender2, EventArgs args)
        {
            // move done. remove _drag_item

            for (int i = _drag_item.Containts.Count - 1; i >= 0; --i)
            {
                FrameworkElement container = ItemContainerGenerator.ContainerFromIndex(+_drag_to + i) as FrameworkElement;
                if (container != null) container.Opacity = 1;

                _items.RemoveAt(_drag_item.Containts[i].Index);
                // `FreeItem` receives the original objects; the inserted copies stay in the list.
                FreeItem(_drag_item.Containts[i].Data);
            }
            // The list waits a second time for the regenerated containers before the drag is
            // finished.
            ItemContainerGenerator.StatusChanged += RemoveCompleted;
            Items.Refresh();
            _insertstory.Completed -= OnInsertCompleted;
        }

        private void RemoveCompleted(object sender , EventArgs e)
        {
            if (ItemContainerGenerator.Status != GeneratorStatus.ContainersGenerated) return;
            ItemContainerGenerator.StatusChanged -= RemoveCompleted;

            if (ItemChanged != null)
                ItemChanged();
            // After this reset the state returns to None, so a new drag can begin.
            UnselectAll();
            _drag_item.Containts.Clear();
            _drag_to = _drag_from = -1;
            AllowDrop = false;

            HideMarker();
            State = DragState.None;
        }

        private void DragCancel()
        {
            // Undoes a drag that changed nothing. Rows are undimmed and the drag data, indexes,
            // `AllowDrop` and marker are reset; `ItemChanged` is not raised.
            foreach (DragItem.DragItemContaints i in _drag_item.Containts)
            {
                FrameworkElement container = ItemContainerGenerator.ContainerFromItem(i.Data) as FrameworkElement;
                if (container != null)
                {
                    UnHighlightItem(container);
                }
            }
            _drag_item.Containts.Clear();
            _drag_to = _drag_from = -1;
            AllowDrop = false;
            HideMarker();
            State = DragState.None;
        }
    }
}
