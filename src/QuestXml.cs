/*
 * XmlSerializer shape of a quest file: a quest root holds a title and steps, steps hold text and
 * options, and options hold nodes that each create their quest option object.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

[Serializable]
[XmlRoot("quest")]
public class QuestXml
{
	public abstract class NodeOption
	{
		public abstract QuestOptionNode Create(Quest quest);
	}

	public abstract class Action : NodeOption
	{
		[XmlAttribute]
		public bool ignore;
		[XmlAttribute]
		public bool reset;
	}

	public class Kill : Action
	{
		[XmlAttribute]
		public string enemy;
		/// <summary>
		/// A missing count reads as 1, and a count of 1 is not written out.
		/// </summary>
		[XmlAttribute]
		[DefaultValue(1)]
		public int count = 1;

		public override QuestOptionNode Create(Quest quest)
		{
			return new QuestKill(this, quest);
		}
	}

	public class DisableMovement : NodeOption
	{
		public override QuestOptionNode Create(Quest quest)
		{
			return new QuestDisableMovement();
		}
	}

	public class Option
	{
		[XmlAttribute]
		public string text;
		[XmlAttribute]
		public string to;
		[XmlAttribute]
		public string auto;
		/// <summary>
		/// A kill or disablemovement child element becomes the matching subclass; elements with
		/// other names fill no node.
		/// </summary>
		[XmlElement("kill", typeof(Kill))]
		[XmlElement("disablemovement", typeof(DisableMovement))]
		public NodeOption[] nodes;
	}

	public class Step
	{
		[XmlAttribute]
		public string id;
		[XmlElement("text")]
		public string text;
		[XmlElement("option")]
		public Option[] options;
	}

	[XmlAttribute]
	public string title;
	[XmlElement("step")]
	public Step[] steps;
}
