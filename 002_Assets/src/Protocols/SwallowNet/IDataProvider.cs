/*
 * Maps a TData to a byte array, and a byte range back to a TData with an out handled count.
 */
namespace SwallowNet {
    public interface IDataProvider<TData> {
        byte[] CreateBuffer(TData data);

        TData CreateData(byte[] buffer, int offset, int count, out int handled);

        TData CreateAsyncData(byte[] buffer, int offset, int count, out int handled);
    }
}
