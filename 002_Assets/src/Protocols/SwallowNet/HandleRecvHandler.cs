/*
 * Declares a callback over a byte range (buffer, offset, count) that returns a count through
 * handled.
 */
namespace SwallowNet {
    public delegate void HandleRecvHandler(byte[] buffer, int offset, int count, out int handled);
}
