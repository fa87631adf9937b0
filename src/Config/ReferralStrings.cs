/*
 * Supplies fixed per-language text for the referral screens as immutable records held in one
 * static dictionary keyed by language tag. The For lookup does an exact key match against that
 * dictionary and falls back to the "en" record on any miss. Ui runs the same lookup for the device
 * locale each time it is read, so it reflects the value of that setting at the moment of access.
 * Error turns a ReferralEntryError value into one of the Err* strings of whichever record it is
 * called on. Because every property is required, the compiler rejects a table entry that leaves
 * any string out, so each language carries the full set.
 */
namespace Renteno.Config;

/// <summary>
/// Fixed UI copy for the referral screens, keyed off the SAME BCP-47 code the launcher
/// resource system uses (<see cref="AppConfig.DeviceLocale"/>) so both always agree. Kept in C#
/// so these render with no network at all (you can't fetch the strings telling the user the
/// fetch failed).
/// </summary>
public sealed record ReferralStrings
{
    // Entry panel
    public required string Header { get; init; }
    /// <summary>
    /// A plain label with no placeholder. Like every string here except ShareText and
    /// EnterCodeHint, it contains no braces and can be shown as is, without string.Format.
    /// </summary>
    public required string GetCode { get; init; }
    /// <summary>
    /// The PIN length of 4 is written into the text of every one of the ten translations below.
    /// Nothing derives it from a constant, so a change to that length has to be repeated by hand in
    /// each entry of Table.
    /// </summary>
    public required string GetCodeHint { get; init; }

    // Panel after the code exists
    public required string YourCode { get; init; }
    /// <summary>
    /// Copy holds the action text and Copied holds the past-tense text. Neither takes an argument,
    /// so the code being copied is never embedded in either string.
    /// </summary>
    public required string Copy { get; init; }
    /// <summary>
    /// Kept as its own property rather than built from Copy, because several translations change
    /// the word form rather than adding a suffix (for example "Copier le code" and "Copié").
    /// </summary>
    public required string Copied { get; init; }
    /// <summary>
    /// Shares no text with ShareText. The label and the message are looked up separately from the
    /// same record, so changing one never changes the other.
    /// </summary>
    public required string Share { get; init; }
    /// <summary>
    /// A short, placeholder-free heading kept apart from ShareText. A caller that needs both a
    /// title and a body gets them from the same record without splitting the formatted message.
    /// </summary>
    public required string ShareTitle { get; init; }

    /// <summary>Share template; <c>{0}</c> is the referral code.</summary>
    public required string ShareText { get; init; }

    /// <summary>
    /// Label only. The explanation of what the PIN is for lives in ChangePinHint and PinHint.
    /// </summary>
    public required string ChangePin { get; init; }
    /// <summary>
    /// ChangePinHint and PinHint both contain the web sign-in path as literal text. Within each
    /// entry the two name the same path, so a change to that path means editing both properties in
    /// all ten entries.
    /// </summary>
    public required string ChangePinHint { get; init; }
    /// <summary>
    /// Plain confirmation text with no placeholder. It is identical in meaning across entries, and
    /// only the wording differs per language.
    /// </summary>
    public required string PinChanged { get; init; }
    /// <summary>
    /// Label only, with no formatting and no count or number inserted.
    /// </summary>
    public required string Stats { get; init; }

    // PIN dialog
    public required string PinHint { get; init; }

    // Enter-a-code dialog
    public required string EnterCode { get; init; }
    /// <summary>
    /// Holds a {0} placeholder, as ShareText does. Both are meant for string.Format. For example,
    /// string.Format(ShareText, "123456") gives "Join Renteno with my referral code: 123456" plus
    /// a newline and the link. Calling string.Format without an argument throws FormatException. A
    /// literal brace added in any translation must be doubled.
    /// </summary>
    public required string EnterCodeHint { get; init; }
    /// <summary>
    /// The five bullets are literal characters, not a placeholder. The entered code is never put
    /// into this text, and it reads the same whatever code was entered or however long it was.
    /// </summary>
    public required string Entered { get; init; }
    /// <summary>
    /// PromptTitle and PromptBody form the question and instruction of the enter-a-code dialog.
    /// Neither holds a placeholder, so neither needs string.Format.
    /// </summary>
    public required string PromptTitle { get; init; }
    /// <summary>
    /// Phrased as an instruction to type a friend's code. Unlike EnterCodeHint, it carries no
    /// deadline and no argument.
    /// </summary>
    public required string PromptBody { get; init; }
    /// <summary>
    /// Submit and Skip are the two button labels of that dialog. They are stored separately per
    /// language, so their lengths can differ widely, for example "Send" versus "Überspringen".
    /// </summary>
    public required string Submit { get; init; }
    /// <summary>
    /// Plain text. Nothing in this type ties Skip to any stored state; it is only a label.
    /// </summary>
    public required string Skip { get; init; }
    /// <summary>
    /// Success text with no placeholder. It does not include the code that was saved.
    /// </summary>
    public required string Saved { get; init; }

    // Toasts
    public required string Loading { get; init; }
    /// <summary>
    /// LoadFailed and ClaimFailed are generic messages with no detail. The specific reasons for a
    /// rejected entry live in the Err* strings chosen through Error.
    /// </summary>
    public required string LoadFailed { get; init; }
    /// <summary>
    /// Distinct from ErrUnknown even though both read as a generic retry message. Each is read
    /// through its own property, so changing one leaves the other as it was.
    /// </summary>
    public required string ClaimFailed { get; init; }

    // Error codes -> user-facing text
    public required string ErrInvalidFormat { get; init; }
    /// <summary>
    /// ErrInvalidFormat through ErrNetwork each back exactly one named arm of Error. Renaming or
    /// removing one of these properties means editing that arm as well.
    /// </summary>
    public required string ErrNotFound { get; init; }
    /// <summary>
    /// Selected when Error receives OwnCode. The wording in each language is a refusal, not a retry
    /// prompt.
    /// </summary>
    public required string ErrOwnCode { get; init; }
    /// <summary>
    /// ErrAlreadyEntered and ErrDeviceAlreadyReferred are separate arms of Error. A caller
    /// reporting either value gets its own sentence, even though both describe an earlier referral
    /// on the device.
    /// </summary>
    public required string ErrAlreadyEntered { get; init; }
    /// <summary>
    /// Returned for DeviceAlreadyReferred. It has no placeholder, so no device details appear in
    /// the text.
    /// </summary>
    public required string ErrDeviceAlreadyReferred { get; init; }
    /// <summary>
    /// Returned for WindowClosed. Unlike EnterCodeHint, it does not take the last day as an
    /// argument, so the ending date is never shown here.
    /// </summary>
    public required string ErrWindowClosed { get; init; }
    /// <summary>
    /// Returned for IpAlreadyUsed. The text names only "this network" and shows no address.
    /// </summary>
    public required string ErrIpAlreadyUsed { get; init; }
    /// <summary>
    /// Returned for TooManyAttempts. It gives no wait time, because no number is passed in.
    /// </summary>
    public required string ErrTooManyAttempts { get; init; }
    /// <summary>
    /// Network has its own arm in Error, so a connection failure reported as that value shows this
    /// text rather than ErrUnknown.
    /// </summary>
    public required string ErrNetwork { get; init; }
    /// <summary>
    /// Reached only through the discard arm of Error, for any value without its own arm. That
    /// includes an integer cast to ReferralEntryError that names no member, and any enum member
    /// added later without a matching arm.
    /// </summary>
    public required string ErrUnknown { get; init; }

    /// <summary>Language-tag lookup with English fallback - any unmapped code reads as English.</summary>
    public static ReferralStrings For(string locale)
        => Table.TryGetValue(locale, out var strings) ? strings : Table["en"];

    /// <summary>
    /// Reads the Err* properties of this instance, not of Ui, so the language comes from the record
    /// it is called on. For example, For("de").Error(ReferralEntryError.OwnCode) gives the German
    /// sentence even when the device locale is English. Any value not listed falls to the discard
    /// arm, so the method never throws and always returns one of this record's strings. Every entry
    /// in Table sets these strings to literals.
    /// </summary>
    public string Error(Renteno.Referral.ReferralEntryError error) => error switch
    {
        Renteno.Referral.ReferralEntryError.InvalidFormat => ErrInvalidFormat,
        Renteno.Referral.ReferralEntryError.NotFound => ErrNotFound,
        Renteno.Referral.ReferralEntryError.OwnCode => ErrOwnCode,
        Renteno.Referral.ReferralEntryError.AlreadyEntered => ErrAlreadyEntered,
        Renteno.Referral.ReferralEntryError.DeviceAlreadyReferred => ErrDeviceAlreadyReferred,
        Renteno.Referral.ReferralEntryError.WindowClosed => ErrWindowClosed,
        Renteno.Referral.ReferralEntryError.IpAlreadyUsed => ErrIpAlreadyUsed,
        Renteno.Referral.ReferralEntryError.TooManyAttempts => ErrTooManyAttempts,
        Renteno.Referral.ReferralEntryError.Network => ErrNetwork,
        _ => ErrUnknown,
    };

    /// <summary>Every language with referral copy.</summary>
    public static System.Collections.Generic.IReadOnlyCollection<string> Locales => Table.Keys;

    /// <summary>The strings for the launcher's CURRENT (device-derived) locale.</summary>
    public static ReferralStrings Ui => For(AppConfig.DeviceLocale);

    /// <summary>
    /// Uses the default string comparer, which is ordinal and case-sensitive, so only the ten exact
    /// lowercase two-letter keys match. For("en") and For("de") hit, while For("EN"), For("de-DE")
    /// or For("pt-BR") miss and return the English record. A null locale makes TryGetValue throw
    /// ArgumentNullException instead of falling back. The same record instance is returned on every
    /// lookup. Its init-only properties stop callers from changing it, and nothing in this type
    /// writes to the dictionary after the static initializer runs.
    /// </summary>
    private static readonly System.Collections.Generic.Dictionary<string, ReferralStrings> Table = new()
    {
        ["en"] = new ReferralStrings
        {
            Header = "Referral",
            GetCode = "Get a referral code",
            GetCodeHint = "You'll then set a 4-digit PIN for the web sign-in",
            YourCode = "Your referral code",
            Copy = "Copy code",
            Copied = "Copied",
            Share = "Share",
            ShareTitle = "Renteno referral code",
            ShareText = "Join Renteno with my referral code: {0}\nhttps://renteno.example",
            ChangePin = "Change PIN",
            ChangePinHint = "For signing in at renteno.example/en/referral",
            PinChanged = "PIN changed",
            Stats = "My statistics",
            PinHint = "You'll use this PIN to sign in at renteno.example/en/referral",
            EnterCode = "Enter a referral code",
            EnterCodeHint = "Last day: {0}",
            Entered = "Referral: ••••• entered",
            PromptTitle = "Do you have a referral code?",
            PromptBody = "Enter your friend's referral code.",
            Submit = "Send",
            Skip = "Skip",
            Saved = "Your referral has been saved",
            Loading = "Loading…",
            LoadFailed = "Couldn't load referral info",
            ClaimFailed = "That didn't work. Try again.",
            ErrInvalidFormat = "The code must be 6 digits.",
            ErrNotFound = "This code wasn't found.",
            ErrOwnCode = "You can't enter your own code.",
            ErrAlreadyEntered = "A referral code was already entered on this device.",
            ErrDeviceAlreadyReferred = "This device was already registered with a referral.",
            ErrWindowClosed = "The time to enter a referral code has ended.",
            ErrIpAlreadyUsed = "This code was already used from this network.",
            ErrTooManyAttempts = "Too many attempts. Try again a little later.",
            ErrNetwork = "Couldn't connect. Try again.",
            ErrUnknown = "Something went wrong. Try again.",
        },
        ["tr"] = new ReferralStrings
        {
            Header = "Referans",
            GetCode = "Referans kodu al",
            GetCodeHint = "Ardından web girişi için 4 haneli bir PIN belirlersin",
            YourCode = "Referans kodun",
            Copy = "Kodu kopyala",
            Copied = "Kopyalandı",
            Share = "Paylaş",
            ShareTitle = "Renteno referans kodu",
            ShareText = "Renteno'ya referans kodumla katıl: {0}\nhttps://renteno.example",
            ChangePin = "PIN'i değiştir",
            ChangePinHint = "renteno.example/referans girişi için",
            PinChanged = "PIN değiştirildi",
            Stats = "İstatistiklerim",
            PinHint = "Bu PIN, renteno.example/referans girişinde kullanılır",
            EnterCode = "Referans kodu gir",
            EnterCodeHint = "Son gün: {0}",
            Entered = "Referans: ••••• girildi",
            PromptTitle = "Referans kodun var mı?",
            PromptBody = "Arkadaşının referans kodunu gir.",
            Submit = "Gönder",
            Skip = "Atla",
            Saved = "Referansın kaydedildi",
            Loading = "Yükleniyor…",
            LoadFailed = "Referans bilgisi alınamadı",
            ClaimFailed = "İşlem tamamlanamadı. Tekrar dene.",
            ErrInvalidFormat = "Kod 6 haneli olmalı.",
            ErrNotFound = "Bu kod bulunamadı.",
            ErrOwnCode = "Kendi kodunu giremezsin.",
            ErrAlreadyEntered = "Bu cihazda zaten bir referans kodu girildi.",
            ErrDeviceAlreadyReferred = "Bu cihaz daha önce bir referansla kaydedildi.",
            ErrWindowClosed = "Referans kodu girme süresi doldu.",
            ErrIpAlreadyUsed = "Bu kod bu ağdan zaten kullanıldı.",
            ErrTooManyAttempts = "Çok fazla deneme yapıldı. Biraz sonra tekrar dene.",
            ErrNetwork = "Bağlantı kurulamadı. Tekrar dene.",
            ErrUnknown = "Bir sorun oluştu. Tekrar dene.",
        },
        ["es"] = new ReferralStrings
        {
            Header = "Referido",
            GetCode = "Obtener código de referido",
            GetCodeHint = "Después elegirás un PIN de 4 dígitos para entrar en la web",
            YourCode = "Tu código de referido",
            Copy = "Copiar código",
            Copied = "Copiado",
            Share = "Compartir",
            ShareTitle = "Código de referido de Renteno",
            ShareText = "Únete a Renteno con mi código de referido: {0}\nhttps://renteno.example",
            ChangePin = "Cambiar PIN",
            ChangePinHint = "Para entrar en renteno.example/en/referral",
            PinChanged = "PIN cambiado",
            Stats = "Mis estadísticas",
            PinHint = "Usarás este PIN para entrar en renteno.example/en/referral",
            EnterCode = "Introducir código de referido",
            EnterCodeHint = "Último día: {0}",
            Entered = "Referido: ••••• introducido",
            PromptTitle = "¿Tienes un código de referido?",
            PromptBody = "Introduce el código de referido de tu amigo.",
            Submit = "Enviar",
            Skip = "Omitir",
            Saved = "Tu referido se ha guardado",
            Loading = "Cargando…",
            LoadFailed = "No se pudo cargar la información de referido",
            ClaimFailed = "No se pudo completar. Inténtalo de nuevo.",
            ErrInvalidFormat = "El código debe tener 6 dígitos.",
            ErrNotFound = "No se encontró este código.",
            ErrOwnCode = "No puedes introducir tu propio código.",
            ErrAlreadyEntered = "Ya se introdujo un código de referido en este dispositivo.",
            ErrDeviceAlreadyReferred = "Este dispositivo ya se registró con un referido.",
            ErrWindowClosed = "El plazo para introducir un código de referido ha terminado.",
            ErrIpAlreadyUsed = "Este código ya se usó desde esta red.",
            ErrTooManyAttempts = "Demasiados intentos. Inténtalo un poco más tarde.",
            ErrNetwork = "No se pudo conectar. Inténtalo de nuevo.",
            ErrUnknown = "Algo salió mal. Inténtalo de nuevo.",
        },
        ["fr"] = new ReferralStrings
        {
            Header = "Parrainage",
            GetCode = "Obtenir un code de parrainage",
            GetCodeHint = "Vous choisirez ensuite un PIN à 4 chiffres pour la connexion web",
            YourCode = "Votre code de parrainage",
            Copy = "Copier le code",
            Copied = "Copié",
            Share = "Partager",
            ShareTitle = "Code de parrainage Renteno",
            ShareText = "Rejoins Renteno avec mon code de parrainage : {0}\nhttps://renteno.example",
            ChangePin = "Changer le PIN",
            ChangePinHint = "Pour se connecter sur renteno.example/en/referral",
            PinChanged = "PIN modifié",
            Stats = "Mes statistiques",
            PinHint = "Ce PIN sert à vous connecter sur renteno.example/en/referral",
            EnterCode = "Saisir un code de parrainage",
            EnterCodeHint = "Dernier jour : {0}",
            Entered = "Parrainage : ••••• saisi",
            PromptTitle = "Avez-vous un code de parrainage ?",
            PromptBody = "Saisissez le code de parrainage de votre ami.",
            Submit = "Envoyer",
            Skip = "Passer",
            Saved = "Votre parrainage a été enregistré",
            Loading = "Chargement…",
            LoadFailed = "Impossible de charger le parrainage",
            ClaimFailed = "Échec. Réessayez.",
            ErrInvalidFormat = "Le code doit comporter 6 chiffres.",
            ErrNotFound = "Ce code est introuvable.",
            ErrOwnCode = "Vous ne pouvez pas saisir votre propre code.",
            ErrAlreadyEntered = "Un code de parrainage a déjà été saisi sur cet appareil.",
            ErrDeviceAlreadyReferred = "Cet appareil a déjà été enregistré avec un parrainage.",
            ErrWindowClosed = "Le délai pour saisir un code de parrainage est écoulé.",
            ErrIpAlreadyUsed = "Ce code a déjà été utilisé depuis ce réseau.",
            ErrTooManyAttempts = "Trop de tentatives. Réessayez un peu plus tard.",
            ErrNetwork = "Connexion impossible. Réessayez.",
            ErrUnknown = "Un problème est survenu. Réessayez.",
        },
        ["de"] = new ReferralStrings
        {
            Header = "Empfehlung",
            GetCode = "Empfehlungscode holen",
            GetCodeHint = "Danach legst du eine 4-stellige PIN für die Web-Anmeldung fest",
            YourCode = "Dein Empfehlungscode",
            Copy = "Code kopieren",
            Copied = "Kopiert",
            Share = "Teilen",
            ShareTitle = "Renteno-Empfehlungscode",
            ShareText = "Komm zu Renteno mit meinem Empfehlungscode: {0}\nhttps://renteno.example",
            ChangePin = "PIN ändern",
            ChangePinHint = "Für die Anmeldung auf renteno.example/en/referral",
            PinChanged = "PIN geändert",
            Stats = "Meine Statistik",
            PinHint = "Mit dieser PIN meldest du dich auf renteno.example/en/referral an",
            EnterCode = "Empfehlungscode eingeben",
            EnterCodeHint = "Letzter Tag: {0}",
            Entered = "Empfehlung: ••••• eingegeben",
            PromptTitle = "Hast du einen Empfehlungscode?",
            PromptBody = "Gib den Empfehlungscode deines Freundes ein.",
            Submit = "Senden",
            Skip = "Überspringen",
            Saved = "Deine Empfehlung wurde gespeichert",
            Loading = "Wird geladen…",
            LoadFailed = "Empfehlungsdaten konnten nicht geladen werden",
            ClaimFailed = "Das hat nicht geklappt. Versuche es erneut.",
            ErrInvalidFormat = "Der Code muss 6 Ziffern haben.",
            ErrNotFound = "Dieser Code wurde nicht gefunden.",
            ErrOwnCode = "Du kannst deinen eigenen Code nicht eingeben.",
            ErrAlreadyEntered = "Auf diesem Gerät wurde bereits ein Empfehlungscode eingegeben.",
            ErrDeviceAlreadyReferred = "Dieses Gerät wurde bereits mit einer Empfehlung registriert.",
            ErrWindowClosed = "Die Frist für die Eingabe eines Empfehlungscodes ist abgelaufen.",
            ErrIpAlreadyUsed = "Dieser Code wurde in diesem Netzwerk bereits verwendet.",
            ErrTooManyAttempts = "Zu viele Versuche. Versuche es etwas später erneut.",
            ErrNetwork = "Keine Verbindung. Versuche es erneut.",
            ErrUnknown = "Etwas ist schiefgelaufen. Versuche es erneut.",
        },
        ["it"] = new ReferralStrings
        {
            Header = "Invito",
            GetCode = "Ottieni un codice invito",
            GetCodeHint = "Poi sceglierai un PIN di 4 cifre per l'accesso web",
            YourCode = "Il tuo codice invito",
            Copy = "Copia codice",
            Copied = "Copiato",
            Share = "Condividi",
            ShareTitle = "Codice invito Renteno",
            ShareText = "Unisciti a Renteno con il mio codice invito: {0}\nhttps://renteno.example",
            ChangePin = "Cambia PIN",
            ChangePinHint = "Per accedere su renteno.example/en/referral",
            PinChanged = "PIN cambiato",
            Stats = "Le mie statistiche",
            PinHint = "Userai questo PIN per accedere su renteno.example/en/referral",
            EnterCode = "Inserisci un codice invito",
            EnterCodeHint = "Ultimo giorno: {0}",
            Entered = "Invito: ••••• inserito",
            PromptTitle = "Hai un codice invito?",
            PromptBody = "Inserisci il codice invito del tuo amico.",
            Submit = "Invia",
            Skip = "Salta",
            Saved = "Il tuo invito è stato salvato",
            Loading = "Caricamento…",
            LoadFailed = "Impossibile caricare le informazioni sull'invito",
            ClaimFailed = "Operazione non riuscita. Riprova.",
            ErrInvalidFormat = "Il codice deve avere 6 cifre.",
            ErrNotFound = "Codice non trovato.",
            ErrOwnCode = "Non puoi inserire il tuo codice.",
            ErrAlreadyEntered = "Su questo dispositivo è già stato inserito un codice invito.",
            ErrDeviceAlreadyReferred = "Questo dispositivo è già stato registrato con un invito.",
            ErrWindowClosed = "Il tempo per inserire un codice invito è scaduto.",
            ErrIpAlreadyUsed = "Questo codice è già stato usato da questa rete.",
            ErrTooManyAttempts = "Troppi tentativi. Riprova tra poco.",
            ErrNetwork = "Impossibile connettersi. Riprova.",
            ErrUnknown = "Si è verificato un problema. Riprova.",
        },
        ["pt"] = new ReferralStrings
        {
            Header = "Indicação",
            GetCode = "Obter código de indicação",
            GetCodeHint = "Depois você vai definir um PIN de 4 dígitos para entrar na web",
            YourCode = "Seu código de indicação",
            Copy = "Copiar código",
            Copied = "Copiado",
            Share = "Compartilhar",
            ShareTitle = "Código de indicação Renteno",
            ShareText = "Entre no Renteno com meu código de indicação: {0}\nhttps://renteno.example",
            ChangePin = "Alterar PIN",
            ChangePinHint = "Para entrar em renteno.example/en/referral",
            PinChanged = "PIN alterado",
            Stats = "Minhas estatísticas",
            PinHint = "Você vai usar este PIN para entrar em renteno.example/en/referral",
            EnterCode = "Inserir código de indicação",
            EnterCodeHint = "Último dia: {0}",
            Entered = "Indicação: ••••• inserida",
            PromptTitle = "Você tem um código de indicação?",
            PromptBody = "Digite o código de indicação do seu amigo.",
            Submit = "Enviar",
            Skip = "Pular",
            Saved = "Sua indicação foi salva",
            Loading = "Carregando…",
            LoadFailed = "Não foi possível carregar a indicação",
            ClaimFailed = "Não deu certo. Tente novamente.",
            ErrInvalidFormat = "O código deve ter 6 dígitos.",
            ErrNotFound = "Este código não foi encontrado.",
            ErrOwnCode = "Você não pode inserir seu próprio código.",
            ErrAlreadyEntered = "Um código de indicação já foi inserido neste dispositivo.",
            ErrDeviceAlreadyReferred = "Este dispositivo já foi registrado com uma indicação.",
            ErrWindowClosed = "O prazo para inserir um código de indicação terminou.",
            ErrIpAlreadyUsed = "Este código já foi usado nesta rede.",
            ErrTooManyAttempts = "Muitas tentativas. Tente novamente daqui a pouco.",
            ErrNetwork = "Não foi possível conectar. Tente novamente.",
            ErrUnknown = "Algo deu errado. Tente novamente.",
        },
        ["id"] = new ReferralStrings
        {
            Header = "Referal",
            GetCode = "Dapatkan kode referal",
            GetCodeHint = "Lalu kamu akan membuat PIN 4 digit untuk masuk di web",
            YourCode = "Kode referalmu",
            Copy = "Salin kode",
            Copied = "Disalin",
            Share = "Bagikan",
            ShareTitle = "Kode referal Renteno",
            ShareText = "Gabung ke Renteno dengan kode referalku: {0}\nhttps://renteno.example",
            ChangePin = "Ubah PIN",
            ChangePinHint = "Untuk masuk di renteno.example/en/referral",
            PinChanged = "PIN diubah",
            Stats = "Statistik saya",
            PinHint = "PIN ini dipakai untuk masuk di renteno.example/en/referral",
            EnterCode = "Masukkan kode referal",
            EnterCodeHint = "Hari terakhir: {0}",
            Entered = "Referal: ••••• dimasukkan",
            PromptTitle = "Punya kode referal?",
            PromptBody = "Masukkan kode referal temanmu.",
            Submit = "Kirim",
            Skip = "Lewati",
            Saved = "Referalmu sudah disimpan",
            Loading = "Memuat…",
            LoadFailed = "Info referal tidak dapat dimuat",
            ClaimFailed = "Gagal. Coba lagi.",
            ErrInvalidFormat = "Kode harus 6 digit.",
            ErrNotFound = "Kode ini tidak ditemukan.",
            ErrOwnCode = "Kamu tidak bisa memasukkan kodemu sendiri.",
            ErrAlreadyEntered = "Kode referal sudah dimasukkan di perangkat ini.",
            ErrDeviceAlreadyReferred = "Perangkat ini sudah pernah terdaftar dengan referal.",
            ErrWindowClosed = "Batas waktu memasukkan kode referal sudah berakhir.",
            ErrIpAlreadyUsed = "Kode ini sudah dipakai dari jaringan ini.",
            ErrTooManyAttempts = "Terlalu banyak percobaan. Coba lagi nanti.",
            ErrNetwork = "Tidak dapat terhubung. Coba lagi.",
            ErrUnknown = "Terjadi masalah. Coba lagi.",
        },
        ["ar"] = new ReferralStrings
        {
            Header = "الإحالة",
            GetCode = "احصل على رمز إحالة",
            GetCodeHint = "بعد ذلك ستعيّن رمز PIN من 4 أرقام لتسجيل الدخول على الويب",
            YourCode = "رمز الإحالة الخاص بك",
            Copy = "نسخ الرمز",
            Copied = "تم النسخ",
            Share = "مشاركة",
            ShareTitle = "رمز إحالة Renteno",
            ShareText = "انضم إلى Renteno برمز الإحالة الخاص بي: {0}\nhttps://renteno.example",
            ChangePin = "تغيير رمز PIN",
            ChangePinHint = "لتسجيل الدخول في renteno.example/en/referral",
            PinChanged = "تم تغيير رمز PIN",
            Stats = "إحصائياتي",
            PinHint = "ستستخدم رمز PIN هذا لتسجيل الدخول في renteno.example/en/referral",
            EnterCode = "أدخل رمز إحالة",
            EnterCodeHint = "آخر يوم: {0}",
            Entered = "الإحالة: ••••• تم إدخالها",
            PromptTitle = "هل لديك رمز إحالة؟",
            PromptBody = "أدخل رمز الإحالة الخاص بصديقك.",
            Submit = "إرسال",
            Skip = "تخطي",
            Saved = "تم حفظ الإحالة",
            Loading = "جارٍ التحميل…",
            LoadFailed = "تعذّر تحميل معلومات الإحالة",
            ClaimFailed = "لم تنجح العملية. حاول مرة أخرى.",
            ErrInvalidFormat = "يجب أن يتكون الرمز من 6 أرقام.",
            ErrNotFound = "لم يتم العثور على هذا الرمز.",
            ErrOwnCode = "لا يمكنك إدخال رمزك الخاص.",
            ErrAlreadyEntered = "تم إدخال رمز إحالة على هذا الجهاز مسبقًا.",
            ErrDeviceAlreadyReferred = "تم تسجيل هذا الجهاز بإحالة من قبل.",
            ErrWindowClosed = "انتهت مهلة إدخال رمز الإحالة.",
            ErrIpAlreadyUsed = "تم استخدام هذا الرمز من هذه الشبكة مسبقًا.",
            ErrTooManyAttempts = "محاولات كثيرة جدًا. حاول مرة أخرى بعد قليل.",
            ErrNetwork = "تعذّر الاتصال. حاول مرة أخرى.",
            ErrUnknown = "حدث خطأ ما. حاول مرة أخرى.",
        },
        ["ru"] = new ReferralStrings
        {
            Header = "Приглашение",
            GetCode = "Получить код приглашения",
            GetCodeHint = "Затем вы зададите 4-значный PIN для входа на сайте",
            YourCode = "Ваш код приглашения",
            Copy = "Скопировать код",
            Copied = "Скопировано",
            Share = "Поделиться",
            ShareTitle = "Код приглашения Renteno",
            ShareText = "Присоединяйся к Renteno по моему коду приглашения: {0}\nhttps://renteno.example",
            ChangePin = "Изменить PIN",
            ChangePinHint = "Для входа на renteno.example/en/referral",
            PinChanged = "PIN изменён",
            Stats = "Моя статистика",
            PinHint = "Этот PIN нужен для входа на renteno.example/en/referral",
            EnterCode = "Ввести код приглашения",
            EnterCodeHint = "Последний день: {0}",
            Entered = "Приглашение: ••••• введено",
            PromptTitle = "У вас есть код приглашения?",
            PromptBody = "Введите код приглашения друга.",
            Submit = "Отправить",
            Skip = "Пропустить",
            Saved = "Приглашение сохранено",
            Loading = "Загрузка…",
            LoadFailed = "Не удалось загрузить данные приглашения",
            ClaimFailed = "Не получилось. Попробуйте ещё раз.",
            ErrInvalidFormat = "Код должен состоять из 6 цифр.",
            ErrNotFound = "Такой код не найден.",
            ErrOwnCode = "Нельзя ввести собственный код.",
            ErrAlreadyEntered = "На этом устройстве уже введён код приглашения.",
            ErrDeviceAlreadyReferred = "Это устройство уже было зарегистрировано по приглашению.",
            ErrWindowClosed = "Срок ввода кода приглашения истёк.",
            ErrIpAlreadyUsed = "Этот код уже использован из этой сети.",
            ErrTooManyAttempts = "Слишком много попыток. Попробуйте чуть позже.",
            ErrNetwork = "Не удалось подключиться. Попробуйте ещё раз.",
            ErrUnknown = "Что-то пошло не так. Попробуйте ещё раз.",
        },
    };
}
