/*
 * Wraps the reports calls of a remote XML web API. Each public method stores its arguments
 * (filters, sort, range, email report settings or notification settings) in instance fields. It
 * then has a private builder assemble a request with a fresh session token and checksum from the
 * ValtedorUtility singleton, serializes that request with XmlSerialization and sends it through
 * dataTransmission.sendData to a fixed "reports/..." path. The reply arrives as one broad response
 * object, and the method copies only status and the one payload field it needs into a narrow
 * result type declared at the end of the file. Builders read whatever the fields hold, so each
 * public method runs its setters before its builder.
 */
using ValtedorWebApiResponse;
using System.Net.Http;


namespace Valtedor
{
    /// <summary>
    /// Every public call overwrites the request, response, transport and part fields, so after a
    /// call they hold that call's values until the next call on the same instance.
    /// </summary>
    public class ValtedorReports
    {
        /// <summary>
        /// Filled from the singleton inside setSession, so it is null until the first public call.
        /// </summary>
        private ValtedorUtility valtedorUtility;
        /// <summary>
        /// Replaced by a new object in every builder, so nothing from an earlier request carries
        /// over into the next one.
        /// </summary>
        private ValtedorWebApiRequest.request request;
        /// <summary>
        /// Holds the raw reply of the most recent call; public methods copy parts of it into their
        /// own result objects.
        /// </summary>
        private ValtedorWebApiResponse.response response;
        private XmlSerialization xml;
        private dataTransmission dataTransfer;
        /// <summary>
        /// Rebuilt on every public call, so a token changed through ValtedorUtility.setToken is
        /// used from the next call on.
        /// </summary>
        private ValtedorWebApiRequest.requestSession session;
        private ValtedorWebApiRequest.requestSort sort;
        /// <summary>
        /// Filters, sort and range keep the values from the last call that set them, but only the
        /// builders that copy them put them into a request.
        /// </summary>
        private ValtedorWebApiRequest.requestReportFilters reportfilters;
        private ValtedorWebApiRequest.requestRange range;
        /// <summary>
        /// createEmailReportConfig and updateEmailReportConfig set this from their own argument
        /// before building, so a value stored earlier through the public setter is replaced by
        /// theirs.
        /// </summary>
        private ValtedorWebApiRequest.requestEmailReportConfig emailReportConfig;
        /// <summary>
        /// updateReportNotification sets this from its argument before building, replacing any
        /// value stored earlier through setReportNotification.
        /// </summary>
        private ValtedorWebApiRequest.requestReportNotification reportNotification;

        /// <summary>
        /// Each string keeps the serialized XML last sent to its endpoint; it is written before
        /// sending and never cleared.
        /// </summary>
        private string listAllReportsReq, getUsageGraphReq, downloadableReportReq, downloadableReportRequest;
        private string listEmailReportFrequenciesReq, listEmailReportTypesReq, getEmailReportConfigReq, createEmailReportConfigReq, updateEmailReportConfigReq, deleteEmailReportConfigReq, getReportSummaryReq, updateReportNotificationReq;

        /// <summary>
        /// Builds a new session from the shared token and a checksum over that token and the client
        /// key, so it must run before any builder reads session.
        /// </summary>
        private void setSession()
        {
            session = new ValtedorWebApiRequest.requestSession();
            valtedorUtility = ValtedorUtility.getInstance;
            session.token = valtedorUtility.getToken();
            // The single-space data argument makes createCheckSum hash only token plus client key;
            // for token "abc" and key "k" the hashed input is "abck".
            session.checksum = valtedorUtility.createCheckSum(session.token, " ");
        }

        private void setReportFilters(ValtedorWebApiRequest.requestReportFilters rFilters)
        {
            reportfilters = rFilters;
        }

        private void setSort(ValtedorWebApiRequest.requestSort rSort)
        {
            sort = rSort;
        }

        private void setRange(ValtedorWebApiRequest.requestRange rRange)
        {
            range = rRange;
        }

        public void setEmailReportConfig(ValtedorWebApiRequest.requestEmailReportConfig emailReport)
        {
            emailReportConfig = emailReport;
        }

        public void setReportNotification(ValtedorWebApiRequest.requestReportNotification reportNotify)
        {
            reportNotification = reportNotify;
        }

        /// <summary>
        /// The only builder that adds sort and range; the others send at most the filters beside
        /// the session.
        /// </summary>
        private string listAllReportsRequest()
        {
            request = new ValtedorWebApiRequest.request();
            request.session = session;
            request.reportFilters = reportfilters;
            request.sort = sort;
            request.range = range;
            // A new serializer is created on every build; none is reused between calls.
            xml = new XmlSerialization();
            return xml.serializeRequest(request);
        }

        /// <summary>
        /// Builds the same shape as requestDownloadableReportRequest and getReportSummaryRequest
        /// (session plus filters); only the endpoint path the caller sends it to tells them apart.
        /// </summary>
        private string getUsageGraphRequest()
        {
            request = new ValtedorWebApiRequest.request();
            request.session = session;
            request.reportFilters = reportfilters;
            xml = new XmlSerialization();
            return xml.serializeRequest(request);
        }
        private string requestDownloadableReportRequest()
        {
            request = new ValtedorWebApiRequest.request();
            request.session = session;
            request.reportFilters = reportfilters;
            xml = new XmlSerialization();
            return xml.serializeRequest(request);
        }

        /// <summary>
        /// Session only, like the frequencies, types, get-config and delete-config builders; these
        /// requests differ only in the path they are sent to.
        /// </summary>
        private string getDownloadableReportRequest()
        {
            request = new ValtedorWebApiRequest.request();
            request.session = session;
            xml = new XmlSerialization();
            return xml.serializeRequest(request);
        }

        private string listEmailReportFrequenciesRequest()
        {
            request = new ValtedorWebApiRequest.request();
            request.session = session;
            xml = new XmlSerialization();
            return xml.serializeRequest(request);
        }

        private string listEmailReportTypesRequest()
        {
            request = new ValtedorWebApiRequest.request();
            request.session = session;
            xml = new XmlSerialization();
            return xml.serializeRequest(request);
        }

        private string getEmailReportConfigRequest()
        {
            request = new ValtedorWebApiRequest.request();
            request.session = session;
            xml = new XmlSerialization();
            return xml.serializeRequest(request);
        }

        /// <summary>
        /// Same body as updateEmailReportConfigRequest: session plus the stored email report
        /// config, with the endpoint deciding create or update.
        /// </summary>
        private string createEmailReportConfigRequest()
        {
            request = new ValtedorWebApiRequest.request();
            request.session = session;
            request.emailReportConfig = emailReportConfig;
            xml = new XmlSerialization();
            return xml.serializeRequest(request);
        }

        private string updateEmailReportConfigRequest()
        {
            request = new ValtedorWebApiRequest.request();
            request.session = session;
            request.emailReportConfig = emailReportConfig;
            xml = new XmlSerialization();
            return xml.serializeRequest(request);
        }

        private string deleteEmailReportConfigRequest()
        {
            request = new ValtedorWebApiRequest.request();
            request.session = session;
            xml = new XmlSerialization();
            return xml.serializeRequest(request);
        }

        private string getReportSummaryRequest()
        {
            request = new ValtedorWebApiRequest.request();
            request.session = session;
            request.reportFilters = reportfilters;
            xml = new XmlSerialization();
            return xml.serializeRequest(request);
        }

        /// <summary>
        /// Carries the session and the notification settings only, without filters.
        /// </summary>
        private string updateReportNotificationRequest()
        {
            request = new ValtedorWebApiRequest.request();
            request.session = session;
            request.reportNotification = reportNotification;
            xml = new XmlSerialization();
            return xml.serializeRequest(request);
        }

        /// <summary>
        /// Call order: setSession first, then filters, sort and range, then the builder, which
        /// reads all four fields, then the send.
        /// </summary>
        public ListAllReportsResp listAllReports(ValtedorWebApiRequest.requestReportFilters reportFilters, ValtedorWebApiRequest.requestSort sort, ValtedorWebApiRequest.requestRange range)
        {
            setSession();
            setReportFilters(reportFilters);
            setSort(sort);
            setRange(range);
            listAllReportsReq = listAllReportsRequest();
            dataTransfer = new dataTransmission();
            response = dataTransfer.sendData("reports/listAllReports", listAllReportsReq);
            // Only reports and status are copied out; any other fields in the reply are dropped.
            ListAllReportsResp objResponse = new ListAllReportsResp();
            objResponse.reports = response.reports;
            objResponse.status = response.status;
            return objResponse;
        }

        /// <summary>
        /// Sends session plus filters and returns the graph with the status.
        /// </summary>
        public GetUsageGraphResp getUsageGraph(ValtedorWebApiRequest.requestReportFilters reportFilters)
        {
            setSession();
            setReportFilters(reportFilters);
            getUsageGraphReq = getUsageGraphRequest();
            dataTransfer = new dataTransmission();
            response = dataTransfer.sendData("reports/getUsageGraph", getUsageGraphReq);
            GetUsageGraphResp objResponse = new GetUsageGraphResp();
            objResponse.graph = response.graph;
            objResponse.status = response.status;
            return objResponse;
        }

        /// <summary>
        /// Sends session plus filters but returns only the status, with no report data.
        /// </summary>
        public ValtedorWebApiResponse.StatusResponse requestDownloadableReport(ValtedorWebApiRequest.requestReportFilters reportFilters)
        {
            setSession();
            setReportFilters(reportFilters);
            downloadableReportReq = requestDownloadableReportRequest();
            dataTransfer = new dataTransmission();
            response = dataTransfer.sendData("reports/requestDownloadableReport", downloadableReportReq);
            ValtedorWebApiResponse.StatusResponse objResponse = new StatusResponse();
            objResponse.status = response.status;
            return objResponse;
        }

        /// <summary>
        /// Takes no arguments and sends only the session; the result carries the downloadReport
        /// field from the reply.
        /// </summary>
        public DownloadableReportResp getDownloadableReport()
        {
            setSession();
            downloadableReportRequest = getDownloadableReportRequest();
            dataTransfer = new dataTransmission();
            response = dataTransfer.sendData("reports/getDownloadableReport", downloadableReportRequest);
            DownloadableReportResp objResponse = new DownloadableReportResp();
            objResponse.status = response.status;
            objResponse.downloadReport = response.downloadReport;
            return objResponse;
        }

        /// <summary>
        /// Sends only the session and returns the list of frequencies with the status.
        /// </summary>
        public ListEmailReportFrequenciesResp listEmailReportFrequencies()
        {
            setSession();
            listEmailReportFrequenciesReq = listEmailReportFrequenciesRequest();
            response = new ValtedorWebApiResponse.response();
            dataTransfer = new dataTransmission();
            response = dataTransfer.sendData("reports/listEmailReportFrequencies", listEmailReportFrequenciesReq);
            ListEmailReportFrequenciesResp objResponse = new ListEmailReportFrequenciesResp();
            objResponse.status = response.status;
            objResponse.reportFrequencies = response.reportFrequencies;
            return objResponse;
        }

        /// <summary>
        /// Sends only the session and returns the list of report types with the status.
        /// </summary>
        public ListEmailReportTypesResp listEmailReportTypes()
        {
            setSession();
            listEmailReportTypesReq = listEmailReportTypesRequest();
            response = new ValtedorWebApiResponse.response();
            dataTransfer = new dataTransmission();
            response = dataTransfer.sendData("reports/listEmailReportTypes", listEmailReportTypesReq);
            ListEmailReportTypesResp objResponse = new ListEmailReportTypesResp();
            objResponse.status = response.status;
            objResponse.reportTypes = response.reportTypes;
            return objResponse;
        }

        /// <summary>
        /// Sends only the session and returns the stored email report config with the status.
        /// </summary>
        public GetEmailReportConfigResp getEmailReportConfig()
        {
            setSession();
            getEmailReportConfigReq = getEmailReportConfigRequest();
            dataTransfer = new dataTransmission();
            response = dataTransfer.sendData("reports/getEmailReportConfig", getEmailReportConfigReq);
            GetEmailReportConfigResp objResponse = new GetEmailReportConfigResp();
            objResponse.status = response.status;
            objResponse.emailReportConfig = response.emailReportConfig;
            return objResponse;
        }

        /// <summary>
        /// Stores the caller's config, sends it with the session and returns only the status.
        /// </summary>
        public ValtedorWebApiResponse.StatusResponse createEmailReportConfig(ValtedorWebApiRequest.requestEmailReportConfig emailReportConfig)
        {
            setSession();
            setEmailReportConfig(emailReportConfig);
            createEmailReportConfigReq = createEmailReportConfigRequest();
            response = new ValtedorWebApiResponse.response();
            dataTransfer = new dataTransmission();
            response = dataTransfer.sendData("reports/createEmailReportConfig", createEmailReportConfigReq);
            ValtedorWebApiResponse.StatusResponse objResponse = new ValtedorWebApiResponse.StatusResponse();
            objResponse.status = response.status;
            return objResponse;
        }

        /// <summary>
        /// Same flow as createEmailReportConfig, sent to the update path.
        /// </summary>
        public ValtedorWebApiResponse.StatusResponse updateEmailReportConfig(ValtedorWebApiRequest.requestEmailReportConfig emailReportConfig)
        {
            setSession();
            setEmailReportConfig(emailReportConfig);
            updateEmailReportConfigReq = updateEmailReportConfigRequest();
            response = new ValtedorWebApiResponse.response();
            dataTransfer = new dataTransmission();
            response = dataTransfer.sendData("reports/updateEmailReportConfig", updateEmailReportConfigReq);
            ValtedorWebApiResponse.StatusResponse objResponse = new ValtedorWebApiResponse.StatusResponse();
            objResponse.status = response.status;
            return objResponse;
        }

        /// <summary>
        /// Takes no arguments: the request holds only the session, so no config identifies what to
        /// delete.
        /// </summary>
        public ValtedorWebApiResponse.StatusResponse deleteEmailReportConfig()
        {
            setSession();
            deleteEmailReportConfigReq = deleteEmailReportConfigRequest();
            response = new ValtedorWebApiResponse.response();
            dataTransfer = new dataTransmission();
            response = dataTransfer.sendData("reports/deleteEmailReportConfig", deleteEmailReportConfigReq);
            ValtedorWebApiResponse.StatusResponse objResponse = new StatusResponse();
            objResponse.status = response.status;
            return objResponse;
        }

        /// <summary>
        /// Sends session plus filters and returns the summary with the status.
        /// </summary>
        public GetReportSummaryResp getReportSummary(ValtedorWebApiRequest.requestReportFilters reportFilters)
        {
            setSession();
            setReportFilters(reportFilters);
            getReportSummaryReq = getReportSummaryRequest();
            response = new ValtedorWebApiResponse.response();
            dataTransfer = new dataTransmission();
            response = dataTransfer.sendData("reports/getReportSummary", getReportSummaryReq);
            GetReportSummaryResp objResponse = new GetReportSummaryResp();
            objResponse.status = response.status;
            objResponse.reportSummary = response.reportSummary;
            return objResponse;
        }
        /// <summary>
        /// Stores the caller's notification settings, sends them and returns only the status.
        /// </summary>
        public ValtedorWebApiResponse.StatusResponse updateReportNotification(ValtedorWebApiRequest.requestReportNotification reportNotification)
        {
            setSession();
            setReportNotification(reportNotification);
            updateReportNotificationReq = updateReportNotificationRequest();
            response = new ValtedorWebApiResponse.response();
            dataTransfer = new dataTransmission();
            response = dataTransfer.sendData("reports/updateReportNotification", updateReportNotificationReq);
            ValtedorWebApiResponse.StatusResponse objResponse = new StatusResponse();
            objResponse.status = response.status;
            return objResponse;
        }

    }

    /// <summary>
    /// The result types each add one payload field to the status inherited from StatusResponse.
    /// </summary>
    public class ListAllReportsResp : StatusResponse
    {
        public responseReport[] reports;
    }
    public class GetUsageGraphResp : StatusResponse
    {
        public responseGraph graph;
    }
    public class DownloadableReportResp : StatusResponse
    {
        public responseDownloadReport downloadReport;
    }

    public class ListEmailReportFrequenciesResp : StatusResponse
    {
        public responseReportFrequency[] reportFrequencies;
    }

    public class ListEmailReportTypesResp : StatusResponse
    {
        public responseReportType[] reportTypes;
    }

    public class GetEmailReportConfigResp : StatusResponse
    {
        public responseEmailReportConfig emailReportConfig;
    }

    public class GetReportSummaryResp : StatusResponse
    {
        public responseReportSummary reportSummary;
    }
}
