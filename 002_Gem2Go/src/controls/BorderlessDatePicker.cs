using Xamarin.Forms;

namespace Gem2Go
{
    /// <summary>
    /// Date picker drawn without the native underline (by its platform renderer).
    /// </summary>
    public class BorderlessDatePicker : DatePicker
    {
    }
}
