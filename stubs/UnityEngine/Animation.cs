// Stand-in for Unity's Animation (engine, not rebuilt): plays nothing; gives a state per clip name for its settings.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animation : Behaviour
	{
		Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

		public AnimationState this[string name]
		{
			get
			{
				AnimationState state;
				if (!states.TryGetValue(name, out state)) {
					state = new AnimationState();
					states[name] = state;
				}
				return state;
			}
		}

		public void CrossFade(string animation, float fadeLength)
		{
		}
	}
}
