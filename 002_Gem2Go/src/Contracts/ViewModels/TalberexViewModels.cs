/*
 * Declares the view-model contracts of the access-control start screen. The start model holds the
 * API client, the hosting start view, the login and dashboard models, the shortcut items and the
 * ContentView currently shown. ILoginViewModel exposes the inputs for a card ID, whether by QR
 * code scan, NFC, manual client and card entry or personal card, each with a visibility flag, plus
 * the scan result and the register command.
 */
using System.Windows.Input;
using Gem2Go.Contracts.Api.AccessControl;
using Gem2Go.Contracts.ViewModels.Base;
using Gem2Go.Contracts.Views;
using gem2go.data;
using gem2go.data.sql;
using MvvmHelpers;
using Xamarin.Forms;

namespace Gem2Go.Contracts.ViewModels.Talberex
{
    public interface ITalberexStartViewModel
    {
        ITalberexRestApiClient TalberexAccessApi { get; }
        IGemeindeStartView GemeindeStartView { get; }
        bool IsRegistered { get; set; }
        ContentView ContentView { get; set; }
        ILoginViewModel LoginViewModel { get; set; }
        IDashboardViewModel DashboardViewModel { get; set; }
        ObservableRangeCollection<menuItem> ShortCutItems { get; set; }
    }

    public interface IDashboardViewModel
    {
        ObservableRangeCollection<menuItem> ShortCutItems { get; set; }
    }

    public interface ILoginViewModel
    {
        Gem2GoHttpConnection InstanceHttpConnection { get; set; }
        bool IsPCardVisible { get; set; }
        bool IsNfcScanning { get; set; }
        bool IsClientIdVisible { get; set; }
        bool IsRfIdCardIdVisible { get; set; }
        bool IsScanning { get; set; }
        string ClientId { get; set; }
        string RfIdCardId { get; set; }
        object ScanResult { get; set; }
        int ScannerSize { get; set; }
        FormattedString NfcText { get; }
        ICommand QrCodeScanCommand { get; }
        ICommand ManualInputCommand { get; }
        ICommand PCardCommand { get; }
        ICommand ScanResultCommand { get; }
        ICommand RegisterCommand { get; }
    }
}
