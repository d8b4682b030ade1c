namespace LanteTra.UI
{
	/// <summary>
	/// Невидимый контейнер: только позиционирование и события
	/// </summary>
	public class Rect : Element
	{
		public Rect()
		{
		}

		/// <summary>
		/// Passes the owning GUI on to the base element constructor.
		/// </summary>
		public Rect(GUI owner) : base(owner)
		{
		}
	}
}
