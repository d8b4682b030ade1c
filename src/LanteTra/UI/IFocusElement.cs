namespace LanteTra.UI
{
	/// <summary>
	/// Элемент, принимающий ввод с клавиатуры
	/// </summary>
	public interface IFocusElement
	{
		Element Element();
		/// <summary>
		/// True gives the element keyboard input, false takes it away.
		/// </summary>
		void SetFocus(bool focus);
		void UpdateInput();
		void InsertString(string insStr);
	}
}
