/*
 * Wraps a PersonResult for a captioned card, exposing its name and profile URL and a command that
 * hands the wrapped person to the onOpen callback.
 */
using System;
using System.Windows.Input;
using Renteno.Config;
using Renteno.Helpers;
using Renteno.Models;

namespace Renteno.ViewModels {
    public sealed class PersonVM : IGridCaptionedCard {
        public PersonResult Person { get; }

        public string Name => Person.Name;
        public string ProfileUrl => Person.ProfileUrl;

        public ICommand OpenCommand { get; }

        public PersonVM(PersonResult person, Action<PersonResult> onOpen) {
            Person = person;
            OpenCommand = new RelayCommand(() => onOpen(person));
        }
    }
}
