/*
 * Trades a bar-reversal pattern: on each closed primary bar it looks for a bar that reverses the
 * prior bar's direction, probes past one of its extremes, closes back inside its range on the
 * matching side of a fast EMA, and falls inside a daily time window. It then enters at market or
 * with a stop-limit one tick past the signal bar. OnStateChange sets defaults, adds a 1-minute
 * series (index 1) and optionally a 15-tick series of another instrument (index 2), and builds the
 * EMAs, ATR and fixed targets. OnBarUpdate runs for every series and shares state across calls:
 * daily realized P/L, bar-direction flags, signal bars and pending entry orders. It first halts on
 * daily P/L limits, then evaluates signals, then sets stops and targets for the one selected stop
 * mode.
 */
#region Using declarations
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq;
using System.Windows.Media;
using System.Xml.Serialization;
using NinjaTrader.Cbi;
using NinjaTrader.Gui;
using NinjaTrader.Gui.Chart;
using NinjaTrader.Gui.Tools;
using NinjaTrader.Data;
using NinjaTrader.NinjaScript;
using NinjaTrader.NinjaScript.DrawingTools;
#endregion

//This namespace holds Strategies in this folder and is required. Do not change it. 
namespace NinjaTrader.NinjaScript.Strategies
{
	public class NQ15minReversal : Strategy
	{
		#region Variables

		/// <summary>
		/// Screen corner for the P/L text box, exposed through DrawType.
		/// </summary>
		private TextPosition	drawType		= TextPosition.BottomRight;
		/// <summary>
		/// The fill, text and border brushes below and textFont1 are shared by every Draw.TextFixed
		/// info box.
		/// </summary>
		private Brush 			backColor 		= Brushes.CornflowerBlue;
		private Brush 			textColor 		= Brushes.Black;
		private Brush 			borderColor 	= Brushes.Black;
		private SimpleFont 		textFont1 		= new SimpleFont("Tahoma", 16);

		/// <summary>
		/// Set from Close versus Open on bars 1 and 0 of the updating series. A doji (Close ==
		/// Open) assigns nothing, so a flag can carry over from an earlier bar.
		/// </summary>
		private bool 			PreviousUpBar;
		private bool 			PreviousDownBar;
		private bool 			CurrentUpBar;
		private bool 			CurrentDownBar;

		/// <summary>
		/// Recomputed on every update as the per-contract limit times Qty, e.g. Max_Profit 1000 and
		/// Qty 2 give 2000.
		/// </summary>
		private double 			totalMaxProfit;
		private double 			totalMaxLoss;

		private int 			priorTradesCount;
		/// <summary>
		/// Cumulative profit captured at the first bar of a session, used as the baseline that
		/// today's realized P/L is measured from.
		/// </summary>
		private double 			priorTradesCumProfit;
		private double 			CumProfit;
		/// <summary>
		/// Only recomputed on 1-minute (index 1) updates; updates from other series read the last
		/// stored value.
		/// </summary>
		private double 			realizedPnL;

		private int 			dailyTrades;

		/// <summary>
		/// Arrow and bar colours painted on long and short signal bars.
		/// </summary>
		private Brush upColor 								= Brushes.Lime;
		private Brush dnColor								= Brushes.Red;

		/// <summary>
		/// Background for bars whose time falls inside the StartTime..EndTime window.
		/// </summary>
		private Brush s1Color								= Brushes.LightGreen;
		private Brush eMA1Color								= Brushes.Blue;
		private Brush eMA2Color								= Brushes.Red;
		private Brush eMA3Color								= Brushes.Green;
		#endregion
		
		/// <summary>
		/// ATR converted from price units to ticks when UseATR is on, e.g. ATR 10.0 with TickSize
		/// 0.25 gives 40 ticks.
		/// </summary>
		private double targetstop;

		/// <summary>
		/// EMA1 is the directional filter every signal must close on the right side of; EMA2 and
		/// EMA3 are the fast and slow lines of the optional cross filter.
		/// </summary>
		private NinjaTrader.NinjaScript.Indicators.EMA EMA1;
		private NinjaTrader.NinjaScript.Indicators.EMA EMA2;
		private NinjaTrader.NinjaScript.Indicators.EMA EMA3;
		private NinjaTrader.NinjaScript.Indicators.ATR ATR1;
		/// <summary>
		/// Holds the CurrentBar on which the last entry was signalled, or 0 while flat. The stop
		/// logic uses CurrentBar == SignalBarLong to detect the signal bar itself.
		/// </summary>
		private int SignalBarLong;
		/// <summary>
		/// Short-side counterpart of SignalBarLong.
		/// </summary>
		private int SignalBarShort;
		/// <summary>
		/// Range of the updating bar in ticks, compared to 140 to choose between a tick stop and a
		/// stop at the signal bar's extreme.
		/// </summary>
		private double CurrentRange;
		/// <summary>
		/// Pending stop-limit entries; only assigned when a stop-limit entry is chosen, market
		/// entries leave them unchanged.
		/// </summary>
		Order longStopEntry;
		Order shortStopEntry;

		/// <summary>
		/// Called by the platform as the strategy moves through its states; only the SetDefaults,
		/// Configure and DataLoaded states do work here.
		/// </summary>
		protected override void OnStateChange()
		{
			if (State == State.SetDefaults)
			{
				Description = "Licensed Version v2.0.5";
				Name = "NQ_15min_Reversal v2.0.5";
				// OnBarUpdate runs once per completed bar of each added series, not on every tick.
				Calculate = Calculate.OnBarClose;
				EntriesPerDirection = 1;
				EntryHandling = EntryHandling.AllEntries;
				// Open positions are closed 30 seconds before the session ends.
				IsExitOnSessionCloseStrategy = true;
				ExitOnSessionCloseSeconds = 30;
				IsFillLimitOnTouch = false;
				MaximumBarsLookBack = MaximumBarsLookBack.Infinite;
				OrderFillResolution = OrderFillResolution.Standard;
				Slippage = 0;
				// On going live, the strategy waits until its historical position is flat before
				// trading.
				StartBehavior = StartBehavior.WaitUntilFlat;
				TimeInForce = TimeInForce.Gtc;
				TraceOrders = false;
				RealtimeErrorHandling = RealtimeErrorHandling.StopCancelClose;
				StopTargetHandling = StopTargetHandling.PerEntryExecution;
				// OnBarUpdate also waits for 200 primary bars, which is the stricter of the two
				// warm-up gates.
				BarsRequiredToTrade = 20;
				// A new instance per optimization iteration keeps fields such as SignalBarLong and
				// realizedPnL from carrying over between runs.
				IsInstantiatedOnEachOptimizationIteration = true;

				//Defaults
				Qty							= 1;
				CurrentRange				= 0;

				PreviousUpBar				= false;
				PreviousDownBar				= false;
				CurrentUpBar				= false;
				CurrentDownBar				= false;
				UseTrailingStop				= false;
				UseFixedStop				= true;
				UseATR						= false;

				UseEMACrossFilter			= false;
				UseMicroCrossover			= false;
		
				ATRPeriod					= 2;
				TPATR						= 1;
				SLATR						= 1;
			
				EMA1Period					= 8; 
				EMA2Period					= 17; 
				EMA3Period					= 19; 
			
				// Only the time of day of StartTime and EndTime is compared later, so the date
				// part is irrelevant.
				StartTime 					= DateTime.Parse("09:30", System.Globalization.CultureInfo.InvariantCulture);
				EndTime 					= DateTime.Parse("14:15", System.Globalization.CultureInfo.InvariantCulture);
				// Passed as-is to AddDataSeries when UseMicroCrossover is on.
				MicroInst					= "MNQ xx-xx";
		
				Max_Profit					= 1000;
				Max_Loss					= 1000;
			
				// Used as the area opacity of the info text boxes.
				Opacity						= 75;
			
				// Targets and stops are set in ticks, not price.
				ProfitTargetLong			= 140;
				FixedStopLong				= 140;
				SignalBarLong				= 0;
				EnableLongTrades			= true;
			
				ProfitTargetShort			= 140;
				FixedStopShort				= 140;
				SignalBarShort				= 0;
				EnableShortTrades			= true;
			}
			

			else if (State == State.Configure)
			{
				// Series index 1: 1-minute bars of the primary instrument. It drives the daily P/L
				// update and, in micro mode, supplies the entry prices via Highs[1] and Lows[1].
				AddDataSeries(BarsPeriodType.Minute, 1);
		
				// Read at Configure time, so BarsInProgress 2 exists only when this flag was on
				// when the series were added.
				if (UseMicroCrossover)
				{
					AddDataSeries(this.MicroInst, BarsPeriodType.Tick, 15, MarketDataType.Last);
				}
			}
			


			else if (State == State.DataLoaded)
			{
				// All three EMAs are built on the primary series. EMA2 and EMA3 are always
				// created, because the cross-filter branches read them, but they are charted only
				// when the filter is on.
				EMA1 = EMA(Close, EMA1Period); 
				EMA2 = EMA(Close, EMA2Period); 
				EMA3 = EMA(Close, EMA3Period); 
				EMA1.Plots[0].Brush = eMA1Color;
				// An empty name keeps the indicator label off the chart.
				EMA1.Name = "";
				AddChartIndicator(EMA1);
	
				if (UseEMACrossFilter)
				{
					EMA2.Plots[0].Brush = eMA2Color;		
					EMA2.Name = "";
					AddChartIndicator(EMA2);

					EMA3.Plots[0].Brush = eMA3Color;		
					EMA3.Name = "";
					AddChartIndicator(EMA3);	
				}

				ATR1	 	= ATR(Close,ATRPeriod);
				// In ATR mode, targets are instead set from ATR on each signal bar below.
				// Otherwise fixed tick targets are registered once here and apply to every fill of
				// these entry names.
				if(!UseATR)
				{
					SetProfitTarget("Long Entry", CalculationMode.Ticks, ProfitTargetLong);
					SetProfitTarget("Short Entry", CalculationMode.Ticks, ProfitTargetShort);
				}
			}
		}

		/// <summary>
		/// Returns Name, falling back to an empty string when Name is null.
		/// </summary>
		public override string DisplayName
		{
			get 
			{
				return Name ?? "";
			}
		}

		/// <summary>
		/// Runs for the primary, 1-minute and optional micro series in this order of stages:
		/// warm-up gate, session reset, P/L display and limit halt, primary-only housekeeping,
		/// signal evaluation, then stop and target placement.
		/// </summary>
		protected override void OnBarUpdate()
		{
			// The gate checks the primary bar count even when another series is updating, so no
			// series does work before 200 primary bars exist.
			if (CurrentBars[0] < 200)
				return;

			CumProfit = Math.Round(SystemPerformance.AllTrades.TradesPerformance.Currency.CumProfit,2);

			totalMaxLoss	= Max_Loss * Qty;
			totalMaxProfit	= Max_Profit * Qty;

			double BidLev;
			double AskLev;
			// Bid and ask decide whether the signal bar's extreme is beyond the market, which
			// selects a stop-limit entry over a market entry.
			BidLev				= GetCurrentBid();
			AskLev				= GetCurrentAsk();

			if (Bars.IsFirstBarOfSession)
			{	
				dailyTrades				= 0;

				// Today's P/L is cumulative profit minus this baseline, e.g. 1250.00 at session
				// start and 1480.00 now gives 230.00.
				priorTradesCount		= SystemPerformance.AllTrades.Count;
				priorTradesCumProfit	= Math.Round(SystemPerformance.AllTrades.TradesPerformance.Currency.CumProfit,2);

				// Clears the previous day's limit-reached banner.
				RemoveDrawObject("MaxPnL");

				string text;
				text					=	"***** Dana Reversal *****\r\n" +
											"NQ 15min Reversal Strategy is running!";
			
				// The fixed tag "newsession" makes each session's banner replace the previous one
				// instead of adding another.
				Draw.TextFixed(this, "newsession", text, TextPosition.TopLeft, textColor, textFont1, borderColor, backColor, Opacity);
			}

			// P/L text and daily limits are handled only on 1-minute updates.
			if (BarsInProgress == 1)
			{
				realizedPnL				= Math.Round(CumProfit - priorTradesCumProfit,2);
				string text;
				text					=	"Today's Realized P/L: $" + realizedPnL.ToString() + "\r\n" +
											"Total Realized P/L: $" + Math.Round(SystemPerformance.AllTrades.TradesPerformance.Currency.CumProfit,2).ToString();
			
				Draw.TextFixed(this, "P/L information", text, DrawType, textColor, textFont1, borderColor, backColor, Opacity);

				// The comparisons are strict. With a 2000 limit, a P/L of 2000.01 triggers the
				// profit banner while exactly 2000 or -2000 does not.
				if (realizedPnL > totalMaxProfit)
				{
					RemoveDrawObject("newsession");

					string text_PnL;
					text_PnL	=	"Maximum Daily Profit has been reached, \r\n" +
									"NQ 15min Reversal Strategy is shutting down!";
			
					Draw.TextFixed(this, "MaxPnL", text_PnL, TextPosition.TopLeft, Brushes.White, textFont1, borderColor, Brushes.Green, Opacity);
				}
				else if (realizedPnL < (-1 *totalMaxLoss))
				{
					RemoveDrawObject("newsession");

					string text_Loss;
					text_Loss	=	"Maximum Daily Loss has been reached, \r\n" +
									"NQ 15min Reversal Strategy is shutting down!";
			
					Draw.TextFixed(this, "MaxPnL", text_Loss, TextPosition.TopLeft, Brushes.White, textFont1, borderColor, Brushes.Red, Opacity);
								
				}
			}

			// Once a limit is crossed, every series returns here: no order cancels, signals or
			// stop updates run. This holds until a 1-minute update after the next session's
			// baseline reset recomputes realizedPnL.
			if (realizedPnL > totalMaxProfit || realizedPnL < (-1 *totalMaxLoss))
				return;


			if (BarsInProgress == 0)
			{
				// A pending long stop-limit is cancelled when the primary bar closes below EMA1 or
				// closes down.
				if((longStopEntry != null && Close[0] < EMA1[0]) || (Close[0] < Open[0]))
				{
					CancelOrder(longStopEntry);
				}
				if((shortStopEntry != null && Close[0] > EMA1[0]) || (Close[0] > Open[0]))
				{
					CancelOrder(shortStopEntry);
				}
				// Exactly one of UseATR, UseFixedStop and UseTrailingStop may be on. Any pair
				// shows the error and returns before the window shading and signal logic for this
				// primary bar.
				if(
					(
						(UseATR &&(UseFixedStop || UseTrailingStop)) 
						|| (UseFixedStop && UseTrailingStop)
					)
				) 
				{
					Draw.TextFixed(this, "Error1", "You have Multiple Stop Options Selected\r\n       NO TRADES WILL BE TAKEN", 
		TextPosition.Center,
		Brushes.Black, new SimpleFont("Tahoma", 40), Brushes.Black, Brushes.Red, 100);
					return;
				}

				if(!UseATR && !UseFixedStop && !UseTrailingStop)
				{
					Draw.TextFixed(this, "Error2", "You have No Stop Options Selected\r\n    NO TRADES WILL BE TAKEN", 
		TextPosition.Center,
		Brushes.Black, new SimpleFont("Tahoma", 40), Brushes.Black, Brushes.Red, 100);
					return;
				}

				// The window is inclusive at both ends.
				if(Times[0][0].TimeOfDay >= StartTime.TimeOfDay)
				{
					if(Times[0][0].TimeOfDay <= EndTime.TimeOfDay)
						BackBrush = S1Color;
				}
			}
			if(UseATR)
			{
				// Recomputed on every update in ATR mode, so it reflects the latest primary ATR
				// value.
				targetstop						= Math.Abs(ATR1[0]*(1/TickSize));
			}

			// Clearing the signal bars while flat makes the CurrentBar > SignalBar tests true on
			// every flat bar. The trailing stop updates below therefore also run between trades.
			if(Position.MarketPosition == MarketPosition.Flat)
			{
				SignalBarLong					= 0;
				SignalBarShort					= 0;
			}
			// High[0] and Low[0] refer to the updating series, so on 1-minute or micro updates
			// this is that bar's range. Example: High 18010.00, Low 17975.00, TickSize 0.25 gives
			// 35 / 0.25 = 140 ticks, which takes the >= 140 branches.
			CurrentRange 						= Instrument.MasterInstrument.RoundToTickSize((High[0] - Low[0]) * (1/TickSize));

			// Unqualified Close and Open also refer to the updating series, so these flags
			// describe whichever series last updated.
			if (Close[1] > Open[1])
			{
				PreviousUpBar 					= true;
				PreviousDownBar 				= false;
			}
			
			if (Close[1] < Open[1])
			{
				PreviousDownBar					= true;
				PreviousUpBar 					= false;
			}

			if (Close[0] > Open[0])
			{
				CurrentUpBar					= true;
				CurrentDownBar					= false;
			}
			
			if (Close[0] < Open[0])
			{
				CurrentDownBar 					= true;
				CurrentUpBar					= false;
			}

			// Standard mode evaluates patterns only on closed primary bars.
			if(!UseMicroCrossover && BarsInProgress == 0)
			{
				// Long pattern: a down bar followed by an up bar whose low undercuts the prior
				// low, whose high stays below the prior high, and whose close lands inside the
				// prior range above EMA1. Example: prior bar O 100, C 95, H 101, L 94; current O
				// 93.5, C 97, L 93, H 99 qualifies if EMA1 is below 97.
				if (Position.MarketPosition == MarketPosition.Flat && !UseEMACrossFilter && EnableLongTrades)
				{			
					if(Times[0][0].TimeOfDay >= StartTime.TimeOfDay)
						if(Times[0][0].TimeOfDay <= EndTime.TimeOfDay)
							if (
								PreviousDownBar						&& 
			 					CurrentUpBar						&& 
								Low[0] < Low[1]						&& 
			 					Close[0] > Low[1]					&& 
			 					Close[0] < High[1]					&& 
			 					Close[0] > EMA1[0]					&& 
			 					High[0] < High[1]
							)
							{
								Draw.ArrowUp(this, "Long" + CurrentBar, false, 0, Low[0] -2*TickSize, upColor);
								BarBrush = upColor;
								// If the signal high is above the ask, a stop-limit at high plus
								// one tick (equal stop and limit) is placed and kept live until
								// filled or cancelled, e.g. High 18000.00 gives 18000.25.
								// Otherwise the entry is at market.
								if (High[0] > AskLev)
								{
									longStopEntry = EnterLongStopLimit(0, true, Qty, High[0] + 1*TickSize, High[0] + 1*TickSize, "Long Entry");
								}
								else
								{
									EnterLong(Qty, "Long Entry");
								}
								// Records the signal bar so the stop logic below can treat this
								// bar specially.
								SignalBarLong			= CurrentBar;
							}
				}

				// Short pattern mirrors the long one: an up bar then a down bar that pokes above
				// the prior high, holds above the prior low, and closes inside the prior range
				// below EMA1.
				if (Position.MarketPosition == MarketPosition.Flat && !UseEMACrossFilter && EnableShortTrades)
				{
					if(Times[0][0].TimeOfDay >= StartTime.TimeOfDay)
						if(Times[0][0].TimeOfDay <= EndTime.TimeOfDay)
							if (
								PreviousUpBar							&& 
								CurrentDownBar							&& 
								High[0] > High[1]						&& 
			 					Close[0] > Low[1]						&& 
			 					Close[0] < High[1]						&& 
			 					Close[0] < EMA1[0]						&& 
			 					Low[0] > Low[1]
							)
							{											
								Draw.ArrowDown(this, "Short" + CurrentBar, false, 0, High[0] + 2*TickSize, dnColor);
								BarBrush = dnColor;
								// If the signal low is below the bid, a stop-limit one tick under
								// the low is placed; otherwise the entry is at market.
								if (Low[0] < BidLev)
								{
									shortStopEntry = EnterShortStopLimit(0, true, Qty, Low[0] - 1*TickSize, Low[0] - 1*TickSize, "Short Entry");
								}
								else
								{
									EnterShort(Qty, "Short Entry");
								}
								SignalBarShort		= CurrentBar;
							}
				}

				// Same long pattern with the extra requirement that the fast EMA2 is at or above
				// the slow EMA3.
				if (Position.MarketPosition == MarketPosition.Flat && UseEMACrossFilter && EnableLongTrades)
				{
					if(Times[0][0].TimeOfDay >= StartTime.TimeOfDay)
						if(Times[0][0].TimeOfDay <= EndTime.TimeOfDay)
							if(
								PreviousDownBar						&& 
								CurrentUpBar						&& 
								EMA2[0] >= EMA3[0]					&& 
								Low[0] < Low[1]						&& 
			 					Close[0] > Low[1]					&& 
			 					Close[0] < High[1]					&& 
			 					Close[0] > EMA1[0]					&& 
			 					High[0] < High[1]
							)
							{
								Draw.ArrowUp(this, "Long" + CurrentBar, false, 0, Low[0] -2*TickSize, upColor);
								BarBrush = upColor;
								if (High[0] > AskLev)
								{
									longStopEntry = EnterLongStopLimit(0, true, Qty, High[0] + 1*TickSize, High[0] + 1*TickSize, "Long Entry");
								}
								else
								{
									EnterLong(Qty, "Long Entry");
								}
								SignalBarLong		= CurrentBar;
							}
				}

				// Shorts require EMA2 at or below EMA3, so when the two are equal both directions
				// can qualify.
				if (Position.MarketPosition == MarketPosition.Flat && UseEMACrossFilter && EnableShortTrades)
				{
					if(Times[0][0].TimeOfDay >= StartTime.TimeOfDay)
						if(Times[0][0].TimeOfDay <= EndTime.TimeOfDay)
							if(
								PreviousUpBar							&& 
								CurrentDownBar							&& 
								EMA2[0] <= EMA3[0]						&& 
								High[0] > High[1]						&& 
			 					Close[0] > Low[1]						&& 
			 					Close[0] < High[1]						&& 
			 					Close[0] < EMA1[0]						&& 
			 					Low[0] > Low[1]
							)		
							{
								Draw.ArrowDown(this, "Short" + CurrentBar, false, 0, High[0] + 2*TickSize, dnColor);
								BarBrush = dnColor;
								if (Low[0] < BidLev)
								{
									shortStopEntry = EnterShortStopLimit(0, true, Qty, Low[0] - 1*TickSize, Low[0] - 1*TickSize, "Short Entry");
								}
								else
								{
									EnterShort(Qty, "Short Entry");
								}
								SignalBarShort		= CurrentBar;
							}
				}
			}

			// In micro mode, signals are evaluated on each micro tick bar update instead of the
			// primary bar. The trade window still uses the primary bar time from Times[0][0]. The
			// stop-limit price comes from the 1-minute bar, via Highs[1] and Lows[1]. The stop option
			// check above runs on primary bars only, so it is repeated here.
			if(UseMicroCrossover && BarsInProgress == 2
				&& !((UseATR && (UseFixedStop || UseTrailingStop)) || (UseFixedStop && UseTrailingStop))
				&& (UseATR || UseFixedStop || UseTrailingStop))
			{
				// Micro-mode long pattern without the cross filter; the conditions match the
				// standard-mode long check.
				if (Position.MarketPosition == MarketPosition.Flat && !UseEMACrossFilter && EnableLongTrades)
				{
					if(Times[0][0].TimeOfDay >= StartTime.TimeOfDay)
						if(Times[0][0].TimeOfDay <= EndTime.TimeOfDay)
							if (
								PreviousDownBar						&& 
			 					CurrentUpBar						&& 
								Low[0] < Low[1]						&& 
			 					Close[0] > Low[1]					&& 
			 					Close[0] < High[1]					&& 
			 					Close[0] > EMA1[0]					&& 
			 					High[0] < High[1]
							)
							{
								Draw.ArrowUp(this, "Long" + CurrentBar, false, 0, Low[0] -2*TickSize, upColor);
								BarBrush = upColor;
								if (Highs[1][0] > AskLev)
								{
									longStopEntry = EnterLongStopLimit(0, true, Qty, Highs[1][0] + 1*TickSize, Highs[1][0] + 1*TickSize, "Long Entry");
								}
								else
								{
									EnterLong(Qty, "Long Entry");
								}
								SignalBarLong			= CurrentBar;
							}
				}

				// Micro-mode short pattern without the cross filter.
				if (Position.MarketPosition == MarketPosition.Flat && !UseEMACrossFilter && EnableShortTrades)
				{
					if(Times[0][0].TimeOfDay >= StartTime.TimeOfDay)
						if(Times[0][0].TimeOfDay <= EndTime.TimeOfDay)
							if (
								PreviousUpBar							&& 
								CurrentDownBar							&& 
								High[0] > High[1]						&& 
			 					Close[0] > Low[1]						&& 
			 					Close[0] < High[1]						&& 
			 					Close[0] < EMA1[0]						&& 
			 					Low[0] > Low[1]
							)
							{											
								Draw.ArrowDown(this, "Short" + CurrentBar, false, 0, High[0] + 2*TickSize, dnColor);
								BarBrush = dnColor;
								if (Lows[1][0] < BidLev)
								{
								shortStopEntry = EnterShortStopLimit(0, true, Qty, Lows[1][0] - 1*TickSize, Lows[1][0] - 1*TickSize, "Short Entry");
								}
								else
								{
									EnterShort(Qty, "Short Entry");
								}
								SignalBarShort		= CurrentBar;
							}
				}

				// Micro-mode long pattern with the EMA2 >= EMA3 requirement.
				if (Position.MarketPosition == MarketPosition.Flat && UseEMACrossFilter && EnableLongTrades)
				{
					if(Times[0][0].TimeOfDay >= StartTime.TimeOfDay)
						if(Times[0][0].TimeOfDay <= EndTime.TimeOfDay)
							if(
								PreviousDownBar						&& 
								CurrentUpBar						&& 
								EMA2[0] >= EMA3[0]					&& 
								Low[0] < Low[1]						&& 
			 					Close[0] > Low[1]					&& 
			 					Close[0] < High[1]					&& 
			 					Close[0] > EMA1[0]					&& 
			 					High[0] < High[1]
							)
							{
								Draw.ArrowUp(this, "Long" + CurrentBar, false, 0, Low[0] -2*TickSize, upColor);
								BarBrush = upColor;
								if (Highs[1][0] > AskLev)
								{
								longStopEntry = EnterLongStopLimit(0, true, Qty, Highs[1][0] + 1*TickSize, Highs[1][0] + 1*TickSize, "Long Entry");
								}
								else
								{
									EnterLong(Qty, "Long Entry");
								}
								SignalBarLong		= CurrentBar;
							}
				}

				// Micro-mode short pattern with the EMA2 <= EMA3 requirement.
				if (Position.MarketPosition == MarketPosition.Flat && UseEMACrossFilter && EnableShortTrades)
				{
					if(Times[0][0].TimeOfDay >= StartTime.TimeOfDay)
						if(Times[0][0].TimeOfDay <= EndTime.TimeOfDay)
							if(
								PreviousUpBar							&& 
								CurrentDownBar							&& 
								EMA2[0] <= EMA3[0]						&& 
								High[0] > High[1]						&& 
			 					Close[0] > Low[1]						&& 
			 					Close[0] < High[1]						&& 
			 					Close[0] < EMA1[0]						&& 
			 					Low[0] > Low[1]
							)		
							{
								Draw.ArrowDown(this, "Short" + CurrentBar, false, 0, High[0] + 2*TickSize, dnColor);
								BarBrush = dnColor;
								if (Lows[1][0] < BidLev)
								{
									shortStopEntry = EnterShortStopLimit(0, true, Qty, Lows[1][0] - 1*TickSize, Lows[1][0] - 1*TickSize, "Short Entry");
								}
								else
								{
									EnterShort(Qty, "Short Entry");
								}
								SignalBarShort		= CurrentBar;
							}
				}
			}
			// Trailing mode on the signal bar: a range of 140 ticks or more uses the fixed tick
			// stop. Smaller ranges use a price stop one tick beyond the signal bar's extreme, e.g.
			// Low 17990.00 gives a long stop at 17989.75.
			if (UseTrailingStop && !UseFixedStop && (CurrentBar == SignalBarLong) && CurrentRange >= 140)
			{
				SetStopLoss("Long Entry", CalculationMode.Ticks, FixedStopLong, false);
			}

			if (UseTrailingStop && !UseFixedStop && (CurrentBar == SignalBarShort) && CurrentRange >= 140)
			{
				SetStopLoss("Short Entry", CalculationMode.Ticks, FixedStopShort, false);
			}

			// The !UseATR term is redundant here but keeps these branches out of ATR mode.
			if (UseTrailingStop && !UseFixedStop && !UseATR && (CurrentBar == SignalBarLong) && CurrentRange < 140)
			{
				SetStopLoss("Long Entry", CalculationMode.Price, Low[0] -1*TickSize, false);
			}
			
			if (UseTrailingStop && !UseFixedStop && !UseATR && (CurrentBar == SignalBarShort) && CurrentRange < 140)
			{
				SetStopLoss("Short Entry", CalculationMode.Price, High[0] + 1*TickSize, false);
			}

			// After the signal bar, each update moves the stop to the latest updating bar's low
			// minus one tick, so the stop tracks bar lows rather than keeping a fixed distance.
			if (UseTrailingStop && !UseFixedStop && !UseATR && (CurrentBar > SignalBarLong))
			{
				SetStopLoss("Long Entry", CalculationMode.Price, Low[0] -1*TickSize, false);
			}
			
			if (UseTrailingStop && !UseFixedStop && !UseATR && (CurrentBar > SignalBarShort))
			{
				SetStopLoss("Short Entry", CalculationMode.Price, High[0] + 1*TickSize, false);
			}
			
			// With none of the three stop options on, any update whose bar range reaches 140 ticks
			// sets both fixed tick stops.
			if(!UseTrailingStop && !UseFixedStop && !UseATR && CurrentRange >= 140)
			{
				SetStopLoss("Long Entry", CalculationMode.Ticks, FixedStopLong, false);
			}
			
			if(!UseTrailingStop && !UseFixedStop && !UseATR && CurrentRange >= 140)
			{
				SetStopLoss("Short Entry", CalculationMode.Ticks, FixedStopShort, false);
			}

			// In the same no-option case, a signal bar under 140 ticks gets a stop one tick beyond
			// its extreme.
			if(!UseTrailingStop && !UseFixedStop && !UseATR && (CurrentBar == SignalBarLong) && CurrentRange < 140)
			{
				SetStopLoss("Long Entry", CalculationMode.Price, Low[0] -1*TickSize, false);
			}
			
			if(!UseTrailingStop && !UseFixedStop && !UseATR && (CurrentBar == SignalBarShort) && CurrentRange < 140)
			{
				SetStopLoss("Short Entry", CalculationMode.Price, High[0] + 1*TickSize, false);
			}

			// ATR mode sets the stop and target only on the signal bar, e.g. targetstop 40, SLATR
			// 1.5 and TPATR 1 give a 60-tick stop and a 40-tick target.
			if (UseATR && !UseTrailingStop && !UseFixedStop && (CurrentBar == SignalBarLong))
			{
				SetStopLoss("Long Entry", CalculationMode.Ticks, targetstop*SLATR, false);
				SetProfitTarget("Long Entry", CalculationMode.Ticks, targetstop*TPATR);
			}

			if (UseATR && !UseTrailingStop && !UseFixedStop && (CurrentBar == SignalBarShort))
			{
				SetStopLoss("Short Entry", CalculationMode.Ticks, targetstop*SLATR, false);
				SetProfitTarget("Short Entry", CalculationMode.Ticks, targetstop*TPATR);
			}
		
			// Fixed mode re-registers both tick stops on every update; they are measured from the
			// entry price of each fill.
			if(UseFixedStop && !UseATR)
			{
				SetStopLoss("Long Entry", CalculationMode.Ticks, FixedStopLong, false);
				SetStopLoss("Short Entry", CalculationMode.Ticks, FixedStopShort, false);
			}
		}

		#region Properties
			
			/// <summary>
			/// Switches signal evaluation to the branches that also require the EMA2/EMA3 ordering.
			/// </summary>
			[NinjaScriptProperty]
			[Display(Name="Use EMA Cross Filter", Description="Use the Cross of EMAs for Enrtry", Order=1, GroupName="EMA Cross Filter")]
			public bool UseEMACrossFilter
			{ get; set; }

			/// <summary>
			/// Used as the fast line of the cross filter; nothing enforces that it is shorter than
			/// EMA3Period.
			/// </summary>
			[NinjaScriptProperty]
			[Range(1, int.MaxValue)]
			[Display(Name="Fast EMA Period", Description="Period Setting for the Fast EMA", Order=2, GroupName="EMA Cross Filter")]
			public int EMA2Period
			{ get; set; }

			/// <summary>
			/// Brushes are excluded from XML, and the paired string property below saves and
			/// restores them through Serialize.
			/// </summary>
			[XmlIgnore]
			[NinjaScriptProperty]
			[Display(Name="Fast EMA Color", Description="Color for Fast EMA", Order=3, GroupName="EMA Cross Filter")]
			public Brush EMA2Color			
			{
				get { return eMA2Color; }
				set { eMA2Color = value; }
			}
			/// <summary>
			/// Hidden from the property grid; exists only so the brush above can be saved and
			/// reloaded.
			/// </summary>
			[Browsable(false)]
			public string EMA2ColorSerialize
			{
				get { return Serialize.BrushToString(EMA2Color); }
				set { EMA2Color = Serialize.StringToBrush(value); }
			}

			[NinjaScriptProperty]
			[Range(1, int.MaxValue)]
			[Display(Name="Slow EMA Period", Description="Period Setting for the Slow EMA", Order=4, GroupName="EMA Cross Filter")]
			public int EMA3Period
			{ get; set; }

			[XmlIgnore]
			[NinjaScriptProperty]
			[Display(Name="Slow EMA Color", Description="Color for Slow EMA", Order=5, GroupName="EMA Cross Filter")]
			public Brush EMA3Color			
			{
				get { return eMA3Color; }
				set { eMA3Color = value; }
			}
			[Browsable(false)]
			public string EMA3ColorSerialize
			{
				get { return Serialize.BrushToString(EMA3Color); }
				set { EMA3Color = Serialize.StringToBrush(value); }
			}


			/// <summary>
			/// Also scales the daily profit and loss limits.
			/// </summary>
			[NinjaScriptProperty]
			[Range(1, int.MaxValue)]
			[Display(Name="Number of Contracts", Description="Number of Contracts", Order=1, GroupName="Common Parameters")]
			public int Qty
			{ get; set; }

			/// <summary>
			/// Period of EMA1, the directional filter every signal checks.
			/// </summary>
			[NinjaScriptProperty]
			[Range(1, int.MaxValue)]
			[Display(Name="Dana EMA Period", Description="Period Setting for the Directional EMA", Order=2, GroupName="Common Parameters")]
			public int EMA1Period
			{ get; set; }

			[XmlIgnore]
			[NinjaScriptProperty]
			[Display(Name="Dana EMA Color", Description="Color for Dana EMA", Order=3, GroupName="Common Parameters")]
			public Brush EMA1Color			
			{
				get { return eMA1Color; }
				set { eMA1Color = value; }
			}
			[Browsable(false)]
			public string EMA1ColorSerialize
			{
				get { return Serialize.BrushToString(EMA1Color); }
				set { EMA1Color = Serialize.StringToBrush(value); }
			}

			/// <summary>
			/// One of three stop modes, along with UseFixedStop and UseATR; turning on more than
			/// one, or none, stops primary-bar signals.
			/// </summary>
			[NinjaScriptProperty]
			[Display(Name="Use Trailing Stop", Description="Check to Use Trailing Stop.... Uncheck to Use Fixed Stop if Source Candle is > 140 ticks or Source Candle High/Low if < 140 ticks", Order=4, GroupName="Common Parameters")]
			public bool UseTrailingStop
			{ get; set; }

			[NinjaScriptProperty]
			[Display(Name="Use Fixed Stop", Description="Check to Fixed Stop, WILL NOT adjust to size of Source Candle", Order=5, GroupName="Common Parameters")]
			public bool UseFixedStop
			{ get; set; }

			[NinjaScriptProperty]
			[Display(Name="Use ATR for Target & Stop", Description="Use ATR for Target and Stop Calculations", Order=6, GroupName="Common Parameters")]
			public bool UseATR
			{ get; set; }

			[NinjaScriptProperty]
			[Range(1, int.MaxValue)]
			[Display(Name="ATR Period", Description="ATR Period", Order=7, GroupName="Common Parameters")]
			public int ATRPeriod
			{ get; set; }

			/// <summary>
			/// The multiplier applies to targetstop, so 1 means a target equal to one ATR in ticks.
			/// </summary>
			[NinjaScriptProperty]
			[Range(.5, double.MaxValue)]
			[Display(Name="TP ATR", Description="ATR Multiplier for Target", Order=8, GroupName="Common Parameters")]
			public double TPATR
			{ get; set; }

			/// <summary>
			/// Stop multiplier applied the same way as TPATR.
			/// </summary>
			[NinjaScriptProperty]
			[Range(.5, double.MaxValue)]
			[Display(Name="SL ATR", Description="ATR Multiplier for Stop Loss", Order=9, GroupName="Common Parameters")]
			public double SLATR
			{ get; set; }
			
			[XmlIgnore]
			[NinjaScriptProperty]
			[Display(Name="Long Color", Description="Color for Long Entries", Order=1, GroupName="Colors")]
			public Brush UpColor
			{
				get { return upColor; }
				set { upColor = value; }
			}
			[Browsable(false)]
			public string UpColorSerialize
			{
				get { return Serialize.BrushToString(UpColor); }
				set { UpColor = Serialize.StringToBrush(value); }
			}
			
			[XmlIgnore]
			[NinjaScriptProperty]
			[Display(Name="Short Color", Description="Color for Short Entries", Order=2, GroupName="Colors")]
			public Brush DnColor
			{
				get { return dnColor; }
				set { dnColor = value; }
			}
			[Browsable(false)]
			public string DnColorSerialize
			{
				get { return Serialize.BrushToString(DnColor); }
				set { DnColor = Serialize.StringToBrush(value); }
			}
			
			[XmlIgnore]
			[NinjaScriptProperty]
			[Display(Name="Session Color", Description="Color for Session", Order=3, GroupName="Colors")]
			public Brush S1Color
			{
				get { return s1Color; }
				set { s1Color = value; }
			}
			[Browsable(false)]
			public string S1ColorSerialize
			{
				get { return Serialize.BrushToString(S1Color); }
				set { S1Color = Serialize.StringToBrush(value); }
			}
			
			/// <summary>
			/// Only the time of day is used; the window check is inclusive.
			/// </summary>
			[NinjaScriptProperty]
			[PropertyEditor("NinjaTrader.Gui.Tools.TimeEditorKey")]
			[Display(Order=7, Name="Start Time", GroupName="Active Times")]
			public DateTime StartTime
			{ get; set; }

			[NinjaScriptProperty]
			[PropertyEditor("NinjaTrader.Gui.Tools.TimeEditorKey")]
			[Display(Order=8, Name="End Time", GroupName="Active Times")]
			public DateTime EndTime
			{ get; set; }

			/// <summary>
			/// Read in Configure to decide whether series index 2 is added, and in OnBarUpdate to
			/// move signal evaluation onto that series.
			/// </summary>
			[NinjaScriptProperty]
			[Display(Name="Use Micro Crossover", Description="Place Orders on Micro Instrument", Order=7, GroupName="Micro Parameters")]
			public bool UseMicroCrossover
			{ get; set; }

			[NinjaScriptProperty]
			[Display(Name="Micro Instrument", Description="Micro Instrument Name", Order=8, GroupName="Micro Parameters")]
			public string MicroInst
			{ get; set; }
			
			/// <summary>
			/// Per-contract amount; the daily limit compared against is this times Qty.
			/// </summary>
			[NinjaScriptProperty]
			[Range(1, double.MaxValue)]
			[Display(Name="Maximum Profit", Description="Positive realized PnL at which strategy will stop placing trades for the day", Order=1, GroupName="Profit/Loss Parameters")]
			public double Max_Profit
			{ get; set; }
			
			[NinjaScriptProperty]
			[Range(1, double.MaxValue)]
			[Display(Name="Maximum Loss", Description="Negative realized PnL at which strategy will stop placing trades for the day", Order=2, GroupName="Profit/Loss Parameters")]
			public double Max_Loss
			{ get; set; }

			#region Background Options
			[XmlIgnore]
			[NinjaScriptProperty]
			[Display(Name="Background Color", Description="Sets Background Color", Order=1, GroupName="Visual")]
			public Brush BackGroundColor
			{
				get { return backColor; }
				set { backColor = value; }
			}

			[Browsable(false)]
			public string BackColorSerialize
			{
				get { return Serialize.BrushToString(BackGroundColor); }
				set { BackGroundColor = Serialize.StringToBrush(value); }
			}
			
			/// <summary>
			/// Passed as the area opacity to Draw.TextFixed for the info boxes.
			/// </summary>
			[NinjaScriptProperty]
			[Range(1, int.MaxValue)]
			[Display(Name="Background Opacity", Description="Background Opacity", Order=2, GroupName="Visual")]
			public int Opacity
			{ get; set; }
			
			[XmlIgnore]
			[NinjaScriptProperty]
			[Display(Name="Text Color", Description="Sets Text Color", Order=3, GroupName="Visual")]
			public Brush TextColor
			{
				get { return textColor; }
				set { textColor = value; }
			}
            [Browsable(false)]
            public string TextColorSerialize
			{
				get { return Serialize.BrushToString(TextColor); }
				set { TextColor = Serialize.StringToBrush(value); }
			}
						
			[XmlIgnore]
			[NinjaScriptProperty]
			[Display(Name="Border Color", Description="Sets Border Color", Order=4, GroupName="Visual")]
			public Brush BorderColor
			{
				get { return borderColor; }
				set { borderColor = value; }
			}
            [Browsable(false)]
            public string BorderColorSerialize
			{
				get { return Serialize.BrushToString(BorderColor); }
				set { BorderColor = Serialize.StringToBrush(value); }
			}
			
			[XmlIgnore]
			[NinjaScriptProperty]
			[Display(Name="Text Font", Description="Text Font", Order=5, GroupName="Visual")]
			public SimpleFont TextFont1
			{
				get { return textFont1; }
				set { textFont1 = value; }
			}
			
			/// <summary>
			/// Where the P/L information box is drawn; the other banners use fixed positions.
			/// </summary>
			[NinjaScriptProperty]
			[Display(Name="Choose Text Position", Description="Choose Text Position.", Order=6, GroupName="Visual")]
			public TextPosition DrawType
			{
				get { return drawType; }
				set { drawType = value; }
			}
#endregion
			#region Long Trades
			[NinjaScriptProperty]
			[Display(Name="Enable Long Trades", Description="Enable Long Trade Entries", Order=1, GroupName="Trade Management - Long Entries")]
			public bool EnableLongTrades
			{ get; set; }

			/// <summary>
			/// Applied only when UseATR is off, via SetProfitTarget in DataLoaded.
			/// </summary>
			[NinjaScriptProperty]
			[Range(0, int.MaxValue)]
			[Display(Name="Profit Target Long Entries in Ticks", Description="Profit TargetLong Entries in Ticks", Order=2, GroupName="Trade Management - Long Entries")]
			public int ProfitTargetLong
			{ get; set; }

			/// <summary>
			/// Used by fixed mode and by the trailing and no-option branches when the bar range
			/// reaches 140 ticks.
			/// </summary>
			[NinjaScriptProperty]
			[Range(1, int.MaxValue)]
			[Display(Name="Fixed Stop Long Entries in Ticks", Description="Fixed Stop Long Entries Loss", Order=3, GroupName="Trade Management - Long Entries")]
			public int FixedStopLong
			{ get; set; }
			#endregion
			#region Short Trades
			/// <summary>
			/// When off, none of the short pattern branches run.
			/// </summary>
			[NinjaScriptProperty]
			[Display(Name="Enable Short Trades", Description="Enable Short Trade Entries", Order=1, GroupName="Trade Management - Short Entries")]
			public bool EnableShortTrades
			{ get; set; }

			/// <summary>
			/// Applied only when UseATR is off, via SetProfitTarget in DataLoaded.
			/// </summary>
			[NinjaScriptProperty]
			[Range(0, int.MaxValue)]
			[Display(Name="Profit Target Short Entries in Ticks", Description="Profit Target Short Entries in Ticks", Order=2, GroupName="Trade Management - Short Entries")]
			public int ProfitTargetShort
			{ get; set; }

			[NinjaScriptProperty]
			[Range(1, int.MaxValue)]
			[Display(Name="Fixed Stop Short Entries in Ticks", Description="Fixed Stop Short Entries Loss", Order=3, GroupName="Trade Management - Short Entries")]
			public int FixedStopShort
			{ get; set; }
			#endregion
		#endregion
			
	}
}
