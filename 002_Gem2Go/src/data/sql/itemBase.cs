/*
 * Base for every list and detail record: display properties such as Title, SubTitle and Image fall
 * back to overridable getters when not set explicitly. loadFromJson fills an item from a server
 * json record by reflection. Readable properties and the record's fields dictionary go into
 * writable members of the same name, case ignored, each value converted to the target type. Lists
 * of json records become lists of the target's item class, each filled through loadFromJson again
 * with the same gnr. A value that cannot be converted is dropped, and the member keeps its
 * previous value. The two enums give many spellings to a few numbers, so the case-insensitive
 * Enum.Parse in convert accepts each of them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using gem2go.data.json;
using SQLite;
using Xamarin.Forms;

namespace gem2go.data.sql
{
    public class itemBase
    {
        /// <summary>
        /// Several names share each number, so "ON", "an" and "SwitchOn" all parse to 1.
        /// </summary>
        public enum SwitchStatus
        {
            active = 0, Off = 0, OFF = 0, off = 0, SwitchOff = 0, aus = 0, Inactive = 0, status2 = 0, NoSwitch = 0,
            unactive = 1, On = 1, ON = 1, on = 1, SwitchOn = 1, an = 1, Active = 1, status1 = 1, Valid = 1, NotSet = 1,
            passive = 2, Disabled = 2, SwitchUnknown = 2,
            BOTH = 3
        }

        public enum shopsortType { Favoriten }

        public static readonly BindableProperty Icon1TextProperty = BindableProperty.Create("Icon1Text", typeof(string), typeof(itemBase), null);

        public int Gnr { get; set; }
        public string onr { get; set; }
        public string onrgnr { get; set; }
        [Ignore]
        public int onrAsInt { get { return toInt(onr); } set { onr = value.ToString(); } }
        [Ignore]
        public int onrGnrAsInt { get { return toInt(onrgnr); } set { onrgnr = value.ToString(); } }
        [Ignore]
        public int GNr { get { return Gnr; } set { Gnr = value; } }
        public string Bez { get; set; }
        public string Text { get; set; }
        public string Foto { get; set; }
        public string Link { get; set; }
        public string ObjektlinkUrl { get; set; }
        public string GemeindeName { get; set; }
        public SwitchStatus PushSwitchStatus { get; set; }
        public Oeffnungsstatus Oeffnungsstatus { get; set; }
        [Ignore]
        public int moduleId { get; set; }
        [Ignore]
        public bool Selectioned { get; set; }
        [Ignore]
        public string ContentImageText { get; set; }
        [Ignore]
        public virtual string DictionaryValueText { get; set; }
        [Ignore]
        public string HideDataItemNameText { get; set; }
        [Ignore]
        public string ImageMarkerValue { get; set; }
        [Ignore]
        public DateTime EntryDate { get; set; }
        [Ignore]
        public int CalculatedItemDataTyp { get; set; }
        [Ignore]
        public string Distance { get; set; }
        [Ignore]
        public string FAImage { get; set; }
        [Ignore]
        public double CustomFontSize { get; set; }
        public string Suchbegriffe { get; set; }
        [Ignore]
        public object DateListViewDate { get; set; }

        /// <summary>
        /// A value set here wins; while it is null, every read calls getTitle() again, which
        /// returns Bez unless overridden. Assigning null restores the computed title.
        /// </summary>
        public string Title { get { return _title ?? getTitle(); } set { _title = value; } }
        [Ignore]
        public string Name { get { return Title; } }
        // the item itself, for the views' bindings to "Item" (tap parameters, PushSwitch.Item)
        [Ignore, Newtonsoft.Json.JsonIgnore]
        public itemBase Item { get { return this; } }
        /// <summary>
        /// Same pattern as Title; the base getSubTitle returns null, so SubTitleVisible is false
        /// unless a subclass or a setter supplies text.
        /// </summary>
        [Ignore]
        public string SubTitle { get { return _subTitle ?? getSubTitle(); } set { _subTitle = value; } }
        // not public: Forms writes a TwoWay binding back to a public setter, and the image converters convert no value back
        [Ignore]
        public string Image { get { return _image ?? getImage() ?? _defaultImage; } internal set { _image = value; } }
        /// <summary>
        /// The order is the explicitly set image, then getImage() (Foto unless overridden), then
        /// the default from setDefaultImage; null only when all three are null.
        /// </summary>
        public string ImageSource { get { return Image; } }
        public bool HasImage { get { return !string.IsNullOrEmpty(Image); } }
        public bool FAHasImage { get { return !string.IsNullOrEmpty(FAImage); } }
        public bool SubTitleVisible { get { return !string.IsNullOrEmpty(SubTitle); } }
        /// <summary>
        /// True when there is a distance text or any opening status other than NoData.
        /// </summary>
        public bool SubVisible { get { return !string.IsNullOrEmpty(Distance) || Oeffnungsstatus != Oeffnungsstatus.NoData; } }
        public bool GemeindeNameVisible { get { return !string.IsNullOrEmpty(GemeindeName); } }
        /// <summary>
        /// Localised "open" or "closed" text; NoData and all its aliases give null.
        /// </summary>
        public string Oeffnungstext { get { return Oeffnungsstatus == Oeffnungsstatus.Open ? Gem2Go.AppResourceTexts.lblNowOpen : Oeffnungsstatus == Oeffnungsstatus.Closed ? Gem2Go.AppResourceTexts.lblNowClosed : null; } }
        /// <summary>
        /// Only Open is green; Closed and NoData both give red.
        /// </summary>
        public Color OpenColor { get { return Oeffnungsstatus == Oeffnungsstatus.Open ? Color.Green : Color.Red; } }

        /// <summary>
        /// null means "not set", which makes the matching getter fall back to its computed value.
        /// </summary>
        private string _title, _subTitle, _image, _defaultImage;

        protected virtual string getTitle()
        {
            return Bez;
        }

        protected virtual string getSubTitle()
        {
            return null;
        }

        protected virtual string getImage()
        {
            return Foto;
        }

        /// <summary>
        /// Hook called last in loadFromJson, after the generic copy, so an override sees the copied
        /// members. loadFromJson ignores the returned bool.
        /// </summary>
        protected virtual bool loadJsonData(bool jsonIsList, jsonDataItem source)
        {
            return true;
        }

        /// <summary>
        /// A null source leaves the item untouched. Gnr is set before copyFrom, so a gnr member on
        /// the source (matched case-insensitively, also into GNr) overrides the parameter. onr and
        /// onrgnr are then assigned directly, replacing whatever copyFrom wrote, including with
        /// null.
        /// </summary>
        public void loadFromJson(int gnr, bool jsonIsList, jsonDataItem source)
        {
            if (source == null)
                return;
            Gnr = gnr;
            copyFrom(source, gnr);
            onr = source.onr;
            onrgnr = source.onrgnr;
            // Reflection finds only a public parameterless buildObjektlinkUrl, and the link URL is
            // built only when the source also has an objektlink property holding an int above 0.
            // If the method returns anything other than a string, "as" stores null.
            MethodInfo build = source.GetType().GetMethod("buildObjektlinkUrl", Type.EmptyTypes);
            object link = source.GetType().GetProperty("objektlink")?.GetValue(source);
            if (build != null && link is int && (int)link > 0)
                ObjektlinkUrl = build.Invoke(source, null) as string;
            loadJsonData(jsonIsList, source);
        }

        public string getObjektlinkUrl()
        {
            return ObjektlinkUrl;
        }

        public void setDefaultImage(string image)
        {
            _defaultImage = image;
        }

        public void setDefaultFAImage(string fontChar)
        {
            FAImage = fontChar;
        }

        /// <summary>
        /// A null or empty URL, or one that already has a query string, comes back unchanged.
        /// Otherwise, "img.jpg" with 200, 100 and fitBox gives
        /// "img.jpg?w=200&amp;h=100&amp;fit=box". forceReload appends the current ticks, so every
        /// call yields a different URL.
        /// </summary>
        public string getResizedImageUrl(string url, int width, int height, bool fitBox = false, bool forceReload = false)
        {
            if (string.IsNullOrEmpty(url) || url.Contains("?"))
                return url;
            return url + "?w=" + width + "&h=" + height + (fitBox ? "&fit=box" : "") + (forceReload ? "&t=" + DateTime.Now.Ticks : "");
        }

        public Color getColor(string color)
        {
            return string.IsNullOrEmpty(color) ? Color.Transparent : Color.FromHex(color);
        }

        // a list row's date line: the list's label (SubTitleFormat) and the record's date
        protected static string datumText(string format, DateTime datum)
        {
            // The default DateTime (MinValue) or an empty label gives null; otherwise the label, a
            // space and the date as day.month.year with two-digit day and month.
            return datum > DateTime.MinValue && !string.IsNullOrEmpty(format) ? format + " " + datum.ToString("dd.MM.yyyy") : null;
        }

        protected static int toInt(string value)
        {
            int i;
            // int.MinValue marks "no number", so it can be told apart from a real 0.
            return int.TryParse(value, out i) ? i : int.MinValue;
        }

        // Copies the server record's fields into the members of the same name (case ignored);
        // lists of json records become lists of the matching item class.
        protected void copyFrom(object source, int gnr)
        {
            // CanWrite filters out read-only derived properties such as Name, HasImage or Item, so
            // they are never targets; [Ignore] members still are.
            PropertyInfo[] targets = GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanWrite && p.GetIndexParameters().Length == 0).ToArray();
            foreach (PropertyInfo sp in source.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanRead && p.GetIndexParameters().Length == 0))
            {
                object value = sp.GetValue(source);
                // A null source value is skipped, so it never clears a value already on the
                // target.
                if (value == null)
                    continue;
                copyValue(targets, sp.Name, value, gnr);
            }
            // Fields are applied after the properties, so a field overrides a same-named
            // property's value. JSON nulls are skipped, arrays and objects are passed on as
            // JToken, and scalars are unwrapped to their CLR value.
            if (source is jsonDataItem && ((jsonDataItem)source).fields != null)
                foreach (var field in ((jsonDataItem)source).fields)
                    if (field.Value.Type != Newtonsoft.Json.Linq.JTokenType.Null)
                        copyValue(targets, field.Key, field.Value.Type == Newtonsoft.Json.Linq.JTokenType.Array || field.Value.Type == Newtonsoft.Json.Linq.JTokenType.Object ? (object)field.Value : ((Newtonsoft.Json.Linq.JValue)field.Value).Value, gnr);
        }

        void copyValue(PropertyInfo[] targets, string name, object value, int gnr)
        {
            // Every target whose name matches, case ignored, is set, so "gnr" writes both Gnr and
            // GNr. A name with no target is dropped, and a failed conversion (null) leaves the
            // target as it was.
            foreach (PropertyInfo tp in targets.Where(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase)))
            {
                // A JToken from fields goes through Json.NET straight into the property type, so
                // its nested records skip convert and loadFromJson.
                object v = value is Newtonsoft.Json.Linq.JToken ? toObject((Newtonsoft.Json.Linq.JToken)value, tp.PropertyType) : convert(value, tp.PropertyType, gnr);
                if (v != null)
                    tp.SetValue(this, v);
            }
        }

        /// <summary>
        /// Any deserialisation error becomes null, which leaves the target unchanged.
        /// </summary>
        static object toObject(Newtonsoft.Json.Linq.JToken value, Type type)
        {
            try
            {
                return value.ToObject(type);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Tries the cases in order, and any exception becomes null. A nullable target such as int?
        /// uses the rules of its underlying type. A value that already fits is returned as is.
        /// Strings come from ToString, except for enumerables such as lists. Enums parse a name
        /// case-insensitively or take a number unchecked, so 7 gives an undefined value.
        /// </summary>
        static object convert(object value, Type type, int gnr)
        {
            Type t = Nullable.GetUnderlyingType(type) ?? type;
            try
            {
                if (t.IsInstanceOfType(value))
                    return value;
                if (t == typeof(string))
                    return value is IEnumerable ? null : value.ToString();
                if (t.IsEnum)
                    return value is string ? Enum.Parse(t, (string)value, true) : Enum.ToObject(t, value);
                if (t == typeof(Guid))
                    return Guid.Parse(value.ToString());
                if (t == typeof(Color))
                    return Color.FromHex(value.ToString());
                // A string bound for a generic list is split first, so "1;2,3" into List<int>
                // becomes "1", "2" and "3", and then [1, 2, 3] through ChangeType.
                if (value is string && t.IsGenericType && typeof(IList).IsAssignableFrom(t))
                    value = ((string)value).Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (value is IEnumerable && t.IsGenericType && typeof(IList).IsAssignableFrom(t))
                {
                    Type et = t.GetGenericArguments()[0];
                    // Activator needs a concrete list type with a parameterless constructor;
                    // List<T> qualifies.
                    IList list = (IList)Activator.CreateInstance(t);
                    foreach (object o in (IEnumerable)value)
                    {
                        if (typeof(itemBase).IsAssignableFrom(et) && o is jsonDataItem)
                        {
                            itemBase item = (itemBase)Activator.CreateInstance(et);
                            item.loadFromJson(gnr, true, (jsonDataItem)o);
                            list.Add(item);
                        }
                        else
                        {
                            // Elements that are null or fail to convert are left out of the list,
                            // not stored as null.
                            object c = o == null ? null : convert(o, et, gnr);
                            if (c != null)
                                list.Add(c);
                        }
                    }
                    return list;
                }
                // Invariant culture makes "3.5" parse as 3.5 on any device locale; "abc" into int
                // throws, and the catch turns that into null.
                if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(t))
                    return Convert.ChangeType(value, t, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
            }
            return null;
        }
    }

    /// <summary>
    /// NoData is 0, the enum default, so an item without status data has SubVisible false and
    /// Oeffnungstext null.
    /// </summary>
    public enum Oeffnungsstatus
    {
        NoData = 0, none = 0, unspecified = 0, Unknown = 0, Keine = 0, bisher = 0,
        Open = 1, isOpen = 1, OPEN = 1, open = 1, NowOpen = 1, offen = 1, Geoeffnet = 1,
        Closed = 2, isClosed = 2, CLOSED = 2, closed = 2, NowClosed = 2, geschlossen = 2, Geschlossen = 2
    }
}
