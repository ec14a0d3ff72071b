/*
 * Loads named tables of localized strings from XML text resources under Strings/ and returns them
 * by table name and numeric id. LoadStrings must run for a table before GetString can find it. A
 * name that is already loaded returns early, so each table is parsed once and kept in a static map
 * shared by all callers.
 */
using System.Collections.Generic;
using UnityEngine;


    public class Localizer
    {
        /// <summary>
        /// Stays null until the first LoadStrings call. Outer key is the table name passed to
        /// LoadStrings; inner key is each entry's parsed id attribute.
        /// </summary>
        private static System.Collections.Generic.Dictionary<string, Dictionary<int, LocalizedString>> m_strings = null;

		public static LocalizedString.Language Language
		{
			get{return m_language;}
		}
		
		
		private static LocalizedString.Language m_language;
		
		public Localizer()
		{

		}

        public static void LoadStrings(string sName, string sFile)
        {
            if (m_strings == null)
            {
                m_strings = new Dictionary<string, Dictionary<int, LocalizedString>>();
            }
            else if (m_strings.ContainsKey(sName))
            {
                return;
            }

            Dictionary<int, LocalizedString> stringsList = new Dictionary<int, LocalizedString>();
            TextAsset textAsset = Resources.Load("Strings/" + sFile, typeof(TextAsset)) as TextAsset;
            XMLParser xmlParser = new XMLParser();
            XMLNode xml = xmlParser.Parse(textAsset.text);
            // Reads every string element under the first data element of the parsed document.
            XMLNodeList nodeList = xml.GetNodeList("data>0>string");
            LocalizedString temp;

            for (int i = 0; i < nodeList.Count; i++)
            {
                temp = new LocalizedString((XMLNode)nodeList[i]);
                // The key comes from int.Parse of the id attribute. A non-numeric id throws a
                // FormatException, and a repeated id makes Dictionary.Add throw.
                stringsList.Add(int.Parse(((XMLNode)nodeList[i]).GetValue("@id")), temp);
            }

            if (!m_strings.ContainsKey(sName))
            {
                m_strings.Add(sName, stringsList);
            }
        }
		
		public static LocalizedString GetString(string sList, int iId)
		{
            // An unknown table or an unknown id both give null instead of throwing, so callers
            // must check the result.
            if (m_strings.ContainsKey(sList) && m_strings[sList].ContainsKey(iId))
			{
				return m_strings[sList][iId];
			}
			else
			{
				return null;
			}
		}

	}
