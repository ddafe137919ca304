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
        public string code;
        public string message;
    }

    /// <summary>
    /// The base of every call's result: the status of the reply.
    /// </summary>
    public class StatusResponse
    {
        public responseStatus status;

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

    public class responseSystem { }
    public class responseCaptcha { }
    public class responseProfile { }
    public class responseAccount { }
    public class responseDevice { }
    public class token { }
    public class responseRegion { }
    public class responseOrder { }
    public class responseDeviceType { }
    public class responseSubscriptionType { }
    public class responseAmount { }
    public class responseAmountDetails { }
    public class responseReport { }
    public class responseGraph { }
    public class responseDownloadReport { }
    public class responseReportFrequency { }
    public class responseReportType { }
    public class responseEmailReportConfig { }
    public class responseReportSummary { }
    public class responseCategory { }
    public class responseFilterLevel { }
    public class responseCategoryOverride { }
    public class responseTimeZone { }
    public class responseTimeLimit { }
    public class responseUrlOverride { }
    public class responseWhitelistOnly { }
    public class responsePhraseOverride { }
    public class responseUnblockRequestSummary { }
    public class responseUnblockRequestSetting { }
    public class responseUnblockRequest { }
}
