// Stands in for the host platform's UI framework: a brush is a colour, by name or #AARRGGBB.
namespace System.Windows.Media
{
	public class Brush
	{
		private readonly string color;

		public Brush(string color)
		{
			this.color = color;
		}

		public override string ToString()
		{
			return color;
		}
	}

	public static class Brushes
	{
		public static readonly Brush Black			= new Brush("Black");
		public static readonly Brush Blue			= new Brush("Blue");
		public static readonly Brush CornflowerBlue	= new Brush("CornflowerBlue");
		public static readonly Brush Green			= new Brush("Green");
		public static readonly Brush LightGreen		= new Brush("LightGreen");
		public static readonly Brush Lime			= new Brush("Lime");
		public static readonly Brush Red			= new Brush("Red");
		public static readonly Brush White			= new Brush("White");
	}
}
