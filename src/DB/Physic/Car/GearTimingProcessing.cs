namespace DB.Physic.Car
{
	// обработка тайминга переключения передачи (GearBox.onTimingProcessor)
	public delegate void GearTimingProcessing(ref float timing);
}
