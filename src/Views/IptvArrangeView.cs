using System.Windows.Controls;

namespace Renteno.Views;

public class IptvArrangeView : UserControl
{
}
