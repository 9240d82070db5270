/*
 * Declares eight delegate types of one shape, each taking a RequestObj and returning a RequestObj.
 */
using CommonLib;

namespace DllDataMan
{
    /// <summary>
    /// Though their signatures match, these delegate types cannot be converted into one another, so
    /// an instance of one must be re-created from its target to become another.
    /// </summary>
    public delegate RequestObj Dele_AsyncReq_DDNSFunc(RequestObj ReqObj);

    public delegate RequestObj Dele_AsyncReq_GetCameraMask(RequestObj ReqObj);
    
    public delegate RequestObj Dele_AsyncReq_GetHealthCheckInfo(RequestObj ReqObj);
    
    public delegate RequestObj Dele_AsyncReq_LogOutFunc(RequestObj ReqObj);

    public delegate RequestObj Dele_AsyncReq_LogQueryFunc(RequestObj ReqObj);
    
    public delegate RequestObj Dele_AsyncReq_PtzAuthorityFunc(RequestObj ReqObj);
    
    public delegate RequestObj Dele_AsyncReq_RegMediagatewayFunc(RequestObj ReqObj);

    public delegate RequestObj Dele_AsyncReq_UpdateUserGroupFunc(RequestObj ReqObj);
}
