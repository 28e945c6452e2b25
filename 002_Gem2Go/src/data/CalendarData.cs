using gem2go.data.json;

namespace gem2go.data
{
    /// <summary>An event the platform saves in the calendar; RemindTimeMinutes int.MinValue = no reminder.</summary>
    public class CalendarData
    {
        public string Titel { get; set; }
        public string Beschreibung { get; set; }
        public string Ort { get; set; }
        public VeranstaltungDatum[] Daten { get; set; }
        public int RemindTimeMinutes { get; set; } = int.MinValue;
    }

    /// <summary>A message to share: subject line, then the text.</summary>
    public class richMessageItem
    {
        public string subject { get; set; }
        public string text { get; set; }
        public string richText { get { return string.IsNullOrEmpty(subject) ? text : subject + "\n\n" + text; } }
    }
}
