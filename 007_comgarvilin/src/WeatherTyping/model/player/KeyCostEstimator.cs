/*
 * Estimates how hard input is to type on a keyboard layout, picks the cheapest key sequence, and
 * turns that sequence into jittered key presses. Initialize must run first. It lays out key
 * rectangles in KEY_PITCH units, records eight finger home points, and builds a row index that
 * GetKey uses to map a point back to a key code. Reset runs a cost-ordered search over the
 * InputAutomaton graph, pricing each key with CalcTypeCost from the finger state of the best path
 * so far, and stores the chosen key centers with their costs in Route. GetKey(position, point) may
 * then perturb a point by that step's cost and look up the key under it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using com.garvilin.WeatherTyping.plugin.input;
using com.garvilin.WeatherTyping.model.input;
using com.garvilin.Common.Primitive;
using com.garvilin.Common.Util;

namespace com.garvilin.WeatherTyping.model.player
{
    public class KeyCostEstimator
    {
        private Random _random = new Random();
        /// <summary>
        /// Home points of eight fingers, ordered from the leftmost to the rightmost, filled from
        /// the third layout row in Initialize.
        /// </summary>
        private Point[] _homePosition = new Point[8];
        /// <summary>
        /// Extra cost per finger index, symmetric so that indices 3 and 4 cost 0 and the outer ones
        /// cost most.
        /// </summary>
        private int[] _fingerCost = new int[8];

        /// <summary>
        /// KEY_PITCH is the size of one key unit in layout coordinates; PRESS is charged for every
        /// key and again when the chosen finger is still pressed; MISS is the base of the value
        /// Reset returns.
        /// </summary>
        private const int KEY_PITCH = 19, PRESS = 100, MISS = 10;

        /// <summary>
        /// Modifier codes; NeedShift returns the first entry whose bits overlap a key code, so the
        /// order decides which modifier wins.
        /// </summary>
        public readonly int[] Shifts = new int[]
        {
            (int)KeyCode.LeftShift, (int)KeyCode.RightShift, (int)KeyCode.LeftControl,
            (int)KeyCode.RightControl, 32768, 65536
        };

        private Dictionary<InputAutomaton, Finger[]> _fingers = new Dictionary<InputAutomaton, Finger[]>();
        private Dictionary<InputAutomaton, int> _costs = new Dictionary<InputAutomaton, int>();
        private Dictionary<InputAutomaton, string> _routes = new Dictionary<InputAutomaton, string>();

        private Dictionary<int, Rect> _keys;
        /// <summary>
        /// Keys grouped by integer Top and Bottom and sorted by Left, so GetKey can find a band by
        /// Y and then binary-search by X.
        /// </summary>
        private Dictionary<(int, int), List<int>> _keysCache;

        public List<(Point point, int cost)> Route { get; set; } = new List<(Point point, int cost)>();

        public void Initialize(InputKeyboardImpl inputKeyboard)
        {
            _keys = new Dictionary<int, Rect>();
            double py = 0.0;

            for (int row = 0; row < inputKeyboard.KeyLines.Count(); ++row)
            {
                var keyTops = inputKeyboard.KeyLines[row].KeyTops.Where(x => x.Label.Count() != 2 || !(x.Label[0] == 'T'))
                    .Select(x=>x).ToList();

                double px = 0;
                for (int col = 0; col < keyTops.Count(); ++col)
                {
                    string label = keyTops[col].Label.ToLower();
                    //
                    // 論理半幅(-0.5)の空欄はERが送ってくるのでスルーする。
                    //
                    if( label.Count()==2 && (label[0]=='T') ) continue;

                    // Margin is in key units and is added before the key, so px is this key's left
                    // edge.
                    px += keyTops[col].Margin * KEY_PITCH;

                    // Left Shift is placed just left of the first key of row 3 with a width of 2.5
                    // keys (47.5 / 19); Left Control in row 4 gets 1.5 keys.
                    if ((row == 3) && (col == 0))
                        _keys.Add((int)KeyCode.LeftShift, new Rect(px-47.5, py, px, py + 19.0));
                    if ((row == 4) && (col == 0))
                        _keys.Add((int)KeyCode.LeftControl, new Rect(px-28.5, py, px, py + 19.0));

                    double width = keyTops[col].Width * KEY_PITCH;
                    double height = keyTops[col].Height * KEY_PITCH;
                    var rect = new Rect(px, py, px + width, py + height);
                    _keys.Add(keyTops[col].KeyCode, rect);
                    px += width;

                    if (row == 2)
                    {
                        // Columns 0-3 and 6-9 of row 2 become home points 0-7, so columns 4 and 5
                        // have no resting finger.
                        if ((0 <= col) && (col <= 3)) _homePosition[col] = rect.Center();
                        if ((6 <= col) && (col <= 9)) _homePosition[col - 2] = rect.Center();
                    }

                    // Right Shift and Right Control are appended after the last key of rows 3 and
                    // 4 with the same widths as the left ones.
                    if ((row == 3) && (col == keyTops.Count() - 1))
                        _keys.Add((int)KeyCode.RightShift, new Rect(px, py, px + 47.5, py + 19.0));
                    if ((row == 4) && (col == keyTops.Count() - 1))
                        _keys.Add((int)KeyCode.RightControl, new Rect(px, py, px + 28.5, py + 19.0));

                }
                // Each row advances by one pitch whatever the key heights, so taller keys overlap
                // the next row.
                py += KEY_PITCH;
            }

            _fingerCost[0] = _fingerCost[7] = 80;
            _fingerCost[1] = _fingerCost[6] = 50;
            _fingerCost[2] = _fingerCost[5] = 30;
            _fingerCost[3] = _fingerCost[4] = 0;

            _keysCache = new Dictionary<(int, int), List<int>>();

            foreach (var item in _keys)
            {
                (int, int) dim = ((int)item.Value.Top, (int)item.Value.Bottom);
                if (!_keysCache.ContainsKey(dim))
                {
                    _keysCache[dim] = new List<int>();
                }
                _keysCache[dim].Add(item.Key);
            }
            foreach(var item in _keysCache)
            {
                // Sorting by Left is required by the binary search in GetKey(Point).
                item.Value.Sort((x, y) => _keys[x].Left.CompareTo(_keys[y].Left));
            }
        }

        /// <summary>
        /// Box–Muller transform: returns a standard normal sample built from two uniform values.
        /// </summary>
        private float GetStandardRandom()
        {
            var u1 = _random.NextDouble();
            var u2 = _random.NextDouble();
            return (float)(Math.Sqrt(-2.0 * Math.Log(u1)) * Math.Cos(2 * Math.PI * u2));
        }

        /// <summary>
        /// Returns the cost of pressing keyCode from the given finger state and the finger state
        /// afterwards. The input array is copied, so the caller's state is not changed.
        /// </summary>
        private (int, Finger[]) CalcTypeCost(Finger[] finger, int keyCode)
        {
            int cost = 0;
            Finger[] newFinger = new Finger[finger.Count()];
            Array.Copy(finger, newFinger, finger.Count());

            // Excluding modifier codes stops the recursion when the modifier itself is priced. For
            // Shift, both sides are tried and the cheaper one is kept, and its cost and finger
            // state are carried on.
            if (!Shifts.Contains(keyCode) && NeedShift(keyCode, out int shiftKeyCode))
            {
                if (shiftKeyCode == (int)KeyCode.LeftShift || shiftKeyCode == (int)KeyCode.RightShift)
                {
                    var leftCost = CalcTypeCost(finger, (int)KeyCode.LeftShift);
                    var rightCost = CalcTypeCost(finger, (int)KeyCode.RightShift);
                    if (leftCost.Item1 < rightCost.Item1)
                    {
                        newFinger = leftCost.Item2;
                        cost = leftCost.Item1;
                    }
                    else
                    {
                        newFinger = rightCost.Item2;
                        cost = rightCost.Item1;
                    }
                }
                else
                {
                    var result = CalcTypeCost(finger, shiftKeyCode);
                    newFinger = result.Item2;
                    cost = result.Item1;
                }
                // Clears the modifier bit, so the rest prices the plain key from the fingers left
                // by the modifier press.
                keyCode &= ~shiftKeyCode;
            }

            var rect = _keys[keyCode];
            double minDis = 100000.0;
            int minIdx = -1;
            // Picks the finger nearest to the key center; ties keep the lower index.
            for (int i = 0; i < finger.Count(); ++i)
            {
                var f = newFinger[i];
                double dif_x = rect.Center().X - f.Position.X;
                double dif_y = rect.Center().Y - f.Position.Y;
                double dis = Math.Sqrt(dif_x * dif_x + dif_y * dif_y);
                if (dis < minDis)
                {
                    minDis = dis;
                    minIdx = i;
                }
            }
            if (finger[minIdx].Pressed)
                cost += PRESS;
            // Only the chosen finger moves and stays pressed, while every other finger returns
            // home. As a result, a finger held on a modifier is released in the state passed on.
            for (int i = 0; i < finger.Count(); ++i)
            {
                if (i == minIdx)
                {
                    newFinger[i] = new Finger { Position = rect.Center(), Pressed = true };
                    cost += _fingerCost[i];
                }
                else
                {
                    newFinger[i] = new Finger { Position = _homePosition[i], Pressed = false };
                }
            }

            // 1キー幅以上移動した時には対数で距離に応じたコストを上乗せ 
            if (minDis / rect.Width > 1.0)
                cost += (int)(100.0 * Math.Log(minDis / rect.Width, 2.0) + 0.5);

            // Example: the finger with cost 0 pressing a neighbouring key while not pressed costs
            // exactly 100.
            cost += PRESS;

            return (cost, newFinger);
        }

        /// <summary>
        /// Each automaton keeps only its cheapest known arrival, with its finger state. Later edges
        /// from that node are priced from that single hand state, not from every path.
        /// </summary>
        private List<(Point, int)> CalcRoute(InputAutomaton current)
        {
            var route = new List<(Point, int)>();
            var info = new Dictionary<InputAutomaton, Info>();

            var vertices = new Info();
            vertices.Fingers = new Finger[_homePosition.Count()];
            for (int i = 0; i < _homePosition.Count(); ++i)
            {
                vertices.Fingers[i] = new Finger { Position = _homePosition[i], Pressed = false };
            }
            vertices.TotalCosts = 0;
            vertices.PrevKey = 0;
            vertices.PrevCost = 0;
            vertices.PrevNode = null;
            info[current] = vertices;

            var queue = new PriorityQueue<Vertex>();
            queue.Enqueue(new Vertex(current, "", 0));

            InputAutomaton accept = null;
            while (queue.Count > 0)
            {
                var vertex = queue.Dequeue();
                // A queue entry whose cost no longer matches the recorded best is stale and is
                // skipped.
                if (vertex.TotalCost != info[vertex.Automaton].TotalCosts)
                    continue;

                // accept is overwritten on each accepting vertex, so it ends as the accepting
                // automaton dequeued last.
                if (vertex.Automaton.IsAccept())
                    accept = vertex.Automaton;

                var connect = vertex.Automaton.GetConnect();
                foreach (var item in connect)
                {
                    // テンキーは使わない
                    if (IsNumPad(item.Key)) continue;

                    (int, Finger[]) next = CalcTypeCost(info[vertex.Automaton].Fingers, item.Key);
                    int totalCost = vertex.TotalCost + next.Item1;
                    if (!info.ContainsKey(item.Value.Automaton) || info[item.Value.Automaton].TotalCosts > totalCost)
                    {
                        Info i = new Info();
                        i.TotalCosts = totalCost;
                        i.Fingers = next.Item2;
                        i.PrevKey = item.Key;
                        i.PrevCost = next.Item1;
                        i.PrevNode = vertex.Automaton;
                        // For modified keys, both the modifier center and the plain key center are
                        // kept for the route.
                        if (NeedShift(item.Key, out int shiftKeyCode))
                        {
                            i.PrevShift = _keys[shiftKeyCode].Center();
                            i.PrevInput = _keys[item.Key & ~shiftKeyCode].Center();
                        }
                        else
                        {
                            i.PrevShift = null;
                            i.PrevInput = _keys[item.Key].Center();
                        }
                        info[item.Value.Automaton] = i;
                        queue.Enqueue(new Vertex(item.Value.Automaton, vertex.TotalInput + item.Value.Addstring, totalCost));
                    }
                }
            }

            var node = accept;
            while (node != current)
            {
                // The input point is added before its modifier and the list is reversed
                // afterwards, so each modifier point precedes its key. Modifier points carry cost
                // 0.
                route.Add((info[node].PrevInput, info[node].PrevCost));
                if (info[node].PrevShift != null)
                    route.Add((info[node].PrevShift, 0));
                node = info[node].PrevNode;
            }
            route.Reverse();
            return route;
        }

        /// <summary>
        /// Clears the per-automaton dictionaries and recomputes Route. Example: 5 route points with
        /// a random value of 0.7 give (int)15.7 = 15; with -1.3 they give (int)13.7 = 13.
        /// </summary>
        public int Reset(InputAutomaton current)
        {
            _fingers.Clear();
            _costs.Clear();
            _routes.Clear();
            Route = CalcRoute(current);
            return (int)(MISS + Route.Count() + GetStandardRandom());
        }

        /// <summary>
        /// The Y bounds are strict and the first matching band wins. A point outside every band, or
        /// between keys, returns 0.
        /// </summary>
        public int GetKey(Point point)
        {
            List<int> key = null;
            foreach(var item in _keysCache)
            {
                if(item.Key.Item1 < point.Y && point.Y < item.Key.Item2)
                {
                    key = item.Value;
                    break;
                }
            }
            if (key==null) return 0;

            int low = 0, high = key.Count()-1;

            while (low <= high)
            {
                int mid = low + (high - low)/2;
                
                // Inside the row, keys are treated as left-to-right ranges; a point on an edge
                // counts as inside.
                if (_keys[key[mid]].Right < point.X)
                    low = mid + 1;
                else if (point.X < _keys[key[mid]].Left)
                    high = mid - 1;
                else
                    return key[mid];
            }

            return 0;
        }

        /// <summary>
        /// Codes 1 to 17 count as numeric keypad and are left out of the search.
        /// </summary>
        public bool IsNumPad(int keyCode)
        {
            if (keyCode >= 1 && keyCode <= 17)
                return true;
            return false;
        }

        public bool NeedShift(int keyCode, out int shift)
        {
            foreach (var item in Shifts)
            {
                if ((item & keyCode) != 0)
                {
                    shift = item;
                    return true;
                }
            }
            shift = 0;
            return false;
        }

        public int GetKey(int position, Point point)
        {
            Point newPoint = new Point(point.X, point.Y);
            // Jitter is added only at the start or when the point differs from the previous one.
            // Example: a cost of 200 gives a scale of 20, so each axis moves within [-10, 10),
            // which can reach a neighbouring key 19 wide.
            if (position == 0 || ((position > 0) && !Route[position - 1].Item1.Equals(Route[position].Item1)))
            {
                newPoint.X += (_random.NextDouble() - 0.5) * ((double)Route[position].Item2 / 10.0);
                newPoint.Y += (_random.NextDouble() - 0.5) * ((double)Route[position].Item2 / 10.0);
            }
            return GetKey(newPoint);
        }

        struct Finger
        {
            public Point Position;
            public bool Pressed;
        }

        class Info
        {
            public Finger[] Fingers { get; set; }
            public int TotalCosts { get; set; }
            public InputAutomaton PrevNode { get; set; }
            public Point PrevInput { get; set; }
            public Point PrevShift { get; set; }
            public int PrevKey { get; set; }
            public int PrevCost { get; set; }
        }

        /// <summary>
        /// CompareTo orders vertices by TotalCost alone for the priority queue; TotalInput does not
        /// take part.
        /// </summary>
        class Vertex : IComparable<Vertex>
        {
            public InputAutomaton Automaton { get; set; }
            public string TotalInput { get; set; }
            public int TotalCost { get; set; }
            public Vertex(InputAutomaton automaton, string totalIput, int totalCost)
            {
                Automaton = automaton;
                TotalInput = totalIput;
                TotalCost = totalCost;
            }
            public int CompareTo(Vertex other)
            {
                return TotalCost.CompareTo(other.TotalCost);
            }
        }
    }
}
