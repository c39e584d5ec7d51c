// Stand-in for the missing hidden-string helper p.ao(string, int): it hands the text back as written (no decoding).
namespace Ion.Sdk.Ipp {
	internal static class p {
		internal static string ao(string text, int key) => text;
	}
}
