/*
 * Turns image URLs from two image handlers into resized thumbnail requests and serves them to
 * bindings as strings, flags or image sources. Convert chooses the output by target type and, for
 * strings and image sources, passes the URL through getResizedImageUrl with PreferedWidth and
 * PreferedHeight. That method scales the size by display density, optionally snaps it to a
 * predefined size, then rewrites the query string, returning the input unchanged when it cannot.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

using Xamarin.Forms;
using gem2go.data;
namespace Gem2Go
{
    public class ImageSourceValueConverter : IValueConverter
    {
        /// <summary>
        /// Preferred sizes are in layout units; getResizedImageUrl multiplies them by the display
        /// density.
        /// </summary>
        public int PreferedWidth { get; set; }
        public int PreferedHeight { get; set; }
        /// <summary>
        /// Each flag must be true together with the matching method argument for size snapping or
        /// CENTER cropping to apply.
        /// </summary>
        public bool UseCentering = true;
        public bool UsePredefined = true;
        
        public string getResizedImageUrl(string currentUrl, int width, int height, bool useCentering = true, bool usePredefined = true)
        {
            var i = 0;
            if (currentUrl == null)
            {
                return null;
            }

            width = (int)(width * LayoutSettings.appDisplayDensity);
            height = (int)(height * LayoutSettings.appDisplayDensity);
            
            if (usePredefined && this.UsePredefined)
            {
                // Picks the smallest predefined size at least as large as the request;
                // FirstOrDefault yields 0 when there is none, and the last list entry is used
                // instead. Example: at density 2 a width of 100 becomes 200, and a list of 150,
                // 250 and 500 gives 250.
                var w = (from o in PredefinedSizes.preDefinedImgSizes where o >= width orderby o select o).FirstOrDefault();
                if (w <= 0)
                {
                    w = PredefinedSizes.preDefinedImgSizes.LastOrDefault();
                }

                var h = (from o in PredefinedSizes.preDefinedImgSizes where o >= height orderby o select o).FirstOrDefault();
                if (h <= 0)
                {
                    h = PredefinedSizes.preDefinedImgSizes.LastOrDefault();
                }

                width = w;
                height = h;
            }

            // Group 1 captures the path before the '?', and groups 4 and 5 collect every key and
            // value as parallel capture lists, so index i in both refers to the same pair.
            var m = System.Text.RegularExpressions.Regex.Match(currentUrl, @"^([^\?]+)\?(((\w+)=([^&]+))&?)+");
            if (m.Success && m.Groups.Count>1)
            {
                // Handler names and keys compare case-insensitively. The rebuilt URL keeps only
                // fileid and cts, e.g. getimage.ashx?fileid=12&cts=99 at 250 by 250 becomes
                // getimage.ashx?fileid=12&mode=T&width=250&height=250&cropping=CENTER&cts=99; a
                // missing cts gives cts=0.
                if (m.Groups[1].Value.ToLower().EndsWith("getimage.ashx"))
                {
                    int fileID = 0;
                    long cts = 0;
                    for (i = 0; i < m.Groups[4].Captures.Count; i++)
                    {
                        if (m.Groups[4].Captures[i].Value.ToLower() == "fileid")
                        {
                            // A value that fails to parse leaves fileID at 0, which skips the
                            // rewrite and returns the original URL.
                            int.TryParse(m.Groups[5].Captures[i].Value, out fileID);
                        }
                        else if (m.Groups[4].Captures[i].Value.ToLower() == "cts")
                        {
                            long.TryParse(m.Groups[5].Captures[i].Value, out cts);
                        }
                    }

                    if (fileID != 0 && fileID != int.MinValue)
                    {
                        return String.Format("{0}?fileid={1}&mode=T&width={2}&height={3}&cropping={4}&cts={5}", m.Groups[1].Value, fileID, width, height, useCentering && this.UseCentering ? "CENTER" : "", cts);
                    }
                }
                else if(m.Groups[1].Value.ToLower().EndsWith("getremoteimage.ashx"))
                {
                    int objID = 0;
                    string id = null;
                    for (i = 0; i < m.Groups[4].Captures.Count; i++)
                    {
                        if (m.Groups[4].Captures[i].Value.ToLower() == "objid")
                        {
                            int.TryParse(m.Groups[5].Captures[i].Value, out objID);
                        }
                        else if (m.Groups[4].Captures[i].Value.ToLower() == "id")
                        {
                            id = m.Groups[5].Captures[i].Value;
                        }
                    }

                    // A remote image needs both a positive objid and a non-empty id; otherwise the
                    // same fileid rewrite as above is tried on this handler's path.
                    if (objID > 0 && !String.IsNullOrEmpty(id))
                    {
                        return String.Format("{0}?id={1}&objid={2}&mode=T&width={3}&height={4}", m.Groups[1].Value, id, objID, width, height);
                    }
                    else
                    {
                        i = 0;
                        int fileID = 0;
                        long cts = 0;
                        for (i = 0; i < m.Groups[4].Captures.Count; i++)
                        {
                            if (m.Groups[4].Captures[i].Value.ToLower() == "fileid")
                            {
                                int.TryParse(m.Groups[5].Captures[i].Value, out fileID);
                            }
                            else if (m.Groups[4].Captures[i].Value.ToLower() == "cts")
                            {
                                long.TryParse(m.Groups[5].Captures[i].Value, out cts);
                            }
                        }

                        if (fileID != 0 && fileID != int.MinValue)
                        {
                            return String.Format("{0}?fileid={1}&mode=T&width={2}&height={3}&cropping={4}&cts={5}", m.Groups[1].Value, fileID, width, height, useCentering && this.UseCentering ? "CENTER" : "", cts);
                        }
                    }
                }               
            }
            // Reached for URLs without a query string, other handlers or missing identifiers; the
            // density scaling and size snapping then have no effect.
            return currentUrl;
        }
        #region IValueConverter implementation

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value yields null for string and ImageSource targets and false for bool;
            // every other value and target combination, including non-string values, throws
            // NotSupportedException.
            if (value == null)
            {
                if (targetType == typeof(string))
                {
                    return null;
                }
                else if (targetType == typeof(bool))
                {
                    return false;
                }
                else if (targetType == typeof(ImageSource))
                {
                    return null;
                }
            }
            else if (value is string)
            {
                if (targetType == typeof(string))
                {
                    return getResizedImageUrl((string)value, PreferedWidth, PreferedHeight);
                }
                else if (targetType == typeof(bool))
                {
                    return !String.IsNullOrEmpty((string)value);
                }
                else if (targetType == typeof(ImageSource))
                {
                    Uri uri;
                    // Only an absolute URI becomes an image source; a relative or malformed result
                    // gives null.
                    if (Uri.TryCreate(getResizedImageUrl((string)value, PreferedWidth, PreferedHeight), UriKind.Absolute, out uri))
                    {
                        return ImageSource.FromUri(uri);
                    }
                    return null;
                }
            }

            throw new NotSupportedException();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Conversion is one-way; binding back always throws.
            throw new NotSupportedException();
        }

        #endregion
    }
}
