// Does the host's part: creates the strategy, applies the user's settings, loads a CSV file of bars for
// each series that it asks for, runs the bar updates and prints what it did.
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Media;
using NinjaTrader.Cbi;
using NinjaTrader.Data;
using NinjaTrader.Gui;
using NinjaTrader.NinjaScript;
using NinjaTrader.NinjaScript.DrawingTools;
using NinjaTrader.NinjaScript.Indicators;
using NinjaTrader.NinjaScript.Strategies;

namespace Example
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			// Invariant culture makes DateTime.Parse and double.Parse read the CSV with '.'
			// decimals on any machine, and makes printed numbers and times use the same form.
			CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
			NQ15minReversal strategy = new NQ15minReversal();
			// Defaults are set before the loop so that each Name=Value argument overrides them; a
			// later argument for the same name wins.
			strategy.SetState(State.SetDefaults);
			foreach (string setting in args.Where(a => a.Contains('=')))
			{
				// Splits at the first '=' only, so "Qty=3" gives name Qty and value 3, and a value
				// may itself contain '='.
				string name = setting.Substring(0, setting.IndexOf('='));
				string value = setting.Substring(name.Length + 1);
				// The lookup is by exact, case-sensitive public property name; an unknown or
				// read-only name stops the run with exit code 1 before any data is read.
				PropertyInfo property = typeof(NQ15minReversal).GetProperty(name);
				if (property == null || !property.CanWrite)
					return Fail("unknown setting: " + name);
				// Brushes go through Serialize.StringToBrush and every other type through its
				// TypeConverter, so "StartTime=10:45" becomes a DateTime and "UseATR=true" a bool;
				// a value the converter can't read throws.
				property.SetValue(strategy, property.PropertyType == typeof(Brush) ? Serialize.StringToBrush(value) : TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString(value));
			}
			// Configure runs after the settings because the series the strategy adds can depend on
			// them; the instrument must be set before Run, since fills and exits read its tick
			// size and point value.
			strategy.SetState(State.Configure);
			strategy.Instrument = new Instrument { FullName = "NQ", MasterInstrument = new MasterInstrument { TickSize = 0.25, PointValue = 20 } };

			// Files pair with series by position: the first non-setting argument is the primary
			// series, and the next ones follow AddedDataSeries in the order the strategy added
			// them.
			string[] files = args.Where(a => !a.Contains('=')).ToArray();
			string[] series = new[] { "primary" }.Concat(strategy.AddedDataSeries).ToArray();
			Bars[] bars = new Bars[series.Length];
			for (int i = 0; i < series.Length; i++)
			{
				if (i >= files.Length || !File.Exists(files[i]))
					return Fail("missing CSV file for series " + i + " (" + series[i] + ")");
				bars[i] = new Bars();
				string[] lines = File.ReadAllLines(files[i]);
				// Starts at 1 to skip a header row; each later row must be time, open, high, low,
				// close.
				for (int n = 1; n < lines.Length; n++)
				{
					string[] fields = lines[n].Split(',');
					try
					{
						bars[i].Add(DateTime.Parse(fields[0]), double.Parse(fields[1]), double.Parse(fields[2]), double.Parse(fields[3]), double.Parse(fields[4]));
					}
					catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
					{
						return Fail(files[i] + " line " + (n + 1) + " can't be read: " + lines[n]);
					}
				}
			}
			strategy.Run(bars);

			Console.WriteLine(strategy.DisplayName + " on " + strategy.Instrument.FullName);
			for (int i = 0; i < series.Length; i++)
				Console.WriteLine("series " + i + " (" + series[i] + "): " + bars[i].Count + " bars");
			foreach (Indicator indicator in strategy.ChartIndicators)
				Console.WriteLine("chart indicator: " + indicator.GetType().Name + "(" + indicator.Period + ") " + indicator.Plots[0].Brush);
			foreach (Order order in strategy.Orders)
				Console.WriteLine("order " + order.Time.ToString("yyyy-MM-dd HH:mm") + " " + order.Name + " " + order.OrderAction + " " + order.Quantity + " " + order.OrderType
					+ (order.OrderType == OrderType.StopLimit ? " stop " + order.StopPrice + " limit " + order.LimitPrice : "") + ": " + order.OrderState);
			foreach (Trade trade in strategy.SystemPerformance.AllTrades)
				Console.WriteLine("trade " + trade.MarketPosition + " " + trade.Quantity + " in " + trade.EntryTime.ToString("yyyy-MM-dd HH:mm") + " @ " + trade.EntryPrice
					+ " out " + trade.ExitTime.ToString("yyyy-MM-dd HH:mm") + " @ " + trade.ExitPrice + " profit " + trade.ProfitCurrency);
			Console.WriteLine("painted bars: " + strategy.BackBrushes.Count + " background, " + strategy.BarBrushes.Count + " bar colour");
			foreach (DrawingTool drawing in strategy.DrawObjects.Values)
				Console.WriteLine("drawing " + drawing.GetType().Name + " " + drawing.Tag + (drawing is TextFixed ? ": " + ((TextFixed)drawing).Text.Replace("\r\n", " / ") : ""));
			Console.WriteLine("cumulative profit: " + strategy.SystemPerformance.AllTrades.TradesPerformance.Currency.CumProfit);
			return 0;
		}

		/// <summary>
		/// The returned 1 becomes Main's result and so the process exit code.
		/// </summary>
		private static int Fail(string message)
		{
			Console.WriteLine(message);
			return 1;
		}
	}
}
