using System.Collections.Generic;

namespace Gem2Go
{
    /// <summary>
    /// Image widths and heights (pixels) the image server keeps ready; requests snap up to one of them.
    /// </summary>
    public static class PredefinedSizes
    {
        public static readonly List<int> preDefinedImgSizes = new List<int> { 64, 128, 256, 384, 512, 768, 1024, 1536, 2048 };
    }
}
