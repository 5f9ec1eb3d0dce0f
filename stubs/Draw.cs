// Stands in for the host platform: drawing objects, kept on the script that draws them by tag.
using System.Windows.Media;
using NinjaTrader.Gui.Tools;
using NinjaTrader.NinjaScript.Strategies;

namespace NinjaTrader.NinjaScript.DrawingTools
{
	public class DrawingTool
	{
		public string Tag { get; set; }
	}

	public class TextFixed : DrawingTool
	{
		public string Text { get; set; }

		public TextPosition TextPosition { get; set; }
	}

	public class ArrowUp : DrawingTool
	{
		public double Y { get; set; }
	}

	public class ArrowDown : DrawingTool
	{
		public double Y { get; set; }
	}

	public static class Draw
	{
		public static TextFixed TextFixed(Strategy owner, string tag, string text, TextPosition textPosition, Brush textBrush, SimpleFont font, Brush outlineBrush, Brush areaBrush, int areaOpacity)
		{
			return Add(owner, new TextFixed { Tag = tag, Text = text, TextPosition = textPosition });
		}

		/// <summary>
		/// barsAgo and brush are ignored here; the platform places the arrow barsAgo bars back, in
		/// that brush.
		/// </summary>
		public static ArrowUp ArrowUp(Strategy owner, string tag, bool isAutoScale, int barsAgo, double y, Brush brush)
		{
			return Add(owner, new ArrowUp { Tag = tag, Y = y });
		}

		public static ArrowDown ArrowDown(Strategy owner, string tag, bool isAutoScale, int barsAgo, double y, Brush brush)
		{
			return Add(owner, new ArrowDown { Tag = tag, Y = y });
		}

		private static T Add<T>(Strategy owner, T drawingTool) where T : DrawingTool
		{
			owner.DrawObjects[drawingTool.Tag] = drawingTool;
			return drawingTool;
		}
	}
}
