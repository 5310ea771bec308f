/*
 * Holds a theme as a 41-slot color array plus a background bitmap name. Each named property reads
 * and writes one fixed slot. Slots 0–3, 17–24 and 29–35 have no property, and ValidEntry reports
 * exactly those as invalid. The constructor fills in the default theme through the properties, and
 * SetThemeColors can replace the whole array at once.
 */
using System;
using System.Drawing;

namespace NorvaVia.ThemeBuilder
{
	/// <summary>
	/// Summary description for ThemeData.
	/// </summary>
	public class ThemeData
	{
		public Color todayText			{set{themeColors[4]		= value;}get{return themeColors[4];}}
		public Color navigationBar1		{set{themeColors[5]		= value;}get{return themeColors[5];}}
		public Color today1				{set{themeColors[6]		= value;}get{return themeColors[6];}}
		public Color command1			{set{themeColors[7]		= value;}get{return themeColors[7];}}
		public Color navigationBar2		{set{themeColors[8]		= value;}get{return themeColors[8];}}
		public Color navigationBarText	{set{themeColors[9]		= value;}get{return themeColors[9];}}
		public Color navigationTray		{set{themeColors[10]	= value;}get{return themeColors[10];}}
		public Color navigationTrayBack	{set{themeColors[11]	= Color.FromArgb(192, 192, 192);}get{return themeColors[11];}}
		public Color navigationIconHigh	{set{themeColors[12]	= Color.FromArgb(128, 128, 128);}get{return themeColors[12];}}
		public Color message1			{set{themeColors[13]	= value;}get{return themeColors[13];}}
		public Color message2			{set{themeColors[14]	= value;}get{return themeColors[14];}}
		public Color listLeft2			{set{themeColors[15]	= value;}get{return themeColors[15];}}
		public Color listRight2			{set{themeColors[16]	= value;}get{return themeColors[16];}}
		public Color importantMessage1	{set{themeColors[25]	= value;}get{return themeColors[25];}}
		public Color importantMessage2	{set{themeColors[26]	= value;}get{return themeColors[26];}}
		public Color messageText		{set{themeColors[27]	= value;}get{return themeColors[27];}}
		public Color importantMessageText	{set{themeColors[28]	= value;}get{return themeColors[28];}}
		public Color listLeft1			{set{themeColors[36]	= value;}get{return themeColors[36];}}
		public Color listRight1			{set{themeColors[37]	= value;}get{return themeColors[37];}}
		public Color unknown			{set{themeColors[38]	= Color.FromArgb(194, 6, 5);}get{return themeColors[38];}}
		public Color startMenuText		{set{themeColors[39]	= value;}get{return themeColors[39];}}
		public Color dots				{set{themeColors[40]	= value;}get{return themeColors[40];}}

		/// <summary>
		/// The array has 41 slots because the properties index up to 40, and SetThemeColors refuses
		/// any other length.
		/// </summary>
		public Color[] themeColors	= new Color[41];

		// Theme Options
		public string backGroundBitmap = tdywater;

		/// <summary>
		/// Static fields are initialized before any instance, so each new theme copies this name.
		/// Changing it later affects only themes created afterwards.
		/// </summary>
		public static string tdywater = "tdywater.gif";

		public ThemeData()
		{
			todayText = Color.DarkBlue;
			navigationBar1 = Color.FromArgb(0, 128, 255);
			today1 = Color.LightBlue;
			command1 = Color.FromArgb(185, 201, 255);
			navigationBar2 = Color.FromArgb(0, 0, 160);
			navigationBarText = Color.White;
			navigationTray = Color.FromArgb(228, 78, 5);
			navigationTrayBack = Color.FromArgb(192, 192, 192);
			message1 = Color.FromArgb(0, 0, 247);
			message2 = Color.FromArgb(0, 0, 247);
			listLeft2 = Color.FromArgb(255, 255, 255);
			listRight2 = Color.FromArgb(244, 240, 236);
			importantMessage1 = Color.FromArgb(176, 0, 84);
			importantMessage2 = Color.FromArgb(255, 0, 0);
			messageText = Color.FromArgb(255, 255, 255);
			importantMessageText = Color.FromArgb(255, 255, 255);
			listLeft1 = Color.FromArgb(254, 254, 255);
			listRight1 = Color.FromArgb(217, 204, 192);
			unknown = Color.FromArgb(194, 6, 5);
			startMenuText = Color.FromArgb(255, 255, 255);
			dots = Color.FromArgb(0, 0, 247);
		}

		public void SetThemeColors(Color[] input)
		{
			// A null input throws NullReferenceException here instead of the length exception.
			if (input.Length != 41)
				throw new Exception("ThemeData input is not a length 41 array!");
			// The caller's array itself is kept, not copied, so later changes to it show through
			// the properties.
			themeColors = input;
		}

		public void DebugUnit()
		{
			// Only slots that have a property are printed, each as its index and the Color's text
			// form.
			for (int i = 0; i < themeColors.Length; i++)
				if (ValidEntry(i))
					Console.WriteLine(i.ToString() + " - " + Convert.ToString(themeColors[i]));
		}

		public static bool ValidEntry(int id)
		{
			if (id < 4) return false;
			// Slots 17 to 24 and 29 to 35 lie between the property groups at 4–16, 25–28 and
			// 36–40.
			if (id > 16 && id < 25) return false;
			if (id > 28 && id < 36) return false;
			return true;
		}

	}
}
