using MonoTouch.Design.Data;

namespace MonoTouch.Design.Server
{
    /// <summary>
    /// Pairs an incoming command with the way to send its response.
    /// </summary>
    public interface IRequestContext
    {
        CommandRequest Request { get; }
        void SendResponse(CommandResponse response);
    }
}
