/*
 * Holds one string per language for a numeric id. It can be built from a System.Xml node whose
 * children carry lang and value attributes, or from an XMLNode with text children that have @lang
 * and @value. Language codes are upper-cased, and codes other than EN and FR are ignored.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;

public class LocalizedString
{
	public enum Language
	{
		EN,		// English
		FR,		// French
	}
	
	#region Variables
	
	protected Dictionary<Language, String> m_strings;
	public int m_iId;
	
	#endregion
	
	#region Constructors
	
	public LocalizedString(XmlNode node)
	{
		// A missing id attribute throws NullReferenceException, and a non-numeric id throws
		// FormatException.
		m_iId = int.Parse(node.Attributes["id"].Value);
		m_strings = new Dictionary<Language, String>();
		
		// Every child node must carry lang and value attributes. A child without them, such as a
		// comment node, throws.
		foreach (XmlNode localization in node.ChildNodes)
		{
			Debug.Log("(" + localization.Attributes["lang"].Value + ") " + localization.Attributes["value"].Value);
			
			// Because of ToUpper, "en", "En" and "EN" all map to EN. A repeated language makes
			// Dictionary.Add throw ArgumentException.
			switch (localization.Attributes["lang"].Value.ToUpper())
			{
				case "EN":	// English
					m_strings.Add(Language.EN, localization.Attributes["value"].Value);
					break;
				case "FR":	// French
					m_strings.Add(Language.FR, localization.Attributes["value"].Value);
					break;
			}			
		}		
	}
	
	public LocalizedString(XMLNode node)
	{
		m_iId = int.Parse(node.GetValue("@id"));
		m_strings = new Dictionary<Language, String>();
		
		XMLNodeList localizations = node.GetNodeList("text");
		for (int i = 0; i < localizations.Count; i ++)
		{
			switch (((XMLNode) localizations[i]).GetValue("@lang").ToUpper())
			{
				case "EN":	// English
					m_strings.Add(Language.EN, (((XMLNode) localizations[i]).GetValue("@value")));
					break;
				case "FR":	// French
					m_strings.Add(Language.FR, (((XMLNode) localizations[i]).GetValue("@value")));
					break;
			}			
		}		
	}
	
	#endregion
	
	#region Object Methods	
	
	public String GetLocalization(Language language)
	{		
		if (m_strings.ContainsKey(language) == false)
			return "(No Localization)";

		return m_strings[language];
	}
	
	public String GetCurrentLocalization()
	{
		// If Localizer.Language is FR and only EN was loaded, this returns "No Localization (FR)"
		// instead of throwing.
		if (m_strings.ContainsKey(Localizer.Language) == false)
			return "No Localization (" + Localizer.Language + ")";		
		
		return m_strings[Localizer.Language];
	}
	
	public Dictionary<Language, String> GetLocalizations()
	{
		// This returns the internal dictionary itself, so changes made by a caller alter this
		// instance.
		return m_strings;
	}
	
	public override string ToString()
	{
		return GetCurrentLocalization();
	}
	
	#endregion	
}
