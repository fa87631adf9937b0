namespace Renteno.Helpers;

/// <summary>A page the main window's rail leads to; NavIds gives each its saved id.</summary>
public enum NavDestination { Movies, Series, Anime, Short, Iptv, Music, Search, Library, Settings }
