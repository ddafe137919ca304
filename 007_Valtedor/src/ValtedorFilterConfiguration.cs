/*
 * Exposes filter-configuration calls for categories, filter levels, and per-profile category, URL
 * and phrase overrides, time zone, time limits and whitelist-only mode. Each API method runs
 * setSession for a fresh token and stores its arguments in fields through the setApiData setters.
 * It then calls the matching builder in the requests region, which copies the session and those
 * fields into a new request and serializes it to XML. The string goes to dataTransmission.sendData
 * with a filterconfig/ path. The reply's status and the relevant payload are copied into a typed
 * result, and the fields hold only the latest operation's values.
 */
using ValtedorWebApiRequest;
using ValtedorWebApiResponse;

namespace Valtedor
{
    public class ValtedorFilterConfiguration
    {
        
                /// <summary>
                /// Latest outgoing request and received reply; each API method replaces both before
                /// returning its result.
                /// </summary>
                private request request;
                private response response;
                private ValtedorUtility valtedorUtility;
                private dataTransmission dataTransfer;
                private XmlSerialization xml;

                /// <summary>
                /// Builder inputs, one per request element; each API method overwrites exactly the
                /// ones its builder reads, so values left from earlier calls never reach a later
                /// request.
                /// </summary>
                private requestSession session = null;
                private category category = null;
                private requestFilterLevel filterLevel = null;
                private requestProfile profile = null;
                private requestCategoryOverride[] categoryOverrides = null;
                private requestTimeZone timeZone = null;
                private requestTimeLimit[] timeLimits = null;
                /// <summary>
                /// Single and array forms are kept apart: adding sends one urlOverride, while
                /// removing sends the urlOverrides array.
                /// </summary>
                private urlOverride urlOverride = null;
                private urlOverride[] urlOverrides = null;
                private requestWhitelistOnly whitelistOnly = null;
                /// <summary>
                /// As with URLs, adding a phrase sends the single field and removing sends the
                /// array field.
                /// </summary>
                private phraseOverride phraseOverride = null;
                private phraseOverride[] phraseOverrides = null;

                /// <summary>
                /// Serialized XML per operation; each is assigned and consumed inside one API
                /// method, so none carries meaning from one call to the next.
                /// </summary>
                private string listTopLevelCategoriesReq;
                private string listSubCategoriesReq;
                private string listAllCategoriesReq;

                private string listFilterLevelsReq;
                private string listBlockedCategoriesForFilterLevelReq;

                private string listCategoryOverridesForProfileReq;
                private string setCategoryOverridesForProfileReq = null;

                private string setTimeZoneForProfileReq;
                private string getTimeZoneForProfileReq;

                private string listTimeLimitsForProfileReq;
                private string addTimeLimitsForProfileReq;
                private string removeTimeLimitsForProfileReq;

                private string listUrlOverridesForProfileReq;
                private string addUrlOverrideForProfileReq;
                private string removeUrlOverridesForProfileReq;

                private string getWhitelistOnlyModeForProfileReq;
                private string setWhitelistOnlyModeForProfileReq;

                private string listPhraseOverridesForProfileReq;
                private string addPhraseOverrideForProfileReq;
                private string removePhraseOverridesForProfileReq;

        #region setApiData

                /// <summary>
                /// Called first by each API method, so builders always see a new requestSession
                /// holding the token getToken returns at that moment.
                /// </summary>
                private void setSession()
                {
                    valtedorUtility = ValtedorUtility.getInstance;
                    session = new requestSession();
                    session.token = valtedorUtility.getToken();
                }

                /// <summary>
                /// The setters are plain assignments with no validation; a null argument is stored
                /// and ends up as a null member of the request.
                /// </summary>
                private void setCategory(category pCategory)
                {
                    category = pCategory;
                }

                private void setTimeLimits(requestTimeLimit[] pTimeLimits)
                {
                   timeLimits = pTimeLimits;
                }

                private void setFilterLevel(requestFilterLevel pFilterlevel)
                {
                    filterLevel = pFilterlevel;
                }

                private void setProfile(requestProfile pProfile)
                {
                    profile = pProfile;
                }

                private void setCategoryOverrides(requestCategoryOverride[] overrides)
                {
                    categoryOverrides = overrides;
                }

                private void setTimeZone(requestTimeZone  time)
                {
                    timeZone = time;
                }
               
                private void setUrlOverride(urlOverride url)
                {
                    urlOverride = url;
                }

                private void setUrlOverrides(urlOverride[] urloverride)
                {
                    urlOverrides = urloverride;
                }

                private void setWhitelistOnly(requestWhitelistOnly whitelist)
                {
                    whitelistOnly = whitelist;
                }
               /// <summary>
               /// Public, but removePhraseOverridesForProfile overwrites this field with its own
               /// argument before building, so a value set here beforehand is replaced on that
               /// call.
               /// </summary>
               public void setPhraseOverrides(phraseOverride[] phrase)
                {
                    phraseOverrides = phrase;
                }
        #endregion

        #region requests

                /// <summary>
                /// Session-only request; listAllCategories and listFilterLevels build the same
                /// shape, and the endpoint path given by the caller is the only difference.
                /// </summary>
                private string getListTopLevelCategoriesReq()
                {
                    request = new request();
                    request.session = session;
                    xml = new XmlSerialization();
                    return xml.serializeRequest(request);
                }

                /// <summary>
                /// Adds the category whose subcategories are requested, set just before by
                /// listSubCategories.
                /// </summary>
                private string getListSubCategoriesReq()
                {
                    request = new request();
                    request.session = session;
                    request.category = category;
                    xml = new XmlSerialization();
                    return xml.serializeRequest(request);
                }

                /// <summary>
                /// Identical in content to the top-level request; listAllCategories picks the
                /// endpoint.
                /// </summary>
                private string getListAllCategoriesReq()
                {
                    request = new request();
                    request.session = session;
                    xml = new XmlSerialization();
                    return xml.serializeRequest(request);
                }

                /// <summary>
                /// Session-only as well; no profile or level narrows the listing on the request
                /// side.
                /// </summary>
                private string getListFilterLevelsReq()
                {
                    request = new request();
                    request.session = session;
                    xml = new XmlSerialization();
                    return xml.serializeRequest(request);
                }

                /// <summary>
                /// Carries the filter level whose blocked categories are listed, set by
                /// listBlockedCategoriesForFilterLevel.
                /// </summary>
                private string getBlockedCategoriesForFilterLevelReq()
                {
                    request = new request();
                    request.session = session;
                    request.filterLevel = filterLevel;
                    xml = new XmlSerialization();
                    return xml.serializeRequest(request);
                }

                /// <summary>
                /// Profile-only request, the same shape used by the time-zone, time-limit, URL,
                /// whitelist and phrase listings.
                /// </summary>
                private string getListCategoryOverridesForProfileReq()
                {
                    request = new request();
                    request.session = session;
                    request.profile = profile;
                    xml = new XmlSerialization();
                    return xml.serializeRequest(request);
                }       
                
                /// <summary>
                /// Sends the whole override array in one request; the array passes through
                /// unchanged, with no local filtering or deduplication.
                /// </summary>
                private string setCategoryOverridesForProfileRequest()
                {

                    request = new request();
                    request.session = session;
                    request.profile = profile;
                    request.categoryOverrides = categoryOverrides;
                    xml = new XmlSerialization();
                    return xml.serializeRequest(request);
                }

                /// <summary>
                /// Combines the profile with the time zone to store, both set by
                /// setTimeZoneForProfile.
                /// </summary>
                private string setTimeZoneForProfileRequest()
                {
                    request = new request();
                    request.session = session;
                    request.profile = profile;
                    request.timeZone = timeZone;
                    xml = new XmlSerialization();
                    return xml.serializeRequest(request);
                }

                /// <summary>
                /// Profile-only; the time zone comes back in the reply, not from this request.
                /// </summary>
                private string getTimeZoneForProfileRequest()
                {
                    request = new request();
                    request.session = session;
                    request.profile = profile;
                    xml = new XmlSerialization();
                    return xml.serializeRequest(request);
                }

                /// <summary>
                /// Profile-only request for the profile's time limits.
                /// </summary>
                private string listTimeLimitsForProfileRequest()
                {
                    request = new request();
                    request.session = session;
                    request.profile = profile;
                    xml = new XmlSerialization();
                    return xml.serializeRequest(request);
                }
                
                /// <summary>
                /// Add and remove time-limit requests are identical in shape, profile plus the
                /// timeLimits array; only the endpoint chosen by the caller decides which happens.
                /// </summary>
                private string addTimeLimitsForProfileRequest()
                {
                    request = new request();
                    request.session = session;
                    request.profile = profile;
                    request.timeLimits = timeLimits;
                    xml = new XmlSerialization();
                    return xml.serializeRequest(request);
                }
                
                /// <summary>
                /// Same content as the add builder; removeTimeLimitsForProfile supplies the array
                /// and the remove endpoint.
                /// </summary>
                private string removeTimeLimitsForProfileRequest()
                {
                    request = new request();
                    request.session = session;
                    request.profile = profile;
                    request.timeLimits = timeLimits;
                    xml = new XmlSerialization();
                    return xml.serializeRequest(request);
                }

                /// <summary>
                /// Profile-only request; the reply to it also carries the whitelist-only value.
                /// </summary>
                private string listUrlOverridesForProfileRequest()
                {
                    request = new request();
                    request.session = session;
                    request.profile = profile;
                    xml = new XmlSerialization();
                    return xml.serializeRequest(request);
                }

                /// <summary>
                /// Sends a single urlOverride, unlike removal, which sends the urlOverrides array.
                /// </summary>
                private string addUrlOverrideForProfileRequest()
                {
                    request = new request();
                    request.session = session;
                    request.profile = profile;
                    request.urlOverride = urlOverride;
                    XmlSerialization xml = new XmlSerialization();
                    return xml.serializeRequest(request);
                }

                /// <summary>
                /// Sends the urlOverrides array, so several overrides can be removed in one call.
                /// </summary>
                private string removeUrlOverridesForProfileRequest()
                {
                    request = new request();
                    request.session = session;
                    request.profile = profile;
                    request.urlOverrides = urlOverrides;
                    XmlSerialization xml = new XmlSerialization();
                    return xml.serializeRequest(request);
                }

                /// <summary>
                /// Profile-only request for the whitelist-only mode.
                /// </summary>
                private string getWhitelistOnlyModeForProfileRequest()
                {
                    request = new request();
                    request.session = session;
                    request.profile = profile;
                    xml = new XmlSerialization();
                    return xml.serializeRequest(request);
                }
                
                /// <summary>
                /// Carries the profile plus the whitelistOnly value to store, set by
                /// setWhitelistOnlyModeForProfile.
                /// </summary>
                private string setWhitelistOnlyModeForProfileRequest()
                {
                    request = new request();
                    request.session = session;
                    request.profile = profile;
                    request.whitelistOnly = whitelistOnly;
                    XmlSerialization xml = new XmlSerialization();
                    return xml.serializeRequest(request);
                }

                /// <summary>
                /// Profile-only request for the profile's phrase overrides.
                /// </summary>
                private string listPhraseOverridesForProfileRequest()
                {
                    request = new request();
                    request.session = session;
                    request.profile = profile;
                    xml = new XmlSerialization();
                    return xml.serializeRequest(request);
                }

                /// <summary>
                /// Carries one phraseOverride, set by addPhraseOverrideForProfile through
                /// setPhraseOverride.
                /// </summary>
                private string addPhraseOverrideForProfileRequest()
                {
                    request = new request();
                    request.session = session;
                    request.profile = profile;
                    request.phraseOverride = phraseOverride;
                    XmlSerialization xml = new XmlSerialization();
                    return xml.serializeRequest(request);
                }

                /// <summary>
                /// Carries the phraseOverrides array set by removePhraseOverridesForProfile.
                /// </summary>
                private string removePhraseOverridesForProfileRequest()
                {
                    request = new request();
                    request.session = session;
                    request.profile = profile;
                    request.phraseOverrides = phraseOverrides;
                    XmlSerialization xml = new XmlSerialization();
                    return xml.serializeRequest(request);
                }
        #endregion

        /// <summary>
        /// Sends the session-only request to filterconfig/listTopLevelCategories and copies status
        /// and categories into the shared ListCategoriesResponse type.
        /// </summary>
        public ListCategoriesResponse listTopLevelCategories()
                {
                    setSession();
                    listTopLevelCategoriesReq = getListTopLevelCategoriesReq();

                    dataTransfer = new dataTransmission();
                    response = dataTransfer.sendData("filterconfig/listTopLevelCategories", listTopLevelCategoriesReq);
                    ListCategoriesResponse listCategories = new ListCategoriesResponse();
                    listCategories.status = response.status;
                    listCategories.categories = response.categories;
                    return listCategories;
                }

                /// <summary>
                /// The parameter shadows the category field, so setCategory is what stores it for
                /// the builder; the reply's categories array fills the result.
                /// </summary>
                public ListCategoriesResponse listSubCategories(category category)
                {
                    setSession();
                    setCategory(category);
                    listSubCategoriesReq = getListSubCategoriesReq();

                    dataTransfer = new dataTransmission();
                    response = dataTransfer.sendData("filterconfig/listSubCategories", listSubCategoriesReq);
                    
                    ListCategoriesResponse listCategories = new ListCategoriesResponse();
                    listCategories.status = response.status;
                    listCategories.categories = response.categories;
                    return listCategories;
                }

                /// <summary>
                /// Same request content as listTopLevelCategories; only the
                /// filterconfig/listAllCategories path differs.
                /// </summary>
                public ListCategoriesResponse listAllCategories()
                {
                    setSession();
                    listAllCategoriesReq = getListAllCategoriesReq();

                    dataTransfer = new dataTransmission();
                    response = dataTransfer.sendData("filterconfig/listAllCategories", listAllCategoriesReq);
                    
                    ListCategoriesResponse listCategories = new ListCategoriesResponse();
                    listCategories.status = response.status;
                    listCategories.categories = response.categories;
                    return listCategories;
                }

                /// <summary>
                /// Returns the reply's status and filterLevels array; categories in the reply are
                /// ignored.
                /// </summary>
                public ListFilterLevelsResponse listFilterLevels()
                {
                    setSession();
                    listFilterLevelsReq = getListFilterLevelsReq();

                    dataTransfer = new dataTransmission();
                    response = dataTransfer.sendData("filterconfig/listFilterLevels", listFilterLevelsReq);
                    ListFilterLevelsResponse listFilterLevel = new ListFilterLevelsResponse();
                    listFilterLevel.status = response.status;
                    listFilterLevel.filterLevels = response.filterLevels;
                    return listFilterLevel;
                }
              
                /// <summary>
                /// Reuses ListCategoriesResponse, so callers read blocked categories from the same
                /// categories field as the plain listings.
                /// </summary>
                public ListCategoriesResponse listBlockedCategoriesForFilterLevel(requestFilterLevel filterLevel)
                {
                    setSession();
                    setFilterLevel(filterLevel);
                    listBlockedCategoriesForFilterLevelReq = getBlockedCategoriesForFilterLevelReq();

                    dataTransfer = new dataTransmission();
                    response = dataTransfer.sendData("filterconfig/listBlockedCategoriesForFilterLevel", listBlockedCategoriesForFilterLevelReq);
                    
                    ListCategoriesResponse listCategories = new ListCategoriesResponse();
                    listCategories.status = response.status;
                    listCategories.categories = response.categories;
                    return listCategories;
                }

                /// <summary>
                /// Returns the reply's categoryOverrides array for the given profile together with
                /// its status.
                /// </summary>
                public ListCategoryOverridesForProfileResponse listCategoryOverridesForProfile(requestProfile profile)
                {
                    setSession();
                    setProfile(profile);
                    listCategoryOverridesForProfileReq = getListCategoryOverridesForProfileReq();

                    dataTransfer = new dataTransmission();
                    response = dataTransfer.sendData("filterconfig/listCategoryOverridesForProfile", listCategoryOverridesForProfileReq);

                    ListCategoryOverridesForProfileResponse listProfile = new ListCategoryOverridesForProfileResponse();
                    listProfile.status = response.status;
                    listProfile.categoryOverrides = response.categoryOverrides;
                    return listProfile;
                }
                
                /// <summary>
                /// Status-only result; the new responseStatus assigned first is replaced at once by
                /// response.status, so the returned status is whatever the reply held, null
                /// included.
                /// </summary>
                public StatusResponse setCategoryOverridesForProfile(requestProfile profile, requestCategoryOverride[] categoryOverrides)
                {
                    setSession();
                    setProfile(profile);
                    setCategoryOverrides(categoryOverrides);
                    setCategoryOverridesForProfileReq = setCategoryOverridesForProfileRequest();

                    dataTransfer = new dataTransmission();
                    response = dataTransfer.sendData("filterconfig/setCategoryOverridesForProfile", setCategoryOverridesForProfileReq);

                    StatusResponse SetCategoryOverridesForProfile = new StatusResponse();
                    SetCategoryOverridesForProfile.status = new responseStatus();
                    SetCategoryOverridesForProfile.status = response.status;
                    return SetCategoryOverridesForProfile;

                }

                /// <summary>
                /// Sends profile and time zone together to filterconfig/setTimeZoneForProfile and
                /// returns only the status.
                /// </summary>
                public StatusResponse setTimeZoneForProfile(requestProfile profile,requestTimeZone timeZone)
                {
                    setSession();
                    setProfile(profile);
                    setTimeZone(timeZone);
                    setTimeZoneForProfileReq = setTimeZoneForProfileRequest();

                    dataTransfer = new dataTransmission();
                    response = dataTransfer.sendData("filterconfig/setTimeZoneForProfile", setTimeZoneForProfileReq);

                    StatusResponse SetResponse = new StatusResponse();
                    SetResponse.status = response.status;
                    return SetResponse;
                }

                /// <summary>
                /// Maps response.timeZone into the result's timezone field; the two names differ
                /// only in letter case.
                /// </summary>
                public GetTimeZoneForProfileResponse getTimeZoneForProfile(requestProfile profile)
                {
                    setSession();
                    setProfile(profile);
                    getTimeZoneForProfileReq = getTimeZoneForProfileRequest();

                    dataTransfer = new dataTransmission();
                    response = dataTransfer.sendData("filterconfig/getTimeZoneForProfile", getTimeZoneForProfileReq);

                    GetTimeZoneForProfileResponse getResponse = new GetTimeZoneForProfileResponse();
                    getResponse.status = response.status;
                    getResponse.timezone = response.timeZone;
                    return getResponse;
                }

                /// <summary>
                /// Copies response.timeLimits into the result's timelimits field alongside the
                /// status.
                /// </summary>
                public ListTimeLimitsForProfileResponse listTimeLimitsForProfile(requestProfile profile)
                {
                    setSession();
                    setProfile(profile);
                    listTimeLimitsForProfileReq = listTimeLimitsForProfileRequest();

                    dataTransfer = new dataTransmission();
                    response = dataTransfer.sendData("filterconfig/listTimeLimitsForProfile", listTimeLimitsForProfileReq);

                    ListTimeLimitsForProfileResponse listResponse = new ListTimeLimitsForProfileResponse();
                    listResponse.status = new responseStatus();
                    listResponse.status = response.status;
                    listResponse.timelimits = response.timeLimits;
                    return listResponse;
                }

                /// <summary>
                /// Sends the whole array in one request; an empty array is still sent as given, and
                /// only the status comes back.
                /// </summary>
                public StatusResponse addTimeLimitsForProfile(requestProfile profile,requestTimeLimit[] timelimits)
                {
                    setSession();
                    setProfile(profile);
                    setTimeLimits(timelimits);
                    addTimeLimitsForProfileReq = addTimeLimitsForProfileRequest();

                    dataTransfer = new dataTransmission();
                    response = dataTransfer.sendData("filterconfig/addTimeLimitsForProfile", addTimeLimitsForProfileReq);

                    StatusResponse Response = new StatusResponse();
                    Response.status = new responseStatus();
                    Response.status = response.status;
                    return Response;
                }

                /// <summary>
                /// Mirrors addTimeLimitsForProfile, using the remove endpoint with the same
                /// profile-plus-array request.
                /// </summary>
                public StatusResponse removeTimeLimitsForProfile(requestProfile profile, requestTimeLimit[] timelimits)
                {
                    setSession();
                    setProfile(profile);
                    setTimeLimits(timelimits);
                    removeTimeLimitsForProfileReq = removeTimeLimitsForProfileRequest();

                    dataTransfer = new dataTransmission();
                    response = dataTransfer.sendData("filterconfig/removeTimeLimitsForProfile", removeTimeLimitsForProfileReq);

                    StatusResponse Response = new StatusResponse();
                    Response.status = new responseStatus();
                    Response.status = response.status;
                    return Response;
                }

                /// <summary>
                /// Besides the URL overrides, it also copies the reply's whitelistOnly value, so
                /// one call reports both.
                /// </summary>
                public ListUrlOverridesForProfileResponse listUrlOverridesForProfile(requestProfile profile)
                {
                    setSession();
                    setProfile(profile);
                    listUrlOverridesForProfileReq = listUrlOverridesForProfileRequest();

                    dataTransfer = new dataTransmission();
                    response = dataTransfer.sendData("filterconfig/listUrlOverridesForProfile", listUrlOverridesForProfileReq);
                    ListUrlOverridesForProfileResponse Response = new ListUrlOverridesForProfileResponse();
                    Response.status = response.status;
                    Response.urlOverrides = response.urlOverrides;
                    Response.whitelistOnly = response.whitelistOnly;
                    return Response;
                }

                /// <summary>
                /// Sends one override and returns the reply's urlOverride with the status, so the
                /// caller sees the override as the reply describes it.
                /// </summary>
                public AddUrlOverrideForProfileResponse addUrlOverrideForProfile(requestProfile profile,urlOverride urlOverride)
                {
                    setSession();
                    setProfile(profile);
                    setUrlOverride(urlOverride);
                    addUrlOverrideForProfileReq = addUrlOverrideForProfileRequest();

                    dataTransfer = new dataTransmission();
                    response = dataTransfer.sendData("filterconfig/addUrlOverrideForProfile", addUrlOverrideForProfileReq);
                    AddUrlOverrideForProfileResponse Response = new AddUrlOverrideForProfileResponse();
                    Response.status = response.status;
                    Response.urlOverride = response.urlOverride;
                    return Response;
                }

                /// <summary>
                /// Sends the array in one request and returns only the status; the reply says
                /// nothing per override.
                /// </summary>
                public StatusResponse removeUrlOverridesForProfile(requestProfile profile,urlOverride[] urloverrides)
                {
                    setSession();
                    setProfile(profile);
                    setUrlOverrides(urloverrides);
                    removeUrlOverridesForProfileReq = removeUrlOverridesForProfileRequest();

                    dataTransfer = new dataTransmission();
                    response = dataTransfer.sendData("filterconfig/removeUrlOverridesForProfile", removeUrlOverridesForProfileReq);
                    StatusResponse Response = new StatusResponse();
                    Response.status = new responseStatus();
                    Response.status = response.status;
                    return Response;
                }

                /// <summary>
                /// The placeholder objects assigned first are replaced by the reply's status and
                /// whitelistOnly, so either may be null if the reply lacks it.
                /// </summary>
                public GetWhitelistOnlyModeForProfileResponse getWhitelistOnlyModeForProfile(requestProfile profile)
                {
                    setSession();
                    setProfile(profile);
                    getWhitelistOnlyModeForProfileReq = getWhitelistOnlyModeForProfileRequest();

                    dataTransfer = new dataTransmission();
                    response = dataTransfer.sendData("filterconfig/getWhitelistOnlyModeForProfile", getWhitelistOnlyModeForProfileReq);

                    GetWhitelistOnlyModeForProfileResponse Response = new GetWhitelistOnlyModeForProfileResponse();
                    Response.status = new responseStatus();
                    Response.status = response.status;
                    Response.whitelistOnly = new responseWhitelistOnly();
                    Response.whitelistOnly = response.whitelistOnly;
                    return Response;
                }

                /// <summary>
                /// Sends profile and whitelistOnly value to
                /// filterconfig/setWhitelistOnlyModeForProfile; the result carries only the status.
                /// </summary>
                public StatusResponse setWhitelistOnlyModeForProfile(requestProfile profile,requestWhitelistOnly whitelistOnly)
                {
                    setSession();
                    setProfile(profile);
                    setWhitelistOnly(whitelistOnly);
                    setWhitelistOnlyModeForProfileReq = setWhitelistOnlyModeForProfileRequest();

                    dataTransfer = new dataTransmission();
                    response = dataTransfer.sendData("filterconfig/setWhitelistOnlyModeForProfile", setWhitelistOnlyModeForProfileReq);
                    StatusResponse Response = new StatusResponse();
                    Response.status = new responseStatus();
                    Response.status = response.status;
                    return Response;
                }

                /// <summary>
                /// Returns status plus the reply's phraseOverrides array for the given profile.
                /// </summary>
                public ListPhraseOverridesForProfileResponse listPhraseOverridesForProfile(requestProfile profile)
                {
                    setSession();
                    setProfile(profile);
                    listPhraseOverridesForProfileReq = listPhraseOverridesForProfileRequest();

                    dataTransfer = new dataTransmission();
                    response = dataTransfer.sendData("filterconfig/listPhraseOverridesForProfile", listPhraseOverridesForProfileReq);
                    ListPhraseOverridesForProfileResponse Response = new ListPhraseOverridesForProfileResponse();
                    Response.status = new responseStatus();
                    Response.status = response.status;
                    Response.phraseOverrides = response.phraseOverrides;
                    return Response;
                }
                /// <summary>
                /// Public setter for the single phrase override; addPhraseOverrideForProfile calls
                /// it with its own argument first, replacing any earlier value.
                /// </summary>
                public void setPhraseOverride(phraseOverride phrase)
                {
                    phraseOverride = phrase;
                }


                /// <summary>
                /// The phraseOverride parameter shadows the field of the same name;
                /// setPhraseOverride stores it so the builder can read it, and the reply's
                /// phraseOverride is returned.
                /// </summary>
                public AddPhraseOverrideForProfileResponse addPhraseOverrideForProfile(requestProfile profile,phraseOverride phraseOverride)
                {
                    setSession();
                    setProfile(profile);
                    setPhraseOverride(phraseOverride);
                    addPhraseOverrideForProfileReq = addPhraseOverrideForProfileRequest();

                    dataTransfer = new dataTransmission();
                    response = dataTransfer.sendData("filterconfig/addPhraseOverrideForProfile", addPhraseOverrideForProfileReq);

                    AddPhraseOverrideForProfileResponse Response = new AddPhraseOverrideForProfileResponse();
                    Response.status = new responseStatus();
                    Response.status = response.status;
                    Response.phraseOverride = new responsePhraseOverride();
                    Response.phraseOverride = response.phraseOverride;
                    return Response;

                }

                /// <summary>
                /// Sends the array to filterconfig/removePhraseOverridesForProfile and returns only
                /// the status.
                /// </summary>
                public StatusResponse removePhraseOverridesForProfile(requestProfile profile,phraseOverride[] phraseOverrides)
                {
                    setSession();
                    setProfile(profile);
                    setPhraseOverrides(phraseOverrides);
                    removePhraseOverridesForProfileReq = removePhraseOverridesForProfileRequest();

                    dataTransfer = new dataTransmission();
                    response = dataTransfer.sendData("filterconfig/removePhraseOverridesForProfile", removePhraseOverridesForProfileReq);
                    StatusResponse Response = new StatusResponse();
                    Response.status = new responseStatus();
                    Response.status = response.status;
                    return Response;
                }

    }
}
