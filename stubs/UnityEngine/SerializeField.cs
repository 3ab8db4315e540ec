// Stand-in for Unity's SerializeField (engine, not rebuilt): marks a private field as saved with the scene; inert here.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}
}
