using System;
using System.IO;
using System.IO.Compression;
using Ionic.BZip2;

// String compression tools (BZip2)
[Serializable]
public class GZipHelper
{
    /// <summary>
    /// <para>String compression, BZip2 algorithm.</para>
    /// </summary>
    /// <example>
    /// <para>Usage:</para>
    /// string compressedString = GZipHelper.Compress(originalString);
    /// </example>
    /// <param name="input">Original string</param>
    /// <returns>Compressed string.</returns>
    public static string Compress(string input)
    {
        using (var memory = new MemoryStream())
        {
            using (var bzip2 = new BZip2OutputStream(memory))
            {
                var bytes = System.Text.Encoding.UTF8.GetBytes(input);
                bzip2.Write(bytes, 0, bytes.Length);
            }
            var buffer = memory.ToArray();
            return Convert.ToBase64String(buffer);
        }
    }
    
    /// <summary>
    /// <para>String decompression, BZip2 algorithm.</para>
    /// </summary>
    /// <example>
    /// <para>Usage:</para>
    /// <para>string decompressedString = GZipHelper.Decompress(compressedString);</para>
    /// </example>
    /// <param name="input">Compressed string</param>
    /// <returns>Decompressed string</returns>
    public static string Decompress(string input)
    {
        byte[] data = DecompressBytes(input);
        return System.Text.Encoding.UTF8.GetString(data, 0, data.Length);
    }

    /// <summary>
    /// <para>Decompression of base64 BZip2 data into its bytes.</para>
    /// </summary>
    public static byte[] DecompressBytes(string input)
    {
        byte[] bytes = Convert.FromBase64String(input);
        using (var memory = new MemoryStream(bytes))
        {
            using (var bzip2 = new BZip2InputStream(memory))
            {
                using (var output = new MemoryStream())
                {
                    int len = 0;
                    byte[] buffer = new byte[2048];
                    while ((len = bzip2.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        output.Write(buffer, 0, len);
                    }
                    return output.ToArray();
                }
            }
        }
    }
}
