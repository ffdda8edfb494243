using System;

namespace NordeRen.Project.FightEditor
{
	/// <summary>Marks a fight event handler with the trigger it answers and its event id.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class EventAttribute : Attribute
	{
		public readonly string EventType;
		public readonly int EventId;

		public EventAttribute(string eventType, int eventId)
		{
			EventType = eventType;
			EventId = eventId;
		}
	}
}
