using System.Windows.Controls;

namespace Renteno.Views;

public class PlayerPrefCard : UserControl
{
}
