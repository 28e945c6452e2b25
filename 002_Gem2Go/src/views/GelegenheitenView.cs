/*
 * An abstract MasterDetailView subclass that adds no members of its own.
 */
using Gem2Go.views;

namespace gem2go.views.anhang.detailsPage
{
    public abstract class GelegenheitenView : MasterDetailView
    {
    }
}
