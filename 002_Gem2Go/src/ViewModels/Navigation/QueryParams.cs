/*
 * Carries navigation data for a tile and its detail page: identifiers, titles, the item model and
 * extra string pairs.
 */
using System;
using System.Collections.Generic;
using gem2go.data.sql;

namespace Gem2Go.ViewModels.Navigation
{

    public class QueryParams
    {
        public Guid KachelGuid { get; set; }
        public int KachelId { get; set; }
        public int TypoId { get; set; }
        public string Title { get; set; }
        public string DetailTitle { get; set; }
        public itemBase Model { get; set; }
        public int DetailOnr { get; set; }
        public int DetailOnrGnr { get; set; }
        /// <summary>
        /// A list keeps order and allows repeated keys, unlike a dictionary.
        /// </summary>
        public List<KeyValuePair<string,string>> ParamsList { get; set; }
    }
}
