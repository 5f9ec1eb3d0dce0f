/*
 * Declares a performance metric that adds nothing to PerformanceMetricBase, so all of its behavior
 * comes from that base class.
 */
using System.ComponentModel.DataAnnotations;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;
using NinjaTrader.Cbi;
using NinjaTrader.Data;
using NinjaTrader.Gui.Chart;
using NinjaTrader.Gui;
using NinjaTrader.Core.FloatingPoint;
using SharpDX;
using SharpDX.Direct2D1;
using SharpDX.DirectWrite;
using NinjaTrader.Gui.Tools;
using NinjaTrader.NinjaScript.DrawingTools;

namespace NinjaTrader.NinjaScript.PerformanceMetrics
{
	public class PerformanceMetric : PerformanceMetricBase
	{
		/// <summary>
		/// The empty body means construction only runs the base class's parameterless constructor.
		/// </summary>
		public PerformanceMetric()
		{
		}
	}
}
