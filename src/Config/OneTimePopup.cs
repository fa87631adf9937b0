/*
 * Supplies per-language UI labels from two static tables keyed by a locale code: one for favorite
 * actors and poster tags, one for the detail view's read-more text. Each record's static Ui
 * property returns the entry matching AppConfig.DeviceLocale, or the "en" entry when that code is
 * missing. Ui is computed on every read, so a changed DeviceLocale takes effect on the next
 * access.
 */
namespace Renteno.Config;

/// <summary>
/// Labels for favorite actors and the poster language tag with its four corner positions. Corner
/// maps a PosterTagCorner to one of these labels; any value other than TopLeft, TopRight or
/// BottomLeft, including an undefined enum value, gets the bottom-right label.
/// </summary>
public sealed record FavPeopleTagStrings
{
/// <summary>
/// Keys use the default case-sensitive string comparer, so a locale such as "EN" or "en-US" finds
/// no match and falls back to English.
/// </summary>
static readonly Dictionary<string, FavPeopleTagStrings> Table = new()
{
["en"] = new()
{
FavoriteActors = "Favorite Actors",
InFavorites = "In Favorites",
PosterTags = "Language tags on posters",
TagTopLeft = "Top left",
TagTopRight = "Top right",
TagBottomLeft = "Bottom left",
TagBottomRight = "Bottom right",
},

["tr"] = new()
{
FavoriteActors = "Favori Oyuncular",
InFavorites = "Favorilerde",
PosterTags = "Posterde TR Dub / TR CC etiketi",
TagTopLeft = "Sol üst",
TagTopRight = "Sağ üst",
TagBottomLeft = "Sol alt",
TagBottomRight = "Sağ alt",
},

["es"] = new()
{
FavoriteActors = "Actores Favoritos",
InFavorites = "En favoritos",
PosterTags = "Etiquetas de idioma en los pósters",
TagTopLeft = "Arriba izq.",
TagTopRight = "Arriba der.",
TagBottomLeft = "Abajo izq.",
TagBottomRight = "Abajo der.",
},

["fr"] = new()
{
FavoriteActors = "Acteurs Favoris",
InFavorites = "Dans les favoris",
PosterTags = "Étiquettes de langue sur les affiches",
TagTopLeft = "Haut gauche",
TagTopRight = "Haut droite",
TagBottomLeft = "Bas gauche",
TagBottomRight = "Bas droite",
},

["de"] = new()
{
FavoriteActors = "Lieblingsschauspieler",
InFavorites = "In Favoriten",
PosterTags = "Sprach-Labels auf Postern",
TagTopLeft = "Oben links",
TagTopRight = "Oben rechts",
TagBottomLeft = "Unten links",
TagBottomRight = "Unten rechts",
},

["it"] = new()
{
FavoriteActors = "Attori Preferiti",
InFavorites = "Nei preferiti",
PosterTags = "Etichette della lingua sui poster",
TagTopLeft = "Alto sx",
TagTopRight = "Alto dx",
TagBottomLeft = "Basso sx",
TagBottomRight = "Basso dx",
},

["pt"] = new()
{
FavoriteActors = "Atores Favoritos",
InFavorites = "Nos favoritos",
PosterTags = "Etiquetas de idioma nos pôsteres",
TagTopLeft = "Sup. esq.",
TagTopRight = "Sup. dir.",
TagBottomLeft = "Inf. esq.",
TagBottomRight = "Inf. dir.",
},

["id"] = new()
{
FavoriteActors = "Aktor Favorit",
InFavorites = "Di favorit",
PosterTags = "Label bahasa di poster",
TagTopLeft = "Kiri atas",
TagTopRight = "Kanan atas",
TagBottomLeft = "Kiri bawah",
TagBottomRight = "Kanan bawah",
},

["ar"] = new()
{
FavoriteActors = "الممثلون المفضلون",
InFavorites = "في المفضلة",
PosterTags = "وسوم اللغة على الملصقات",
TagTopLeft = "أعلى اليسار",
TagTopRight = "أعلى اليمين",
TagBottomLeft = "أسفل اليسار",
TagBottomRight = "أسفل اليمين",
},

["ru"] = new()
{
FavoriteActors = "Избранные Актёры",
InFavorites = "В избранном",
PosterTags = "Языковые метки на постерах",
TagTopLeft = "Слева вверху",
TagTopRight = "Справа вверху",
TagBottomLeft = "Слева внизу",
TagBottomRight = "Справа внизу",
},
};

/// <summary>
/// Every label is required, so a new property here must be set in each table entry or the
/// initializers will not compile.
/// </summary>
public required string FavoriteActors { get; init; }
public required string InFavorites { get; init; }
public required string PosterTags { get; init; }
public required string TagTopLeft { get; init; }
public required string TagTopRight { get; init; }
public required string TagBottomLeft { get; init; }
public required string TagBottomRight { get; init; }

/// <summary>
/// Corner'a göre tag string'i.
/// </summary>
public string Corner(Renteno.Storage.PosterTagCorner corner) => corner switch
{
Renteno.Storage.PosterTagCorner.TopLeft => TagTopLeft,
Renteno.Storage.PosterTagCorner.TopRight => TagTopRight,
Renteno.Storage.PosterTagCorner.BottomLeft => TagBottomLeft,
_ => TagBottomRight,
};

/// <summary>
/// For example, a DeviceLocale of "de" returns the German entry, while "ja" returns the "en" entry.
/// </summary>
public static FavPeopleTagStrings Ui =>
Table.TryGetValue(AppConfig.DeviceLocale, out var v) ? v : Table["en"];
}

public sealed record DetailStrings
{
/// <summary>
/// Same keys and fallback rule as the favorite-actors table, but the two tables are separate. A
/// locale added to only one of them falls back to English in the other.
/// </summary>
static readonly Dictionary<string, DetailStrings> Table = new()
{
["en"] = new() { ReadMore = "Read more" },
["tr"] = new() { ReadMore = "Devamını oku" },
["es"] = new() { ReadMore = "Leer más" },
["fr"] = new() { ReadMore = "Lire la suite" },
["de"] = new() { ReadMore = "Weiterlesen" },
["it"] = new() { ReadMore = "Leggi di più" },
["pt"] = new() { ReadMore = "Ler mais" },
["id"] = new() { ReadMore = "Baca selengkapnya" },
["ar"] = new() { ReadMore = "اقرأ المزيد" },
["ru"] = new() { ReadMore = "Читать далее" },
};

public required string ReadMore { get; init; }

public static DetailStrings Ui =>
Table.TryGetValue(AppConfig.DeviceLocale, out var v) ? v : Table["en"];
}
