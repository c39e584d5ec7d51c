/*
 * Recovers strings by XORing each character with a value built from a seed and a 16-byte key. The
 * singleton key store reads that key once from an embedded assembly resource, whose name is itself
 * recovered by a fixed XOR.
 */
using System.Reflection;

internal sealed class StringDecryptor
{
    private delegate string ResourceNameProvider();

    private sealed class KeyStore
    {
        private static readonly ResourceNameProvider resourceNameProvider = new ResourceNameProvider(StringDecryptor.GetResourceName);
        /// <summary>
        /// Must stay below resourceNameProvider, since static initializers run in textual order and
        /// the constructor calls that delegate.
        /// </summary>
        public static readonly KeyStore Instance = new KeyStore();
        private byte[] key;

        private KeyStore()
        {
            var type = typeof(KeyStore);
            var typeInfo = type.GetTypeInfo();
            var assembly = typeInfo.Assembly;
            var resourceName = resourceNameProvider();
            var stream = assembly.GetManifestResourceStream(resourceName);
            if (stream != null)
            {
                key = new byte[16];
                stream.Read(key, 0, key.Length);
            }
        }

        public string Decrypt(string text, int seed)
        {
            var index = text.Length;
            var chars = text.ToCharArray();
            while ((index -= 1) >= 0)
            {
                // seed & 15 picks one of 16 key bytes, so seed 18 XORs every character with key[2]
                // | 18.
                chars[index] = (char)(chars[index] ^ (key[seed & 15] | seed));
            }
            return new string(chars);
        }
    }

    public static string Decrypt(string text, int seed)
    {
        return KeyStore.Instance.Decrypt(text, seed);
    }

    public static string GetResourceName()
    {
        var chars = "èáËíÁ".ToCharArray();
        var index = chars.Length;
        while ((index -= 1) >= 0)
            chars[index] = (char)(chars[index] ^ 153);
        return new string(chars);
    }
}
