// Stand-in for SkiaSharp.Views.Forms (not served), a namespace the shared code imports without using a type of it.
namespace SkiaSharp.Views.Forms
{
    internal static class NamespaceUse
    {
    }
}
