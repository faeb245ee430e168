namespace BrivaLia.Tests
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using Xunit;

	/// <summary>
	/// Paints the real control with DrawToBitmap and reads pixels. At 300 x 120 the trace's
	/// plot spans x 40..200 and y 12..100, and the grid's right edge is x 198.
	/// </summary>
	public class PingMonitorTests
	{
		private class DesignSite : ISite
		{
			public IComponent Component { get; set; }
			public IContainer Container { get { return null; } }
			public bool DesignMode { get { return true; } }
			public string Name { get; set; }
			public object GetService( Type objType ) { return null; }
		}

		private
		static
		PingMonitor
		Create(
			int			iWidth,
			params int[]	aiValues
			)
		{
			PingMonitor objMonitor = new PingMonitor();
			objMonitor.Size = new Size( iWidth, 120 );
			foreach( int iValue in aiValues )
			{
				objMonitor.AddValue( iValue );
			}
			return objMonitor;
		}
		private
		static
		Bitmap
		Paint(
			PingMonitor		objMonitor
			)
		{
			Bitmap objShot = new Bitmap( objMonitor.Width, objMonitor.Height );
			objMonitor.DrawToBitmap( objShot, new Rectangle( Point.Empty, objMonitor.Size ) );
			return objShot;
		}
		private
		static
		bool
		IsColor(
			Bitmap		objShot,
			int			iX,
			int			iY,
			Color		objColor
			)
		{
			return objShot.GetPixel( iX, iY ).ToArgb() == objColor.ToArgb();
		}
		private
		static
		int
		CountTrace(
			Bitmap		objShot
			)
		{
			int iCount = 0;
			for( int iX = 0; iX < objShot.Width; iX++ )
			{
				for( int iY = 0; iY < objShot.Height; iY++ )
				{
					if( IsColor( objShot, iX, iY, Color.LawnGreen ) )
					{
						iCount++;
					}
				}
			}
			return iCount;
		}
		/// <summary>
		/// True when the label's rectangle holds exactly what the same font, brush and format
		/// draw for str on black, so no glyph pixel is written down here.
		/// </summary>
		private
		static
		bool
		HasText(
			Bitmap				objShot,
			string				str,
			Rectangle			objRectangle,
			StringAlignment		iAlignment
			)
		{
			using( Bitmap objExpected = new Bitmap( objShot.Width, objShot.Height ) )
			using( Graphics objGraphics = Graphics.FromImage( objExpected ) )
			using( Font objFont = new Font( "Courier New", 9, FontStyle.Bold ) )
			using( SolidBrush objBrush = new SolidBrush( Color.LightGreen ) )
			using( StringFormat objFormat = new StringFormat() )
			{
				objGraphics.Clear( Color.Black );
				objFormat.Alignment = iAlignment;
				objFormat.LineAlignment = StringAlignment.Center;
				objGraphics.DrawString( str, objFont, objBrush, objRectangle, objFormat );
				// The frame's two-pixel edges are left out.
				for( int iX = Math.Max( objRectangle.Left, 2 ); iX < Math.Min( objRectangle.Right, objShot.Width - 3 ); iX++ )
				{
					for( int iY = objRectangle.Top; iY < objRectangle.Bottom; iY++ )
					{
						if( !IsColor( objShot, iX, iY, objExpected.GetPixel( iX, iY ) ) )
						{
							return false;
						}
					}
				}
				return true;
			}
		}

		[Fact]
		public
		void
		PaintDrawsFrameGridAndRightAlignedTrace(
			)
		{
			PingMonitor objMonitor = Create( 300, 0, 50, 50, 100, 100 );
			Bitmap objShot = Paint( objMonitor );
			Assert.True( IsColor( objShot, 0, 0, Color.White ) );
			Assert.True( IsColor( objShot, 250, 20, Color.Black ) );
			// Six points, 3 px apart, the last at 200 - 3: 0 on the bottom edge, 50 of 100 halfway
			// up the 88-pixel plot, 100 on the top edge.
			Assert.True( IsColor( objShot, 183, 100, Color.LawnGreen ) );
			Assert.True( IsColor( objShot, 189, 56, Color.LawnGreen ) );
			Assert.True( IsColor( objShot, 197, 12, Color.LawnGreen ) );
			Assert.False( IsColor( objShot, 181, 100, Color.LawnGreen ) );
			Assert.False( IsColor( objShot, 198, 12, Color.LawnGreen ) );
			// Six samples put the grid phase at 2, so a vertical line stands at 198 - 2 - 16. One
			// more sample moves the lines 3 px left.
			Assert.True( IsColor( objShot, 180, 50, Color.Green ) );
			objMonitor.AddValue( 100 );
			objShot = Paint( objMonitor );
			Assert.True( IsColor( objShot, 180, 50, Color.Black ) );
			Assert.True( IsColor( objShot, 177, 50, Color.Green ) );
		}

		[Fact]
		public
		void
		AddValueKeepsNewestSamplesAndScaleOfAtLeastOne(
			)
		{
			// The capacity at 300 px is 53, so the 1000 is trimmed and 10 is the scale maximum.
			PingMonitor objMonitor = Create( 300, 1000 );
			for( int i = 0; i < 60; i++ )
			{
				objMonitor.AddValue( 10 );
			}
			Bitmap objShot = Paint( objMonitor );
			Assert.True( IsColor( objShot, 42, 12, Color.LawnGreen ) );
			Assert.True( IsColor( objShot, 197, 12, Color.LawnGreen ) );
			Assert.False( IsColor( objShot, 38, 12, Color.LawnGreen ) );

			// All samples 0: a maximum of 0 would divide by zero.
			objShot = Paint( Create( 300, 0 ) );
			Assert.True( IsColor( objShot, 195, 100, Color.LawnGreen ) );
		}

		[Fact]
		public
		void
		ClearResetsCountersAndLeavesOneZeroSample(
			)
		{
			PingMonitor objMonitor = Create( 300, 20, 30 );
			objMonitor.m_iAvgValue = 25;
			objMonitor.m_iPacketSent = 3;
			objMonitor.m_iPacketReceived = 2;
			objMonitor.m_iPacketLostPerc = 33;
			objMonitor.Clear();
			Assert.Equal( 0, objMonitor.m_iAvgValue );
			Assert.Equal( 0, objMonitor.m_iPacketSent );
			Assert.Equal( 0, objMonitor.m_iPacketReceived );
			Assert.Equal( 0, objMonitor.m_iPacketLostPerc );
			Assert.Equal( 0, CountTrace( Paint( objMonitor ) ) );
			// The next sample joins the zero one, which sits on the bottom edge.
			objMonitor.AddValue( 10 );
			Assert.True( IsColor( Paint( objMonitor ), 194, 100, Color.LawnGreen ) );
		}

		[Fact]
		public
		void
		CapacityFollowsWidthAndResizeRepaints(
			)
		{
			PingMonitor objMonitor = Create( 300 );
			Paint( objMonitor );
			Assert.Equal( 53, objMonitor.GetMaxValues() );
			// Narrower than the margins: nothing is plotted and the last capacity stays.
			objMonitor.Size = new Size( 100, 120 );
			Paint( objMonitor );
			Assert.Equal( 53, objMonitor.GetMaxValues() );

			objMonitor.CreateControl();
			bool boolInvalidated = false;
			objMonitor.Invalidated += delegate { boolInvalidated = true; };
			objMonitor.Size = new Size( 400, 120 );
			Assert.True( boolInvalidated );
			Paint( objMonitor );
			Assert.Equal( 86, objMonitor.GetMaxValues() );
		}

		[Fact]
		public
		void
		LabelsShowTheCallersFiguresAndTheSpan(
			)
		{
			// 380 px hold 80 points, and 80 x 1,080,000 ms is exactly one day, so dates are shown.
			PingMonitor objMonitor = Create( 380, 42 );
			objMonitor.m_iPacketSent = 7;
			objMonitor.m_iPacketReceived = 5;
			objMonitor.m_iPacketLostPerc = 28;
			objMonitor.m_iMSecInterval = 1080000;
			Bitmap objShot = Paint( objMonitor );
			Assert.True( HasText( objShot, "42", new Rectangle( 0, 2, 40, 12 ), StringAlignment.Center ) );
			Assert.True( HasText( objShot, "Sent:7", new Rectangle( 288, 69, 97, 12 ), StringAlignment.Near ) );
			Assert.True( HasText( objShot, "Rcvt:5", new Rectangle( 288, 86, 97, 12 ), StringAlignment.Near ) );
			Assert.True( HasText( objShot, "Lost:28%", new Rectangle( 288, 103, 97, 12 ), StringAlignment.Near ) );
			Rectangle objNow = new Rectangle( 160, 103, 120, 12 );
			Assert.True( HasText( objShot, DateTime.Now.ToShortDateString(), objNow, StringAlignment.Far ) );
			Assert.True( HasText( objShot, DateTime.Now.AddDays( -1 ).ToShortDateString(), new Rectangle( 40, 103, 120, 12 ), StringAlignment.Near ) );

			// One millisecond less a point and the span is under a day: the time is shown.
			objMonitor.m_iMSecInterval = 1079999;
			string strBefore = DateTime.Now.ToLongTimeString();
			objShot = Paint( objMonitor );
			string strAfter = DateTime.Now.ToLongTimeString();
			Assert.True( HasText( objShot, strBefore, objNow, StringAlignment.Far ) || HasText( objShot, strAfter, objNow, StringAlignment.Far ) );
		}

		[Fact]
		public
		void
		DesignModeDrawsNoTraceAndTrimsNothing(
			)
		{
			PingMonitor objMonitor = Create( 300, 50, 100 );
			objMonitor.m_iPacketSent = 3;
			Paint( objMonitor );
			objMonitor.Site = new DesignSite { Component = objMonitor };
			objMonitor.Size = new Size( 400, 120 );
			Bitmap objShot = Paint( objMonitor );
			Assert.Equal( 0, CountTrace( objShot ) );
			Assert.True( IsColor( objShot, 0, 0, Color.White ) );
			Assert.True( IsColor( objShot, 40, 50, Color.Green ) );
			Assert.True( HasText( objShot, "Sent:3", new Rectangle( 308, 69, 97, 12 ), StringAlignment.Near ) );
			Assert.Equal( 53, objMonitor.GetMaxValues() );
		}
	}
}
