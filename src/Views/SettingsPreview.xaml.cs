using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using Renteno.Config;
using Renteno.Helpers;
using Renteno.Iptv;
using Renteno.Models;
using Renteno.Storage;
using Renteno.ViewModels;

namespace Renteno.Views;

public partial class SettingsPreview : UserControl
{
    // The shelf badge marks a language the device does not read. On a Turkish
    // catalogue every title would carry it, so there it would read as noise.
    private const string PreviewForeignTag = "EN CC";
    /// <summary>
    /// Preview card width at scale 1; PreviewRoom caps it, so a scale of 1.5 gives 225 but the card
    /// stays at 196.
    /// </summary>
    private const double PreviewWidth = 150;
    private const double PreviewRoom = 196;

    private static readonly ContentItem PreviewTitle = new()
    {
        ImdbId = "tt0133093",
        Title = "The Matrix",
        Year = "1999",
        Type = "movie",
        ImdbRating = "8.7",
        PosterUrl = "https://image.tmdb.org/t/p/w500/dXNAPwY7VrqMAo51EKhhCJfaGb5.jpg",
        HasTurkishAudio = true,
        HasTurkishSubtitle = true,
        HasTurkishOriginal = false,
        ShelfBadge = AppConfig.DeviceLocale == "tr" ? null : PreviewForeignTag,
    };

    /// <summary>
    /// Fixed sample for the live tile; its labels and art ratio come from the stored live settings
    /// when painted.
    /// </summary>
    private static readonly ContentItem LiveSample = new()
    {
        ImdbId = "iptv:preview",
        Title = "DMAX HD",
        Type = "movie",
        PosterUrl = "pack://application:,,,/Assets/dmax-preview.jpg",
    };

    public SettingsPreview()
    {
        InitializeComponent();
        Header.Text = AuraStrings.Ui.PreviewTitle.ToUpper(CultureInfo.CurrentUICulture);
        Card.Content = new CardVM { Item = PreviewTitle };
        LiveHeader.Text = Localized.Ui.IptvTabLive.ToUpper(CultureInfo.CurrentUICulture);
        // Size runs before PaintLive because the live card copies Card.Width.
        Size();
        // Painted once here and again on Loaded, because store changes while the control was
        // unloaded were not heard.
        PaintLive();
        // The picker sits in General, off-screen in most scrolls, so the sample
        // must follow the preference rather than wait for the next repaint.
        Loaded += (_, _) =>
        {
            // Subscriptions are made on Loaded and dropped on Unloaded, so a control that leaves
            // the tree is not kept alive by the static stores.
            DisplayPrefs.Current.PropertyChanged += OnPrefsChanged;
            IptvStore.Changed += PaintLive;
            PaintLive();
        };
        Unloaded += (_, _) =>
        {
            DisplayPrefs.Current.PropertyChanged -= OnPrefsChanged;
            IptvStore.Changed -= PaintLive;
        };
    }

    private void OnPrefsChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Only the poster scale changes the preview; other preferences are ignored here.
        if (e.PropertyName == nameof(DisplayPrefs.PosterScale))
        {
            Size();
            // The live card's width follows the main card, so it has to be repainted after a
            // resize.
            PaintLive();
        }
    }

    private void Size()
    {
        Card.Width = Math.Min(PreviewWidth * DisplayPrefs.Current.PosterScale, PreviewRoom);
    }

    // A second frame under the first, drawn the way the shelf row will be.
    private void PaintLive()
    {
        // With no account there is nothing to show, and the old sample is dropped rather than left
        // hidden.
        if (IptvStore.Account == null)
        {
            LiveSection.Visibility = Visibility.Collapsed;
            LiveCard.Content = null;
            return;
        }
        var format = IptvStore.LiveFormat;
        LiveCard.Width = Card.Width;
        LiveCard.Content = new CardVM
        {
            Item = LiveSample,
            LabelsOverride = IptvStore.LiveNames,
            ArtRatio = IptvLiveLayout.Ratio(format),
        };
        LiveSection.Visibility = Visibility.Visible;
    }
}
