/*
 * Holds the lead block of a search grid: recent search strings and a list of people, each section
 * shown only when it has entries.
 */
using System.Collections.Generic;
using System.Windows;
using Renteno.Config;
using Renteno.Helpers;
using Renteno.ViewModels;

namespace Renteno.Views;

public sealed class SearchLead(IReadOnlyList<string> recent, List<PersonVM> people) : IGridLead, IGridHeader
{
    public IReadOnlyList<string> Recent { get; } = recent;
    /// <summary>
    /// A null list becomes empty, so the Count check below never sees null.
    /// </summary>
    public List<PersonVM> People { get; } = people ?? [];
    public string PeopleHeader => Localized.Ui.Actors;
    public Visibility RecentVisibility => Recent.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
    public Visibility PeopleVisibility => People.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
}
