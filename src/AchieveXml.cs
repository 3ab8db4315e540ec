/*
 * Defines the shape of an XML achievements document for XmlSerializer: a root achievements element
 * holds achievement elements, each with a title, one condition element, notify actions and reward
 * entries. DefaultValue matches the field initializers so attributes left out of the XML keep that
 * value, and equal values are left out when writing.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.ComponentModel;

[Serializable]
[XmlRootAttribute("achievements")]
public class AchieveXml
{
	[Serializable]
	public class Option { }

	[Serializable]
	public class Player : Option
	{
		[XmlAttribute]
		public int level;
	}

	[Serializable]
	public class Pet : Option
	{
		[XmlAttribute]
		public string name;
		[XmlAttribute]
		public int level;
	}

	[Serializable]
	public class Kill : Option
	{
		[XmlAttribute]
		public string enemy;
		[XmlAttribute]
		public string item;
		/// <summary>
		/// A kill element without a count attribute reads as 1, and a count of 1 is not written
		/// back.
		/// </summary>
		[XmlAttribute]
		[DefaultValue(1)]
		public int count = 1;
	}

	[Serializable]
	public class BreakBlock : Option
	{
		[XmlAttribute]
		public string tool;
		[XmlAttribute]
		[DefaultValue(1)]
		public int count = 1;
	}

	[Serializable]
	public class Action{ }

	[Serializable]
	public class Notify : Action
	{
		[XmlText]
		public string text;
	}

	[Serializable]
	public class Reward
	{
		[XmlAttribute]
		[DefaultValue(null)]
		public string item;
		[XmlAttribute]
		[DefaultValue(0)]
		public int data;
		[XmlAttribute]
		[DefaultValue(0)]
		public int exp;
		[XmlAttribute]
		[DefaultValue(null)]
		public string recipe;
		[XmlAttribute]
		[DefaultValue(1)]
		public int count = 1;
		[XmlAttribute]
		[DefaultValue("Table")]
		public string type = "Table";
	}

	[Serializable]
	public class Achievement
	{
		[XmlAttribute]
		public string title;
		/// <summary>
		/// The tag name picks the subclass, so &lt;kill enemy="x"/&gt; becomes a Kill in option.
		/// </summary>
		[XmlElementAttribute("player", typeof(Player))]
		[XmlElementAttribute("kill", typeof(Kill))]
		[XmlElementAttribute("breakblock", typeof(BreakBlock))]
		[XmlElementAttribute("pet", typeof(Pet))]
		public Option option;
		/// <summary>
		/// notify elements sit directly under achievement with no wrapper, and their inner text
		/// fills Notify.text.
		/// </summary>
		[XmlElementAttribute("notify", typeof(Notify))]
		public Action[] actions;
		[XmlElement("reward")]
		public Reward[] rewards;
	}

	[XmlElement("achievement")]
	public Achievement[] achievements;
}
