namespace DB.Race.Events
{
	/// <summary>
	/// Base for race events. Once StopPropagation is called, propagationStoped stays true for this
	/// instance.
	/// </summary>
	public abstract class Event
	{
		bool _stopped;
		public readonly EventType type;

		public Event (EventType type)
		{
			this.type = type;
		}

		/// <summary>
		/// прекращает всплытие, ивент не будет передан в обработчики с индексом больше 
		/// </summary>
		public void StopPropagation ()
		{
			this._stopped = true;
		}

		public bool propagationStoped
		{
			get{ return _stopped; }
		}
	}
}
