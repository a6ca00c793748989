// Stand-in for PlayMaker (HutongGames.PlayMaker): FsmEvent, a named event that moves an FSM along a transition.
using System.Collections.Generic;

namespace HutongGames.PlayMaker
{
	public class FsmEvent
	{
		private static readonly Dictionary<string, FsmEvent> known = new Dictionary<string, FsmEvent>();

		/// <summary>The built-in event an FSM sends itself when every action of its state has finished.</summary>
		public static FsmEvent Finished { get { return GetFsmEvent("FINISHED"); } }

		public string Name { get; private set; }

		public FsmEvent(string name)
		{
			Name = name ?? "";
		}

		/// <summary>The shared event of that name.</summary>
		public static FsmEvent GetFsmEvent(string name)
		{
			lock (known) {
				FsmEvent fsmEvent;
				if (!known.TryGetValue(name, out fsmEvent)) {
					fsmEvent = new FsmEvent(name);
					known[name] = fsmEvent;
				}
				return fsmEvent;
			}
		}

		public override string ToString()
		{
			return Name;
		}
	}
}
