using System.Collections.Generic;
using gem2go.data;

namespace Gem2Go
{
    /// <summary>
    /// The icon rule of a list: the menu tile's folder and function whose icon a row shows.
    /// </summary>
    public class IconObjekt
    {
        public int FolderSource { get; set; }
        public Gem2GoHttpConnection.Gem2GoFunktion gem2Go_FunktionCode { get; set; }
    }

    public class IconObjektCollection : List<IconObjekt>
    {
    }
}
