/*
 * Holds the bomb sequences of one event; the list starts empty rather than null.
 */
using System.Collections.Generic;
using GameScenes.Data.Board.Interface;

namespace GameScenes.Data.Board
{
	public class EventSequence
	{
		public EventSequence ()
		{
			BombSequenceListInEvent = new List<IBombSequence>();
		}
		
		public List<IBombSequence> BombSequenceListInEvent
		{
			get;
			set;
		}
	}
}
