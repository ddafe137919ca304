using System.Xml.Serialization;

namespace ValtedorWebApiResponse
{
    /// <summary>
    /// The reply document of the web API (root element &lt;response&gt;). Each public field is the
    /// XML element of the same name; a part the reply leaves out stays null.
    /// </summary>
    public class response
    {
        public responseStatus status;
        public responseSession session;
        public responseSystem system;
        public responseCaptcha captcha;
        public responseProfile profile;
        /// <summary>
        /// Each array is a wrapper element named after the field, holding one item element per
        /// entry. For example,
        /// &lt;profiles&gt;&lt;profile&gt;…&lt;/profile&gt;&lt;profile&gt;…&lt;/profile&gt;&lt;/profiles&gt;
        /// gives two entries, and a reply without the wrapper leaves the field null.
        /// </summary>
        [XmlArrayItem("profile")]
        public profilesProfile[] profiles;
        public responseAccount account;
        public responseDevice device;
        [XmlArrayItem("token")]
        public token[] tokens;
        [XmlArrayItem("region")]
        public responseRegion[] regions;
        [XmlArrayItem("order")]
        public responseOrder[] orders;
        [XmlArrayItem("deviceType")]
        public responseDeviceType[] deviceTypes;
        [XmlArrayItem("subscriptionType")]
        public responseSubscriptionType[] subscriptionTypes;
        public responseAmount amount;
        public responseAmountDetails amountDetails;
        [XmlArrayItem("report")]
        public responseReport[] reports;
        public responseGraph graph;
        public responseDownloadReport downloadReport;
        [XmlArrayItem("reportFrequency")]
        public responseReportFrequency[] reportFrequencies;
        [XmlArrayItem("reportType")]
        public responseReportType[] reportTypes;
        public responseEmailReportConfig emailReportConfig;
        public responseReportSummary reportSummary;
        [XmlArrayItem("category")]
        public responseCategory[] categories;
        [XmlArrayItem("filterLevel")]
        public responseFilterLevel[] filterLevels;
        [XmlArrayItem("categoryOverride")]
        public responseCategoryOverride[] categoryOverrides;
        public responseTimeZone timeZone;
        [XmlArrayItem("timeLimit")]
        public responseTimeLimit[] timeLimits;
        [XmlArrayItem("urlOverride")]
        public responseUrlOverride[] urlOverrides;
        /// <summary>
        /// urlOverride (one) and urlOverrides (a list) are separate elements, and each is read on
        /// its own.
        /// </summary>
        public responseWhitelistOnly whitelistOnly;
        public responseUrlOverride urlOverride;
        [XmlArrayItem("phraseOverride")]
        public responsePhraseOverride[] phraseOverrides;
        public responsePhraseOverride phraseOverride;
        public responseUnblockRequestSummary unblockRequestSummary;
        public responseUnblockRequestSetting unblockRequestSetting;
        [XmlArrayItem("unblockRequest")]
        public responseUnblockRequest[] unblockRequests;
        public responseIntegration integration;
        [XmlArrayItem("userMap")]
        public responseUserMap[] userMaps;
    }

    /// <summary>
    /// "000" is success and "001" an invalid or expired session; 10001-10003 are set by the client
    /// itself when no reply could be read.
    /// </summary>
    public class responseStatus
    {
        /// <summary>
        /// Kept as text so the leading zeros of "000" and "001" survive; compare as strings, since
        /// both would otherwise read as small numbers.
        /// </summary>
        public string code;
        public string message;
    }

    /// <summary>
    /// The base of every call's result: the status of the reply.
    /// </summary>
    public class StatusResponse
    {
        public responseStatus status;

        /// <summary>
        /// Throws NullReferenceException when status is null, as it is for a parsed reply with no
        /// &lt;status&gt; element. The client's own error replies always set it.
        /// </summary>
        public string getStatus()
        {
            return status.message;
        }

        public string getStatusCode()
        {
            return status.code;
        }
    }

    public class responseSession
    {
        public string token;
    }

    public class profilesProfile
    {
        public string id;
        public string name;
    }

    public class responseIntegration
    {
        public string id;
    }

    public class responseUserMap
    {
        public string id;
        public string name;
        public string organisationUnit;
        public string email;
        public string childId;
        public string childName;
    }

    /// <summary>
    /// An empty class reads its element but keeps none of its content; it only shows whether the
    /// element was present.
    /// </summary>
    public class responseSystem { }

    public class responseCaptcha
    {
        public string id;
        public string image;
    }

    public class responseProfile
    {
        public string id;
        public string name;
    }

    public class responseAccount
    {
        public string email;
        public string newsletter;
    }

    public class responseDevice
    {
        public string id;
    }

    /// <summary>
    /// profileId and value are the child elements of each &lt;token&gt;.
    /// </summary>
    public class token
    {
        public string profileId;
        public string value;
    }

    public class responseRegion
    {
        public string id;
        public string server;
    }

    public class responseOrder { }

    public class responseDeviceType
    {
        public string id;
    }

    public class responseSubscriptionType
    {
        public string id;
    }

    public class responseAmount { }
    public class responseAmountDetails { }

    /// <summary>
    /// Every value, flags such as blocked and dates included, is kept as the reply's text, so
    /// callers parse it themselves.
    /// </summary>
    public class responseReport
    {
        public string profileId;
        public string date;
        public string url;
        public string category;
        public string blocked;
    }

    /// <summary>
    /// The reports per day: one point a date.
    /// </summary>
    public class responseGraph
    {
        [XmlArrayItem("point")]
        public responseGraphPoint[] points;
    }

    /// <summary>
    /// count is text as well, one point per date in the reply's order.
    /// </summary>
    public class responseGraphPoint
    {
        public string date;
        public string count;
    }

    public class responseDownloadReport
    {
        public string url;
    }

    public class responseReportFrequency
    {
        public string id;
    }

    public class responseReportType
    {
        public string id;
    }

    public class responseEmailReportConfig
    {
        public string frequency;
        public string type;
    }

    public class responseReportSummary
    {
        public string allowed;
        public string blocked;
    }

    public class responseCategory
    {
        public string id;
        public string name;
    }

    public class responseFilterLevel
    {
        public string id;
        public string name;
    }

    public class responseCategoryOverride
    {
        public string id;
        public string blocked;
    }

    public class responseTimeZone
    {
        public string name;
    }

    public class responseTimeLimit
    {
        public string day;
        public string start;
        public string end;
    }

    public class responseUrlOverride
    {
        public string id;
        public string url;
        public string allow;
    }

    public class responseWhitelistOnly
    {
        public string enabled;
    }

    public class responsePhraseOverride
    {
        public string id;
        public string phrase;
    }

    public class responseUnblockRequestSummary
    {
        public string pending;
    }

    public class responseUnblockRequestSetting
    {
        public string enabled;
    }

    public class responseUnblockRequest
    {
        public string id;
        public string profileId;
        public string url;
        public string status;
    }
}
