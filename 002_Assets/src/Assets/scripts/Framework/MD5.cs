/*
 * A HashAlgorithm whose HashCore streams each block into an inner platform MD5 instance. HashFinal
 * then closes that stream and returns the inner 16-byte hash, so the output is the standard MD5
 * digest. Subclasses get MD5 hashing through the usual ComputeHash calls.
 */
using System.Security.Cryptography;

namespace SolneLia.Utilities.Silverlight
{
    /// <summary>
    /// MD5 hash algorithm; the hashing is done by the platform's System.Security.Cryptography.MD5.
    /// </summary>
    public abstract class MD5 : HashAlgorithm
    {
        private readonly System.Security.Cryptography.MD5 _Md5 = System.Security.Cryptography.MD5.Create();

        protected MD5()
        {
            HashSizeValue = 128;
        }

        public override void Initialize()
        {
            // Resetting the inner MD5 lets the same object hash another message.
            _Md5.Initialize();
        }

        protected override void HashCore(byte[] array, int ibStart, int cbSize)
        {
            _Md5.TransformBlock(array, ibStart, cbSize, null, 0);
        }

        protected override byte[] HashFinal()
        {
            // An empty final block closes the inner stream so that its Hash becomes readable.
            _Md5.TransformFinalBlock(new byte[0], 0, 0);
            return _Md5.Hash;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _Md5.Dispose();
            base.Dispose(disposing);
        }
    }
}
