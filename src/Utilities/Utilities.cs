/*
 * Shortens strings for display and renders an XmlDocument as indented text.
 */
using System.Text;
using System.Xml;
using System.IO;

namespace Common.Utilities
{
	public class Utilities
	{
		public static string GetSimplifiedString(string str,int maxLen)
		{
			if(str==null)
				return null;
			if(str.Length<=4)
				return str;
			if(str.Length <=maxLen)
				return str;
			// Keeps maxLen-3 characters plus "...", so "abcdefgh" with maxLen 6 gives "abc...".
			// Strings of four characters or fewer are returned unchanged.
			StringBuilder b=new StringBuilder();
			b.Append(str.Substring(0,maxLen-3));
			b.Append("...");
			return b.ToString();
		}

		public static string XmlToString(XmlDocument xmlDoc)
		{		
			MemoryStream ms = new MemoryStream();
			XmlTextWriter xtw = new XmlTextWriter(ms, null);
			xtw.Formatting = System.Xml.Formatting.Indented;
			xmlDoc.Save(xtw);

			StreamReader sr = new StreamReader(ms, Encoding.UTF8);
			// Saving leaves the stream at its end, so without this rewind ReadToEnd would return
			// an empty string.
			ms.Position = 0;
			string strXmlString = sr.ReadToEnd();
			sr.Close();
			ms.Close();

			return strXmlString;
		}

	}
}
