using System;
using System.Windows;
using System.Windows.Controls;

namespace Renteno.Helpers;

// Shared layout dimensions, named once. Pixels at 100% DPI.
public static class AuraLayout {
	public const double SidebarWidth = 224;
	public const double RailIcon = 18;
	public const double RailBarWidth = 3;
	public const double RailBarHeight = 22;
	public const double RailBarOutset = 2;
	public const double CaptionButtonHeight = 34;
	public const double CaptionButtonWidth = 46;
	public const double PageTop = 28;
	// Drag band over the caption area at the window top.
	public const double CaptionDragHeight = 28;
	public const double PageRight = 24;
	public const double PageLeft = 36;
	public const double RowsLeft = 40;
	public const double PersonBioGap = 44;
	public const double HeroHeight = 400;
	public const double HeroBackdropHeight = 560;
	public const double HeroChipsRow = 54;
	public const double CardWidth = 132;
	public const double CardGap = 18;
	public const double CardRowGap = 22;
	public const double PosterMarkGap = 4;
	/// <summary>
	/// The seek pop scales to 1.18× over 180 ms. SeekPopPeak is the fraction of that time where the
	/// peak falls.
	/// </summary>
	public const double SeekPopScale = 1.18;
	public const double SeekPopMs = 180;
	public const double SeekPopPeak = 0.4;
	// Vertical gap between adjacent category rows (posters and music).
	public const double CategoryRowGap = 24;
	public const double MusicCardWidth = 240;
	public const double MusicCardHeight = 135;
	// Episode carousels: shared card size.
	public const double EpisodeCardWidth = 240;
	public const double EpisodeCardGap = 16;
	// Layout room beyond a focused card so the ring and lift never clip.
	// Room adds 3px of slack for the focus lift.
	public const double RingOutset = 5;
	/// <summary>
	/// Right now RingRoom is 8.
	/// </summary>
	public const double RingRoom = RingOutset + 3;
	public const double PlayerBottomSide = 48;
	public const double PlayerBottomInset = 26;
	public const double PlayerEpisodeStripGap = 6;
	public const double PlayerEpisodeStripSlideMs = 250;
	public const double PickerGap = 8;
	public const double PickerEdge = 16;
	// Category page controls: switch, sort/filter pills and chips.
	public const double CategoryPillHeight = 38;
	public const double CategoryChipHeight = 30;
	public const double CategorySortMenuWidth = 300;
	public const double CategoryFilterMenuWidth = 408;
	public const double CategorySwitchWidth = 46;
	public const double CategorySwitchHeight = 28;
	public const double CategorySwitchThumb = 22;
	public const double CategoryChipGap = 8;
	public const double CategoryMenuShadowBlur = 32;
	/// <summary>
	/// Read by AuraParts.CategoryMenuShadow as the blur radius and shadow depth.
	/// </summary>
	public const double CategoryMenuShadowDepth = 12;
	// Player side panels.
	public const double PlayerSidePanelWidth = 380;
	public const double PanelPadEdge = 22;
	public const double PanelPadTop = 26;
	// Live page: category column and menu widths.
	public const double LiveCategoryColumnWidth = 236;
	public const double LiveMenuWidth = 616;
	// The vertical bands behind the player's floating chrome: a dark gradient fading
	// to transparent downward from the top, and upward from the bottom.
	public const double PlayerTopBand = 112;
	public const double PlayerBottomBand = 150;
	// The skip buttons' offset from the middle play button.
	public const double CenterTransportGap = 44;
	// Live thumbnail sizes.
	public const double LiveThumbLandscapeWidth = 62;
	public const double LiveThumbLandscapeHeight = 35;
	public const double LiveThumbSquare = 43;
	public const double LiveThumbPosterWidth = 32;
	public const double LiveThumbPosterHeight = 48;

	/// <summary>
	/// The GridLength and Thickness values are built once and shared. Anything that changes one
	/// changes it for every user.
	/// </summary>
	public static GridLength SidebarColumnWidth { get; } = new GridLength(SidebarWidth);
	public static Thickness RailPadding { get; } = new Thickness(12, 52, 12, 12);
	public static Thickness PagePadding { get; } = new Thickness(PageLeft, PageTop, PageRight, 0);
	public static Thickness RowsPadding { get; } = new Thickness(RowsLeft, 0, PageRight, 0);
	/// <summary>
	/// The left 5 is sized to the ring outset so a focused card's ring isn't clipped.
	/// </summary>
	public static Thickness GridPresenterMargin { get; } = new Thickness(5, 0, PageRight, 40);
	public static Thickness CategoryGridMargin { get; } = new Thickness(5, 5, PageRight, 40);
	public static Thickness IptvGridPadding { get; } = new Thickness(26, 0, 14, 0);
	public static Thickness IptvChipsMargin { get; } = new Thickness(36, 18, PageRight, 0);
	public static Thickness DetailPadding { get; } = new Thickness(PageLeft, PageTop, PageRight, 40);
	public static Thickness PersonFilmographyMargin { get; } = new Thickness(44, 0, 0, 0);
	public static GridLength HeroRowHeight { get; } = new GridLength(HeroHeight);
	/// <summary>
	/// The hero carousel advances every 4 seconds.
	/// </summary>
	public static readonly TimeSpan HeroInterval = TimeSpan.FromMilliseconds(4000);
	public static Thickness HeroHeroMargin { get; } = new Thickness(40, 0, PageRight, 0);
	public static Thickness MusicCardMargin { get; } = new Thickness(0, 0, 18, 0);
	public static Thickness MusicRowPadding { get; } = new Thickness(40, 6, PageRight, 6);
	public static Thickness MusicHeadingMargin { get; } = new Thickness(40, 22, PageRight, 6);
	/// <summary>
	/// The negative right margin lets the strip run 40px past its container, matching RowsLeft.
	/// </summary>
	public static Thickness EpisodeStripMargin { get; } = new Thickness(-3, 19, -40, 0);
	// Headroom so a focused card's scale stays clear of the row above.
	public static Thickness EpisodeStripRoom { get; } = new Thickness(8, 8, 0, 0);
	public static Thickness EpisodeCardMargin { get; } = new Thickness(0, 0, EpisodeCardGap, 0);
	// .player-bottom 48px sides.
	public static Thickness PlayerBottomControlsMargin { get; } = new Thickness(PlayerBottomSide, 0, PlayerBottomSide, PlayerBottomInset);
	public static Thickness PlayerEpisodeStripMargin { get; } = new Thickness(40, 0, 40, PlayerBottomInset);
	public static Thickness CategoryChipsMargin { get; } = new Thickness(38, 18, 0, -6);
	public static Thickness PlayerSidePanelPadding { get; } = new Thickness(PanelPadEdge, PanelPadTop, PanelPadEdge, PanelPadTop);
	/// <summary>
	/// Its width is equal to PlayerSidePanelWidth but isn't tied to it.
	/// </summary>
	public static GridLength LiveListColumn { get; } = new GridLength(380);
	public static GridLength LiveCategoryColumn { get; } = new GridLength(LiveCategoryColumnWidth);
}
