/*
 * Declares a callback signature that receives one IConnectionSession and returns nothing.
 */
namespace SwallowNet {
    public delegate void ConnectionSessionCloseHandler(IConnectionSession session);
}
