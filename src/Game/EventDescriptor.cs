/*
 * Base for event filters: each descriptor holds a bit mask of event-type flags, and matches calls
 * the subclass's onMatches only when the event's type flag overlaps that mask. Parse finds a
 * subclass by its simple name in a list gathered once by reflection, then calls that subclass's
 * static Parse.
 */
using System;
using System.Collections.Generic;
using Util;

namespace Game
{
	public abstract class EventDescriptor : ICloneable
	{
		private uint types_;
		
		private static List<Type> subTypes;
		
		public EventDescriptor(uint types)
		{
			types_ = types;
		}
		
		protected EventDescriptor(EventDescriptor o)
		{
			types_ = o.types_;
		}
		
		public uint getTypes()
		{
			return types_;
		}
		
		protected void setTypes(uint types)
		{
			types_ = types;
		}
		
		protected abstract bool onMatches(GameEvent e);
		
		public bool matches(GameEvent e)
		{
			bool matches;
			GameEventType type = GameEventType.GetType(e);
			if((type.flag_ & types_) > 0)
			{
				matches = onMatches(e);
			}
			else
			{
				matches = false;
			}
			return matches;
		}
		
		public abstract object Clone();
		
		protected void copyTo(EventDescriptor o)
		{
			o.types_ = types_;
		}
		
		public static EventDescriptor Parse(string value)
		{
			if(subTypes == null) subTypes = ReflectionUtil.GetSubclasses(typeof(EventDescriptor));
			// The type name lies between the first "::" and the first space; the text after the
			// space is unescaped and wrapped in angle brackets so the subclass's Parse can load it
			// as an XML element.
			int index0 = value.IndexOf("::") + 2;
			int index1 = value.IndexOf(" ");
			string typeName = value.Substring(index0, index1 - index0);
			string arg = "<" + StringUtil.FromXmlEmbeddable(value.Substring(index1 + 1)) + ">";
			foreach(Type subType in subTypes)
			{
				if(subType.Name == typeName)
				{
					return subType.GetMethod("Parse").Invoke(null, new object[] { arg }) as EventDescriptor;
				}
			}
			throw new Exception("Couldn't find subclasse called " + typeName);
		}
	}
}
