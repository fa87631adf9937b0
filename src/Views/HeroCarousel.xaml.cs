/*
 * Rotates through a view model's hero entries, cross-fading one layer per entry, updating the
 * title, overview and chips, and keeping a row of clickable dot indicators in step. Attaching a
 * model wires change handlers on its entries, rebuilds the dots, shows the first slide and
 * restarts the timer. Attaching happens when the DataContext changes and again when the model
 * reports a rewind. Every slide change goes through Show, which owns _index and repaints the
 * layers, the text and the dots. Restart decides whether the auto-advance timer runs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using Renteno.ViewModels;

namespace Renteno.Views;

public partial class HeroCarousel : UserControl
{
    private static readonly Duration Fade = new(TimeSpan.FromMilliseconds(900));

    /// <summary>
    /// Each tick advances one slide; Restart starts the timer and Unloaded stops it.
    /// </summary>
    private readonly System.Windows.Threading.DispatcherTimer _timer = new()
    {
        Interval = Helpers.AuraLayout.HeroInterval
    };

    private HeroVM? _vm;
    /// <summary>
    /// Index of the visible slide; Attach resets it to 0 and Show clamps it into range.
    /// </summary>
    private int _index;
    private bool _hover;
    private Window? _host;
    /// <summary>
    /// Built on the first PaintDots and reused for whichever dot is active.
    /// </summary>
    private DropShadowEffect? _dotGlow;

    public HeroCarousel()
    {
        InitializeComponent();
        PlayLabel.Text = Config.Localized.Ui.Play;
        _timer.Tick += (_, _) => Step(1);
        DataContextChanged += (_, _) => Attach(DataContext as HeroVM);
        Loaded += (_, _) =>
        {
            Helpers.AuraTheme.Changed += OnThemeChanged;
            // Pause while the host window is minimized, and resume when it is restored.
            _host = Window.GetWindow(this);
            if (_host != null) _host.StateChanged += OnHostStateChanged;
            Restart();
        };
        Unloaded += (_, _) =>
        {
            Helpers.AuraTheme.Changed -= OnThemeChanged;
            if (_host != null) _host.StateChanged -= OnHostStateChanged;
            _host = null;
            _timer.Stop();
        };
        IsVisibleChanged += (_, _) => Restart();
        // Layer containers may not exist yet when Show first runs, so the current slide is
        // re-applied once the generator creates them.
        Layers.ItemContainerGenerator.StatusChanged += (_, _) => Show(_index, false);
    }

    private void Attach(HeroVM? vm)
    {
        // Unhooking first also keeps OnRewound, which re-attaches the same model, from subscribing
        // twice.
        if (_vm != null)
        {
            foreach (var entry in _vm.Entries) entry.PropertyChanged -= OnEntryChanged;
            _vm.Rewound -= OnRewound;
        }
        _vm = vm;
        _index = 0;
        if (vm != null)
        {
            foreach (var entry in vm.Entries) entry.PropertyChanged += OnEntryChanged;
            vm.Rewound += OnRewound;
        }
        // Details is shown when there is no model or the model supplies an Open callback.
        DetailsButton.Visibility = vm == null || vm.Open != null ? Visibility.Visible : Visibility.Collapsed;
        // Banners bake their own wordmark; the label stack would draw it a second time.
        var textVis = vm == null || vm.TextRows ? Visibility.Visible : Visibility.Collapsed;
        ChipsHost.Visibility = textVis;
        OverviewText.Visibility = textVis;
        BuildDots();
        Show(0, false);
        Restart();
    }

    // Entry details can change after the slide is shown; only the current one needs redrawing.
    private void OnEntryChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (_vm == null || _index >= _vm.Entries.Count || sender != _vm.Entries[_index]) return;
        DrawText(_vm.Entries[_index]);
    }

    private void OnThemeChanged() => Show(_index, false);

    // A swapped dataset can come back at a different size and with other entries, so the model is
    // attached again: handlers on the new entries, dots rebuilt, the first slide shown.
    private void OnRewound() => Attach(_vm);

    private void OnHostStateChanged(object? sender, EventArgs e) => Restart();

    private void Restart()
    {
        _timer.Stop();
        // Stopping first means any blocking condition leaves the timer off, and a later Start
        // begins a full interval again.
        if (!IsLoaded || !IsVisible || _host?.WindowState == WindowState.Minimized) return;
        if (_hover || _vm is not { Entries.Count: > 1 }) return;
        _timer.Start();
    }

    private void OnHoverChanged(object sender, MouseEventArgs e)
    {
        _hover = Root.IsMouseOver;
        Restart();
    }

    private void Step(int delta)
    {
        if (_vm is not { Entries.Count: > 1 } vm) return;
        // Adding Count before the modulo keeps backward steps non-negative: with 3 entries at
        // index 0, delta -1 gives (0 - 1 + 3) % 3 = 2.
        Show((_index + delta + vm.Entries.Count) % vm.Entries.Count, true);
        Restart();
    }

    private void Show(int index, bool animate)
    {
        if (_vm is not { Entries.Count: > 0 } vm) return;
        // The clamp covers an index left over from a longer entry list.
        _index = Math.Clamp(index, 0, vm.Entries.Count - 1);
        // Visible-layer opacity comes from the theme, or 0.85 if the resource is missing or not a
        // double.
        var shown = TryFindResource("Aura.HeroOpacity") is double opacity ? opacity : 0.85;
        for (var i = 0; i < vm.Entries.Count; i++)
        {
            if (Layers.ItemContainerGenerator.ContainerFromIndex(i) is not UIElement cell) continue;
            var target = i == _index ? shown : 0.0;
            if (animate) cell.BeginAnimation(OpacityProperty, new DoubleAnimation(target, Fade));
            else { cell.BeginAnimation(OpacityProperty, null); cell.Opacity = target; }
        }
        DrawText(vm.Entries[_index]);
        PaintDots();
    }

    private void OnPlay(object sender, RoutedEventArgs e)
    {
        // Nothing happens unless the model supplies Play and the index is still within the
        // entries.
        if (_vm is { Play: { } play } vm && _index < vm.Entries.Count) play(vm.Entries[_index]);
    }

    private void OnDetails(object sender, RoutedEventArgs e)
    {
        if (_vm is { Open: { } open } vm && _index < vm.Entries.Count) open(vm.Entries[_index]);
    }

    private void DrawText(HeroEntry entry)
    {
        TitleText.Text = entry.Title;
        OverviewText.Text = entry.Overview;
        ChipsHost.ItemsSource = entry.Chips;
    }

    private void BuildDots()
    {
        Dots.Children.Clear();
        // A single entry gets no dots; clearing first drops dots from an earlier model.
        if (_vm is not { Entries.Count: > 1 } vm) return;
        for (var i = 0; i < vm.Entries.Count; i++)
        {
            // The for-loop variable is shared by all iterations, so each handler needs its own
            // copy.
            var captured = i;
            var pill = new Border { Height = 6, Width = 6, CornerRadius = new CornerRadius(3) };
            // The transparent padded border widens the click area around the 6-pixel pill, and its
            // background makes it hit-testable.
            var hit = new Border
            {
                Padding = new Thickness(3, 6, 3, 6),
                Cursor = Cursors.Hand,
                Background = Brushes.Transparent,
                Child = pill
            };
            // Restart after a manual jump gives the chosen slide a full interval.
            hit.MouseLeftButtonUp += (_, _) => { Show(captured, true); Restart(); };
            Dots.Children.Add(hit);
        }
    }

    private void PaintDots()
    {
        _dotGlow ??= new DropShadowEffect
        {
            Color = (Color)FindResource("BrandEndColor"), BlurRadius = 8, ShadowDepth = 0, Opacity = 0.7
        };
        for (var i = 0; i < Dots.Children.Count; i++)
        {
            if (Dots.Children[i] is not Border { Child: Border pill }) continue;
            var on = i == _index;
            // The active pill widens to 22 over 400 ms, and the others shrink back to 6.
            pill.BeginAnimation(WidthProperty, new DoubleAnimation(on ? 22 : 6,
                new Duration(TimeSpan.FromMilliseconds(400))));
            if (on) pill.Background = (Brush)FindResource("BrandGradientH");
            else pill.SetResourceReference(Border.BackgroundProperty, "Aura.Ink3");
            pill.Effect = on ? _dotGlow : null;
        }
    }
}
