/*
 * A Windows Forms user control that paints a scrolling line chart of integer samples on a black,
 * bevelled background with a green grid and text labels. Callers push samples with AddValue and
 * set the public counters. The control keeps only as many samples as fit the plot width at three
 * pixels each, and scales the vertical axis to the largest kept sample. Each added sample also
 * shifts the vertical grid lines, so the grid scrolls with the data. OnPaint trims the list to the
 * current width, then draws border, grid, samples and text in that order, so each later layer
 * lands on top; AddValue itself does not repaint.
 */
namespace BrivaLia
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Drawing.Drawing2D;

	/// <summary>
	/// Summary description for PingMonitor.
	/// </summary>
	[ToolboxBitmap(typeof(System.Windows.Forms.PictureBox))]
	public class PingMonitor : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Pixel spacing between grid lines, used both horizontally and vertically.
		/// </summary>
		private const int	m_iGap = 8;
		/// <summary>
		/// Horizontal pixels per sample, and also how far the grid shifts for each added sample.
		/// </summary>
		private const int	m_ciDotsPerPoint = 3;
		/// <summary>
		/// Left and right margins around the plot reserve room for the scale and average labels on
		/// the left and the packet counters on the right.
		/// </summary>
		private const int	m_iXLeftBorder = 40;
		private const int	m_iXRightBorder = 100;
		private const int	m_iXRightText = 5;
		private const int	m_iYTopBorder = 10;
		private const int	m_iYBottomBorder = 20;
		/// <summary>
		/// Width of each of the two time labels under the plot.
		/// </summary>
		private const int	m_ciDateWidth = 120;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Samples in arrival order, oldest first, stored as boxed ints and read back with (int)
		/// casts.
		/// </summary>
		private System.Collections.ArrayList	m_listValues = new System.Collections.ArrayList();

		/// <summary>
		/// Shift of the vertical grid lines: 0 at start, then kept between 1 and 8 by AddValue.
		/// </summary>
		private int m_iOffset=0;
		/// <summary>
		/// Largest kept sample, never below 1, so DrawValues can divide by it safely.
		/// </summary>
		private int m_iMaxValue = 1;
		/// <summary>
		/// Public display values: the control only shows them as labels, and Clear resets them to
		/// zero.
		/// </summary>
		public int m_iAvgValue = 0;
		/// <summary>
		/// Milliseconds between samples, used only to compute the start-time label.
		/// </summary>
		public int m_iMSecInterval = 1000;
		public int m_iPacketSent = 0;
		public int m_iPacketReceived = 0;
		public int m_iPacketLostPerc = 0;
		/// <summary>
		/// Sample capacity: recomputed from the width, and kept at its last positive value when the
		/// control is too narrow.
		/// </summary>
		private int m_iMaxValues = 10;

		public PingMonitor()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Double buffering and full user painting avoid flicker, since every paint redraws the
			// whole control.
			this.SetStyle( ControlStyles.DoubleBuffer, true );
			this.SetStyle( ControlStyles.UserPaint, true );
			this.SetStyle( ControlStyles.AllPaintingInWmPaint, true );

			// Leaves one zero sample, so the list is never empty after construction.
			Clear();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			// 
			// PingMonitor
			// 
			this.Name = "PingMonitor";
			this.Size = new System.Drawing.Size(208, 92);
			this.Resize += new System.EventHandler(this.PingMonitor_Resize);

		}
		#endregion

		#region Drawing
		private
		void
		DrawBorder(
			Graphics		objGraphics
			)
		{
			// Pens.White has width 1, so the outer right and bottom edges are drawn one pixel
			// inside the client area.
			int iSideWidth = (int)System.Drawing.Pens.White.Width;

			SolidBrush objBackgroundBrush = new SolidBrush( Color.Black );

			objGraphics.FillRectangle(
				objBackgroundBrush,
				ClientRectangle
				);
			objBackgroundBrush.Dispose();

			// Outer bevel: white top and left edges, dark gray bottom and right edges.
			objGraphics.DrawLine(
				Pens.White,
				new Point(ClientRectangle.Left,ClientRectangle.Top),
				new Point(ClientRectangle.Width - iSideWidth,ClientRectangle.Top)
				);
			objGraphics.DrawLine(
				Pens.White,
				new Point(ClientRectangle.Left,ClientRectangle.Top),
				new Point(ClientRectangle.Left,ClientRectangle.Height - iSideWidth)
				);
			objGraphics.DrawLine(
				Pens.DarkGray,
				new Point(ClientRectangle.Left,ClientRectangle.Height - iSideWidth),
				new Point(ClientRectangle.Width - iSideWidth, ClientRectangle.Height - iSideWidth)
				);
			objGraphics.DrawLine(
				Pens.DarkGray,
				new Point(ClientRectangle.Width - iSideWidth,ClientRectangle.Top),
				new Point(ClientRectangle.Width - iSideWidth,ClientRectangle.Height - iSideWidth)
				);

			// Inner bevel one pixel further in, with the colours swapped, plus a light gray line
			// below it.
			int iLeft = ClientRectangle.Left + 1;
			int iTop = ClientRectangle.Top + 1;
			int iRight = ClientRectangle.Width - 2;
			int iBottom = ClientRectangle.Height - 2;

			objGraphics.DrawLine(
				Pens.DarkGray,
				new Point(iLeft,iTop),
				new Point(iRight,iTop)
				);
			objGraphics.DrawLine(
				Pens.DarkGray,
				new Point(iLeft,iTop),
				new Point(iLeft,iBottom)
				);
			objGraphics.DrawLine(
				Pens.White,
				new Point(iLeft,iBottom),
				new Point(iRight, iBottom)
				);
			objGraphics.DrawLine(
				Pens.White,
				new Point(iRight,iTop),
				new Point(iRight,iBottom)
				);
			objGraphics.DrawLine(
				Pens.LightGray,
				new Point(iLeft, iBottom+1),
				new Point(iRight, iBottom+1)
				);
		}
		private
		void
		DrawGrid(
			Graphics		objGraphics
			)
		{
			// Plot area: for the default 208×92 size this is 66 pixels wide (208-40-2-100) and 60
			// high (92-20-10-2).
			Rectangle	objRectangle = new Rectangle(
				ClientRectangle.Left + m_iXLeftBorder,
				ClientRectangle.Top + 1 + m_iYTopBorder + 1,
				ClientRectangle.Width - m_iXLeftBorder - 2 - m_iXRightBorder,
				ClientRectangle.Height - m_iYBottomBorder - m_iYTopBorder - 2
				);

			// A control narrower than both margins gets no grid at all.
			if( objRectangle.Width < 0 )
			{
				return;
			}

			objGraphics.DrawRectangle(
				Pens.Green,
				objRectangle
				);

			// Vertical lines start m_iOffset pixels left of the right edge and step left by 8, so
			// a growing offset moves them left in step with the samples.
			for( int iWidthDots=objRectangle.Right-m_iOffset; iWidthDots > objRectangle.Left; iWidthDots -= m_iGap)
			{
				objGraphics.DrawLine(
					Pens.Green,
					iWidthDots,
					objRectangle.Top,
					iWidthDots,
					objRectangle.Bottom
					);
			}
			// Horizontal lines are fixed, every 8 pixels down from the top.
			for( int iHeightDots=objRectangle.Top+m_iGap; iHeightDots < objRectangle.Bottom; iHeightDots += m_iGap)
			{
				objGraphics.DrawLine(
					Pens.Green,
					objRectangle.Left,
					iHeightDots,
					objRectangle.Right,
					iHeightDots
					);
			}
		}
		public
		void
		Clear(
			)
		{
			m_iAvgValue = 0;
			m_iPacketSent = 0;
			m_iPacketReceived = 0;
			m_iPacketLostPerc = 0;
			m_listValues.Clear();
			// Adding the zero sample also advances the grid offset by 3.
			AddValue( 0);
		}
		public
		int
		GetMaxValues(
			)
		{
			// Reflects the width only as of the last AddValue or paint, because only
			// RemoveOldValue updates it.
			return m_iMaxValues;
		}
		private
		void
		RemoveOldValue(
			)
		{
			// Example: width 208 gives (208-40-100)/3 = 22 samples.
			int iMaxValues = (ClientRectangle.Width-m_iXLeftBorder-m_iXRightBorder)/m_ciDotsPerPoint;
			if( iMaxValues > 0 )
			{
				m_iMaxValues = iMaxValues;
			}
			else
			{
				iMaxValues = m_iMaxValues;
			}
			if( m_listValues.Count > iMaxValues )
			{
				// Removes from the front, so the newest samples are kept.
				m_listValues.RemoveRange( 0, m_listValues.Count-iMaxValues );
			}
		}
		public
		void
		AddValue(
			int			iValue
			)
		{
			if( m_listValues == null )
			{
				m_listValues = new System.Collections.ArrayList();
			}
			// Trimming before the scan below makes the scale reflect only the kept samples.
			m_listValues.Add( iValue );
			RemoveOldValue();
			int iMaxValue = 0;
			for( int i=0; i<m_listValues.Count; i++)
			{
				if( iMaxValue < (int)m_listValues[i] )
					iMaxValue = (int)m_listValues[i];
			}
			// Any maximum of 1 or less, including all-zero or negative data, gives a scale of 1.
			if( iMaxValue > 1 )
			{
				m_iMaxValue = iMaxValue;
			}
			else
			{
				m_iMaxValue = 1;
			}
			// The offset cycles 3, 6, 1, 4, 7, 2, 5, 8, 3, and so on: it wraps only when it
			// exceeds 8.
			m_iOffset = m_iOffset + m_ciDotsPerPoint;
			if( m_iOffset > m_iGap )
			{
				m_iOffset -= m_iGap;
			}
		}
		private
		void
		DrawText(
			Graphics		objGraphics
			)
		{
			if( m_listValues == null )
			{
				return;
			}

			// Drawing objects are created on every paint and disposed at the end of the method.
			Font		objFont = new Font( "Courier New", 9, FontStyle.Bold );
			SolidBrush	objBrush = new SolidBrush( Color.LightGreen );

			StringFormat	objStringFormat = new StringFormat();
			objStringFormat.Alignment = StringAlignment.Center;
			objStringFormat.LineAlignment = StringAlignment.Center;
			// Top
			Rectangle objRectangleMax = new Rectangle(
				ClientRectangle.Left,
				ClientRectangle.Top + 2,
				m_iXLeftBorder,
				12
				);
			// The scale maximum goes in a 12-pixel strip at the top of the left margin.
			string strMaxValue = String.Format( "{0}", m_iMaxValue );
			objGraphics.DrawString(
				strMaxValue,
				objFont,
				objBrush,
				objRectangleMax,
				objStringFormat
				);
			// Left
			StringFormat objStringFormatVertical = new StringFormat( StringFormatFlags.DirectionVertical );
			objStringFormatVertical.Alignment = StringAlignment.Center;
			objStringFormatVertical.LineAlignment = StringAlignment.Center;
			Rectangle	objRectangle = new Rectangle(
				ClientRectangle.Left + 2,
				ClientRectangle.Top + 14,
				38,
				ClientRectangle.Height - 14 - 2
				);
			string strAvgValue = String.Format( "avg: {0}", m_iAvgValue );
			// Translating by (42, H+12), where H is the client height, and then rotating 180° maps
			// the rectangle onto itself. The vertical text therefore stays in the left-margin band
			// but reads bottom to top. Ending the container restores the transform for the labels
			// that follow.
			GraphicsContainer objContainer = objGraphics.BeginContainer();
			objGraphics.TranslateTransform( m_iXLeftBorder + 2
				, objRectangle.Height + 28
				);
			objGraphics.RotateTransform(+180);
			objGraphics.DrawString(
				strAvgValue,
				objFont,
				objBrush,
				objRectangle,
				objStringFormatVertical
				);
			objGraphics.EndContainer( objContainer );
			StringFormat objStringFormatNear = new StringFormat();
			objStringFormatNear.Alignment = StringAlignment.Near;
			objStringFormatNear.LineAlignment = StringAlignment.Center;
			// The three counters stack at a 17-pixel pitch in the right margin, and the lowest is
			// level with the time labels.
			Rectangle	objRectanglePSent = new Rectangle(
				ClientRectangle.Width - 92,
				ClientRectangle.Height-17-34,
				97,
				12
				);
			string strPSentCnt = String.Format( "Sent:{0}", m_iPacketSent );
			objGraphics.DrawString(
				strPSentCnt,
				objFont,
				objBrush,
				objRectanglePSent,
				objStringFormatNear
				);
			Rectangle	objRectanglePRcv = new Rectangle(
				ClientRectangle.Width - 92,
				ClientRectangle.Height-17-17,
				97,
				12
				);
			string strPRcvCnt = String.Format( "Rcvt:{0}", m_iPacketReceived );
			objGraphics.DrawString(
				strPRcvCnt,
				objFont,
				objBrush,
				objRectanglePRcv,
				objStringFormatNear
				);
			Rectangle	objRectanglePL = new Rectangle(
				ClientRectangle.Width - 92,
				ClientRectangle.Height-17,
				97,
				12
				);
			string strPLPerc = String.Format( "Lost:{0}%", m_iPacketLostPerc );
			objGraphics.DrawString(
				strPLPerc,
				objFont,
				objBrush,
				objRectanglePL,
				objStringFormatNear
				);
			StringFormat	objStringFormatFar = new StringFormat();
			objStringFormatFar.Alignment = StringAlignment.Far;
			objStringFormatFar.LineAlignment = StringAlignment.Center;
			
			DateTime objNow = DateTime.Now;
			// Start time is capacity × interval before now. Example: 22 samples at 1000 ms put the
			// start 22 seconds back.
			DateTime objBegin = objNow.AddMilliseconds( -( m_iMaxValues * m_iMSecInterval) );
			TimeSpan objSpan = objNow-objBegin;
			bool boolDate = false;
			// A span of a day or more, such as 30 samples an hour apart, switches both labels from
			// times to dates.
			if( objSpan.TotalDays >= 1 )
			{
				boolDate = true;
			}

			// The box ends at Width-100, so the right-aligned current time lines up with the
			// plot's right edge.
			Rectangle	objRectangleNow = new Rectangle(
				ClientRectangle.Width - 220,
				ClientRectangle.Height - 17,
				m_ciDateWidth,
				12
				);
			string	strNow;
			if( boolDate )
			{
				strNow = objNow.ToShortDateString();
			}
			else
			{
				strNow = objNow.ToLongTimeString();
			}

			objGraphics.DrawString(
				strNow,
				objFont,
				objBrush,
				objRectangleNow,
				objStringFormatFar
				);
			// The start label is left-aligned at the plot's left edge.
			Rectangle	objRectangleBegin = new Rectangle(
				ClientRectangle.Left + m_iXLeftBorder,
				ClientRectangle.Height - 17,
				m_ciDateWidth,
				12
				);
			string	strBegin;
			if( boolDate )
			{
				strBegin = objBegin.ToShortDateString();
			}
			else
			{
				strBegin = objBegin.ToLongTimeString();
			}

			objGraphics.DrawString(
				strBegin,
				objFont,
				objBrush,
				objRectangleBegin,
				objStringFormatNear
				);

			objFont.Dispose();
			objBrush.Dispose();
			objStringFormat.Dispose();
			objStringFormatVertical.Dispose();
			objStringFormatNear.Dispose();
			objStringFormatFar.Dispose();
		}
		private
		void
		DrawValues(
			Graphics objGraphics
			)
		{
			if( m_listValues == null )
			{
				return;
			}

			// Samples are right-aligned. With 5 samples and right edge R, the points run from R-15
			// to R-3.
			int	iCountOfValues = m_listValues.Count;
			int iValuesWidth = iCountOfValues*m_ciDotsPerPoint;

			Rectangle	objRectangle = new Rectangle(
				ClientRectangle.Left + m_iXLeftBorder,
				ClientRectangle.Top + 1 + m_iYTopBorder + 1,
				ClientRectangle.Width - m_iXLeftBorder - m_iXRightBorder,
				ClientRectangle.Height - m_iYBottomBorder - m_iYTopBorder - 2
				);
			if( objRectangle.Width < 0 )
			{
				return;
			}
			// Fewer than two samples draw nothing.
			for( int i=0; i<iCountOfValues-1; i++)
			{
				// Multiplying before dividing keeps integer precision. Example: height 60, max 40,
				// value 25 gives 25*60/40 = 37, so y = top+23.
				int	iCurValueY = objRectangle.Top + objRectangle.Height - (int)m_listValues[i]*objRectangle.Height/m_iMaxValue;
				int	iNextValueY = objRectangle.Top + objRectangle.Height - (int)m_listValues[i+1]*objRectangle.Height/m_iMaxValue;
				int	iCurValueX = objRectangle.Right - iValuesWidth + i*m_ciDotsPerPoint;
				int	iNextValueX = objRectangle.Right - iValuesWidth + (i+1)*m_ciDotsPerPoint;
				objGraphics.DrawLine(
					Pens.LawnGreen,
					iCurValueX,
					iCurValueY,
					iNextValueX,
					iNextValueY
					);
			}
		}
		#endregion

		protected
		override
		void
		OnPaint(
			PaintEventArgs pe
			)
		{
			// The designer shows only the frame, grid and labels, with no sample line.
			if( DesignMode )
			{
				DrawBorder( pe.Graphics );
				DrawGrid( pe.Graphics );
				DrawText( pe.Graphics );
				return;
			}
			
			// Trims to the current width first, because a resize can shrink the capacity without
			// any new sample arriving.
			RemoveOldValue();
			DrawBorder( pe.Graphics );
			DrawGrid( pe.Graphics );
			DrawValues( pe.Graphics );
			DrawText( pe.Graphics );
		}
		private void PingMonitor_Resize(object sender, System.EventArgs e)
		{
			// Repaints at the new size; the next OnPaint recomputes the capacity.
			Invalidate();
		}
	}
}
