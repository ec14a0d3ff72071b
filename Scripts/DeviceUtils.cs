/*
 * Finds the screen DPI for the running device by matching SystemInfo.deviceModel against a table
 * of known model substrings, and reports platform flags that are fixed for an Android build.
 * GetDPI scans m_androidDevices from the start and returns the DPI of the first entry whose model
 * text appears anywhere in the reported model name. The scan ends at the zero-DPI "Unknown" entry.
 * After that, the DPI falls back to Screen.dpi and then to a constant.
 */
using System;
using UnityEngine;

/// <summary>
/// Pairs a model substring to search for with the DPI used when that substring is found.
/// </summary>
public struct AndroidDeviceRecord
{
	public string						model;
	public float						dpi;

	public									AndroidDeviceRecord(string sModel, float fDPI) { model = sModel; dpi = fDPI; }
}

public static class DeviceUtils
{
	/// <summary>
	/// Model substrings mapped to DPI; matched in order, so a shorter name such as "TF201" catches
	/// longer model strings first.
	/// </summary>
	private static	AndroidDeviceRecord[]	m_androidDevices = new[]
	{
		// golden master devices
		new AndroidDeviceRecord("Kindle Fire", 169.0f),
		new AndroidDeviceRecord("KFOT", 169.0f),
		new AndroidDeviceRecord("KFTT", 216.0f),
		new AndroidDeviceRecord("WFJWI", 254.0f),
		new AndroidDeviceRecord("WFJWA", 254.0f),
		new AndroidDeviceRecord("TF201", 150.0f),
		new AndroidDeviceRecord("Transformer Prime TF201", 150.0f),
		new AndroidDeviceRecord("Transformer TF101", 150.0f),
		new AndroidDeviceRecord("Transformer TF101G", 150.0f),
		new AndroidDeviceRecord("ASUS Pad TF300T", 150.0f),
		new AndroidDeviceRecord("ASUS Transformer Pad TF300T", 150.0f),
		new AndroidDeviceRecord("ASUS Transformer Pad TF300TL", 150.0f),
		new AndroidDeviceRecord("Transformer Pad TF300T", 150.0f),
		new AndroidDeviceRecord("ASUS Transformer Pad TF300TG", 150.0f),
		new AndroidDeviceRecord("ASUS Pad TF700T", 224.0f),
		new AndroidDeviceRecord("ASUS Transformer Pad TF700T", 224.0f),
		new AndroidDeviceRecord("Nexus 7", 216.0f),
		new AndroidDeviceRecord("Nexus 10", 298.55f),	// 2560x1600
		new AndroidDeviceRecord("MZ601", 150.0f),	// Motorola Xoom, Wifi
		new AndroidDeviceRecord("MZ604", 150.0f),
		new AndroidDeviceRecord("MZ606", 150.0f),	// US Cellular
		new AndroidDeviceRecord("Xoom", 150.0f),	// Verizon
		new AndroidDeviceRecord("MZ617", 150.0f),
		new AndroidDeviceRecord("XOOM 2", 150.0f),	// 2048x1536
		new AndroidDeviceRecord("XOOM 2 ME", 184.0f),	// 1920x1200
		// Samsung...
		new AndroidDeviceRecord("GT-P3100", 170.0f),
		new AndroidDeviceRecord("GT-P3110", 170.0f),
		new AndroidDeviceRecord("GT-P3113", 170.0f),
		new AndroidDeviceRecord("GT-P6200", 170.0f),
		new AndroidDeviceRecord("GT-P6200L", 170.0f),
		new AndroidDeviceRecord("GT-P6201", 170.0f),
		new AndroidDeviceRecord("GT-P6211", 170.0f),	// T-Mobile
		
		new AndroidDeviceRecord("GT-P6800", 196.0f),
		new AndroidDeviceRecord("GT-P6810", 196.0f),	// 2560x1600
		
		new AndroidDeviceRecord("GT-P7300", 170.0f),
		new AndroidDeviceRecord("GT-P7310", 170.0f),
		new AndroidDeviceRecord("GT-P7320", 170.0f),
		new AndroidDeviceRecord("GT-P7320T", 170.0f),	// TMobile
		
		new AndroidDeviceRecord("GT-P5100", 150.0f),
		new AndroidDeviceRecord("GT-P5110", 150.0f),
		new AndroidDeviceRecord("GT-P5113", 150.0f),
		new AndroidDeviceRecord("GT-P7100", 150.0f),
		new AndroidDeviceRecord("GT-P7500", 150.0f),
		new AndroidDeviceRecord("GT-P7500D", 150.0f),
		new AndroidDeviceRecord("GT-P7500R", 150.0f),
		new AndroidDeviceRecord("GT-P7510", 150.0f),
		new AndroidDeviceRecord("GT-P7511", 150.0f),

		// trap!
		new AndroidDeviceRecord("Unknown", 0.0f)
	};

	/// <summary>
	/// These flags are constants rather than runtime checks, so they give the same answer on every
	/// device this build runs on.
	/// </summary>
	public static bool	IsIOS()						{ return false; }
	public static bool	IsAndroid()					{ return true; }
	public static bool	IsIPadMini()				{ return false; }
	
	public static string	GetDevice()
	{
		// Any device Unity does not classify as handheld reports "Unknown" here, whatever its real
		// model string is.
		if( UnityEngine.SystemInfo.deviceType != DeviceType.Handheld )
		{
			return "Unknown";
		}

		return UnityEngine.SystemInfo.deviceModel;
	}

	public static float	GetDPI()
	{
		string sModel = UnityEngine.SystemInfo.deviceModel;
		// The loop has no length check and relies on the 0 DPI sentinel to stop.
		for( int i = 0; m_androidDevices[i].dpi > 0.0f; ++i )
		{
			// The match is a case-sensitive substring search. For example, the model "ASUS
			// Transformer Pad TF300T" skips "ASUS Pad TF300T", which is not contained in it, and
			// is then matched by the next entry, giving 150.
			if( sModel.IndexOf( m_androidDevices[i].model ) >= 0 )
			{
				return m_androidDevices[i].dpi;
			}
		}

		// Unlisted models fall back to the reported screen DPI, then to 150 when that is 0.
		if( UnityEngine.Screen.dpi > 0.0f )
			return UnityEngine.Screen.dpi;

		// This is reached only when no table entry matched and Unity reports a DPI of 0.
		return	150.0f;
	}

}
