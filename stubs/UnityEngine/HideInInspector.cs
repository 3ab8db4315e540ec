// Stand-in for Unity's HideInInspector (engine, not rebuilt): an editor hint, inert here.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}
}
