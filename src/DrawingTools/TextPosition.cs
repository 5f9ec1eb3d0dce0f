#region Using declarations
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;
using NinjaTrader.Cbi;
using NinjaTrader.Data;
using NinjaTrader.NinjaScript;
using NinjaTrader.Gui.Chart;
using NinjaTrader.Gui;
using NinjaTrader.Core.FloatingPoint;
using SharpDX;
using SharpDX.Direct2D1;
using SharpDX.DirectWrite;
using System.Windows;
using System.Windows.Media;
#endregion

//This namespace holds Drawing tools in this folder and is required. Do not change it. 
namespace NinjaTrader.NinjaScript.DrawingTools
{
	/// <summary>
	/// The converter is named by string, so a rename of that type only shows up at runtime as
	/// unconverted values.
	/// </summary>
	[TypeConverter("NinjaTrader.Custom.ResourceEnumConverter")]
	public enum TextPosition
	{
		/// <summary>
		/// Member names, not numbers, are what get saved, so renaming one breaks stored settings
		/// while reordering does not.
		/// </summary>
		BottomLeft,

		BottomRight,

		Center,

		TopLeft,

		TopRight,
	}
}
