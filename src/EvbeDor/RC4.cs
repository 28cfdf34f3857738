// The RC4 stream cipher: the game server encodes call_data with it (key HttpTask.e_token).
using System;
using System.Text;

namespace EvbeDor
{
    /// <summary>
    /// Standard RC4 keyed by the UTF-8 bytes of the key. Every call starts a fresh key stream, so
    /// Encrypt and Decrypt are the same operation and one instance serves any number of messages.
    /// </summary>
    public class RC4
    {
        private byte[] m_key;

        public RC4(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentException("RC4 needs a non-empty key");
            }
            m_key = Encoding.UTF8.GetBytes(key);
        }

        public byte[] Encrypt(byte[] data)
        {
            return Transform(data);
        }

        public byte[] Decrypt(byte[] data)
        {
            return Transform(data);
        }

        private byte[] Transform(byte[] data)
        {
            byte[] s = new byte[256];
            for (int i = 0; i < 256; i++)
            {
                s[i] = (byte)i;
            }
            for (int i = 0, j = 0; i < 256; i++)
            {
                j = (j + s[i] + m_key[i % m_key.Length]) & 0xFF;
                byte t = s[i];
                s[i] = s[j];
                s[j] = t;
            }

            byte[] result = new byte[data.Length];
            for (int n = 0, i = 0, j = 0; n < data.Length; n++)
            {
                i = (i + 1) & 0xFF;
                j = (j + s[i]) & 0xFF;
                byte t = s[i];
                s[i] = s[j];
                s[j] = t;
                result[n] = (byte)(data[n] ^ s[(s[i] + s[j]) & 0xFF]);
            }
            return result;
        }
    }
}
