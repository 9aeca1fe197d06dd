/*
 * Generic response envelope holding an error code, a message, a payload of type T, an untyped
 * Extras object and a numeric timestamp.
 */
namespace CALVADOR.Plugin.Tools.Model.Dtos
{
    /// <summary>
    /// WebApi响应
    /// </summary>
    public class ZHResponse<T>
    {
        public virtual int ErrorCode { get; set; }
        public virtual string Message { get; set; }
        public virtual T Data { get; set; }
        public virtual object Extras { get; set; }
        public virtual long Timestamp { get; set; }
    }
}
