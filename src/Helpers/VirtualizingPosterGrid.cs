using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Renteno.Helpers;

/// <summary>
/// The panel of a poster grid: cards of <see cref="ItemWidth"/> left to right, wrapping into rows of
/// one height. It scrolls itself by rows, and only the rows in view and a margin of
/// <see cref="PosterGridRows.Margin"/> rows have containers.
/// </summary>
public sealed class VirtualizingPosterGrid : VirtualizingPanel, IScrollInfo
{
    public static readonly DependencyProperty ItemWidthProperty = DependencyProperty.Register(
        nameof(ItemWidth), typeof(double), typeof(VirtualizingPosterGrid),
        new FrameworkPropertyMetadata(132.0, FrameworkPropertyMetadataOptions.AffectsMeasure));

    /// <summary>
    /// The width of every card.
    /// </summary>
    public double ItemWidth { get => (double)GetValue(ItemWidthProperty); set => SetValue(ItemWidthProperty, value); }

    private Size _extent, _viewport;
    private double _offset, _rowHeight;
    private int _perRow = 1;

    protected override Size MeasureOverride(Size available)
    {
        // The rows take the height of the cards; when it changes, the rows are laid out again with it
        // (an InvalidateMeasure here, inside the measure, would be dropped).
        double tallest = Realise(available);
        if (tallest > 0 && tallest != _rowHeight)
        {
            _rowHeight = tallest;
            Realise(available);
        }
        ScrollOwner?.InvalidateScrollInfo();
        return new Size(_perRow * ItemWidth, Math.Min(available.Height, _extent.Height));
    }

    // Gives the rows in view and the margin containers, takes back the rest, and returns the height
    // of the tallest card measured.
    private double Realise(Size available)
    {
        UIElementCollection children = InternalChildren;
        IItemContainerGenerator generator = ItemContainerGenerator;
        int count = ItemsControl.GetItemsOwner(this).Items.Count;
        _perRow = PosterGridRows.PerRow(available.Width, ItemWidth);
        _extent = new Size(available.Width, PosterGridRows.Rows(count, _perRow) * _rowHeight);
        _viewport = available;
        _offset = Clamp(_offset);
        (int first, int last) = PosterGridRows.Shown(_offset, available.Height, _rowHeight, _perRow, count);

        // The generator starts at the first card shown, so the cards before it get no containers.
        double tallest = 0;
        if (first <= last)
        {
            GeneratorPosition start = generator.GeneratorPositionFromIndex(first);
            int child = start.Offset == 0 ? start.Index : start.Index + 1;
            using (generator.StartAt(start, GeneratorDirection.Forward, true))
                for (int i = first; i <= last; i++, child++)
                {
                    var card = (UIElement)generator.GenerateNext(out bool isNew);
                    if (isNew)
                    {
                        if (child >= children.Count) AddInternalChild(card);
                        else InsertInternalChild(child, card);
                        generator.PrepareItemContainer(card);
                    }
                    card.Measure(new Size(ItemWidth, double.PositiveInfinity));
                    tallest = Math.Max(tallest, card.DesiredSize.Height);
                }
        }

        // The containers of rows that left the view go back to the generator.
        for (int c = children.Count - 1; c >= 0; c--)
        {
            var position = new GeneratorPosition(c, 0);
            int index = generator.IndexFromGeneratorPosition(position);
            if (index >= first && index <= last) continue;
            generator.Remove(position, 1);
            RemoveInternalChildRange(c, 1);
        }
        return tallest;
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
        IItemContainerGenerator generator = ItemContainerGenerator;
        for (int c = 0; c < InternalChildren.Count; c++)
        {
            int index = generator.IndexFromGeneratorPosition(new GeneratorPosition(c, 0));
            InternalChildren[c].Arrange(new Rect(index % _perRow * ItemWidth,
                index / _perRow * _rowHeight - _offset, ItemWidth, _rowHeight));
        }
        return finalSize;
    }

    protected override void OnItemsChanged(object sender, ItemsChangedEventArgs args)
    {
        // The container of a removed, replaced or moved item leaves with it; a reset clears them all.
        if (args.Action is NotifyCollectionChangedAction.Remove or NotifyCollectionChangedAction.Replace)
            RemoveInternalChildRange(args.Position.Index, args.ItemUICount);
        else if (args.Action == NotifyCollectionChangedAction.Move)
            RemoveInternalChildRange(args.OldPosition.Index, args.ItemUICount);
    }

    /// <summary>
    /// Scrolls until the card at <paramref name="index"/> is in view, realising only the rows then
    /// shown; an index past the cards does nothing.
    /// </summary>
    public void ScrollIndexIntoView(int index)
    {
        if (index < 0 || index >= ItemsControl.GetItemsOwner(this).Items.Count) return;
        SetVerticalOffset(PosterGridRows.Reveal(index / _perRow * _rowHeight, _rowHeight, _offset, _viewport.Height));
    }

    // ------------------------------------------------------------ IScrollInfo: rows, no sideways

    public bool CanHorizontallyScroll { get; set; }
    public bool CanVerticallyScroll { get; set; }
    public double ExtentWidth => _extent.Width;
    public double ExtentHeight => _extent.Height;
    public double ViewportWidth => _viewport.Width;
    public double ViewportHeight => _viewport.Height;
    public double HorizontalOffset => 0;
    public double VerticalOffset => _offset;
    public ScrollViewer ScrollOwner { get; set; }

    // A page is the whole rows in view, at least one.
    private double Page => Math.Max(1, (int)(_viewport.Height / _rowHeight)) * _rowHeight;

    public void LineUp() => SetVerticalOffset(_offset - _rowHeight);
    public void LineDown() => SetVerticalOffset(_offset + _rowHeight);
    public void PageUp() => SetVerticalOffset(_offset - Page);
    public void PageDown() => SetVerticalOffset(_offset + Page);
    public void MouseWheelUp() => LineUp();
    public void MouseWheelDown() => LineDown();
    public void LineLeft() { }
    public void LineRight() { }
    public void PageLeft() { }
    public void PageRight() { }
    public void MouseWheelLeft() { }
    public void MouseWheelRight() { }
    public void SetHorizontalOffset(double offset) { }

    public void SetVerticalOffset(double offset)
    {
        offset = Clamp(offset);
        if (offset == _offset) return;
        _offset = offset;
        ScrollOwner?.InvalidateScrollInfo();
        InvalidateMeasure();
    }

    public Rect MakeVisible(Visual visual, Rect rectangle)
    {
        // Only a card of this panel is brought into view, by scrolling as little as shows it.
        if (!IsAncestorOf(visual)) return Rect.Empty;
        Rect shown = visual.TransformToAncestor(this).TransformBounds(rectangle);
        double before = _offset;
        SetVerticalOffset(PosterGridRows.Reveal(shown.Top + _offset, shown.Height, _offset, _viewport.Height));
        shown.Y -= _offset - before;
        return shown;
    }

    private double Clamp(double offset) => Math.Max(0, Math.Min(offset, _extent.Height - _viewport.Height));
}
