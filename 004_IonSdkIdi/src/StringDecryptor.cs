/*
 * Turns encoded strings back into text by XOR against a 16-byte key, read once from an embedded
 * manifest resource. The resource name is built at runtime by XOR-ing each character with a fixed
 * byte. Store's static constructor sets that name provider first, because the Store instance
 * constructor needs it.
 */
using System.IO;
using System.Reflection;

internal sealed class StringDecryptor
{
	public static string Decrypt(string text, int seed) => Store.Instance.Decrypt(text, seed);

	public static string GetResourceName()
	{
		char[] chars = "ÌÎãÒá".ToCharArray();
		for (int index = chars.Length - 1; index >= 0; index--)
		{
			chars[index] = (char)(chars[index] ^ 0x85);
		}
		return new string(chars);
	}

	private sealed class Store
	{
		private static readonly StringProvider resourceName;

		public static readonly Store Instance;

		private byte[] key;

		static Store()
		{
			Store.resourceName = new StringProvider(StringDecryptor.GetResourceName);
			Store.Instance = new Store();
		}

		private Store()
		{
			Stream manifestResourceStream = typeof(Store).GetTypeInfo().Assembly.GetManifestResourceStream(Store.resourceName());
			if (manifestResourceStream != null)
			{
				this.key = new byte[16];
				manifestResourceStream.Read(this.key, 0, this.key.Length);
			}
		}

		public string Decrypt(string text, int seed)
		{
			char[] chars = text.ToCharArray();
			for (int index = chars.Length - 1; index >= 0; index--)
			{
				// The key index is seed & 15, so it stays in 0 to 15; seed 17 picks key[1] ORed
				// with 17, and every character uses that same mask.
				chars[index] = (char)(chars[index] ^ (this.key[seed & 15] | seed));
			}
			return new string(chars);
		}
	}

	private delegate string StringProvider();
}
