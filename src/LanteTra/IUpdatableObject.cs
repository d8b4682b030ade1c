namespace LanteTra
{
	// an object that Application updates every frame once registered (Application.RegisterUpdatableObject):
	// BeforeUpdate before the environment's update, AfterUpdate after it
	public interface IUpdatableObject
	{
		void BeforeUpdate(float deltaTime);
		void AfterUpdate(float deltaTime);
	}
}
