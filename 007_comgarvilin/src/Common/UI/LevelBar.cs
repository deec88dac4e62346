/*
 * Draws a level meter on a Grid in one of two layouts, chosen by whether the grid has any row or
 * column spacing. With no spacing, two cells split the bar, and their star sizes become
 * CurrentLevel and MaxLevel minus CurrentLevel. With spacing, one cell is built per level and each
 * cell is painted fore or back. A change to Orientation, Direction or MaxLevel rebuilds the cells
 * through Init and then redraws through Update, while CurrentLevel and SpecialLast only redraw.
 * BackColor and ForeColor have no change handler, so a new colour shows only at the next rebuild,
 * or at the next redraw in spaced mode.
 */
using System;
using System.Linq;
using Xamarin.Forms;

namespace com.garvilin.Common.UI
{
    public class LevelBar : Grid
    {
        // 方向
        public static readonly BindableProperty OrientationProperty =
            BindableProperty.Create(nameof(Orientation), typeof(LevelBarOrientation), typeof(LevelBar), LevelBarOrientation.Horizontal, propertyChanged: OnMax);
        public LevelBarOrientation Orientation
        {
            get { return (LevelBarOrientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }
        // 増やす方向
        public static readonly BindableProperty DirectionProperty =
            BindableProperty.Create(nameof(Direction), typeof(LevelBarDirection), typeof(LevelBar), LevelBarDirection.LeftToRight, propertyChanged: OnMax);
        // 増やす方向
        public LevelBarDirection Direction
        {
            get { return (LevelBarDirection)GetValue(DirectionProperty); }
            set { SetValue(DirectionProperty, value); }
        }
        // 最大のレベル
        public static readonly BindableProperty MaxLevelProperty =
            BindableProperty.Create(nameof(MaxLevel), typeof(int), typeof(LevelBar),
            1, propertyChanged: OnMax);
        // 最大のレベル
        public int MaxLevel
        {
            get { return (int)GetValue(MaxLevelProperty); }
            set { SetValue(MaxLevelProperty, value); }
        }
        // 現在のレベル
        public static readonly BindableProperty CurrentLevelProperty =
            BindableProperty.Create(nameof(CurrentLevel), typeof(int), typeof(LevelBar),
            0, propertyChanged: OnCurrent);
        // 現在のレベル
        public int CurrentLevel
        {
            get { return (int)GetValue(CurrentLevelProperty); }
            set { SetValue(CurrentLevelProperty, value); }
        }
        public static readonly BindableProperty BackColorProperty =
            BindableProperty.Create(nameof(BackColor), typeof(Color), typeof(LevelBar), Color.Black);
        public Color BackColor
        {
            get { return (Color)GetValue(BackColorProperty); }
            set { SetValue(BackColorProperty, value); }
        }
        public static readonly BindableProperty ForeColorProperty =
            BindableProperty.Create(nameof(ForeColor), typeof(Color), typeof(LevelBar), Color.White);
        public Color ForeColor
        {
            get { return (Color)GetValue(ForeColorProperty); }
            set { SetValue(ForeColorProperty, value); }
        }
        // 特殊な最後
        public static readonly BindableProperty SpecialLastProperty =
            BindableProperty.Create(nameof(SpecialLast), typeof(bool), typeof(LevelBar), false, propertyChanged: OnCurrent);
        // 特殊な最後
        public bool SpecialLast
        {
            get { return (bool)GetValue(SpecialLastProperty); }
            set { SetValue(SpecialLastProperty, value); }
        }

        /// <summary>
        /// 方向
        /// </summary>
        public enum LevelBarOrientation
        {
            /// <summary>
            /// 垂直
            /// </summary>
            Vertical,
            /// <summary>
            /// 水平
            /// </summary>
            Horizontal
        }

        /// <summary>
        /// 増やす方向
        /// </summary>
        public enum LevelBarDirection
        {
            /// <summary>
            /// 左・上から
            /// </summary>
            LeftToRight,

            /// <summary>
            /// 右・下から
            /// </summary>
            RightToLeft
        }


        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LevelBar()
        {
        }

        /// <summary>
        /// 最大変更時処理
        /// </summary>
        /// <param name="bindable"></param>
        /// <param name="oldValue"></param>
        /// <param name="newValue"></param>
        private static void OnMax(BindableObject bindable, object oldValue, object newValue)
        {
            ((LevelBar)bindable).Init();
            ((LevelBar)bindable).Update();
        }

        /// <summary>
        /// 現在レベル変更処理
        /// </summary>
        /// <param name="bindable"></param>
        /// <param name="oldValue"></param>
        /// <param name="newValue"></param>
        private static void OnCurrent(BindableObject bindable, object oldValue, object newValue)
        {
            ((LevelBar)bindable).OnPropertyChanged(nameof(SpecialLast));
            ((LevelBar)bindable).Update();
        }

        /// <summary>
        /// 初期化
        /// </summary>
        private void Init()
        {
            // Without this, definitions from the previous orientation would stay next to the new
            // ones and take a share of the remaining space.
            this.ColumnDefinitions.Clear();
            this.RowDefinitions.Clear();
            this.Children.Clear();
            // The spacing read here picks the layout. Update repeats the same test to decide which
            // definitions or children to touch, so both must see the same spacing.
            if (this.ColumnSpacing == 0 && this.RowSpacing == 0)
            {
                //スペースがないとき
                if (this.Orientation == LevelBarOrientation.Horizontal)
                {
                    // The columns start at 0* and MaxLevel*, an empty bar, until Update sets the
                    // real split; the rows below do the same.
                    this.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0, GridUnitType.Star) });
                    this.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(this.MaxLevel, GridUnitType.Star) });
                }
                else
                {
                    this.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0, GridUnitType.Star) });
                    this.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(this.MaxLevel, GridUnitType.Star) });
                }

                // Exactly two cells are made, one per definition, and each is attached to index i
                // of the chosen axis.
                for (int i = 0; i < 2; i++)
                {
                    var grid = new Grid();
                    grid.BackgroundColor = this.BackColor;
                    if (this.Orientation == LevelBarOrientation.Horizontal)
                    {
                        grid.SetValue(Grid.ColumnProperty, i);
                    }
                    else
                    {
                        grid.SetValue(Grid.RowProperty, i);
                    }
                    this.Children.Add(grid);
                }
                // In unspaced mode, only this step chooses colours: the filled cell is the one
                // Update later sizes to CurrentLevel. That is child 0 under LeftToRight and child
                // 1 under RightToLeft.
                if (this.Direction == LevelBarDirection.LeftToRight)
                {
                    this.Children[0].BackgroundColor = this.ForeColor;
                    this.Children[1].BackgroundColor = this.BackColor;
                }
                else
                {
                    this.Children[0].BackgroundColor = this.BackColor;
                    this.Children[1].BackgroundColor = this.ForeColor;
                }


            }
            else
            {
                //スペースがあるとき
                for (int i = 0; i < this.MaxLevel; i++)
                {
                    // Each level adds one definition along the chosen axis, normally sized 2*.
                    if (this.Orientation == LevelBarOrientation.Horizontal)
                    {//横方向
                        if (this.Direction == LevelBarDirection.LeftToRight)
                        {//左から
                            // Under LeftToRight the narrow cell is the final index, so MaxLevel 4
                            // gives 2*, 2*, 2*, 1*.
                            if (SpecialLast && i == MaxLevel - 1)
                            {
                                this.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                            }
                            else
                            {
                                this.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(2, GridUnitType.Star) });
                            }

                        }
                        else
                        {//右から
                            // Under RightToLeft filling starts from the end, so the narrow cell is
                            // index 0, giving 1*, 2*, 2*, 2* for MaxLevel 4.
                            if (SpecialLast && i == 0)
                            {
                                this.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                            }
                            else
                            {
                                this.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(2, GridUnitType.Star) });
                            }
                        }
                    }
                    else
                    {//縦方向
                        // Rows follow the same rule as columns: the narrow row is last under
                        // LeftToRight and first under RightToLeft.
                        if (this.Direction == LevelBarDirection.LeftToRight)
                        {//左から
                            if (SpecialLast && i == MaxLevel - 1)
                            {
                                this.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
                            }
                            else
                            {
                                this.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(2, GridUnitType.Star) });
                            }
                        }
                        else
                        {//右から
                            if (SpecialLast && i == 0)
                            {
                                this.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
                            }
                            else
                            {
                                this.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(2, GridUnitType.Star) });
                            }
                        }
                    }
                }
                // Earlier cells are discarded, and the row and column definitions added above
                // replace the earlier ones, which Init clears first.
                this.Children.Clear();
                // One child is made per level, placed at index i, and each starts in BackColor
                // until Update paints the filled ones.
                for (int i = 0; i < this.MaxLevel; i++)
                {
                    var grid = new Grid();
                    grid.BackgroundColor = this.BackColor;
                    if (this.Orientation == LevelBarOrientation.Horizontal)
                    {
                        grid.SetValue(Grid.ColumnProperty, i);
                    }
                    else
                    {
                        grid.SetValue(Grid.RowProperty, i);
                    }
                    this.Children.Add(grid);
                }
            }
        }
        /// <summary>
        /// 更新
        /// </summary>
        private void Update()
        {
            // No children means Init has not run yet, for example when only CurrentLevel was set.
            // Setting a property to its default value fires no change handler, so Init may never
            // have run, and the indexing below needs the children Init makes.
            if (this.Children.Count() == 0)
            {
                return;
            }
            // This keeps MaxLevel minus CurrentLevel at zero or above in the star sizes below.
            if(MaxLevel < CurrentLevel)
            {
                return;
            }
            if (this.ColumnSpacing == 0 && this.RowSpacing == 0)
            {
                if (this.Direction == LevelBarDirection.LeftToRight)
                {//左から
                    if (this.Orientation == LevelBarOrientation.Horizontal)
                    {//横方向
                        // Example: MaxLevel 5 and CurrentLevel 2 give 2* filled and 3* empty, so
                        // the ForeColor cell takes two fifths of the bar.
                        this.ColumnDefinitions[0].Width = new GridLength(this.CurrentLevel, GridUnitType.Star);
                        this.ColumnDefinitions[1].Width = new GridLength(this.MaxLevel - this.CurrentLevel, GridUnitType.Star);
                    }
                    else
                    {//縦方向
                        this.RowDefinitions[0].Height = new GridLength(this.CurrentLevel, GridUnitType.Star);
                        this.RowDefinitions[1].Height = new GridLength(this.MaxLevel - this.CurrentLevel, GridUnitType.Star);
                    }
                }
                else
                {//右から
                    if (this.Orientation == LevelBarOrientation.Horizontal)
                    {//横方向
                        // In mirror image, the empty share comes first and the filled child 1 ends
                        // the bar: MaxLevel 5 and CurrentLevel 2 give 3* then 2*.
                        this.ColumnDefinitions[0].Width = new GridLength(this.MaxLevel - this.CurrentLevel, GridUnitType.Star);
                        this.ColumnDefinitions[1].Width = new GridLength(this.CurrentLevel, GridUnitType.Star);
                    }
                    else
                    {//縦方向
                        this.RowDefinitions[0].Height = new GridLength(this.MaxLevel - this.CurrentLevel, GridUnitType.Star);
                        this.RowDefinitions[1].Height = new GridLength(this.CurrentLevel, GridUnitType.Star);
                    }
                }
            }
            else
            {
                if (this.Direction == LevelBarDirection.LeftToRight)
                {//左から
                    // Every cell is repainted on each call, so lowering CurrentLevel also clears
                    // cells that were filled before.
                    for (int i = 0; i < this.MaxLevel; i++)
                    {
                        // Cells 0 through CurrentLevel minus 1 are filled, so CurrentLevel 3
                        // paints children 0, 1 and 2.
                        if (i < this.CurrentLevel)
                        {
                            (this.Children[i]).BackgroundColor = this.ForeColor;
                        }
                        else
                        {
                            // With SpecialLast, the narrow final cell is painted Color.White while
                            // it is unfilled, instead of BackColor.
                            if (SpecialLast && i == MaxLevel - 1)
                            {
                                this.Children[i].BackgroundColor = Color.White; ;
                            }
                            else
                            {
                                this.Children[i].BackgroundColor = this.BackColor; ;
                            }
                        }
                    }
                }
                else
                {//右から
                    for (int i = 0; i < this.MaxLevel; i++)
                    {
                        if (i < this.CurrentLevel)
                        {
                            // Level i maps to child MaxLevel minus i minus 1, so filling runs
                            // backwards. For example, MaxLevel 4 and CurrentLevel 1 paint only
                            // child 3.
                            this.Children[this.MaxLevel - i - 1].BackgroundColor = this.ForeColor;
                        }
                        else
                        {
                            // When i is MaxLevel minus 1 the index works out to child 0, which is
                            // the narrow 1* cell Init makes under RightToLeft.
                            if (SpecialLast && i == MaxLevel - 1)
                            {
                                this.Children[this.MaxLevel - i - 1].BackgroundColor = Color.White;
                            }
                            else
                            {
                                this.Children[this.MaxLevel - i - 1].BackgroundColor = this.BackColor;
                            }
                        }
                    }
                }
            }
        }
    }
}
