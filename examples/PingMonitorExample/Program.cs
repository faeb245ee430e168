/*
 * Sends one ping per timer tick to the chosen host and charts it in a PingMonitor filling the
 * window, using the monitor's m_iMSecInterval as both tick interval and ping timeout. Each tick
 * updates running sent, received and total-time counters, copies the derived figures onto the
 * monitor, adds the sample and repaints.
 */
namespace BrivaLia
{
	using System;
	using System.Net.NetworkInformation;
	using System.Net.Sockets;
	using System.Windows.Forms;

	/// <summary>
	/// Example window: one PingMonitor that charts a ping to the host named by the first
	/// argument (default localhost) every m_iMSecInterval ms.
	/// </summary>
	public class Program : Form
	{
		private PingMonitor	m_objMonitor = new PingMonitor();
		private Timer		m_objTimer = new Timer();
		private string		m_strHost;
		private int			m_iSent = 0;
		private int			m_iReceived = 0;
		private long		m_lTotalTime = 0;

		public
		Program(
			string		strHost
			)
		{
			m_strHost = strHost;
			this.Text = "PingMonitor: " + strHost;
			m_objMonitor.Dock = DockStyle.Fill;
			this.Controls.Add( m_objMonitor );
			// The interval is read once here, so later changes to m_iMSecInterval do not retime
			// the timer.
			m_objTimer.Interval = m_objMonitor.m_iMSecInterval;
			m_objTimer.Tick += new EventHandler( this.Timer_Tick );
			m_objTimer.Start();
		}
		private
		async
		void
		Timer_Tick(
			object		sender,
			EventArgs	e
			)
		{
			// A lost ping, or one that throws, is drawn as 0.
			int iTime = 0;
			try
			{
				using( Ping objPing = new Ping() )
				{
					PingReply objReply = await objPing.SendPingAsync( m_strHost, m_objMonitor.m_iMSecInterval );
					if( objReply.Status == IPStatus.Success )
					{
						iTime = (int)objReply.RoundtripTime;
						m_iReceived++;
						m_lTotalTime += iTime;
					}
				}
			}
			catch( PingException )
			{
			}
			catch( SocketException )
			{
			}
			m_iSent++;
			m_objMonitor.m_iPacketSent = m_iSent;
			m_objMonitor.m_iPacketReceived = m_iReceived;
			// m_iSent was just incremented, so it is never zero; for example, 7 sent and 5
			// received gives 2 * 100 / 7 = 28.
			m_objMonitor.m_iPacketLostPerc = (m_iSent - m_iReceived) * 100 / m_iSent;
			// Until a reply arrives, the average keeps its previous value instead of dividing by
			// zero.
			if( m_iReceived > 0 )
			{
				m_objMonitor.m_iAvgValue = (int)(m_lTotalTime / m_iReceived);
			}
			m_objMonitor.AddValue( iTime );
			m_objMonitor.Invalidate();
		}
		[STAThread]
		static
		void
		Main(
			string[]	args
			)
		{
			Application.Run( new Program( args.Length > 0 ? args[0] : "localhost" ) );
		}
	}
}
