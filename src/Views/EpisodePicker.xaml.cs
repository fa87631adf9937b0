using Renteno.Config;
using Renteno.Helpers;
using Renteno.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Threading;

namespace Renteno.Views;

/// <summary>Aura's app-drawn picker menu, used as the episode/season picker.</summary>
public partial class EpisodePicker : UserControl
{
    private const int PageRows = 8;

    /// <summary>The room the Menu's effect can paint outside its bounds: the Menu's own margin.</summary>
    public Thickness ShadowRoom => Menu.Margin;

    /// <summary>Caps the menu to the frame.</summary>
    public void Fit(double width, double maxHeight)
    {
        Menu.Width = width;
        Menu.MaxHeight = Math.Max(0, maxHeight);
    }

    // how long the typed number buffer lives after the last digit
    private static readonly TimeSpan TypedLife = TimeSpan.FromMilliseconds(1100);

    private readonly DispatcherTimer _typedTimer;

    private bool _episodeMode;
    private List<PickerEpisodeRow> _episodes = new();
    private List<PickerSeasonRow> _seasons = new();
    private List<PickerRow> _shown = new();
    private int _highlight = -1;
    private string _typed = "";
    private Point? _lastPointer;

    /// <summary>Raised with the value of the row that was picked.</summary>
    public event Action<int>? Picked;

    public EpisodePicker()
    {
        InitializeComponent();
        _typedTimer = new DispatcherTimer { Interval = TypedLife };
        _typedTimer.Tick += (_, _) => { _typedTimer.Stop(); _typed = ""; ShowTyped(); };
    }

    /// <summary>Shows the seasons, highlighting the selected one.</summary>
    public void ShowSeasons(string header, IReadOnlyList<PickerSeasonRow> rows)
    {
        _episodeMode = false;
        _seasons = rows.ToList();
        HeaderText.Text = Caps(header);
        List.ItemTemplate = (DataTemplate)FindResource("SeasonRowTemplate");
        SetShown([.. _seasons.Cast<PickerRow>()], _seasons.FindIndex(r => r.Selected));
        BuildHints();
    }

    /// <summary>Shows the episodes, highlighting the one <see cref="EpisodePickerRules.OpenOn"/> chooses from the selection and resume mark.</summary>
    public void ShowEpisodes(string header, IReadOnlyList<PickerEpisodeRow> rows, int? selected, int? resume)
    {
        _episodeMode = true;
        _episodes = rows.ToList();
        HeaderText.Text = Caps(header);
        List.ItemTemplate = (DataTemplate)FindResource("EpisodeRowTemplate");

        var open = EpisodePickerRules.OpenOn(_episodes.Select(r => r.Value).ToList(), selected, resume);
        List<PickerRow> shown = [.. _episodes.Cast<PickerRow>()];
        // When OpenOn returns null, or a value not among the rows, nothing is highlighted.
        SetShown(shown, open is { } v ? shown.FindIndex(r => r.Value == v) : -1);
        BuildHints();
    }

    /// <summary>Lets the owner update the episode rows in place.</summary>
    public void UpdateEpisodes(Action<PickerEpisodeRow> update)
    {
        foreach (var row in _episodes)
        {
            update(row);
        }
    }

    public void AnimateIn()
    {
        Menu.Effect = AuraParts.PickerShadow(this);

        var animate = SystemParameters.ClientAreaAnimation;
        var style = new KeySpline(0.2, 0.8, 0.2, 1);
        // Without client-area animation only the opacity moves, over a shorter 120 ms instead of
        // 160 ms.
        int ms = animate ? 160 : 120;

        Menu.BeginAnimation(OpacityProperty, Spline(0, 1, ms, style));
        // Passing null clears any earlier animation on these transforms, so with client-area
        // animation off the menu only fades and shift and scale stay at rest.
        MenuShift.BeginAnimation(TranslateTransform.YProperty, animate ? Spline(-6, 0, ms, style) : null);
        MenuScale.BeginAnimation(ScaleTransform.ScaleXProperty, animate ? Spline(0.98, 1, ms, style) : null);
        MenuScale.BeginAnimation(ScaleTransform.ScaleYProperty, animate ? Spline(0.98, 1, ms, style) : null);

        // deferred until layout: centering now could read a ViewportHeight of 0
        Dispatcher.BeginInvoke(CenterOnHighlight, System.Windows.Threading.DispatcherPriority.Loaded);
    }

    public void AnimateOut(Action done)
    {
        var fade = Spline(Menu.Opacity, 0, 120, new KeySpline(0.42, 0, 1, 1));
        fade.Completed += (_, _) => done();
        Menu.BeginAnimation(OpacityProperty, fade);

        // the fade owns the completion; the shift just runs alongside it
        if (SystemParameters.ClientAreaAnimation)
        {
            MenuShift.BeginAnimation(TranslateTransform.YProperty, Spline(0, -6, 120, new KeySpline(0.42, 0, 1, 1)));
        }
    }

    /// <summary>Drops the running animations and the typed buffer so the picker can be shown again.</summary>
    public void Reset()
    {
        // Passing null detaches the running animation so the local value set next takes effect; an
        // animated opacity would otherwise override it. The scale animations are not cleared here.
        Menu.BeginAnimation(OpacityProperty, null);
        MenuShift.BeginAnimation(TranslateTransform.YProperty, null);
        Menu.Opacity = 0;
        _typedTimer.Stop();
        _typed = "";
        ShowTyped();
        _lastPointer = null;
    }

    /// <summary>The host hands the menu its keys: arrows, paging, Home/End and Enter/Space. Returns whether the key was used.</summary>
    public bool HandleKey(Key key)
    {
        int count = _shown.Count;

        switch (key)
        {
            case Key.Down:
                // With nothing highlighted, every relative move starts at the first row. Move
                // clamps the result, so Up at row 0 or PageDown near the end stops at the edge;
                // End on an empty list does nothing.
                Move(_highlight < 0 ? 0 : _highlight + 1);
                break;
            case Key.Up:
                Move(_highlight < 0 ? 0 : _highlight - 1);
                break;
            case Key.Home:
                Move(0);
                break;
            case Key.End:
                Move(count - 1);
                break;
            case Key.PageDown:
                Move(_highlight < 0 ? 0 : _highlight + PageRows);
                break;
            case Key.PageUp:
                Move(_highlight < 0 ? 0 : _highlight - PageRows);
                break;
            case Key.Enter or Key.Space:
                // Enter with no highlight is still reported as handled, so the host does not act
                // on it.
                if (_highlight >= 0 && _highlight < count)
                {
                    Picked?.Invoke(_shown[_highlight].Value);
                }
                break;
            default:
                return false;
        }

        return true;
    }

    /// <summary>Digits typed in episode mode jump to the matching episode; anything else is left to the host.</summary>
    public bool HandleText(string text)
    {
        // The whole string must be ASCII digits; one other character rejects all of it and leaves
        // the buffer unchanged.
        if (!_episodeMode || string.IsNullOrEmpty(text) || !text.All(char.IsAsciiDigit))
        {
            return false;
        }

        foreach (var c in text)
        {
            // Each digit is fed separately, so a multi-digit paste moves the highlight after every
            // digit that forms a match.
            var (typed, number) = EpisodePickerRules.Jump(_typed, c, _episodes.Select(r => r.Value).ToList());
            _typed = typed;

            if (number is { } n)
            {
                // If the matched number is not in _shown, FindIndex returns -1 and the highlight
                // is cleared rather than left on a stale row.
                Highlight(_shown.FindIndex(r => r.Value == n), keyboard: true);
                EnsureVisible(_highlight);
            }
        }

        // typing keeps the buffer alive, silence clears it
        _typedTimer.Stop();
        _typedTimer.Start();
        ShowTyped();

        return true;
    }

    /// <summary>A row's pitch, for paging, centering and scrolling: its size resource plus the gap the list's <see cref="ListBoxItem.Margin"/> leaves between items.</summary>
    private double RowPitch() =>
        (double)FindResource(_episodeMode ? "Size.PickerEpisodeRow" : "Size.PickerSeasonRow") +
        ((Thickness)FindResource("Picker.RowGap")).Bottom;

    private ScrollViewer? Scroller() => List.Template?.FindName("Scroller", List) as ScrollViewer;

    /// <summary>Scrolls so the highlighted row sits in the middle of the viewport.</summary>
    private void CenterOnHighlight()
    {
        if (_highlight < 0 || Scroller() is not { } sv)
        {
            return;
        }

        double pitch = RowPitch();
        // Places the row's top half a viewport minus half a row down. Example: pitch 60, viewport
        // 300, index 10 gives 600 - 120 = 480; near the top the offset is floored at 0.
        sv.ScrollToVerticalOffset(Math.Max(0, _highlight * pitch - (sv.ViewportHeight - pitch) / 2));
    }

    private void EnsureVisible(int index)
    {
        if (index < 0 || Scroller() is not { } sv)
        {
            return;
        }

        double pitch = RowPitch();
        // Rows are taken as one uniform pitch, which holds because every row has a fixed height
        // from the size resource.
        double top = index * pitch, bottom = top + pitch;

        // a few pixels of margin past the row
        if (top < sv.VerticalOffset)
        {
            sv.ScrollToVerticalOffset(Math.Max(0, top - 4));
        }
        else if (bottom > sv.VerticalOffset + sv.ViewportHeight)
        {
            // Scrolls just enough for the row's bottom to come 4 px inside the viewport's lower
            // edge.
            sv.ScrollToVerticalOffset(bottom - sv.ViewportHeight + 4);
        }
    }

    private void OnRowClick(object? sender, RoutedEventArgs e)
    {
        if (sender is FrameworkElement { DataContext: PickerRow row })
        {
            Picked?.Invoke(row.Value);
        }
    }

    private void OnRowMouseMove(object? sender, MouseEventArgs e)
    {
        // a move at an unchanged position comes from the list scrolling under a still cursor: it must not steal the highlight
        var p = e.GetPosition(this);
        // Position is taken relative to the whole picker, not the row, so it stays equal while
        // rows slide under a still cursor.
        if (_lastPointer is { } last && last == p)
        {
            return;
        }

        _lastPointer = p;

        if (sender is FrameworkElement { DataContext: PickerRow row })
        {
            // IndexOf matches by reference, so the row must be one of the objects currently in
            // _shown.
            Highlight(_shown.IndexOf(row), keyboard: false);
        }
    }

    private void Highlight(int index, bool keyboard)
    {
        // The old row is cleared before _highlight changes; clearing after would leave two rows
        // lit.
        if (_highlight >= 0 && _highlight < _shown.Count)
        {
            _shown[_highlight].Highlighted = false;
            _shown[_highlight].Keyboard = false;
        }

        // Any index outside the list, including -1, clears the highlight, and callers rely on this
        // to drop it.
        _highlight = index >= 0 && index < _shown.Count ? index : -1;

        if (_highlight < 0)
        {
            return;
        }

        _shown[_highlight].Highlighted = true;
        _shown[_highlight].Keyboard = keyboard;
    }

    /// <summary>A highlight the mouse left goes when the mouse leaves the list; a keyboard highlight stays.</summary>
    private void OnListMouseLeave(object sender, MouseEventArgs e)
    {
        // Only a mouse highlight is cleared; a keyboard highlight stays.
        if (_highlight >= 0 && _highlight < _shown.Count && !_shown[_highlight].Keyboard)
        {
            Highlight(-1, keyboard: false);
        }
    }

    private void SetShown(List<PickerRow> rows, int highlight)
    {
        // Flags are reset on the outgoing rows because row objects can be shown again later, for
        // example when switching back from seasons to episodes, and would keep a stale highlight.
        foreach (var old in _shown)
        {
            old.Highlighted = false;
            old.Keyboard = false;
        }

        _shown = rows;
        // Reset to -1 first so Highlight does not index the new list with an index from the old
        // one.
        _highlight = -1;
        List.ItemsSource = rows;

        // The opening highlight counts as a mouse highlight, so leaving the list with the mouse
        // clears it.
        Highlight(highlight, keyboard: false);
    }

    private void Move(int index)
    {
        if (_shown.Count == 0)
        {
            return;
        }

        Highlight(Math.Clamp(index, 0, _shown.Count - 1), keyboard: true);
        EnsureVisible(_highlight);
    }

    private void ShowTyped()
    {
        TypedPill.Visibility = _typed.Length > 0 ? Visibility.Visible : Visibility.Collapsed;
        // The text is set even while the pill is collapsed, so it is already current when the pill
        // reappears.
        TypedText.Text = "→ " + _typed;
    }

    private void BuildHints()
    {
        var hints = new List<PickerKeyHint>
        {
            new("↑↓", AuraStrings.Ui.PickerKeyMove),
            new("↵", AuraStrings.Ui.PickerKeySelect),
            new("esc", AuraStrings.Ui.PickerKeyClose),
        };

        if (_episodeMode)
        {
            hints.Add(new PickerKeyHint("0–9", AuraStrings.Ui.PickerKeyJump));
        }

        KeyHints.ItemsSource = hints;
    }

    /// <summary>
    /// Uses the UI culture so the header is upper-cased by the language's own casing rules.
    /// </summary>
    private static string Caps(string text) => text.ToUpper(CultureInfo.CurrentUICulture);

    private static DoubleAnimationUsingKeyFrames Spline(double from, double to, int ms, KeySpline spline)
    {
        var a = new DoubleAnimationUsingKeyFrames();
        // A discrete key frame at zero pins the start value, so the animation always begins at
        // "from" rather than at whatever value the property currently has.
        a.KeyFrames.Add(new DiscreteDoubleKeyFrame(from, KeyTime.FromTimeSpan(TimeSpan.Zero)));
        a.KeyFrames.Add(new SplineDoubleKeyFrame(to, KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(ms)), spline));
        return a;
    }
}

/// <summary>One row of the picker's list: a season or an episode.</summary>
public abstract class PickerRow : INotifyPropertyChanged
{
    private bool _highlighted;
    private bool _keyboard;

    protected PickerRow(int value) => Value = value;

    public int Value { get; }

    /// <summary>The row the owner marks as the current one.</summary>
    public bool Selected { get; init; }

    public bool Highlighted { get => _highlighted; set => Set(ref _highlighted, value); }

    /// <summary>Whether the highlight came from the keyboard rather than the mouse.</summary>
    public bool Keyboard { get => _keyboard; set => Set(ref _keyboard, value); }

    public string Status => Selected ? "selected" : "";

    protected void Set<T>(ref T field, T value, [CallerMemberName] string? name = null)
    {
        if (EqualityComparer<T>.Default.Equals(field, value))
        {
            return;
        }

        field = value;
        OnPropertyChanged(name);
    }

    protected void OnPropertyChanged(string? name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

    public event PropertyChangedEventHandler? PropertyChanged;
}

/// <summary>An episode row: number, title, meta line, still and watch progress.</summary>
public sealed class PickerEpisodeRow : PickerRow
{
    private string? _still;
    private string _title = "";
    private string _meta = "";

    public PickerEpisodeRow(int number) : base(number) { }

    /// <summary>The number the thumbnail shows when there is no still (<see cref="EpisodePickerRules.PlaceholderNumber"/>).</summary>
    public string PlaceholderNumber => EpisodePickerRules.PlaceholderNumber(Value);

    public string Title { get => _title; set => Set(ref _title, value); }

    public string Meta
    {
        get => _meta;
        set
        {
            // This early return is needed because MetaVisibility is raised by hand after Set, and
            // without it would fire even when nothing changed.
            if (_meta == value)
            {
                return;
            }

            Set(ref _meta, value);
            OnPropertyChanged(nameof(MetaVisibility));
        }
    }

    /// <summary>Keeps the meta line's space even while it is empty, so every row stays one height.</summary>
    public bool ReserveMeta { get; init; }

    /// <summary>
    /// Collapsed only when the meta is empty and no space is reserved.
    /// </summary>
    public Visibility MetaVisibility => !ReserveMeta && string.IsNullOrEmpty(_meta) ? Visibility.Collapsed : Visibility.Visible;

    public string? StillUrl { get => _still; set => Set(ref _still, value); }

    /// <summary>How much of the episode has been watched, 0–1.</summary>
    public double Progress { get; init; }

    /// <summary>
    /// Zero or negative progress hides the bar and the resume text.
    /// </summary>
    public bool HasProgress => Progress > 0;

    /// <summary>The resume text shown with the progress.</summary>
    public string? ContinueText { get; init; }
}

/// <summary>A season row of the open series.</summary>
public sealed class PickerSeasonRow : PickerRow
{
    public PickerSeasonRow(int season) : base(season) { }

    public string Title { get; init; } = "";

    public string Meta { get; init; } = "";

    /// <summary>The text on the season's small badge.</summary>
    public string? BadgeText { get; init; }

    public bool Ongoing { get; init; }
}

/// <summary>One key the picker answers, with its localized label.</summary>
public sealed record PickerKeyHint(string Key, string Label);
