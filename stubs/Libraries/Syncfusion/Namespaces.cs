// Stand-in for the Syncfusion namespaces the app imports without using a type of them, and for Syncfusion.Licensing.
namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        /// <summary>Takes the key as the app passes it; nothing is made, checked or unlocked here.</summary>
        public static void RegisterLicense(string licenseKey)
        {
        }
    }
}

namespace Syncfusion.XForms { internal static class Placeholder { } }
namespace Syncfusion.XForms.BadgeView { internal static class Placeholder { } }
namespace Syncfusion.XForms.Border { internal static class Placeholder { } }
namespace Syncfusion.XForms.BusyIndicator { internal static class Placeholder { } }
namespace Syncfusion.XForms.Buttons { internal static class Placeholder { } }
namespace Syncfusion.XForms.Chart { internal static class Placeholder { } }
namespace Syncfusion.XForms.Chat { internal static class Placeholder { } }
namespace Syncfusion.XForms.Core { internal static class Placeholder { } }
namespace Syncfusion.XForms.Expander { internal static class Placeholder { } }
namespace Syncfusion.XForms.Graphics { internal static class Placeholder { } }
namespace Syncfusion.XForms.ImageEditor { internal static class Placeholder { } }
namespace Syncfusion.XForms.PDFViewer { internal static class Placeholder { } }
namespace Syncfusion.XForms.Picker { internal static class Placeholder { } }
namespace Syncfusion.XForms.RangeSlider { internal static class Placeholder { } }
namespace Syncfusion.XForms.Rotator { internal static class Placeholder { } }
namespace Syncfusion.XForms.TextInputLayout { internal static class Placeholder { } }
namespace Syncfusion.DataSource { internal static class Placeholder { } }
namespace Syncfusion.DataSource.Extensions { internal static class Placeholder { } }
namespace Syncfusion.SfComboBox.XForms { internal static class Placeholder { } }
namespace Syncfusion.SfListView.XForms { internal static class Placeholder { } }
namespace Syncfusion.SfImageEditor.XForms { internal static class Placeholder { } }
namespace Syncfusion.SfImageEditor.XForms.Helper { internal static class Placeholder { } }
namespace Syncfusion.SfNumericTextBox.XForms { internal static class Placeholder { } }
