namespace Renteno.ViewModels;

using System;
using System.Windows.Input;

/// <summary>
/// A command that runs one action and can always run; a card's or a lead's click.
/// </summary>
public sealed class RelayCommand(Action execute) : ICommand
{
    public event EventHandler? CanExecuteChanged { add { } remove { } }

    public bool CanExecute(object? parameter) => true;

    public void Execute(object? parameter) => execute();
}
