// Stand-in for Plugin.NFC: there is no NFC hardware; a tag is read only when the phone hands one over through DeliverTag.
using System;

namespace Plugin.NFC
{
    public static class CrossNFC
    {
        /// <summary>
        /// Always true here, whereas the plugin reports whether the platform supports NFC at all.
        /// </summary>
        public static bool IsSupported => true;

        public static NFCImplementation Current { get; } = new NFCImplementation();
    }

    public delegate void NdefMessageReceivedEventHandler(ITagInfo tagInfo);

    public class NFCImplementation
    {
        bool listening;

        /// <summary>
        /// Fixed to true here, whereas the plugin checks whether the device has NFC hardware and
        /// whether it is switched on.
        /// </summary>
        public bool IsAvailable => true;
        public bool IsEnabled => true;
        public bool IsOperational => IsAvailable && IsEnabled;

        public event NdefMessageReceivedEventHandler OnMessageReceived;
        // Raised by iOS only.
        public event EventHandler OniOSReadingSessionCancelled
        {
            // Handlers are dropped, so this event is never raised here.
            add { }
            remove { }
        }

        // The messages are texts of the iOS reading dialog, which Android does not show.
        public void SetConfiguration(NfcConfiguration configuration)
        {
        }

        public void StartListening()
        {
            listening = true;
        }

        public void StopListening()
        {
            listening = false;
        }

        // A tag held to the phone; it reaches the app only while listening.
        public bool DeliverTag(ITagInfo tagInfo)
        {
            if (!listening)
                return false;
            OnMessageReceived?.Invoke(tagInfo);
            return true;
        }
    }

    public interface ITagInfo
    {
        byte[] Identifier { get; }
        NFCNdefRecord[] Records { get; }
    }

    public class TagInfo : ITagInfo
    {
        public TagInfo(byte[] identifier)
        {
            Identifier = identifier;
        }

        public byte[] Identifier { get; }
        public NFCNdefRecord[] Records { get; set; }
    }

    public class NFCNdefRecord
    {
        public string Message { get; set; }
    }

    public class NfcConfiguration
    {
        public string DefaultLanguageCode { get; set; }
        public UserDefinedMessages Messages { get; set; }
    }

    public class UserDefinedMessages
    {
        public string NFCSessionInvalidated { get; set; }
        public string NFCSessionInvalidatedButton { get; set; }
        public string NFCWritingNotSupported { get; set; }
        public string NFCDialogAlertMessage { get; set; }
        public string NFCErrorRead { get; set; }
        public string NFCErrorEmptyTag { get; set; }
        public string NFCErrorReadOnlyTag { get; set; }
        public string NFCErrorCapacityTag { get; set; }
        public string NFCErrorMissingTag { get; set; }
        public string NFCErrorMissingTagInfo { get; set; }
        public string NFCErrorNotSupportedTag { get; set; }
        public string NFCErrorNotCompliantTag { get; set; }
        public string NFCErrorWrite { get; set; }
        public string NFCSuccessRead { get; set; }
        public string NFCSuccessWrite { get; set; }
        public string NFCSuccessClear { get; set; }
    }
}
