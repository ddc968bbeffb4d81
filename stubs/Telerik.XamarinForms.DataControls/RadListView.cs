// Stand-in for the Telerik list view: a Xamarin.Forms stack that shows one row per item, built from
// ItemTemplate with the item as BindingContext and kept in step with the source collection. Nothing
// is drawn; touch gestures are replaced by the public Raise*/SwipeItem methods a host calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using Telerik.XamarinForms.DataControls.ListView;
using Xamarin.Forms;
using ListSelectionMode = Telerik.XamarinForms.DataControls.ListView.SelectionMode;

namespace Telerik.XamarinForms.DataControls
{
    /// <summary>
    /// Rows are StackLayouts kept in the rows list at the same positions as in Children, each with
    /// its item as BindingContext. Adds and removes with a known index patch rows in place, while
    /// any other collection change and a new ItemTemplate rebuild every row. A new ItemsSource is
    /// rebuilt once on the main thread afterwards, and changes to it before then are left to that
    /// rebuild.
    /// </summary>
    public class RadListView : StackLayout
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(RadListView),
            propertyChanged: (b, o, n) => ((RadListView)b).OnItemsSourceChanged((IEnumerable)o, (IEnumerable)n));

        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(RadListView),
            propertyChanged: (b, o, n) => ((RadListView)b).Rebuild());

        public static readonly BindableProperty ItemSwipeContentTemplateProperty = BindableProperty.Create(nameof(ItemSwipeContentTemplate), typeof(DataTemplate),
            typeof(RadListView));

        /// <summary>
        /// The selection mode is only stored: no tap selects an item in this stub, unlike Telerik's
        /// list, which selects a tapped item when the mode is Single.
        /// </summary>
        public static readonly BindableProperty SelectionModeProperty = BindableProperty.Create(nameof(SelectionMode), typeof(ListSelectionMode), typeof(RadListView),
            ListSelectionMode.Single);

        public static readonly BindableProperty IsItemSwipeEnabledProperty = BindableProperty.Create(nameof(IsItemSwipeEnabled), typeof(bool), typeof(RadListView), false);

        /// <summary>
        /// SwipeOffset and SwipeThreshold are only held; SwipeItem opens the swipe content whatever
        /// they are, whereas Telerik's list uses them to limit and trigger the swipe.
        /// </summary>
        public static readonly BindableProperty SwipeOffsetProperty = BindableProperty.Create(nameof(SwipeOffset), typeof(Thickness), typeof(RadListView), default(Thickness));

        public static readonly BindableProperty SwipeThresholdProperty = BindableProperty.Create(nameof(SwipeThreshold), typeof(double), typeof(RadListView), 0d);

        public static readonly BindableProperty IsItemsReorderEnabledProperty = BindableProperty.Create(nameof(IsItemsReorderEnabled), typeof(bool), typeof(RadListView), false);

        public static readonly BindableProperty IsLoadOnDemandEnabledProperty = BindableProperty.Create(nameof(IsLoadOnDemandEnabled), typeof(bool), typeof(RadListView), false);

        public static readonly BindableProperty IsPullToRefreshEnabledProperty = BindableProperty.Create(nameof(IsPullToRefreshEnabled), typeof(bool), typeof(RadListView), false);

        public static readonly BindableProperty IsPullToRefreshActiveProperty = BindableProperty.Create(nameof(IsPullToRefreshActive), typeof(bool), typeof(RadListView), false,
            BindingMode.TwoWay);

        /// <summary>
        /// The grid layout is only held: rows are always stacked in one column here, whereas
        /// Telerik's grid layout places items across SpanCount columns.
        /// </summary>
        public static readonly BindableProperty LayoutDefinitionProperty = BindableProperty.Create(nameof(LayoutDefinition), typeof(ListViewGridLayout), typeof(RadListView));

        private readonly List<StackLayout> rows = new List<StackLayout>();
        private View swipeView;

        public RadListView()
        {
            Spacing = 0;
        }

        public event EventHandler<ItemTapEventArgs> ItemTapped;

        public event EventHandler<ReorderEndedEventArgs> ReorderEnded;

        public event EventHandler LoadOnDemand;

        public event EventHandler<PullToRefreshRequestedEventArgs> RefreshRequested;

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public DataTemplate ItemSwipeContentTemplate
        {
            get => (DataTemplate)GetValue(ItemSwipeContentTemplateProperty);
            set => SetValue(ItemSwipeContentTemplateProperty, value);
        }

        public ListSelectionMode SelectionMode
        {
            get => (ListSelectionMode)GetValue(SelectionModeProperty);
            set => SetValue(SelectionModeProperty, value);
        }

        public bool IsItemSwipeEnabled
        {
            get => (bool)GetValue(IsItemSwipeEnabledProperty);
            set => SetValue(IsItemSwipeEnabledProperty, value);
        }

        public Thickness SwipeOffset
        {
            get => (Thickness)GetValue(SwipeOffsetProperty);
            set => SetValue(SwipeOffsetProperty, value);
        }

        public double SwipeThreshold
        {
            get => (double)GetValue(SwipeThresholdProperty);
            set => SetValue(SwipeThresholdProperty, value);
        }

        public bool IsItemsReorderEnabled
        {
            get => (bool)GetValue(IsItemsReorderEnabledProperty);
            set => SetValue(IsItemsReorderEnabledProperty, value);
        }

        public bool IsLoadOnDemandEnabled
        {
            get => (bool)GetValue(IsLoadOnDemandEnabledProperty);
            set => SetValue(IsLoadOnDemandEnabledProperty, value);
        }

        public bool IsPullToRefreshEnabled
        {
            get => (bool)GetValue(IsPullToRefreshEnabledProperty);
            set => SetValue(IsPullToRefreshEnabledProperty, value);
        }

        public bool IsPullToRefreshActive
        {
            get => (bool)GetValue(IsPullToRefreshActiveProperty);
            set => SetValue(IsPullToRefreshActiveProperty, value);
        }

        public ListViewGridLayout LayoutDefinition
        {
            get => (ListViewGridLayout)GetValue(LayoutDefinitionProperty);
            set => SetValue(LayoutDefinitionProperty, value);
        }

        /// <summary>A tap on the item's row.</summary>
        public void RaiseItemTapped(object item)
        {
            ItemTapped?.Invoke(this, new ItemTapEventArgs(item));
        }

        /// <summary>Scrolling to the end; raised only while load on demand is enabled.</summary>
        public void RaiseLoadOnDemand()
        {
            if (IsLoadOnDemandEnabled)
            {
                LoadOnDemand?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>A pull from the top; raised only while pull to refresh is enabled.</summary>
        public void RaiseRefreshRequested()
        {
            if (IsPullToRefreshEnabled)
            {
                IsPullToRefreshActive = true;
                RefreshRequested?.Invoke(this, new PullToRefreshRequestedEventArgs());
            }
        }

        /// <summary>A drag of item onto destinationItem (reorder must be enabled): the item takes the
        /// destination's place in the source list, then ReorderEnded is raised.</summary>
        public void RaiseReorderEnded(object item, object destinationItem)
        {
            if (!IsItemsReorderEnabled || !(ItemsSource is IList list))
            {
                return;
            }
            int from = list.IndexOf(item);
            int to = list.IndexOf(destinationItem);
            if (from < 0 || to < 0)
            {
                return;
            }
            if (from != to)
            {
                list.RemoveAt(from);
                list.Insert(to, item);
            }
            ReorderEnded?.Invoke(this, new ReorderEndedEventArgs(item, destinationItem));
        }

        /// <summary>A swipe on the item's row: shows ItemSwipeContentTemplate above it (one row at a
        /// time); null closes the open one.</summary>
        public void SwipeItem(object item)
        {
            if (swipeView != null)
            {
                ((StackLayout)swipeView.Parent)?.Children.Remove(swipeView);
                swipeView = null;
            }
            int index = IndexOf(item);
            if (item == null || !IsItemSwipeEnabled || ItemSwipeContentTemplate == null || index < 0)
            {
                return;
            }
            swipeView = CreateView(ItemSwipeContentTemplate, item);
            rows[index].Children.Insert(0, swipeView);
        }

        private int IndexOf(object item)
        {
            return rows.FindIndex(r => Equals(r.BindingContext, item));
        }

        private void OnItemsSourceChanged(IEnumerable oldSource, IEnumerable newSource)
        {
            if (oldSource is INotifyCollectionChanged oldNotifier)
            {
                oldNotifier.CollectionChanged -= OnCollectionChanged;
            }
            if (newSource is INotifyCollectionChanged newNotifier)
            {
                newNotifier.CollectionChanged += OnCollectionChanged;
            }
            // As a renderer does, the rows are built on the next layout pass, after the code that set the source has run.
            if (!rebuildPending)
            {
                rebuildPending = true;
                Device.BeginInvokeOnMainThread(() =>
                {
                    rebuildPending = false;
                    Rebuild();
                });
            }
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (rebuildPending)
            {
                return;
            }
            if (e.Action == NotifyCollectionChangedAction.Add && e.NewStartingIndex >= 0)
            {
                for (int i = 0; i < e.NewItems.Count; i++)
                {
                    InsertRow(e.NewStartingIndex + i, e.NewItems[i]);
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove && e.OldStartingIndex >= 0)
            {
                for (int i = 0; i < e.OldItems.Count; i++)
                {
                    Children.Remove(rows[e.OldStartingIndex]);
                    rows.RemoveAt(e.OldStartingIndex);
                }
            }
            else
            {
                Rebuild();
            }
        }

        private bool rebuildPending;

        private void Rebuild()
        {
            rows.Clear();
            swipeView = null;
            Children.Clear();
            if (ItemsSource == null)
            {
                return;
            }
            foreach (object item in ItemsSource)
            {
                InsertRow(rows.Count, item);
            }
        }

        private void InsertRow(int index, object item)
        {
            var row = new StackLayout { Spacing = 0, BindingContext = item };
            row.Children.Add(CreateView(ItemTemplate, item) ?? new Label { Text = item?.ToString() });
            rows.Insert(index, row);
            Children.Insert(index, row);
        }

        private View CreateView(DataTemplate template, object item)
        {
            if (template is DataTemplateSelector selector)
            {
                template = selector.SelectTemplate(item, this);
            }
            switch (template?.CreateContent())
            {
                case View view:
                    return view;
                case ListViewTemplateCell cell:
                    return cell.View;
                case ViewCell viewCell:
                    return viewCell.View;
                default:
                    return null;
            }
        }
    }
}
