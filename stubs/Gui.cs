// Stands in for the host platform: the attribute, plot, font and brush conversion that the scripts use.
using System;
using System.Windows.Media;

namespace NinjaTrader.Gui
{
	public class PropertyEditorAttribute : Attribute
	{
		public PropertyEditorAttribute(string editorKey)
		{
		}
	}

	public class Plot
	{
		public Brush Brush { get; set; }
	}

	public static class Serialize
	{
		public static string BrushToString(Brush brush)
		{
			return brush.ToString();
		}

		public static Brush StringToBrush(string value)
		{
			return new Brush(value);
		}
	}
}

namespace NinjaTrader.Gui.Tools
{
	public class SimpleFont
	{
		public SimpleFont(string family, double size)
		{
		}
	}
}
