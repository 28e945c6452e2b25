/*
 * Picks a row template for list controls so that rows alternate between even and odd looks.
 * OnSelectTemplate reads ItemsSource from the container, finds the item's position in it, and
 * passes that parity, plus swipe and shell flags for favorites, to AlternateListTemplate, which
 * maps them onto the six template properties and falls back when some are unset.
 */
using System;
using System.Linq;
using Xamarin.Forms;

namespace Gem2Go
{
    public class AlternateColorDataTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Six optional templates, with a plain, a swipe and a shell variant for each parity; any
        /// may be left null, and AlternateListTemplate then falls back to another one.
        /// </summary>
        public DataTemplate OddTemplate { get; set; }
        public DataTemplate OddTemplateEnableSwipe { get; set; }
        public DataTemplate OddTemplateEnableSwipeForShell { get; set; }
        public DataTemplate EvenTemplate { get; set; }
        public DataTemplate EvenTemplateEnableSwipe { get; set; }
        public DataTemplate EvenTemplateEnableSwipeForShell { get; set; }

        /// <summary>
        /// Position decides parity, so index 0 is even, 1 is odd, and so on. An item missing from
        /// its collection gets IndexOf -1, and because -1 % 2 is -1 in C#, it is treated as odd.
        /// </summary>
        protected override DataTemplate OnSelectTemplate(object item,
            BindableObject container)
        {
            var containertype = container.GetType();

            // Any container that is not one of the three checked types is cast to
            // TorreviaListView, so an unrelated container type throws InvalidCastException here.
            var itemsource = containertype == typeof(TorreviaColletionView) || containertype == typeof(Gem2Go.views.SettingsView) ? ((TorreviaColletionView)container).ItemsSource
                : containertype == typeof(TorreviaSfListView) ? ((TorreviaSfListView)container).ItemsSource
                : ((TorreviaListView)container).ItemsSource;

            // A null ItemsSource, or a collection whose runtime type is not exactly one of the
            // listed ObservableCollection types (a subclass does not match), falls through to
            // EvenTemplate.
            if (itemsource != null)
            {
                // Grouped sources are flattened so the index runs across group boundaries: with
                // groups of 2 and 3 items, the first item of the second group has index 2 and is
                // even. The flat list is rebuilt on every call, so the cost grows with the total
                // item count.
                if (itemsource.GetType() == typeof(System.Collections.ObjectModel.ObservableCollection<gem2go.data.sql.groupItem>))
                {
                    var temp = (itemsource as System.Collections.ObjectModel.ObservableCollection<gem2go.data.sql.groupItem>)
                        .SelectMany(s => s.ToList()).ToList();
                    return AlternateListTemplate(temp.IndexOf(item as gem2go.data.sql.itemBase) % 2 == 0);
                }

                if (itemsource.GetType() == typeof(System.Collections.ObjectModel.ObservableCollection<gem2go.data.sql.itemBase>))
                {
                    return AlternateListTemplate((itemsource as System.Collections.ObjectModel.ObservableCollection<gem2go.data.sql.itemBase>).IndexOf(item as gem2go.data.sql.itemBase) % 2 == 0);
                }

                if (itemsource.GetType() == typeof(System.Collections.ObjectModel.ObservableCollection<gem2go.data.json.jsonDataItem>))
                {
                    return AlternateListTemplate((itemsource as System.Collections.ObjectModel.ObservableCollection<gem2go.data.json.jsonDataItem>).IndexOf(item as gem2go.data.json.jsonDataItem) % 2 == 0);
                }

                if (itemsource.GetType() == typeof(System.Collections.ObjectModel.ObservableCollection<views.SettingsListItem>))
                {
                    return AlternateListTemplate((itemsource as System.Collections.ObjectModel.ObservableCollection<views.SettingsListItem>).IndexOf(item as views.SettingsListItem) % 2 == 0);
                }

                if (itemsource.GetType() == typeof(System.Collections.ObjectModel.ObservableCollection<views.FavoritenView.SearchListItem>))
                {
                    return AlternateListTemplate((itemsource as System.Collections.ObjectModel.ObservableCollection<views.FavoritenView.SearchListItem>).IndexOf(item as views.FavoritenView.SearchListItem) % 2 == 0);
                }

                // Favorites may swipe when HasGnr is set; the shell variant applies only when
                // App.IndependentGnr is positive and equals this favorite's Gnr, so a value of 0
                // or less turns it off.
                if (itemsource.GetType() == typeof(System.Collections.ObjectModel.ObservableCollection<gem2go.data.sql.gemeindeFavorite>))
                {
                    return AlternateListTemplate((itemsource as System.Collections.ObjectModel.ObservableCollection<gem2go.data.sql.gemeindeFavorite>).IndexOf(item as gem2go.data.sql.gemeindeFavorite) % 2 == 0, 
                        (item as gem2go.data.sql.gemeindeFavorite).HasGnr,
                        Gem2Go.App.IndependentGnr > 0 && (item as gem2go.data.sql.gemeindeFavorite).Gnr == Gem2Go.App.IndependentGnr);
                    
                }
            }
            return EvenTemplate;
        }

        /// <summary>
        /// Within a parity the shell template wins over the swipe template, which wins over the
        /// plain one; a variant is used only if its flag is true and the template is set.
        /// </summary>
        DataTemplate AlternateListTemplate(bool even, bool canSwpipe = false, bool isShell = false)
        {
            if (even)
            {
                if (isShell && EvenTemplateEnableSwipeForShell != null)
                {
                    return EvenTemplateEnableSwipeForShell;
                }
                else if(canSwpipe && EvenTemplateEnableSwipe != null)
                {
                    return EvenTemplateEnableSwipe;
                }
                else if (EvenTemplate != null)
                {
                    return EvenTemplate;
                }

            }
            else if (!even)
            {
                if (isShell && OddTemplateEnableSwipeForShell != null)
                {
                    return OddTemplateEnableSwipeForShell;
                }
                else if (canSwpipe && OddTemplateEnableSwipe != null)
                {
                    return OddTemplateEnableSwipe;
                }
                else if (OddTemplate != null)
                {
                    return OddTemplate;
                }
            }

            // Reached only when the plain template for the requested parity is null; the other
            // parity's template is used instead, OddTemplate checked first, and an empty
            // DataTemplate if neither is set.
            if (OddTemplate == null)
            {
                if (EvenTemplate == null)
                {
                    return new DataTemplate();
                }
                return EvenTemplate;
            }
            return OddTemplate;

        }

    }



}
