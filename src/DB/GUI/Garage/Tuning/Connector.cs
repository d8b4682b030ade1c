/*
 * Zero-size anchor that ignores input and holds one stretched line sprite; colour and length are
 * set through chainable setters.
 */
using UnityEngine;
using LanteTra.UI;

namespace DB.GUI.Garage.Tuning
{
	public class Connector : LanteTra.UI.Rect
	{
		private ConnectorStratch connector;
		public readonly int linkSource;
		public readonly int linkDest;

		public Connector (int source, int dest)
		{
			width = 0.U();
			height = 0.U();
			// The ends are stored in order, so (5, 2) and (2, 5) both give linkSource 2 and
			// linkDest 5.
			if (source < dest)
			{
				linkSource = source;
				linkDest = dest;
			}
			else
			{
				linkSource = dest;
				linkDest = source;
			}

			connector = new ConnectorStratch().SetOuter(true).Style("left:0px;middle:0px;").AppendTo(this) as ConnectorStratch;
			IgnoreEvents(true);
		}

		public Connector SetConnectorColor(Color color)
		{
			connector.color = color;
			return this;
		}

        public Connector SetLength(float length)
        {
            connector.width = length.U();
            return this;
        }
	}
}
