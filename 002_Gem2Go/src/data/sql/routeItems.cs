/*
 * Holds the data shapes for poi items, routes, hunts, ratings, quizzes and elevation samples, each
 * derived from itemBase. Nearly all are property bags with no logic, and they nest into trees. A
 * category lists its routes or poi items, and a route or hunt lists its poi items and an outline
 * polygon made of poiItem points. A route also lists its ratings and elevation samples, and a quiz
 * lists questions that list answers. Only schnitzeljagdUserPunkteItem declares its own SQLite
 * primary key. Only two members compute anything: poiItem's explicit conversion to gpsLocation and
 * ratingItem's local-time view of its date.
 */
using System;
using System.Collections.Generic;
using SQLite;
using Xamarin.Forms;

namespace gem2go.data.sql
{
    /// <summary>
    /// Only one hunt type has a named member, and other type numbers live only as plain ints.
    /// Casting an unnamed value such as 6992 to this enum still works, but its ToString() gives the
    /// digits instead of a name.
    /// </summary>
    public static class Enums
    {
        // 6991 is the hunt type with stations but without sign-in; 6992 and 6993 get the login and ranking actions
        public enum schnitzeljagdtyp { ANONYMOUS_BY_QR_KACHEL = 6991 }
    }

    /// <summary>
    /// One poi with position, contact, address, opening hours, ratings and points. The same type
    /// also serves as the points of the polygon lists of routes and hunts.
    /// </summary>
    public class poiItem : itemBase
    {
        public string QrGpsString { get; set; }
        public int sicherheitsstufe { get; set; }
        public string SubTitleFormat { get; set; }
        public List<ratingItem> ratings { get; set; }
        /// <summary>
        /// A string kept apart from ratings, and nothing here computes it from that list. The two
        /// agree only if whoever fills them makes them agree.
        /// </summary>
        public string RatingValue { get; set; }
        public int querverweis { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string foto { get; set; }
        public string mapIcon { get; set; }
        public string mapIconDesc { get; set; }
        public string bez { get; set; }
        /// <summary>
        /// poiKat.pois points back to poiItem, so the types allow a cycle, and code that walks or
        /// serialises both directions must stop on repeats.
        /// </summary>
        public List<poiKat> themen { get; set; }

        /// <summary>
        /// Only the position carries over. A null poiItem throws NullReferenceException instead of
        /// giving null, and an unset position becomes 0, 0.
        /// </summary>
        public static explicit operator gpsLocation(poiItem p)
        {
            return new gpsLocation { Latitude = p.Latitude, Longitude = p.Longitude };
        }
        public string text { get; set; }
        public string querverweisobjekttyp { get; set; }
        public string tel { get; set; }
        public string mail { get; set; }
        public string web { get; set; }
        public string strasse { get; set; }
        public string hnr { get; set; }
        public string plz { get; set; }
        public string ort { get; set; }
        public string Oeffnungszeiten { get; set; }
        public string Oeffnungszeitenue { get; set; }
        public string VorHtml { get; set; }
        public int userpunkte { get; set; }
        public int punkte { get; set; }
        public int themaReihung { get; set; }
    }

    /// <summary>
    /// Progress row kept in SQLite under its own key. All bools start false and all numbers 0 until
    /// filled, and nothing here ties poiOnr or quizOnr to stored poi or quiz items.
    /// </summary>
    public class schnitzeljagdUserPunkteItem : itemBase
    {
        /// <summary>
        /// sqlite-net fills Id on insert, so it stays 0 on a new object until it is inserted.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string User { get; set; }
        public string UserId { get; set; }
        public bool quizSolved { get; set; }
        public bool aktiv { get; set; }
        public bool sent { get; set; }
        public int reihung { get; set; }
        public int poiOnr { get; set; }
        public bool isQuiz { get; set; }
        public string instanceId { get; set; }
        public double beaconDistance { get; set; }
        public int userpunkte { get; set; }
        public int punkte { get; set; }
        public int quizOnr { get; set; }
        public int sicherheitsstufe { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public int maxDistance { get; set; }
    }

    public class routesListListItem : itemBase
    {
        public string MapIcon { get; set; }
        public string MapIconDesc { get; set; }
        /// <summary>
        /// routesKatListItem.routes holds routesListListItem again, so category and route lists can
        /// refer to each other in a loop.
        /// </summary>
        public List<routesKatListItem> Themen { get; set; }
        public List<poiItem> polygon { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string foto { get; set; }
        public string bez { get; set; }
        public int themaReihung { get; set; }
    }

    public class ratingItem : itemBase
    {
        public string deviceId { get; set; }
        public DateTime datum { get; set; }
        public bool locked { get; set; }
        public int rating { get; set; }
        public string ratingText { get; set; }
        public bool gesperrt { get; set; }
        /// <summary>
        /// ToLocalTime goes by datum.Kind: Utc and Unspecified are treated as UTC and shifted,
        /// while Local stays as it is. For example, 22:30 UTC in a UTC+2 zone reads 00:30 on the
        /// following day.
        /// </summary>
        public DateTime localDate { get { return datum.ToLocalTime(); } }
        public string answerText { get; set; }
        public string answerUser { get; set; }
    }

    public class poiKat : itemBase
    {
        public string bez { get; set; }
        public string katid { get; set; }
        public List<poiItem> pois { get; set; }
    }

    public class schnitzeljagdItem : itemBase
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string bez { get; set; }
        public string foto { get; set; }
        public string MapIcon { get; set; }
        public string MapIconDesc { get; set; }
        public List<poiItem> polygon { get; set; }
        /// <summary>
        /// A plain int, compared with the enum by casting, e.g.
        /// (int)Enums.schnitzeljagdtyp.ANONYMOUS_BY_QR_KACHEL equals 6991.
        /// </summary>
        public int schnitzeljagdtyp { get; set; }
        public List<poiItem> pois { get; set; }
        public bool schnitzeljagdNeustartErlaubt { get; set; }
        public string text { get; set; }
        public string startort { get; set; }
        public string destination { get; set; }
        public string length { get; set; }
        public string time { get; set; }
        public string highest { get; set; }
        public string lowest { get; set; }
        public int asphaltpahts { get; set; }
        public int garvalpaths { get; set; }
        public int wildpaths { get; set; }
        public bool beschilderung { get; set; }
        public bool familyfriendly { get; set; }
        public bool kinderwagentauglich { get; set; }
        public string plz { get; set; }
        public string ort { get; set; }
        public string strasse { get; set; }
        public string hnr { get; set; }
        public string punkteBez { get; set; }
        public int punkte { get; set; }
    }

    public class routesKatListItem : itemBase
    {
        public string katid { get; set; }
        public List<routesListListItem> routes { get; set; }
        public string Farbe { get; set; }
        public string bez { get; set; }
    }

    public class themaKatListItem : itemBase
    {
        public string katid { get; set; }
        public List<themaItem> items { get; set; }
    }

    public class routeItem : itemBase
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string bez { get; set; }
        public string foto { get; set; }
        public string MapIcon { get; set; }
        public string MapIconDesc { get; set; }
        public List<poiItem> pois { get; set; }
        public List<poiItem> polygon { get; set; }
        public List<ratingItem> Ratings { get; set; }
        public string RatingValue { get; set; }
        public string text { get; set; }
        public string startort { get; set; }
        public string destination { get; set; }
        public string length { get; set; }
        public string time { get; set; }
        public string highest { get; set; }
        public string lowest { get; set; }
        public int difficulttypid { get; set; }
        public int asphaltpahts { get; set; }
        public int garvalpaths { get; set; }
        public int wildpaths { get; set; }
        public bool beschilderung { get; set; }
        public bool familyfriendly { get; set; }
        public bool kinderwagentauglich { get; set; }
        public string plz { get; set; }
        public string ort { get; set; }
        public string strasse { get; set; }
        public string hnr { get; set; }
        public List<elevationItem> Elevations { get; set; }
    }

    public class quizItem : itemBase
    {
        public List<quizFrageItem> Fragen { get; set; }
    }

    public class quizFrageItem : itemBase
    {
        public int Typ { get; set; }
        public string Bez { get; set; }
        public string Text { get; set; }
        public List<quizAntwortItem> Antworten { get; set; }
    }

    public class quizAntwortItem : itemBase
    {
        public string Antwort { get; set; }
        /// <summary>
        /// Correct is set per answer, so nothing here limits a question to one right answer or
        /// requires one at all.
        /// </summary>
        public bool Correct { get; set; }
    }

    public class elevationItem : itemBase
    {
        public double Resolution { get; set; }
        public double Elevation { get; set; }
    }

    public class themaItem : itemBase
    {
        public List<poiItem> Pois { get; set; }
        public List<routesListListItem> Routes { get; set; }
    }
}
