/*
 * Supplies the three strings of the startup-channel setting in the device's language. Ui picks an
 * entry from a fixed per-language table keyed by AppConfig.DeviceLocale and falls back to English
 * when there is no match.
 */
using System.Collections.Generic;

namespace Renteno.Config;

public sealed record StartupChannelStrings
{
    public required string Title { get; init; }
    public required string None { get; init; }
    public required string Hint { get; init; }

    /// <summary>
    /// The value is recomputed on every read, so a changed DeviceLocale shows at once. The lookup
    /// is an exact, case-sensitive key match, so "ja" or "en-US" finds nothing and returns the
    /// English entry.
    /// </summary>
    public static StartupChannelStrings Ui =>
        Table.TryGetValue(AppConfig.DeviceLocale, out var found) ? found : Table["en"];

    /// <summary>
    /// The keys are lowercase two-letter codes. The "en" entry must stay, because Ui indexes it
    /// directly and would throw KeyNotFoundException without it. A new language must set all three
    /// properties, since each one is required.
    /// </summary>
    private static readonly Dictionary<string, StartupChannelStrings> Table = new()
    {
        ["en"] = new()
        {
            Title = "Startup channel",
            None = "None",
            Hint = "This channel plays when the app opens",
        },
        ["tr"] = new()
        {
            Title = "Açılış kanalı",
            None = "Yok",
            Hint = "Uygulama açılınca bu kanal oynar",
        },
        ["ar"] = new()
        {
            Title = "قناة البدء",
            None = "لا شيء",
            Hint = "تُشغَّل هذه القناة عند فتح التطبيق",
        },
        ["de"] = new()
        {
            Title = "Startkanal",
            None = "Keiner",
            Hint = "Dieser Kanal läuft, wenn die App geöffnet wird",
        },
        ["es"] = new()
        {
            Title = "Canal de inicio",
            None = "Ninguno",
            Hint = "Este canal se reproduce al abrir la aplicación",
        },
        ["fr"] = new()
        {
            Title = "Chaîne de démarrage",
            None = "Aucune",
            Hint = "Cette chaîne est lue à l'ouverture de l'application",
        },
        ["id"] = new()
        {
            Title = "Saluran awal",
            None = "Tidak ada",
            Hint = "Saluran ini diputar saat aplikasi dibuka",
        },
        ["it"] = new ()
        {
            Title = "Canale di avvio",
            None = "Nessuno",
            Hint = "Questo canale parte all'apertura dell'app",
        },
        ["pt"] = new()
        {
            Title = "Canal inicial",
            None = "Nenhum",
            Hint = "Este canal é reproduzido quando o app é aberto",
        },
        ["ru"] = new()
        {
            Title = "Стартовый канал",
            None = "Нет",
            Hint = "Этот канал включается при запуске приложения",
        },
    };
}
