// Stands in for the host platform: the strategy base that the host drives through its states and bar
// updates, with its series, orders, fills, stops, targets, trades and drawings.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Xml.Serialization;
using NinjaTrader.Cbi;
using NinjaTrader.Data;
using NinjaTrader.NinjaScript.DrawingTools;
using NinjaTrader.NinjaScript.Indicators;

namespace NinjaTrader.NinjaScript.Strategies
{
	public abstract class Strategy
	{
		private readonly Dictionary<string, Tuple<CalculationMode, double>> stopLosses		= new Dictionary<string, Tuple<CalculationMode, double>>();
		private readonly Dictionary<string, Tuple<CalculationMode, double>> profitTargets	= new Dictionary<string, Tuple<CalculationMode, double>>();
		private Bars[]		barsArray		= new Bars[0];
		private string		entrySignal;
		private DateTime	entryTime;

		protected Strategy()
		{
			AddedDataSeries		= new List<string>();
			ChartIndicators		= new List<Indicator>();
			Orders				= new List<Order>();
			DrawObjects			= new Dictionary<string, DrawingTool>();
			BackBrushes			= new Dictionary<DateTime, Brush>();
			BarBrushes			= new Dictionary<DateTime, Brush>();
			SystemPerformance	= new SystemPerformance();
			Position			= new Position();
		}

		public string Description { get; set; }
		public string Name { get; set; }
		public Calculate Calculate { get; set; }
		public int EntriesPerDirection { get; set; }
		public EntryHandling EntryHandling { get; set; }
		/// <summary>
		/// Stored only: nothing here flattens a position at session close, which the platform does
		/// when this is true.
		/// </summary>
		public bool IsExitOnSessionCloseStrategy { get; set; }
		public int ExitOnSessionCloseSeconds { get; set; }
		public bool IsFillLimitOnTouch { get; set; }
		public MaximumBarsLookBack MaximumBarsLookBack { get; set; }
		public OrderFillResolution OrderFillResolution { get; set; }
		public double Slippage { get; set; }
		public StartBehavior StartBehavior { get; set; }
		public TimeInForce TimeInForce { get; set; }
		public bool TraceOrders { get; set; }
		public RealtimeErrorHandling RealtimeErrorHandling { get; set; }
		public StopTargetHandling StopTargetHandling { get; set; }
		/// <summary>
		/// Stored only: orders are accepted from the first bar, while the platform holds off order
		/// methods until this many bars have passed.
		/// </summary>
		public int BarsRequiredToTrade { get; set; }
		public bool IsInstantiatedOnEachOptimizationIteration { get; set; }

		public virtual string DisplayName
		{
			get { return Name; }
		}

		[XmlIgnore]
		public State State { get; private set; }

		[XmlIgnore]
		public Instrument Instrument { get; set; }

		[XmlIgnore]
		public List<string> AddedDataSeries { get; private set; }

		[XmlIgnore]
		public List<Indicator> ChartIndicators { get; private set; }

		[XmlIgnore]
		public List<Order> Orders { get; private set; }

		[XmlIgnore]
		public Dictionary<string, DrawingTool> DrawObjects { get; private set; }

		[XmlIgnore]
		public Dictionary<DateTime, Brush> BackBrushes { get; private set; }

		[XmlIgnore]
		public Dictionary<DateTime, Brush> BarBrushes { get; private set; }

		public SystemPerformance SystemPerformance { get; }

		protected int BarsInProgress { get; private set; }

		protected Bars Bars
		{
			get { return barsArray[BarsInProgress]; }
		}

		protected int CurrentBar
		{
			get { return Bars.CurrentBar; }
		}

		protected int[] CurrentBars
		{
			get { return barsArray.Select(b => b.CurrentBar).ToArray(); }
		}

		protected Series<DateTime>[] Times
		{
			get { return barsArray.Select(b => b.Time).ToArray(); }
		}

		protected Series<double>[] Highs
		{
			get { return barsArray.Select(b => b.High).ToArray(); }
		}

		protected Series<double>[] Lows
		{
			get { return barsArray.Select(b => b.Low).ToArray(); }
		}

		protected Series<double> Open
		{
			get { return Bars.Open; }
		}

		protected Series<double> High
		{
			get { return Bars.High; }
		}

		protected Series<double> Low
		{
			get { return Bars.Low; }
		}

		protected Series<double> Close
		{
			get { return Bars.Close; }
		}

		protected double TickSize
		{
			get { return Instrument.MasterInstrument.TickSize; }
		}

		protected Position Position { get; private set; }

		protected Brush BackBrush
		{
			set { BackBrushes[Bars.Time[0]] = value; }
		}

		protected Brush BarBrush
		{
			set { BarBrushes[Bars.Time[0]] = value; }
		}

		public void SetState(State state)
		{
			State = state;
			OnStateChange();
		}

		// The host's part after Configure: loads a Bars for each series, then feeds all bars in time order.
		public void Run(params Bars[] series)
		{
			barsArray = series;
			SetState(State.DataLoaded);
			while (true)
			{
				int next = -1;
				for (int i = 0; i < series.Length; i++)
					if (series[i].CurrentBar + 1 < series[i].Count && (next < 0 || series[i].NextTime < series[next].NextTime))
						next = i;
				if (next < 0)
					return;
				BarsInProgress = next;
				series[next].CurrentBar++;
				Fill();
				OnBarUpdate();
			}
		}

		protected abstract void OnStateChange();

		protected abstract void OnBarUpdate();

		protected void AddDataSeries(BarsPeriodType barsPeriodType, int barsPeriodValue)
		{
			// Records only a description for the host to pair with a file; the platform loads the
			// series' bars itself.
			AddedDataSeries.Add(barsPeriodType + " " + barsPeriodValue);
		}

		protected void AddDataSeries(string instrumentName, BarsPeriodType barsPeriodType, int barsPeriodValue, MarketDataType marketDataType)
		{
			AddedDataSeries.Add(instrumentName + " " + barsPeriodType + " " + barsPeriodValue);
		}

		protected EMA EMA(Series<double> input, int period)
		{
			return new EMA(input, period);
		}

		protected ATR ATR(Series<double> input, int period)
		{
			return new ATR(input, period);
		}

		protected void AddChartIndicator(Indicator indicator)
		{
			ChartIndicators.Add(indicator);
		}

		protected void RemoveDrawObject(string tag)
		{
			DrawObjects.Remove(tag);
		}

		protected double GetCurrentBid()
		{
			return Close[0];
		}

		protected double GetCurrentAsk()
		{
			return Close[0];
		}

		protected void SetStopLoss(string fromEntrySignal, CalculationMode mode, double value, bool isSimulatedStop)
		{
			stopLosses[fromEntrySignal] = Tuple.Create(mode, value);
		}

		protected void SetProfitTarget(string fromEntrySignal, CalculationMode mode, double value)
		{
			profitTargets[fromEntrySignal] = Tuple.Create(mode, value);
		}

		protected Order EnterLong(int quantity, string signalName)
		{
			return Submit(BarsInProgress, OrderAction.Buy, OrderType.Market, quantity, 0, 0, signalName);
		}

		protected Order EnterShort(int quantity, string signalName)
		{
			return Submit(BarsInProgress, OrderAction.SellShort, OrderType.Market, quantity, 0, 0, signalName);
		}

		protected Order EnterLongStopLimit(int barsInProgressIndex, bool isLiveUntilCancelled, int quantity, double limitPrice, double stopPrice, string signalName)
		{
			return Submit(barsInProgressIndex, OrderAction.Buy, OrderType.StopLimit, quantity, limitPrice, stopPrice, signalName);
		}

		protected Order EnterShortStopLimit(int barsInProgressIndex, bool isLiveUntilCancelled, int quantity, double limitPrice, double stopPrice, string signalName)
		{
			return Submit(barsInProgressIndex, OrderAction.SellShort, OrderType.StopLimit, quantity, limitPrice, stopPrice, signalName);
		}

		protected void CancelOrder(Order order)
		{
			if (order != null && order.OrderState == OrderState.Working)
				order.OrderState = OrderState.Cancelled;
		}

		private Order Submit(int barsInProgressIndex, OrderAction action, OrderType type, int quantity, double limitPrice, double stopPrice, string signalName)
		{
			Order order = new Order { Time = Bars.Time[0], Name = signalName, OrderAction = action, OrderType = type, Quantity = quantity, LimitPrice = limitPrice, StopPrice = stopPrice, BarsInProgress = barsInProgressIndex };
			Orders.Add(order);
			// A flat market entry fills at once at this bar's close, while the platform fills a
			// historical market order at the next bar's open. Submitted while not flat, the order
			// stays Working and never fills, whereas on the platform an opposite entry reverses
			// the position.
			if (type == OrderType.Market && Position.MarketPosition == MarketPosition.Flat)
				Fill(order, Close[0]);
			return order;
		}

		// Exits of the open position on bars after its entry first, then working stop-limit entries of the
		// updating series.
		private void Fill()
		{
			if (Position.MarketPosition != MarketPosition.Flat && Bars.Time[0] > entryTime)
			{
				bool isLong = Position.MarketPosition == MarketPosition.Long;
				double? stop = ExitPrice(stopLosses, isLong ? -1 : 1);
				double? target = ExitPrice(profitTargets, isLong ? 1 : -1);
				if (stop != null && (isLong ? Low[0] <= stop : High[0] >= stop))
					Exit(stop.Value);
				else if (target != null && (isLong ? High[0] >= target : Low[0] <= target))
					Exit(target.Value);
			}
			foreach (Order order in Orders.Where(o => o.OrderType == OrderType.StopLimit && o.OrderState == OrderState.Working && o.BarsInProgress == BarsInProgress).ToList())
			{
				// Fills at the stop price once touched, ignoring the limit price, and only when
				// flat; the platform then works the order as a limit at its limit price.
				if (Position.MarketPosition == MarketPosition.Flat && (order.OrderAction == OrderAction.Buy ? High[0] >= order.StopPrice : Low[0] <= order.StopPrice))
					Fill(order, order.StopPrice);
			}
		}

		private void Fill(Order order, double price)
		{
			order.OrderState	= OrderState.Filled;
			entrySignal			= order.Name;
			entryTime			= Bars.Time[0];
			Position			= new Position { MarketPosition = order.OrderAction == OrderAction.Buy ? MarketPosition.Long : MarketPosition.Short, Quantity = order.Quantity, AveragePrice = price };
		}

		private double? ExitPrice(Dictionary<string, Tuple<CalculationMode, double>> exits, int side)
		{
			Tuple<CalculationMode, double> exit;
			if (!exits.TryGetValue(entrySignal, out exit))
				return null;
			return exit.Item1 == CalculationMode.Ticks ? Position.AveragePrice + side * exit.Item2 * TickSize : exit.Item2;
		}

		private void Exit(double price)
		{
			int direction = Position.MarketPosition == MarketPosition.Long ? 1 : -1;
			SystemPerformance.AllTrades.Add(new Trade { MarketPosition = Position.MarketPosition, Quantity = Position.Quantity, EntryTime = entryTime, EntryPrice = Position.AveragePrice, ExitTime = Bars.Time[0], ExitPrice = price, ProfitCurrency = (price - Position.AveragePrice) * direction * Position.Quantity * Instrument.MasterInstrument.PointValue });
			Position = new Position();
		}
	}
}
