/*
 * Encodes a string as Base64 of its UTF-8 bytes XORed against a repeating key, and decodes by
 * reversing those steps. Because XOR undoes itself and the key stream depends only on byte
 * position, one xor routine serves both directions.
 */
using System;
using System.Text;

namespace ralderix
{
    public class GameEncryption : IDataEncryption
    {
        private byte[] mEncrypKey;

        public GameEncryption(byte[] pEncryptKey) {
            mEncrypKey = pEncryptKey;
        }

        public string encryptValue(string pValue)
        {
            // Null or empty input encrypts to an empty string.
            if (string.IsNullOrEmpty(pValue))
                return string.Empty;

            byte[] originalBytes = Encoding.UTF8.GetBytes(pValue);
            byte[] encodedBytes = xor(originalBytes, mEncrypKey);

            return Convert.ToBase64String(encodedBytes);
        }

        public string decryptValue(string pValue)
        {
            byte[] encoded = Convert.FromBase64String(pValue);

            var xored = xor(encoded, mEncrypKey);
            return Encoding.UTF8.GetString(xored);
        }

        static byte[] xor(byte[] input, byte[] key)
        {
            // cannot encp nothing
            if (key == null || key.Length == 0) { return input; }
            byte[] output = new byte[input.Length];

            int key_index = 0;
            int key_shifter = 0;
            int current_key = 0;

            for (int i = 0, l = input.Length; i < l; ++i)
            {
                // Each byte is mixed with the cycling key byte and with one more key byte that
                // advances after every full pass: with a 3-byte key, bytes 0–2 use 0, bytes 3–5
                // use key[1], bytes 6–8 use key[2], then key[0] again.
                output[i] = (byte)(input[i] ^ key[key_index] ^ current_key);
                key_index++;

                if (key_index >= key.Length)
                {
                    key_index = 0;
                    key_shifter = (key_shifter + 1) % key.Length;
                    current_key = key[key_shifter];
                }
            }

            return output;
        }

        public static GameEncryption create(byte[] pKey)
        {
            return new GameEncryption(pKey);
        }
    }
}
