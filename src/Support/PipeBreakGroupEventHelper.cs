/*
 * Holds a tag object and lets callers raise FormClosed when a pipe-break group closes, with this
 * object as the sender.
 */
using System;

namespace Syrofen.Water.PipeBreak.Support
{
    public class PipeBreakGroupEventHelper : EventArgs
	{
		private object m_tag;

		#region Events

		public event EventHandler FormClosed;

		#endregion

		public PipeBreakGroupEventHelper( object tag )
		{
			m_tag = tag;
		}


		#region Notification Methods

		public void NotifyPipeBreakGroupClosed()
		{
			// Invoking the event with no subscribers would throw, so the call is skipped in that
			// case.
			if ( FormClosed != null )
			{
				FormClosed( this, EventArgs.Empty );
			}
		}

		#endregion


	}
}
