// Stand-in for Unity's AddComponentMenu (engine, not rebuilt): an editor menu entry, inert here.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName)
		{
		}
	}
}
