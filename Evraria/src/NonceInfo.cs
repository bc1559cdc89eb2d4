/*
 * Holds a nonce string together with an expiry time, both set by the constructor and kept as
 * public fields.
 */
using System;

namespace Evraria
{
    internal class NonceInfo
    {
        public DateTime ExpireTime;
        public string Nonce;

        public NonceInfo(DateTime expireTime, string nonce)
        {
            ExpireTime = expireTime;
            Nonce = nonce;
        }
    }
}
