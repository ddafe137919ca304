using System.Xml.Serialization;

namespace ValtedorWebApiRequest
{
    /// <summary>
    /// The request document posted to the web API (root element &lt;request&gt;). Each public field
    /// is the XML element of the same name; parts left null are not sent.
    /// </summary>
    public class request
    {
        public requestSession session;
        public string version;
        public requestAccount account;
        public requestCaptcha captcha;
        /// <summary>
        /// A non-null device with null signatures is still sent, as an empty &lt;device /&gt;
        /// element.
        /// </summary>
        public device device;
        public requestClient client;
        public requestProfile profile;
        public user user;
        public requestHash hash;
        public requestRegions regions;
        public requestOrder order;
        /// <summary>
        /// Arrays go out wrapped, as &lt;devices&gt;&lt;device&gt;…&lt;/device&gt;&lt;/devices&gt;;
        /// the other XmlArrayItem fields follow the same pattern.
        /// </summary>
        [XmlArrayItem("device")]
        public device[] devices;
        public requestOrders orders;
        public card card;
        public category category;
        public requestFilterLevel filterLevel;
        [XmlArrayItem("categoryOverride")]
        public requestCategoryOverride[] categoryOverrides;
        public requestTimeZone timeZone;
        [XmlArrayItem("timeLimit")]
        public requestTimeLimit[] timeLimits;
        /// <summary>
        /// The single urlOverride and the urlOverrides list are separate elements; both are sent if
        /// both are set.
        /// </summary>
        public urlOverride urlOverride;
        [XmlArrayItem("urlOverride")]
        public urlOverride[] urlOverrides;
        public requestWhitelistOnly whitelistOnly;
        public phraseOverride phraseOverride;
        [XmlArrayItem("phraseOverride")]
        public phraseOverride[] phraseOverrides;
        public requestReportFilters reportFilters;
        public requestSort sort;
        public requestRange range;
        public requestEmailReportConfig emailReportConfig;
        public requestReportNotification reportNotification;
        public requestUnblockRequestSetting unblockRequestSetting;
        public requestUnblockRequestFilters unblockRequestFilters;
        public requestUnblockRequest unblockRequest;
        public requestIntegration integration;
        [XmlArrayItem("userMap")]
        public requestUserMap[] userMaps;
    }

    /// <summary>
    /// Token and checksum are sent as given; nothing in this type fills them.
    /// </summary>
    public class requestSession
    {
        public string token;
        public string checksum;
    }

    public class requestClient
    {
        public string id;
        public string version;
    }

    public class user
    {
        public string email;
        /// <summary>
        /// Sent exactly as set; the example stores the lowercase hex MD5 of the password here.
        /// </summary>
        public string password;
    }

    public class device
    {
        public string signature1;
        public string signature2;
    }

    public class requestIntegration
    {
        public string id;
        public requestIntegrationDomain domain;
        public string type;
    }

    public class requestIntegrationDomain
    {
        public string name;
    }

    public class requestUserMap
    {
        public string id;
        public string name;
        public string childId;
        public string email;
        public string organisationUnit;
    }

    public class requestAccount
    {
        public string email;
        public string password;
        public string newsletter;
    }

    public class requestCaptcha
    {
        public string id;
        public string answer;
    }

    public class requestProfile
    {
        public string id;
        public string name;
    }

    public class requestHash
    {
        public string value;
    }

    public class requestRegions
    {
        public string region;
    }

    /// <summary>
    /// Types without fields: when set they serialize as empty elements carrying no data.
    /// </summary>
    public class requestOrder { }
    public class requestOrders { }
    public class card { }

    public class category
    {
        public string id;
    }

    public class requestFilterLevel
    {
        public string id;
    }

    /// <summary>
    /// Flags such as blocked, allow and enabled are plain strings; no value format is checked here.
    /// </summary>
    public class requestCategoryOverride
    {
        public string id;
        public string blocked;
    }

    public class requestTimeZone
    {
        public string name;
    }

    /// <summary>
    /// day, start and end are sent as raw strings in whatever format the caller chooses.
    /// </summary>
    public class requestTimeLimit
    {
        public string day;
        public string start;
        public string end;
    }

    public class urlOverride
    {
        public string id;
        public string url;
        public string allow;
    }

    public class requestWhitelistOnly
    {
        public string enabled;
    }

    public class phraseOverride
    {
        public string id;
        public string phrase;
    }

    public class requestReportFilters
    {
        public string profileId;
        public string from;
        public string to;
    }

    public class requestSort
    {
        public string field;
        public string order;
    }

    /// <summary>
    /// start and count are strings, so no numeric range is enforced before sending.
    /// </summary>
    public class requestRange
    {
        public string start;
        public string count;
    }

    public class requestEmailReportConfig
    {
        public string frequency;
        public string type;
    }

    public class requestReportNotification
    {
        public string enabled;
    }

    public class requestUnblockRequestSetting
    {
        public string enabled;
    }

    public class requestUnblockRequestFilters
    {
        public string status;
    }

    public class requestUnblockRequest
    {
        public string id;
        public string status;
    }
}
