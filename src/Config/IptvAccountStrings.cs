/*
 * Supplies the localized text for the IPTV accounts card by choosing one complete set of labels
 * for the device locale and formatting the few labels that carry a number. A static table maps a
 * language key to a full instance of the record. Ui returns the entry for AppConfig.DeviceLocale,
 * or the "en" entry when no key matches. Callers read plain labels straight off the returned
 * instance. Limit, Count and NameProblem turn a number or an IptvNameProblem value into finished
 * text. Number formatting uses the current UI culture rather than the locale key, so the language
 * of the words and the culture of the digits are chosen separately.
 */
using System.Collections.Generic;
using System.Globalization;
using Renteno.Iptv;

namespace Renteno.Config;

// The labels the IPTV accounts card shows, in each language the table
// carries. "en" is the fallback: a locale missing from the table answers
// with the English entry, never an empty string, so the card cannot render a
// blank heading.
public sealed record IptvAccountStrings
{
    /// <summary>
    /// Built once when the type is first used and never changed afterward, so every caller shares
    /// these ten instances. Every property is required, so a new language entry that leaves out any
    /// label fails to compile instead of showing a missing string at run time. Keys use the
    /// dictionary's default ordinal comparer, which matches only these exact lowercase two-letter
    /// codes. A value such as "en-US" or "EN" therefore finds nothing and falls through to English.
    /// </summary>
    private static readonly Dictionary<string, IptvAccountStrings> Table = new()
    {
        ["en"] = new()
        {
            Accounts = "Accounts",
            AccountsHint = "The IPTV page shows the active account. Select " +
                "one to make it active.",
            CountOne = "{0} account",
            CountMany = "{0} accounts",
            Active = "Active",
            MakeActive = "Make active",
            Rename = "Rename",
            Remove = "Remove",
            RemoveConfirm = "Press again to remove",
            Save = "Save",
            RenameHint = "Account name, up to 60 characters",
            AddAccount = "Add account",
            NameLabel = "Account name",
            NameEmpty = "Type a name for the account.",
            NameTooLong = "The name can be at most 60 characters.",
            NameTaken = "Another account already has this name.",
            LimitReached = "You can add at most {0} accounts. " +
                "Remove one to add another.",
        },
        ["tr"] = new()
        {
            Accounts = "Hesaplar",
            AccountsHint = "IPTV sayfası etkin hesabı gösterir. Etkin " +
                "yapmak için bir hesap seç.",
            CountOne = "{0} hesap",
            CountMany = "{0} hesap",
            Active = "Etkin",
            MakeActive = "Etkin yap",
            Rename = "Yeniden adlandır",
            Remove = "Kaldır",
            RemoveConfirm = "Kaldırmak için tekrar bas",
            Save = "Kaydet",
            RenameHint = "Hesap adı, en fazla 60 karakter",
            AddAccount = "Hesap ekle",
            NameLabel = "Hesap adı",
            NameEmpty = "Hesap için bir ad yaz.",
            NameTooLong = "Ad en fazla 60 karakter olabilir.",
            NameTaken = "Bu ad başka bir hesapta kullanılıyor.",
            LimitReached = "En fazla {0} hesap ekleyebilirsiniz. Yenisini " +
                "eklemek için birini kaldırın.",
        },
        ["ar"] = new()
        {
            Accounts = "الحسابات",
            AccountsHint = "تعرض صفحة IPTV الحساب النشط. اختر حسابًا " +
                "لجعله نشطًا.",
            CountOne = "الحسابات: {0}",
            CountMany = "الحسابات: {0}",
            Active = "نشط",
            MakeActive = "اجعله نشطًا",
            Rename = "إعادة التسمية",
            Remove = "إزالة",
            RemoveConfirm = "اضغط مرة أخرى للإزالة",
            Save = "حفظ",
            RenameHint = "اسم الحساب، حتى 60 حرفًا",
            AddAccount = "إضافة حساب",
            NameLabel = "اسم الحساب",
            NameEmpty = "اكتب اسمًا للحساب.",
            NameTooLong = "يمكن أن يتكون الاسم من 60 حرفًا كحد أقصى.",
            NameTaken = "هذا الاسم مستخدم لحساب آخر.",
            LimitReached = "يمكنك إضافة {0} حسابات كحد أقصى. أزل حسابًا " +
                "لإضافة حساب آخر.",
        },
        ["de"] = new()
        {
            Accounts = "Konten",
            AccountsHint = "Die IPTV-Seite zeigt das aktive Konto. Wähle " +
                "eines, um es zu aktivieren.",
            CountOne = "{0} Konto",
            CountMany = "{0} Konten",
            Active = "Aktiv",
            MakeActive = "Aktivieren",
            Rename = "Umbenennen",
            Remove = "Entfernen",
            RemoveConfirm = "Zum Entfernen erneut drücken",
            Save = "Speichern",
            RenameHint = "Kontoname, bis zu 60 Zeichen",
            AddAccount = "Konto hinzufügen",
            NameLabel = "Kontoname",
            NameEmpty = "Gib einen Namen für das Konto ein.",
            NameTooLong = "Der Name darf höchstens 60 Zeichen lang sein.",
            NameTaken = "Ein anderes Konto hat diesen Namen bereits.",
            LimitReached = "Du kannst höchstens {0} Konten hinzufügen. " +
                "Entferne eines, um ein weiteres hinzuzufügen.",
        },
        ["es"] = new()
        {
            Accounts = "Cuentas",
            AccountsHint = "La página IPTV muestra la cuenta activa. Elige " +
                "una para activarla.",
            CountOne = "{0} cuenta",
            CountMany = "{0} cuentas",
            Active = "Activa",
            MakeActive = "Activar",
            Rename = "Renombrar",
            Remove = "Quitar",
            RemoveConfirm = "Pulsa otra vez para quitar",
            Save = "Guardar",
            RenameHint = "Nombre de la cuenta, hasta 60 caracteres",
            AddAccount = "Añadir cuenta",
            NameLabel = "Nombre de la cuenta",
            NameEmpty = "Escribe un nombre para la cuenta.",
            NameTooLong = "El nombre puede tener como máximo 60 caracteres.",
            NameTaken = "Otra cuenta ya tiene este nombre.",
            LimitReached = "Puedes añadir como máximo {0} cuentas. " +
                "Elimina una para añadir otra.",
        },
        ["fr"] = new()
        {
            Accounts = "Comptes",
            AccountsHint = "La page IPTV affiche le compte actif. Choisis-" +
                "en un pour l’activer.",
            CountOne = "{0} compte",
            CountMany = "{0} comptes",
            Active = "Actif",
            MakeActive = "Activer",
            Rename = "Renommer",
            Remove = "Supprimer",
            RemoveConfirm = "Appuie à nouveau pour supprimer",
            Save = "Enregistrer",
            RenameHint = "Nom du compte, 60 caractères maximum",
            AddAccount = "Ajouter un compte",
            NameLabel = "Nom du compte",
            NameEmpty = "Saisis un nom pour le compte.",
            NameTooLong = "Le nom peut comporter au maximum 60 caractères.",
            NameTaken = "Un autre compte porte déjà ce nom.",
            LimitReached = "Vous pouvez ajouter {0} comptes au maximum. " +
                "Supprimez-en un pour en ajouter un autre.",
        },
        ["id"] = new()
        {
            Accounts = "Akun",
            AccountsHint = "Halaman IPTV menampilkan akun aktif. Pilih " +
                "satu untuk mengaktifkannya.",
            CountOne = "{0} akun",
            CountMany = "{0} akun",
            Active = "Aktif",
            MakeActive = "Aktifkan",
            Rename = "Ganti nama",
            Remove = "Hapus",
            RemoveConfirm = "Tekan lagi untuk menghapus",
            Save = "Simpan",
            RenameHint = "Nama akun, maksimal 60 karakter",
            AddAccount = "Tambah akun",
            NameLabel = "Nama akun",
            NameEmpty = "Ketik nama untuk akun.",
            NameTooLong = "Nama maksimal 60 karakter.",
            NameTaken = "Akun lain sudah memakai nama ini.",
            LimitReached = "Anda dapat menambahkan paling banyak {0} akun. " +
                "Hapus satu untuk menambahkan yang lain.",
        },
        ["it"] = new()
        {
            Accounts = "Account",
            AccountsHint = "La pagina IPTV mostra l’account attivo. " +
                "Scegline uno per attivarlo.",
            CountOne = "{0} account",
            CountMany = "{0} account",
            Active = "Attivo",
            MakeActive = "Attiva",
            Rename = "Rinomina",
            Remove = "Rimuovi",
            RemoveConfirm = "Premi di nuovo per rimuovere",
            Save = "Salva",
            RenameHint = "Nome dell’account, fino a 60 caratteri",
            AddAccount = "Aggiungi account",
            NameLabel = "Nome dell’account",
            NameEmpty = "Scrivi un nome per l’account.",
            NameTooLong = "Il nome può avere al massimo 60 caratteri.",
            NameTaken = "Un altro account ha già questo nome.",
            LimitReached = "Puoi aggiungere al massimo {0} account. " +
                "Rimuovine uno per aggiungerne un altro.",
        },
        ["pt"] = new()
        {
            Accounts = "Contas",
            AccountsHint = "A página IPTV mostra a conta ativa. Escolha " +
                "uma para ativá-la.",
            CountOne = "{0} conta",
            CountMany = "{0} contas",
            Active = "Ativa",
            MakeActive = "Ativar",
            Rename = "Renomear",
            Remove = "Remover",
            RemoveConfirm = "Pressione de novo para remover",
            Save = "Salvar",
            RenameHint = "Nome da conta, até 60 caracteres",
            AddAccount = "Adicionar conta",
            NameLabel = "Nome da conta",
            NameEmpty = "Digite um nome para a conta.",
            NameTooLong = "O nome pode ter no máximo 60 caracteres.",
            NameTaken = "Outra conta já tem este nome.",
            LimitReached = "Você pode adicionar no máximo {0} contas. " +
                "Remova uma para adicionar outra.",
        },
        ["ru"] = new()
        {
            Accounts = "Аккаунты",
            AccountsHint = "Страница IPTV показывает активный аккаунт. " +
                "Выберите аккаунт, чтобы сделать его активным.",
            CountOne = "Аккаунтов: {0}",
            CountMany = "Аккаунтов: {0}",
            Active = "Активный",
            MakeActive = "Сделать активным",
            Rename = "Переименовать",
            Remove = "Удалить",
            RemoveConfirm = "Нажмите ещё раз, чтобы удалить",
            Save = "Сохранить",
            RenameHint = "Название аккаунта, до 60 символов",
            AddAccount = "Добавить аккаунт",
            NameLabel = "Название аккаунта",
            NameEmpty = "Введите название аккаунта.",
            NameTooLong = "Название может содержать не более 60 символов.",
            NameTaken = "Это название уже используется другим аккаунтом.",
            LimitReached = "Можно добавить не более {0} аккаунтов. " +
                "Удалите один, чтобы добавить другой.",
        },
    };

    // {0} is the cap on the number of accounts.
    public required string LimitReached { get; init; }

    /// <summary>
    /// Fills the {0} slot of LimitReached with the fixed cap of 10, so in English this reads "You
    /// can add at most 10 accounts. Remove one to add another." No table entry writes the number
    /// into its text, so every language shows the same value, and changing it here changes it
    /// everywhere. The string is rebuilt on each read, using the UI culture in effect at that
    /// moment.
    /// </summary>
    public string Limit => string.Format(
        CultureInfo.CurrentUICulture, LimitReached, 10);

    /// <summary>
    /// Evaluated on every read, so a change to AppConfig.DeviceLocale takes effect the next time
    /// the card asks for its labels. TryGetValue avoids an exception for an unknown key. The
    /// fallback indexer Table["en"] cannot throw, because that key is present and the private table
    /// is never modified. Example: a locale of "de" returns the German entry, while "nl" returns
    /// the English one.
    /// </summary>
    public static IptvAccountStrings Ui =>
        Table.TryGetValue(AppConfig.DeviceLocale, out IptvAccountStrings? s)
            ? s : Table["en"];

    /// <summary>
    /// Heading of the card. AccountsHint, shown with it, explains that the IPTV page follows
    /// whichever account is active.
    /// </summary>
    public required string Accounts { get; init; }
    public required string AccountsHint { get; init; }
    /// <summary>
    /// Count uses CountOne only when its argument is exactly 1; every other value, including 0 and
    /// negative numbers, takes CountMany. Example: in English, Count(1) gives "1 account", and
    /// Count(0) and Count(3) give "0 accounts" and "3 accounts". Turkish, Arabic, Indonesian,
    /// Italian and Russian use identical text for both, so the branch changes nothing for those
    /// languages.
    /// </summary>
    public required string CountOne { get; init; }
    public required string CountMany { get; init; }
    public required string Active { get; init; }
    public required string MakeActive { get; init; }
    public required string Rename { get; init; }
    public required string Remove { get; init; }
    /// <summary>
    /// The wording asks for a second press to confirm removal. This record holds only the text and
    /// keeps no state about whether a first press happened.
    /// </summary>
    public required string RemoveConfirm { get; init; }
    public required string Save { get; init; }
    /// <summary>
    /// The 60-character limit appears only as literal text, here and in NameTooLong, in every
    /// language. Nothing in this record supplies or checks that number, so the two labels must be
    /// edited together in all ten entries to stay consistent.
    /// </summary>
    public required string RenameHint { get; init; }
    public required string AddAccount { get; init; }
    public required string NameLabel { get; init; }

    // One line for each way a name can be refused.
    public required string NameEmpty { get; init; }
    public required string NameTooLong { get; init; }
    public required string NameTaken { get; init; }

    /// <summary>
    /// Maps each of the three refusal kinds to its label on the same instance, so the message
    /// follows the language Ui picked. Example: with the French entry, Taken gives "Un autre compte
    /// porte déjà ce nom." Any other value, such as an integer cast to IptvNameProblem outside the
    /// three named members, yields an empty string rather than an exception.
    /// </summary>
    public string NameProblem(IptvNameProblem p) => p switch
    {
        IptvNameProblem.Empty => NameEmpty,
        IptvNameProblem.TooLong => NameTooLong,
        IptvNameProblem.Taken => NameTaken,
        _ => "",
    };

    // {0} is the account count.
    public string Count(int n) => string.Format(
        CultureInfo.CurrentUICulture, n == 1 ? CountOne : CountMany, n);
}
