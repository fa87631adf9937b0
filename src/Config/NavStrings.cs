/*
 * Holds the rail labels in ten languages. Ui looks up AppConfig.DeviceLocale in a static table
 * filled once, when the type is first used, and returns that row, or the English one when the code
 * is absent. DeviceLocale is read once, so the labels stay the same for the whole run.
 */
using System.Collections.Generic;

namespace Renteno.Config;

/// <summary>
/// Labels for the main window's rail, one record per language code, read through Ui. Music has its
/// label in MusicStrings.
/// </summary>
public sealed record NavStrings
{
    /// <summary>
    /// Each member is a required init-only string, so every row in Table must assign all eight to
    /// compile, and a new rail label has to be added to all ten rows.
    /// </summary>
    public required string Movies { get; init; }
    public required string Series { get; init; }
    public required string Anime { get; init; }
    /// <summary>
    /// The member is Short, but most rows give a plural, for example "Shorts" in English and
    /// "Kısalar" in Turkish.
    /// </summary>
    public required string Short { get; init; }
    /// <summary>
    /// Every row keeps "IPTV" untranslated.
    /// </summary>
    public required string Iptv { get; init; }
    public required string Search { get; init; }
    public required string Library { get; init; }
    public required string Settings { get; init; }

    /// <summary>
    /// Falls back to the English row whenever AppConfig.DeviceLocale has no entry.
    /// </summary>
    public static NavStrings Ui =>
        Table.TryGetValue(AppConfig.DeviceLocale, out var found) ? found : Table["en"];

    /// <summary>
    /// Keys are lowercase codes as DeviceLocale yields them. A Spanish UI culture gives "es" and
    /// the Search label "Buscar", while a Japanese one, absent here, gets "Search" from the "en"
    /// row. The "en" key must stay, because Ui indexes it directly.
    /// </summary>
    private static readonly Dictionary<string, NavStrings> Table = new()
    {
        ["en"] = new()
        {
            Movies = "Movies", Series = "Series", Anime = "Anime", Short = "Shorts",
            Iptv = "IPTV", Search = "Search", Library = "Library", Settings = "Settings",
        },
        ["tr"] = new()
        {
            Movies = "Filmler", Series = "Diziler", Anime = "Anime", Short = "Kısalar",
            Iptv = "IPTV", Search = "Ara", Library = "Kitaplık", Settings = "Ayarlar",
        },
        ["ar"] = new()
        {
            Movies = "أفلام", Series = "مسلسلات", Anime = "أنمي", Short = "قصيرة",
            Iptv = "IPTV", Search = "بحث", Library = "المكتبة", Settings = "الإعدادات",
        },
        ["de"] = new()
        {
            Movies = "Filme", Series = "Serien", Anime = "Anime", Short = "Shorts",
            Iptv = "IPTV", Search = "Suche", Library = "Bibliothek", Settings = "Einstellungen",
        },
        ["es"] = new()
        {
            Movies = "Películas", Series = "Series", Anime = "Anime", Short = "Cortos",
            Iptv = "IPTV", Search = "Buscar", Library = "Biblioteca", Settings = "Ajustes",
        },
        ["fr"] = new()
        {
            Movies = "Films", Series = "Séries", Anime = "Anime", Short = "Courts",
            Iptv = "IPTV", Search = "Recherche", Library = "Bibliothèque", Settings = "Réglages",
        },
        ["id"] = new()
        {
            Movies = "Film", Series = "Serial", Anime = "Anime", Short = "Pendek",
            Iptv = "IPTV", Search = "Cari", Library = "Pustaka", Settings = "Pengaturan",
        },
        ["it"] = new()
        {
            Movies = "Film", Series = "Serie", Anime = "Anime", Short = "Corti",
            Iptv = "IPTV", Search = "Cerca", Library = "Libreria", Settings = "Impostazioni",
        },
        ["pt"] = new()
        {
            Movies = "Filmes", Series = "Séries", Anime = "Anime", Short = "Curtas",
            Iptv = "IPTV", Search = "Buscar", Library = "Biblioteca", Settings = "Configurações",
        },
        ["ru"] = new()
        {
            Movies = "Фильмы", Series = "Сериалы", Anime = "Аниме", Short = "Короткие",
            Iptv = "IPTV", Search = "Поиск", Library = "Библиотека", Settings = "Настройки",
        },
    };
}
