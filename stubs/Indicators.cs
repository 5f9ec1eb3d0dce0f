// Stands in for the host platform: the indicators that the scripts build over a price series.
using System;
using System.Collections.Generic;
using NinjaTrader.Gui;

namespace NinjaTrader.NinjaScript.Indicators
{
	public abstract class Indicator
	{
		protected readonly List<double> Values = new List<double>();

		protected Indicator(Series<double> input, int period)
		{
			Input	= input;
			Period	= period;
			Plots	= new[] { new Plot() };
		}

		public string Name { get; set; }

		public int Period { get; private set; }

		public Plot[] Plots { get; private set; }

		protected Series<double> Input { get; private set; }

		public double this[int barsAgo]
		{
			get
			{
				while (Values.Count < Input.Count)
					Values.Add(Calculate(Values.Count));
				return Values[Input.Count - 1 - barsAgo];
			}
		}

		protected abstract double Calculate(int index);
	}

	public class EMA : Indicator
	{
		public EMA(Series<double> input, int period) : base(input, period)
		{
		}

		protected override double Calculate(int index)
		{
			if (index == 0)
				return Input.GetValueAt(0);
			return Values[index - 1] + 2.0 / (Period + 1) * (Input.GetValueAt(index) - Values[index - 1]);
		}
	}

	public class ATR : Indicator
	{
		public ATR(Series<double> input, int period) : base(input, period)
		{
		}

		/// <summary>
		/// Averages the input's absolute change starting from 0; the platform's ATR averages each
		/// bar's true range, starting from high minus low.
		/// </summary>
		protected override double Calculate(int index)
		{
			if (index == 0)
				return 0;
			int count = Math.Min(index + 1, Period);
			return ((count - 1) * Values[index - 1] + Math.Abs(Input.GetValueAt(index) - Input.GetValueAt(index - 1))) / count;
		}
	}
}
