/*
 * Declares a callback receiving an IConnectionSession and an untyped userToken, and returning
 * nothing.
 */
namespace SwallowNet {
    public delegate void ProtocolSessionWriteHandler(IConnectionSession session, object userToken);
}
