/*
 * Plain settings record for one search filter, holding its name, id, value and flags.
 */
namespace Gem2Go
{
    class SucheFilterSetting
    {
        public string FilterName { get; set; }
        public int FilterId { get; set; }
        public bool FilterAktiv { get; set; }
        public string FilterValue { get; set; }
        public bool isVAFilter { get; set; }

    }
}
