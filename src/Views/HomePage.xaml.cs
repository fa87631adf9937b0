using System.Collections.ObjectModel;
using Renteno.ViewModels;

namespace Renteno.Views
{
    /// <summary>
    /// Lightweight row view model: a title plus an ObservableCollection of cards.
    /// </summary>
    public sealed class RowVM
    {
        public string Name { get; set; } = "";
        /// <summary>
        /// ObservableCollection raises change notifications, so bound views update when cards are
        /// added or removed.
        /// </summary>
        public ObservableCollection<CardVM> Items { get; set; } = new();
    }
}
