/*
 * Holds static lookup tables whose strings ResourceTextDecoder produces when the class is first
 * initialized: one string-to-string alias map and three maps from integer codes to message text.
 * All four are public static fields that other code reads by key.
 */
using System.Collections.Generic;

internal class CodeTables
{
	/// <summary>
	/// The first two entries map each decoded string to the other, so a lookup in either direction
	/// finds its partner, while the last two map a string to itself. If two keys decoded to the
	/// same text, the initializer would throw during type initialization.
	/// </summary>
	public static Dictionary<string, string> CodeAliases = new Dictionary<string, string>
	{
		{
			ResourceTextDecoder.DecodeText("誒誖誧誶誫誑誑誰誒誶誧誖誢誖誱誶誐誸", 58712),
			ResourceTextDecoder.DecodeText("諒諐諑諒諍諐諉諃諎諑諃諐諑諐諐禒禈", 60612)
		},
		{
			ResourceTextDecoder.DecodeText("諒諐諑諒諍諐諉諃諎諑諃諐諑諐諐禒禈", 60612),
			ResourceTextDecoder.DecodeText("誒誖誧誶誫誑誑誰誒誶誧誖誢誖誱誶誐誸", 58712)
		},
		{
			ResourceTextDecoder.DecodeText("諃諐諌諔諒諑詿詾誱誱詿誂誃誧說詿誃誱誶誰", 58438),
			ResourceTextDecoder.DecodeText("諃諐諌諔諒諑詿詾誱誱詿誂誃誧說詿誃誱誶誰", 58438)
		},
		{
			ResourceTextDecoder.DecodeText("詿", 63739),
			ResourceTextDecoder.DecodeText("詿", 63739)
		}
	};

	/// <summary>
	/// Several codes share one message: 275 to 277 use the same encoded text and key, as do 280 to
	/// 282 and 418 to 419.
	/// </summary>
	public static readonly Dictionary<int, string> ModuleErrorMessages = new Dictionary<int, string>
	{
		{
			275,
			ResourceTextDecoder.DecodeText("誃誗說諉諃詾詮詮詮誂誗諍詿誂誖誶誫詽", 60732)
		},
		{
			276,
			ResourceTextDecoder.DecodeText("誃誗說諉諃詾詮詮詮誂誗諍詿誂誖誶誫詽", 60732)
		},
		{
			277,
			ResourceTextDecoder.DecodeText("誃誗說諉諃詾詮詮詮誂誗諍詿誂誖誶誫詽", 60732)
		},
		{
			280,
			ResourceTextDecoder.DecodeText("誃誗說諉諃詾詮詮詮謼誢谼", 63629)
		},
		{
			281,
			ResourceTextDecoder.DecodeText("誃誗說諉諃詾詮詮詮謼誢谼", 63629)
		},
		{
			282,
			ResourceTextDecoder.DecodeText("誃誗說諉諃詾詮詮詮謼誢谼", 63629)
		},
		{
			298,
			ResourceTextDecoder.DecodeText("誃誗說諉諃詾詮詮詮词款诿誈", 59797)
		},
		{
			418,
			ResourceTextDecoder.DecodeText("诿谀诿诿诿词款诿誈", 59797)
		},
		{
			419,
			ResourceTextDecoder.DecodeText("诿谀诿诿诿词款诿誈", 59797)
		}
	};

	public static readonly Dictionary<int, string> ProjectErrorMessages = new Dictionary<int, string>
	{
		{
			77,
			ResourceTextDecoder.DecodeText("潚潀潚潛潞潑潘潜潜潜潖潑潥潑潘潌潗瀸款谼", 63629)
		},
		{
			82,
			ResourceTextDecoder.DecodeText("潚潀潚潛潞潑潘潜潜潜潖潑潥潑潘潜款谼", 63629)
		},
		{
			127,
			ResourceTextDecoder.DecodeText("潜潞潖潖潑潘潌滽潥潑潘潌潗潮潑潡潗潸潜潖潑潔潥", 59797)
		},
		{
			172,
			ResourceTextDecoder.DecodeText("潜潞潖潖潑潘潸瀸潚潞潥潘潥潜潖瀸诿詮詿詽谼", 62708)
		},
		{
			244,
			ResourceTextDecoder.DecodeText("潜潞潖潖潑潘滽潽瀸潥潗濶瀹潑潌潅潜潥濶诿詮詿詽", 57351)
		}
	};

	/// <summary>
	/// Codes 280 and 281 decode the same text with the same key, while 282 uses a different encoded
	/// text and key.
	/// </summary>
	public static readonly Dictionary<int, string> ResourceErrorMessages = new Dictionary<int, string>
	{
		{
			226,
			ResourceTextDecoder.DecodeText("澗澖澘澚濷濾濲濿濰濾濲濵濴濷濸濾濿濶濹濸濷", 59993)
		},
		{
			280,
			ResourceTextDecoder.DecodeText("澗澖澘澚濷濾濲濿濰濾濲濵濴濷濸濾濈款谼", 63629)
		},
		{
			281,
			ResourceTextDecoder.DecodeText("澗澖澘澚濷濾濲濿濰濾濲濵濴濷濸濾濈款谼", 63629)
		},
		{
			282,
			ResourceTextDecoder.DecodeText("澗澖澘澚濷濾濲濿濰濾濲濵濴濷濸濾诿詮詿詽谼", 60732)
		}
	};
}
