// Stand-in for the Java runtime types (Java.Lang, Java.IO, Java.Util, Java.Interop, Org.Json) the Android head uses
using System;
using System.Globalization;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public Object()
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    public interface ICharSequence
    {
    }

    public class String : Object, ICharSequence
    {
        readonly string value;

        public String(string value)
        {
            this.value = value ?? "";
        }

        public override string ToString() => value;
    }
}

namespace Java.Interop
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ExportAttribute : Attribute
    {
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public static readonly string Separator = "/";

        public File(string path)
        {
            Path = path;
        }

        public string Path { get; }
        public string AbsolutePath => System.IO.Path.GetFullPath(Path);
        public string Name => System.IO.Path.GetFileName(Path);

        public bool Exists() => System.IO.File.Exists(Path) || System.IO.Directory.Exists(Path);

        public bool Mkdirs()
        {
            if (Exists())
                return false;
            System.IO.Directory.CreateDirectory(Path);
            return true;
        }
    }
}

namespace Java.Util
{
    public class Locale : Java.Lang.Object
    {
        public static Locale Default => new Locale(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName);
        public static readonly Locale Italian = new Locale("it");

        public Locale(string language)
        {
            Language = language;
        }

        public string Language { get; }

        public string GetDisplayLanguage(Locale inLocale)
        {
            var culture = CultureInfo.GetCultureInfo(Language);
            // Unlike Java, which names the language in inLocale's language, this gives the native
            // name only when both locales share a language and the English name otherwise: Italian
            // shown for a German locale gives "Italian" here, not "Italienisch".
            return inLocale.Language == Language ? culture.NativeName : culture.EnglishName;
        }
    }

    public class Random : Java.Lang.Object
    {
        readonly System.Random random = new System.Random();

        /// <summary>
        /// Java throws for a bound of zero or less, but here System.Random.Next(0) gives 0 and only
        /// a negative bound throws.
        /// </summary>
        public int NextInt(int bound) => random.Next(bound);
    }
}

namespace Org.Json
{
    public class JSONException : Exception
    {
        public JSONException(string message) : base(message)
        {
        }
    }

    public class JSONObject : Java.Lang.Object
    {
        readonly Newtonsoft.Json.Linq.JObject json;

        public JSONObject(string json)
        {
            try
            {
                this.json = Newtonsoft.Json.Linq.JObject.Parse(json);
            }
            catch (Newtonsoft.Json.JsonException ex)
            {
                throw new JSONException(ex.Message);
            }
        }

        public string GetString(string name)
        {
            var value = json[name];
            if (value == null || value.Type == Newtonsoft.Json.Linq.JTokenType.Null)
                throw new JSONException("No value for " + name);
            return value.ToString();
        }
    }
}
