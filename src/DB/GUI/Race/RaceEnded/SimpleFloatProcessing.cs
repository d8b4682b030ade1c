namespace DB.GUI.Race.RaceEnded
{
	// обработка числа по ссылке: время старта, итоговый множитель награды (RaceMember)
	public delegate void SimpleFloatProcessing(ref float value);
}
