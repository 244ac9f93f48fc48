/*
 * Converts the screen's pixel diagonal to inches using Screen.dpi, with 96 as the fallback when
 * the platform reports zero. That size sorts the device into tablet or phone. Density is fetched
 * once from an Android Java class and then cached.
 */
using UnityEngine;

namespace Briralix
{
public static class DisplayInfo
{
	public static float GetScreenSize()
	{
		var dpi = Screen.dpi;
		if (Mathf.Abs(dpi) < 0.001f)
		{
			dpi = 96f;
		}
		// With 1920x1080 pixels at 96 dpi, the diagonal is about 2203 pixels, or about 22.9
		// inches, so IsTablet is true.
		var diagonal = Mathf.Sqrt((float)(Screen.width * Screen.width + Screen.height * Screen.height));
		return diagonal / dpi;
	}


	public static bool IsTablet
	{
		get
		{
			return DisplayInfo.GetScreenSize() > 6f;
		}
	}


	public static float Density
	{
		get
		{
			if (s_density < 0)
			{
				AndroidJavaClass jc = new AndroidJavaClass("com.screen_tools.ScreenTools");
				s_density = jc.CallStatic<float>("getScreenDensity");
			}
			return s_density;
		}
	}


	public static bool IsPhone
	{
		get { return !IsTablet; }
	}



	public static bool Check34Screen()
	{
		return (Screen.width / (float)Screen.height) >= (2f / 3f);
	}

	
	private static float s_density = -1f;
}
}
