/*
 * Models push settings: push entries grouped per municipality, street lists for the waste calendar
 * with their house numbers, and interest choices. PushSwitchItem is a plain holder whose three
 * members are untyped objects.
 */
using System;
using System.Collections.Generic;

namespace gem2go.data.json
{
    public class jsonPushListItem : jsonDataItem
    {
        public string bez { get; set; }
        /// <summary>
        /// Newtonsoft reads the Guid from its string form, and a value that is not a GUID makes the
        /// whole deserialization fail.
        /// </summary>
        public Guid kachelgid { get; set; }
        public int funktiontypid { get; set; }
        public string icontext { get; set; }
        public string gruppenName { get; set; }
        public DateTime objActionDate { get; set; }
        public DateTime pushDate { get; set; }
    }

    public class jsonGemeindePushListItem : jsonDataItem
    {
        public List<jsonPushListItem> kacheldetail { get; set; }
    }

    public class jsonPushStrassen : jsonDataItem
    {
        public List<jsonMuellkalenderStrassen> strassen { get; set; }
        public List<jsonInteressenItem> interessen { get; set; }
    }

    public class jsonMuellkalenderStrassen : jsonDataItem
    {
        public string bez { get; set; }
        public string bezWithFraktion { get; set; }
        public string fraktion { get; set; }
        public List<jsonMuellkalenderStrassenHnr> hnrs { get; set; }
    }

    public class jsonMuellkalenderStrassenHnr : jsonDataItem
    {
        public string bez { get; set; }
        /// <summary>
        /// Calendar ids that apply to this house number, so each house number in a street's hnrs
        /// can map to its own set.
        /// </summary>
        public List<int> muellkalendertypoonrs { get; set; }
    }

    public class jsonNotificationListItem : jsonDataItem
    {
    }

    public class PushSwitchItem
    {
        public object Data { get; set; }
        public object ValueGroup { get; set; }
        public object SelectedValue { get; set; }
    }
}
