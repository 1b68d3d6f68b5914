/*
 * Declares a callback receiving an IConnectionSession and one TData value, and returning nothing.
 */
namespace SwallowNet {
    public delegate void ProtocolSessionReadHandler<TData>(IConnectionSession session, TData data);
}
