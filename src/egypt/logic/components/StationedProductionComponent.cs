using App.Cheats;

namespace egypt.logic.components
{
	/// <summary>
	/// Component type of stationed production; the station actions name it, and their state lives
	/// in the building's WorkDataComponent.
	/// </summary>
	public class StationedProductionComponent : IComponent
	{
	}
}
