namespace TelnoFen.MagicCraft.Managers
{
	/// <summary>
	/// Состояния окна крафта
	/// </summary>
	public enum CraftState
	{
		/// <summary>
		/// Начальное состояние
		/// </summary>
		Initial, 
		/// <summary>
		/// Состояние, когда можно крафтить
		/// </summary>
		CanCraft
	}
}
