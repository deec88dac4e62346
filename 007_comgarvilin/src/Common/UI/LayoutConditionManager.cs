/*
 * Switches a set of registered VisualElements between visual states according to the size passed
 * into SizeChanged. Width below MinWidth selects "NarrowWidth", otherwise "WideWidth". Height
 * below MinHeight selects "NarrowHeight", otherwise "WideHeight". "Narrow" is sent when both axes
 * are narrow. The last integer size and the last narrow/wide flag for each axis are cached, so a
 * state is sent only when an axis crosses its threshold. Calling SizeChanged with init set to true
 * clears the cache and sends the states again.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace com.garvilin.Common.UI
{
    public class LayoutConditionManager
    {
        /// <summary>
        /// The comparisons are strict, so a width of exactly 600 counts as wide.
        /// </summary>
        public double MinWidth = 600;
        public double MinHeight = 500;

        /// <summary>
        /// null means the axis has not been evaluated yet, so the next evaluation always sends a
        /// state for it.
        /// </summary>
        private bool? _widthWide;
        private bool? _heightWide;
        /// <summary>
        /// Sizes are cached as ints, so a change that truncates to the same value (599.2 to 599.8)
        /// is ignored.
        /// </summary>
        private int _lastWidth;
        private int _lastheight;
        private List<VisualElement> _elements;

        public LayoutConditionManager()
        {
            _elements = new List<VisualElement>();
        }

        public void AddElement(VisualElement element)
        {
            _elements.Add(element);
        }

        public void RemoveElement(VisualElement element)
        {
            _elements.Remove(element);
        }

        public void Clear()
        {
            _elements.Clear();
        }

        private void GotoState(string add)
        {
            foreach (var e in _elements)
            {
                VisualStateManager.GoToState(e, add);
            }
        }

        public void SizeChanged(double width, double height, bool init = false)
        {
            // With no elements the method returns before updating the cache, so sizes seen while
            // the list is empty are not remembered.
            if (_elements.Count == 0)
            {
                return;
            }
            else if (init)
            {
                // This reset makes both axes evaluate again, except when a size truncates to 0,
                // which matches the cleared value.
                _lastWidth = 0;
                _lastheight = 0;
                _widthWide = null;
                _heightWide = null;
            }
            if (_lastWidth != (int)width)
            {
                if (width < MinWidth)
                {
                    if (!_widthWide.HasValue || _widthWide.Value)
                    {
                        GotoState("NarrowWidth");
                        _widthWide = false;
                    }
                }
                else
                {
                    if (!_widthWide.HasValue || !_widthWide.Value)
                    {
                        // When the width turns wide while the height is still narrow,
                        // "NarrowHeight" is sent again before "WideWidth".
                        if (_heightWide.HasValue && !_heightWide.Value)
                        {
                            GotoState("NarrowHeight");
                        }
                        GotoState("WideWidth");
                        _widthWide = true;
                    }
                }
            }
            if (_lastheight != (int)height)
            {
                if (height < MinHeight)
                {
                    if (!_heightWide.HasValue || _heightWide.Value)
                    {
                        GotoState("NarrowHeight");
                        _heightWide = false;
                    }
                }
                else
                {
                    if (!_heightWide.HasValue || !_heightWide.Value)
                    {
                        // Mirror of the width case: "NarrowWidth" is sent again before
                        // "WideHeight".
                        if (_widthWide.HasValue && !_widthWide.Value)
                        {
                            GotoState("NarrowWidth");
                        }
                        GotoState("WideHeight");
                        _heightWide = true;
                    }
                }
            }

            // This check runs after both axes are updated. For example, 500x400 with the defaults
            // sends "NarrowWidth", then "NarrowHeight", then "Narrow".
            if (_lastWidth != (int)width || _lastheight != (int)height)
            {
                if (_widthWide.HasValue && !_widthWide.Value && _heightWide.HasValue && !_heightWide.Value)
                {
                    GotoState("Narrow");
                }
            }
            _lastWidth = (int)width;
            _lastheight = (int)height;
        }
    }
}
