/*
 * Wraps the subscription and order calls of the remote XML web API. Each public method refreshes
 * the session from the shared ValtedorUtility token and checksum, then stores its arguments in
 * instance fields. A private builder copies those fields into a new request, and the XML is sent
 * through dataTransmission.sendData to a fixed "subscription/..." path. Only status and the
 * relevant payload fields are copied from the broad reply into small result types declared at the
 * end of the file.
 */
using ValtedorWebApiRequest;
using ValtedorWebApiResponse;
using System.Net.Http;

namespace Valtedor
{
    /// <summary>
    /// The order, devices, orders and card fields persist between calls, but each builder reads
    /// only the ones its public method has just set.
    /// </summary>
    public class ValtedorSubscription
    {
        private ValtedorWebApiRequest.requestSession session;
        private ValtedorWebApiRequest.requestOrder order;
        private ValtedorWebApiRequest.device[] devices;
        private ValtedorWebApiRequest.requestOrders orders;
        private ValtedorWebApiRequest.card card;
        private ValtedorWebApiRequest.request request;
        private ValtedorWebApiResponse.response response;
        private ValtedorUtility valtedorUtility;
        private dataTransmission dataTransfer;
        private XmlSerialization xml;

        /// <summary>
        /// Each string keeps the XML last sent to its endpoint.
        /// </summary>
        private string listAllOrdersReq, createOrderReq, cancelOrderReq, listDeviceTypesReq, listSubscriptionTypesReq, updateCreditCardForOrderReq, getAmountForOrderReq;

        /// <summary>
        /// Same session setup as the reports class: token from the singleton and a checksum over
        /// token plus client key, with no data part.
        /// </summary>
        private void setSession()
        {
            session = new ValtedorWebApiRequest.requestSession();
            valtedorUtility = ValtedorUtility.getInstance;
            session.token = valtedorUtility.getToken();
            session.checksum = valtedorUtility.createCheckSum(session.token, " ");
        }
        private void setOrder(ValtedorWebApiRequest.requestOrder pOrder)
        {
            order = pOrder;
        }
        private void setDevices(ValtedorWebApiRequest.device[] pDevices)
        {
            devices = pDevices;
        }
        private void setOrders(ValtedorWebApiRequest.requestOrders pOrders)
        {
            orders = pOrders;
        }
        private void setCard(ValtedorWebApiRequest.card pCard)
        {
            card = pCard;
        }

        /// <summary>
        /// Session only; listDeviceTypesRequest and listSubscriptionTypesRequest build the same
        /// shape.
        /// </summary>
        private string listAllOrdersRequest()
        {
            request = new ValtedorWebApiRequest.request();
            request.session = session;
            xml = new XmlSerialization();
            return xml.serializeRequest(request);
        }

        /// <summary>
        /// Returns the orders array and the status from the reply; nothing else is kept.
        /// </summary>
        public ListAllOrdersResponse listAllOrders()
        {
            setSession();
            listAllOrdersReq = listAllOrdersRequest();
            dataTransfer = new dataTransmission();
            response = dataTransfer.sendData("subscription/listAllOrders", listAllOrdersReq);
            ListAllOrdersResponse orderslist = new ListAllOrdersResponse();
            orderslist.status= new ValtedorWebApiResponse.responseStatus();
            orderslist.status = response.status;
            orderslist.orders = response.orders;
            return orderslist;
        }

        /// <summary>
        /// The only builder that carries a devices array; the order and devices fields were both
        /// set by createOrder just before this runs.
        /// </summary>
        private string createOrderRequest()
        {
            request = new ValtedorWebApiRequest.request();
            request.session = session;
            request.order = order;
            request.devices = devices;
            xml = new XmlSerialization();
            return xml.serializeRequest(request);
        }

        /// <summary>
        /// Devices and order are both stored before building, so the order of the two setter calls
        /// does not change the request.
        /// </summary>
        public ValtedorWebApiResponse.StatusResponse createOrder(ValtedorWebApiRequest.requestOrder order, ValtedorWebApiRequest.device[] devices)
        {
            setSession();
            setDevices(devices);
            setOrder(order);
            createOrderReq = createOrderRequest();
            dataTransfer = new dataTransmission();
            response = dataTransfer.sendData("subscription/createOrder", createOrderReq);
            ValtedorWebApiResponse.StatusResponse orderslist = new ValtedorWebApiResponse.StatusResponse();
            orderslist.status = new ValtedorWebApiResponse.responseStatus();
            orderslist.status = response.status;
            return orderslist;
        }

        /// <summary>
        /// Same body as getAmountForOrderRequest (session plus a single order); the endpoint path
        /// decides whether the order is cancelled or priced.
        /// </summary>
        private string cancelOrderRequest()
        {
            request = new ValtedorWebApiRequest.request();
            request.session = session;
            request.order = order;
            xml = new XmlSerialization();
            return xml.serializeRequest(request);
        }

        /// <summary>
        /// Sends the given order and returns only the status.
        /// </summary>
        public ValtedorWebApiResponse.StatusResponse cancelOrder(ValtedorWebApiRequest.requestOrder order)
        {
            setSession();
            setOrder(order);
            cancelOrderReq = cancelOrderRequest();
            dataTransfer = new dataTransmission();
            response = dataTransfer.sendData("subscription/cancelOrder", cancelOrderReq);
            ValtedorWebApiResponse.StatusResponse orderslist = new ValtedorWebApiResponse.StatusResponse();
            orderslist.status = new ValtedorWebApiResponse.responseStatus();
            orderslist.status = response.status;
            return orderslist;
        }

        /// <summary>
        /// Session only; nothing from earlier calls is added.
        /// </summary>
        private string listDeviceTypesRequest()
        {
            request = new ValtedorWebApiRequest.request();
            request.session = session;
            xml = new XmlSerialization();
            return xml.serializeRequest(request);
        }
        /// <summary>
        /// Returns the device types array with the status.
        /// </summary>
        public ListDeviceTypesResponse listDeviceTypes()
        {
            setSession();
            listDeviceTypesReq = listDeviceTypesRequest();
            dataTransfer = new dataTransmission();
            response = dataTransfer.sendData("subscription/listDeviceTypes", listDeviceTypesReq);
            ListDeviceTypesResponse deviceList = new ListDeviceTypesResponse();
            deviceList.status = new ValtedorWebApiResponse.responseStatus();
            deviceList.status = response.status;
            deviceList.deviceTypes = response.deviceTypes;
            return deviceList;
        }

        private string listSubscriptionTypesRequest()
        {
            request = new ValtedorWebApiRequest.request();
            request.session = session;
            xml = new XmlSerialization();
            return xml.serializeRequest(request);
        }
        /// <summary>
        /// Returns the subscription types array with the status.
        /// </summary>
        public ListSubscriptionTypesResponse listSubscriptionTypes()
        {
            setSession();
            listSubscriptionTypesReq = listSubscriptionTypesRequest();
            dataTransfer = new dataTransmission();
            response = dataTransfer.sendData("subscription/listSubscriptionTypes", listSubscriptionTypesReq);
            ListSubscriptionTypesResponse subscriptionTypesList = new ListSubscriptionTypesResponse();
            subscriptionTypesList.status = new ValtedorWebApiResponse.responseStatus();
            subscriptionTypesList.status = response.status;
            subscriptionTypesList.subscriptionTypes = response.subscriptionTypes;
            return subscriptionTypesList;
        }

        /// <summary>
        /// Uses the plural orders field rather than the single order, so one card update can name
        /// the orders set in updateCreditCardForOrder.
        /// </summary>
        private string updateCreditCardForOrderRequest()
        {
            request = new ValtedorWebApiRequest.request();
            request.session = session;
            request.orders = orders;
            request.card = card;
            xml = new XmlSerialization();
            return xml.serializeRequest(request);
        }
        /// <summary>
        /// Card and orders are both stored before the builder reads them; the reply yields only a
        /// status.
        /// </summary>
        public ValtedorWebApiResponse.StatusResponse updateCreditCardForOrder(ValtedorWebApiRequest.requestOrders orders, ValtedorWebApiRequest.card card)
        {
            setSession();
            setCard(card);
            setOrders(orders);
            updateCreditCardForOrderReq = updateCreditCardForOrderRequest();
            dataTransfer = new dataTransmission();
            response = dataTransfer.sendData("subscription/updateCreditCardForOrder", updateCreditCardForOrderReq);
            ValtedorWebApiResponse.StatusResponse statusResponse = new StatusResponse();
            statusResponse.status = response.status;
            return statusResponse;
        }

        private string getAmountForOrderRequest()
        {
            request = new ValtedorWebApiRequest.request();
            request.session = session;
            request.order = order;
            xml = new XmlSerialization();
            return xml.serializeRequest(request);
        }

        /// <summary>
        /// Returns two payload fields from the reply, amount and amountDetails, beside the status.
        /// </summary>
        public GetAmountForOrderResponse getAmountForOrder(ValtedorWebApiRequest.requestOrder order)
        {
            setSession();
            setOrder(order);
            getAmountForOrderReq = getAmountForOrderRequest();
            dataTransfer = new dataTransmission();
            response = dataTransfer.sendData("subscription/getAmountForOrder", getAmountForOrderReq);
            GetAmountForOrderResponse amountResponse = new GetAmountForOrderResponse();
            amountResponse.status = response.status;
            amountResponse.amount = response.amount;
            amountResponse.amountDetails = response.amountDetails;
            return amountResponse;
        }
    }

    /// <summary>
    /// The result types each extend StatusResponse with the arrays or values copied from the reply.
    /// </summary>
    public class ListAllOrdersResponse : StatusResponse
    {
        public responseOrder[] orders;
    }
    public class ListDeviceTypesResponse : StatusResponse
    {
        public responseDeviceType[] deviceTypes;
    }
    public class ListSubscriptionTypesResponse : StatusResponse
    {
        public responseSubscriptionType[] subscriptionTypes;
    }
    /// <summary>
    /// Carries both the amount and its breakdown, so a caller gets the total and the detail from
    /// one call.
    /// </summary>
    public class GetAmountForOrderResponse:StatusResponse
    {
        public responseAmount amount;
        public responseAmountDetails amountDetails;
    }
}
