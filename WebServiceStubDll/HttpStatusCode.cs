namespace WebServiceStubDll
{
    /// <summary>
    /// Result of a WebServiceStub call. Any HTTP answer is returned as its status number cast to
    /// this enum (200 is OK; e.g. 401 or 404 come back as (HTTP_STATUS_CODE)401 / 404).
    /// Two values are not HTTP statuses:
    /// NETWORK_ERROR (-1): no HTTP answer at all (connection refused, timeout, bad address).
    /// INVALID_RESPONSE (-2): a 2xx answer whose body is not the JSON the call expects.
    /// </summary>
    public enum HTTP_STATUS_CODE
    {
        INVALID_RESPONSE = -2,
        NETWORK_ERROR = -1,
        OK = 200,
    }
}
