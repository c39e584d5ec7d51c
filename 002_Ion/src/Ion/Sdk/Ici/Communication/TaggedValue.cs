using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;





namespace Ion.Sdk.Ici.Communication

{

	/// <summary>
	/// A taggedvalue is used to communicate between software.
	/// It carries a value, but it also contains the information as to what value it holds.
	/// </summary>
	/// <intdoc>tag;value;tag;value;tag;value</intdoc>
	internal class TaggedValue
	{
		#region fields

		private string tag;
		private string value;

		private static readonly Regex tokenRegex = new Regex(@"^\s*([^: ]+):(.*)$", RegexOptions.Compiled);

                private static readonly Regex tagRegex = new Regex(@"(.+?):(.*)|([^\:\;]+)$", RegexOptions.Compiled);

        #endregion fields


#region properties



              /// <summary>
		/// Gets the tag
		/// </summary>

                public string Tag					{ get { return this.tag; }		}

		/// <summary>
		/// Gets the value
		/// </summary>
                public string Value					{ get { return this.value; }	}

		#endregion properties



		#region methods



		/// <summary>
		/// Serialize a <see cref="TaggedValue"/> to a string by doing tag + ':' + value
		/// </summary>
               public string Serialize()					{ return tag + ':' + value; }

              /// <summary>
		/// Class constructor
		/// </summary>
		/// <param name="tag">The tag identifier</param>
		/// <param name="value">The value to be carried</param>

                public TaggedValue(string tag, string value)
		{
			this.tag = tag;
			this.value = value;
		}

		/// <summary>
		/// Deserialize a <see cref="TaggedValue"/> string created by <c>TaggedValue.Serialize</c>
		/// </summary>
		/// <param name="text">Tagged value string</param>
		/// <returns><see cref="TaggedValue"/> object</returns>

                public static TaggedValue Deserialize(string text)
		{
			var match = tokenRegex.Match(text);
			if (!match.Success)
				throw new ParseException(text);
			return new TaggedValue(match.Groups[1].Value, match.Groups[2].Value);
		}


			
		/// <summary>
		/// Deserialize multiple <see cref="TaggedValue"/> strings created by <c>TaggedValue.Serialize</c>
		/// </summary>
		/// <param name="text">Tagged values separated by ';'</param>
		/// <returns><see cref="TaggedValue"/> object</returns>
		public static IEnumerable<TaggedValue> DeserializeValues(string text)
		{	
			var retVal = new List<TaggedValue>();

			var textArray = text.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(f => f.Trim());

			foreach (var textItem in textArray)
			{
				var match = tagRegex.Match(textItem);
				if (match.Success)
				{
                                     if (!string.IsNullOrEmpty(match.Groups[1].Value))
                                     {

                                          retVal.Add(new TaggedValue(match.Groups[1].Value, match.Groups[2].Value));
                                          continue;

                                     }


                                     if (!string.IsNullOrEmpty(match.Groups[3].Value))
                                     {

                                          retVal.Add(new TaggedValue(match.Groups[3].Value, string.Empty));
                                          continue;

                                     }

				}

			}

			return retVal;
		}

		
		
		/// <summary>
		/// Clones a TaggedValue
		/// </summary>
		/// <param name="tv">Tagged value to clone</param>
		/// <returns><see cref="TaggedValue"/> new clone object</returns>
              public static TaggedValue CreateFrom(TaggedValue tv)	{ return new TaggedValue(tv.tag, tv.value); }

		public class ParseException : Exception
		{
                    public ParseException(string text)
                        : base("Syntax error: Expecting tag:value (at " + text + ")")
			{
			}
		}
		#endregion methods
	}
}
