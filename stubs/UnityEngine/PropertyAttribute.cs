// Stand-in for Unity's PropertyAttribute (engine, not rebuilt): base of inspector drawing attributes, inert here.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public abstract class PropertyAttribute : Attribute
	{
	}
}
