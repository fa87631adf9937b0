/*
 * Startup screen that switches between a splash layer with a progress bar and a state layer for
 * errors or maintenance. The host calls SetProgress, ShowError and ShowMaintenance, and listens to
 * RetryRequested, which the retry button raises.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using Renteno.Config;

namespace Renteno.Views;

public partial class SplashView : UserControl
{
    public SplashView()
    {
        InitializeComponent();
        AppNameText.Text = "Renteno";
        RetryButton.Content = Localized.Ui.Retry;
        TelegramButton.Tag = Localized.Ui.StartupTelegram;
        // The screen-reader name appends the channel handle to the label.
        AutomationProperties.SetName(TelegramButton, Localized.Ui.StartupTelegram + " (" + AppConfig.TelegramHandle + ")");
    }

    public event EventHandler? RetryRequested;

    public void SetProgress(double fraction)
    {
        // The fraction is clamped to 0–1, so 0.4 on a 300-wide panel gives 120, and 1.5 fills it
        // at 300.
        BarFill.Width = BarPanel.Width * Math.Clamp(fraction, 0, 1);
    }

    public void ShowError(StartupError? error)
    {
        // A null error means no failure: the state layer is hidden and the splash shown again.
        if (error is not { } startupError)
        {
            StateLayer.Visibility = Visibility.Collapsed;
            SplashLayer.Visibility = Visibility.Visible;
            return;
        }
        // Only NoInternet gets the offline icon and texts; any other error reads as a server
        // failure.
        var offline = startupError == StartupError.NoInternet;
        StateIcon.Data = offline
            ? "M3 3l18 18M8.5 16.5a5 5 0 0 1 7 0M5 13a10 10 0 0 1 5.2-2.8M19 13a10 10 0 0 0-2.4-1.8M2 8.8a15 15 0 0 1 4.3-2.6M22 8.8A15 15 0 0 0 10.7 5M12 20h.01"
            : "M4 4h16v6H4zM4 14h16v6H4zM8 7h.01M8 17h.01";
        ErrorTitle.Text = offline ? Localized.Ui.StartupOfflineTitle : Localized.Ui.StartupServerTitle;
        ErrorBody.Text = offline ? Localized.Ui.StartupOfflineBody : Localized.Ui.StartupServerBody;
        RetryButton.Visibility = Visibility.Visible;
        SplashLayer.Visibility = Visibility.Collapsed;
        StateLayer.Visibility = Visibility.Visible;
    }

    // Same state panel as the network error, but the wrench and no retry button:
    // this one is not something the device can fix, so a retry would only
    // re-read the same message.
    public void ShowMaintenance(string title, string body)
    {
        StateIcon.Data = "M14.7 6.3a4 4 0 0 0-5.4 5.4L3 18l3 3 6.3-6.3a4 4 0 0 0 5.4-5.4l-2.6 2.6-2.4-.6-.6-2.4z";
        ErrorTitle.Text = title;
        ErrorBody.Text = body;
        RetryButton.Visibility = Visibility.Collapsed;
        SplashLayer.Visibility = Visibility.Collapsed;
        StateLayer.Visibility = Visibility.Visible;
    }

    private void OnRetry(object sender, RoutedEventArgs e)
    {
        RetryRequested?.Invoke(this, EventArgs.Empty);
    }

    private void OnOpenChannel(object sender, RoutedEventArgs e)
    {
        // A failure to launch the shell handler is caught and ignored, so the screen stays as it
        // is.
        try { Process.Start(new ProcessStartInfo(AppConfig.TelegramUrl) { UseShellExecute = true }); }
        catch (Exception) { }
    }
}
